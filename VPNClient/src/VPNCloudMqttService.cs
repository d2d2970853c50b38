/*
 * Builds MQTT settings from a host:port string and opens a TLS 1.2 connection with an M2Mqtt
 * client whose server certificate must chain to a CA given as PEM text. It passes connects,
 * disconnects and incoming JSON messages on as events. The client, the CA certificate and the
 * connection flag are static, so every instance shares them. ConnectM2MQTTServer loads the CA
 * before creating the client, then waits before wiring handlers and subscriptions.
 */
using MQTTnet.Client.Options;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;

using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

using System.Security.Cryptography.X509Certificates;

namespace VPNClient
{
    public class VPNCloudMqttService
    {
        private static MqttClient managedMqttClient; // M2Mqtt singleton instance
        public static int m_bMQTTConn = 0;

        private static X509Certificate2 caCert;

        /// <summary>
        /// Set by ConnectM2MQTTServer and nulled by ResetMqttClient; the connect method checks it
        /// after its wait to see whether a reset happened.
        /// </summary>
        private MqttConfigs mqttConfigs = null;

        public event EventHandler<MqttResponse> OnVPNCloudMqttServiceMessageReceived;
        public event EventHandler<string> OnVPNCloudMqttServiceConnected;
        public event EventHandler<string> OnVPNCloudMqttServiceDisconnected;

        public MqttConfigs CreateMqttConfigs(string server_ip, string group_uuid, string client_uuid, string mqttServer, string mqttPassword, string ssl_cacrt)
        {
            var mqttConfigs = new MqttConfigs();

            mqttConfigs.server_ip = server_ip;
            mqttConfigs.group_uuid = group_uuid;
            mqttConfigs.mqtt_client_id = client_uuid;
            // Splits on ':', so "host:8883" gives server "host" and port 8883; with no colon,
            // Skip(1) yields null and Convert.ToInt32 returns 0, while a non-numeric port throws
            // FormatException.
            mqttConfigs.mqtt_server = mqttServer.Split(':').FirstOrDefault();
            mqttConfigs.mqtt_port = Convert.ToInt32(mqttServer.Split(':').Skip(1).FirstOrDefault());
            mqttConfigs.mqtt_password = mqttPassword;
            mqttConfigs.mqtt_pem = ssl_cacrt;

            return mqttConfigs;
        }

        public void ResetMqttClient()
        {
            if (mqttConfigs != null)
            {
                mqttConfigs = null;
            }

            if (managedMqttClient != null)
            {
                if (managedMqttClient.IsConnected)
                {
                    managedMqttClient.Disconnect();
                }
                managedMqttClient = null;
            }
            this.SetMQTTConn(0);
        }

        public void SetMQTTConn(int status)
        {
            m_bMQTTConn = status;
        }

        public int IsMQTTConn()
        {
            return m_bMQTTConn;
        }

