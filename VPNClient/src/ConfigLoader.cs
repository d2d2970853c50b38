/*
 * Keeps one client configuration for the whole process. It is read from client.cfg once, when the
 * shared instance is built, and then cached. GetConfig returns the cached object without touching
 * the file again. SaveConfig writes a replacement as JSON and swaps the cache. The constructor is
 * private, so callers reach the object only through GetInstance.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace VPNClient
{
    class ConfigLoader
    {
        private string m_filename;
        private ClientConfig m_config;

        private ConfigLoader(string filename)
        {
            m_filename = filename;
            m_config = LoadConfig();
        }

        /// <summary>
        /// The relative name resolves against the current working directory, so launching from
        /// another folder reads, or saves to, a different client.cfg.
        /// </summary>
        private static readonly ConfigLoader m_instance = new ConfigLoader(@"client.cfg");

        public static ConfigLoader GetInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// Never returns an exception: any read or parse failure, or an empty file, yields defaults
        /// with type 2 and an empty server.
        /// </summary>
        private ClientConfig LoadConfig()
        {
            ClientConfig  cfg = null;
            try
            {
                using (StreamReader reader = new StreamReader(m_filename))
                {
                    // An empty file deserializes to null, which takes the defaults below.
                    cfg = JsonConvert.DeserializeObject<ClientConfig>(reader.ReadToEnd()) ?? throw new InvalidDataException(m_filename + " is empty.");
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                cfg = new ClientConfig();
                cfg.type = 2;
                cfg.server = "";
            }

            return cfg;
        }

        public ClientConfig GetConfig()
        {
            return m_config;
        }

        public void SaveConfig(ClientConfig config)
        {
            try
            {
                string sConfig = JsonConvert.SerializeObject(config);
                using (StreamWriter writer = new StreamWriter(m_filename))
                {
                    writer.Write(sConfig);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // This runs even when serialization or writing fails. After a failed save,
                // GetConfig returns the new settings while the file still holds the old ones.
                m_config = config;
            }
        }
    }
}
