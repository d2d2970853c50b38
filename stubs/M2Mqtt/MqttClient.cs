// Stand-in for the M2Mqtt library: a small MQTT 3.1.1 client over TCP or TLS, with what VPNClient uses.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public enum MqttSslProtocols
    {
        None,
        TLSv1_2
    }

    public class MqttClient
    {
        private const int KeepAlive = 60;
        private readonly string host;
        private readonly int port;
        private readonly bool secure;
        private readonly MqttSslProtocols sslProtocol;
        private readonly RemoteCertificateValidationCallback validation;
        private readonly object sendLock = new object();
        private TcpClient tcp;
        private Stream stream;
        private Timer pingTimer;
        private ushort lastId;
        private int closed;

        public event EventHandler ConnectionClosed;
        public event EventHandler<MqttMsgPublishEventArgs> MqttMsgPublishReceived;
        public event EventHandler<MqttMsgSubscribedEventArgs> MqttMsgSubscribed;

        public bool IsConnected { get; private set; }

        // caCert and clientCert are not used: the callers pass null and check the server in the callback.
        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert, X509Certificate clientCert,
            MqttSslProtocols sslProtocol, RemoteCertificateValidationCallback userCertificateValidationCallback)
        {
            host = brokerHostName;
            port = brokerPort;
            this.secure = secure;
            this.sslProtocol = sslProtocol;
            validation = userCertificateValidationCallback;
        }

        /// <summary>Connects with a clean session; throws when the TLS handshake fails or the broker refuses.</summary>
        public byte Connect(string clientId, string username, string password)
        {
            tcp = new TcpClient(host, port);
            try
            {
                stream = tcp.GetStream();
                if (secure)
                {
                    var ssl = new SslStream(stream, false, validation);
                    ssl.AuthenticateAsClient(host, null, sslProtocol == MqttSslProtocols.TLSv1_2 ? SslProtocols.Tls12 : SslProtocols.None, false);
                    stream = ssl;
                }
                var body = new MemoryStream();
                WriteString(body, "MQTT");
                body.WriteByte(4);
                body.WriteByte((byte)(0x02 | (username != null ? 0x80 : 0) | (password != null ? 0x40 : 0)));
                body.WriteByte(0);
                body.WriteByte(KeepAlive);
                WriteString(body, clientId);
                if (username != null)
                {
                    WriteString(body, username);
                }
                if (password != null)
                {
                    WriteString(body, password);
                }
                Send(0x10, body.ToArray());
                byte header;
                byte[] connack = Read(out header);
                if (header >> 4 != 2 || connack.Length < 2)
                {
                    throw new IOException("No CONNACK from the broker");
                }
                // A refused connection throws here, while M2Mqtt's Connect returns the CONNACK
                // return code; this stub returns 0, and only after the broker accepts.
                if (connack[1] != 0)
                {
                    throw new Exception("MQTT connection refused, CONNACK code " + connack[1]);
                }
            }
            catch
            {
                tcp.Close();
                throw;
            }
            IsConnected = true;
            new Thread(ReadLoop) { IsBackground = true, Name = "MqttReader" }.Start();
            pingTimer = new Timer(_ => Ping(), null, KeepAlive * 500, KeepAlive * 500);
            return 0;
        }

        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            ushort id;
            lock (sendLock)
            {
                id = ++lastId == 0 ? ++lastId : lastId;
            }
            var body = new MemoryStream();
            body.WriteByte((byte)(id >> 8));
            body.WriteByte((byte)id);
            for (int i = 0; i < topics.Length; i++)
            {
                WriteString(body, topics[i]);
                body.WriteByte(qosLevels[i]);
            }
            Send(0x82, body.ToArray());
            return id;
        }

        public void Disconnect()
        {
            try
            {
                Send(0xE0, new byte[0]);
            }
            finally
            {
                Close();
            }
        }

        private void Ping()
        {
            try
            {
                Send(0xC0, new byte[0]);
            }
            catch
            {
                Close();
            }
        }

        // Runs until the link fails or ends; an exception from an event handler also ends the link.
        private void ReadLoop()
        {
            try
            {
                while (true)
                {
                    byte header;
                    byte[] b = Read(out header);
                    int type = header >> 4;
                    if (type == 3)
                    {
                        int topicLength = b[0] << 8 | b[1];
                        string topic = Encoding.UTF8.GetString(b, 2, topicLength);
                        int pos = 2 + topicLength;
                        if ((header & 0x06) != 0)
                        {
                            // QoS 1 and QoS 2 messages both get a PUBACK here, whereas M2Mqtt
                            // answers QoS 2 with the PUBREC, PUBREL and PUBCOMP exchange.
                            Send(0x40, new[] { b[pos], b[pos + 1] });
                            pos += 2;
                        }
                        var message = new byte[b.Length - pos];
                        Array.Copy(b, pos, message, 0, message.Length);
                        MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(topic, message));
                    }
                    else if (type == 9)
                    {
                        MqttMsgSubscribed?.Invoke(this, new MqttMsgSubscribedEventArgs());
                    }
                }
            }
            catch
            {
                Close();
            }
        }

        private void Close()
        {
            if (Interlocked.Exchange(ref closed, 1) != 0)
            {
                return;
            }
            IsConnected = false;
            pingTimer?.Dispose();
            stream?.Close();
            tcp?.Close();
            ConnectionClosed?.Invoke(this, EventArgs.Empty);
        }

        private void Send(byte header, byte[] body)
        {
            var packet = new MemoryStream();
            packet.WriteByte(header);
            int n = body.Length;
            do
            {
                byte digit = (byte)(n % 128);
                n /= 128;
                packet.WriteByte(n > 0 ? (byte)(digit | 0x80) : digit);
            } while (n > 0);
            packet.Write(body, 0, body.Length);
            lock (sendLock)
            {
                packet.WriteTo(stream);
                stream.Flush();
            }
        }

        private byte[] Read(out byte header)
        {
            header = ReadByte();
            int length = 0, shift = 0, digit;
            do
            {
                digit = ReadByte();
                length |= (digit & 0x7F) << shift;
                shift += 7;
            } while ((digit & 0x80) != 0);
            var buffer = new byte[length];
            for (int off = 0, r; off < length; off += r)
            {
                r = stream.Read(buffer, off, length - off);
                if (r <= 0)
                {
                    throw new IOException("Connection closed");
                }
            }
            return buffer;
        }

        private byte ReadByte()
        {
            int b = stream.ReadByte();
            if (b < 0)
            {
                throw new IOException("Connection closed");
            }
            return (byte)b;
        }

        private static void WriteString(MemoryStream m, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            m.WriteByte((byte)(b.Length >> 8));
            m.WriteByte((byte)b.Length);
            m.Write(b, 0, b.Length);
        }
    }
}

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    /// <summary>
    /// Carries only topic and payload, while M2Mqtt's publish arguments also give the QoS level and
    /// the retain and dup flags.
    /// </summary>
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message)
        {
            Topic = topic;
            Message = message;
        }

        public string Topic { get; }
        public byte[] Message { get; }
    }

    // SUBACK arrived; the caller only checks the type.
    public class MqttMsgSubscribedEventArgs : EventArgs
    {
    }
}