        public async Task ConnectM2MQTTServer(MqttConfigs mqttConfig)
        {
            mqttConfigs = mqttConfig;

            try 
            {
                // Must run before the client is built, because the validation callback reads the
                // loaded CA during the handshake; a malformed PEM throws into the catch below.
                LoadCaCert(mqttConfigs.mqtt_pem);

                // Secure mode with no CA or client certificate given to the library, so trust is
                // decided by ValidateServerCertificate.
                managedMqttClient = new MqttClient(
                    mqttConfigs.mqtt_server, 
                    mqttConfigs.mqtt_port, 
                    true,
                    null, 
                    null, 
                    uPLibrary.Networking.M2Mqtt.MqttSslProtocols.TLSv1_2, 
                    ValidateServerCertificate
                );

                // The client id is sent both as the MQTT client id and as the username.
                managedMqttClient.Connect(mqttConfig.mqtt_client_id, mqttConfig.mqtt_client_id, mqttConfig.mqtt_password);

                // Connection state is judged after a fixed five-second pause; if ResetMqttClient
                // runs meanwhile, mqttConfigs becomes null and nothing is wired up.
                await Task.Delay(TimeSpan.FromSeconds(5));

                if (mqttConfigs != null)
                {
                    if (managedMqttClient.IsConnected)
                    {
                        MqttClient_Connected("MELRAVEX Quick Link Connection Successful (MQTT).");

                        // Handlers are attached only after a confirmed connection, so a failed
                        // attempt raises no event at all.
                        managedMqttClient.ConnectionClosed += MqttClient_Disconnected;
                        managedMqttClient.MqttMsgPublishReceived += MqttClient_MessageReceived;
                        managedMqttClient.MqttMsgSubscribed += MqttClient_Subscribed;
                        managedMqttClient.Subscribe(new[] { "/group/" + mqttConfigs.group_uuid }, new byte[] { 0 });
                        managedMqttClient.Subscribe(new[] { "/group/" + mqttConfigs.group_uuid + "/client" }, new byte[] { 0 });

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; callers get neither an exception nor a
                // disconnect event, and the connection flag is unchanged.
                Console.WriteLine("MQTT Connect Error!");
                Console.WriteLine($"Connect Exception: {ex.Message}");
                Console.WriteLine($"StackTrace: {ex.StackTrace}");

                if (ex.InnerException != null)
                {
                    Console.WriteLine($"InnerException: {ex.InnerException.Message}");
                    Console.WriteLine($"Inner StackTrace: {ex.InnerException.StackTrace}");
                }

            }
        }

        private void MqttClient_Connected(string msg)
        {
            this.OnVPNCloudMqttServiceConnected?.Invoke(this, msg);
        }

        private void MqttClient_Subscribed(object sender, EventArgs e)
        {
            if (e is MqttMsgSubscribedEventArgs subscribedEvent)
            {
            }
        }

        private void MqttClient_Disconnected(object sender, EventArgs e)
        {
            this.OnVPNCloudMqttServiceDisconnected?.Invoke(this, "MELRAVEX Quick Link Disconnected (MQTT).");
        }

        private void MqttClient_MessageReceived(object sender, MqttMsgPublishEventArgs e)
        {
            // Payloads are read as UTF-8 JSON; text that cannot be deserialized into MqttResponse
            // throws here, uncaught by this method.
            var response = Encoding.UTF8.GetString(e.Message);
            var deserializedResponse = JsonConvert.DeserializeObject<MqttResponse>(response);
            this.OnVPNCloudMqttServiceMessageReceived?.Invoke(this, deserializedResponse);

        }

        public static MqttClient GetMqttClient()
        {
            return managedMqttClient;
        }

        private static void LoadCaCert(String pem)
        {
            // Strips the PEM header, footer and line breaks so only the base64 body is left to
            // decode into DER bytes.
            var trimmed = pem.Replace(
                    "-----BEGIN CERTIFICATE-----", string.Empty)
                    .Replace("-----END CERTIFICATE-----", string.Empty)
                    .Replace("\r", String.Empty)
                    .Replace("\n", String.Empty);

            byte[] rawData = Convert.FromBase64String(trimmed);

            // Create a certificate object from the raw data
            X509Certificate2 cert = new X509Certificate2(rawData);

            // A previously loaded CA is reset to release its handle before the new one replaces it
            // for all instances.
            if (caCert != null)
            {
                caCert.Reset();
                caCert = null;
            }

            caCert = cert;

            Console.WriteLine($"[CA] Thumbprint = {caCert.Thumbprint}");
        }

        private static bool ValidateServerCertificate(Object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Only an exact RemoteCertificateChainErrors goes to the custom check; a combined
            // value such as chain errors plus a name mismatch equals neither constant and is
            // rejected.
            if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                return CustomValidateServerCertificate(sender, cert, chain, sslPolicyErrors);
            }

            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Rebuilds the chain with the loaded CA as an extra store;
        /// AllowUnknownCertificateAuthority lets it build when that CA is outside the system store,
        /// and revocation is not checked.
        /// </summary>
        private static bool CustomValidateServerCertificate(Object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            X509Certificate2 certificate_2 = new X509Certificate2(cert);

            X509Chain validation_chain = new X509Chain();

            validation_chain.ChainPolicy.ExtraStore.Add(caCert);
            validation_chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            validation_chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

            bool isValid = validation_chain.Build(certificate_2);

            if(isValid)
            {
                // The last element is the chain's root; accepting it only when its thumbprint
                // equals the loaded CA's ties the connection to that CA.
                X509Certificate2 trustedCert = validation_chain.ChainElements[validation_chain.ChainElements.Count - 1].Certificate;

                if (trustedCert.Thumbprint == caCert.Thumbprint)
                {
                    Console.WriteLine($"[SSL Validation] Certificate chain valid. Trusted root CA Thumbprint = {trustedCert.Thumbprint}");
                    return true;
                }
            }

            Console.WriteLine($"[SSL Validation] Certificate chain validation failed or trusted root CA not found");

            foreach (X509ChainStatus chainStatus in validation_chain.ChainStatus)
            {
                Console.WriteLine(string.Format("ChainStatus:{0} => {1}", chainStatus.Status, chainStatus.StatusInformation.Trim()));
            }

            return false;
        }

    }

}
