/*
 * Tests connect VPNCloudMqttService to a local TLS broker using a CA certificate. The first test
 * uses a fresh group and client id and checks that the connected event fired. It then publishes a
 * JSON message on /group/<group> and waits up to five seconds for the message-received event to
 * deliver the parsed response. The second test makes a throwaway self-signed CA and checks that no
 * connection is reported, either by the event or by the static client. Both reset the shared
 * client in finally, so the next test starts without a live connection.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using static VPNClient.Tests.Gui;

namespace VPNClient.Tests
{
    /// <summary>
    /// VPNCloudMqttService against the local TLS broker that stubs/broker.sh starts on localhost (MQTT_PORT).
    /// </summary>
    public class MqttTests
    {
        [Fact]
        public async Task ConnectsWithTheCaAndReceivesGroupMessages()
        {
            var service = new VPNCloudMqttService();
            string group = Guid.NewGuid().ToString();
            bool connected = false;
            // TrySetResult ignores any second delivery rather than throwing.
            var received = new TaskCompletionSource<MqttResponse>();
            service.OnVPNCloudMqttServiceConnected += (s, m) => connected = true;
            service.OnVPNCloudMqttServiceMessageReceived += (s, r) => received.TrySetResult(r);
            try
            {
                string pem = File.ReadAllText(Path.Combine(State, "ca.pem"));
                await service.ConnectM2MQTTServer(service.CreateMqttConfigs("127.0.0.1", group, Guid.NewGuid().ToString(), "localhost:" + MqttPort, "pw", pem));
                Assert.True(connected);

                // With -s, mosquitto_pub reads the message body from standard input, passed here
                // as the third argument.
                Run("mosquitto_pub", $"--cafile {State}/ca.pem -h localhost -p {MqttPort} -t /group/{group} -s",
                    "{\"error\":false,\"msg\":{\"action\":6,\"gwUuid\":\"g1\"}}");
                // On timeout WhenAny returns the delay task, so the assertion fails rather than
                // awaiting forever.
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
                MqttResponse response = await received.Task;
                Assert.Equal(6, response.msg.action);
                Assert.Equal("g1", response.msg.gwUuid);
            }
            finally
            {
                service.ResetMqttClient();
            }
        }

        [Fact]
        public async Task RefusesABrokerFromAnotherCa()
        {
            var service = new VPNCloudMqttService();
            bool connected = false;
            service.OnVPNCloudMqttServiceConnected += (s, m) => connected = true;
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                // The broker's certificate is not signed by this new CA, so the TLS check should
                // reject the broker.
                Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=other-ca -keyout {dir}/ca.key -out {dir}/ca.pem");
                string pem = File.ReadAllText(Path.Combine(dir, "ca.pem"));
                await service.ConnectM2MQTTServer(service.CreateMqttConfigs("127.0.0.1", "g", "c", "localhost:" + MqttPort, "pw", pem));
                Assert.False(connected);
                // GetMqttClient is static and shared across instances, which is why each test
                // resets it.
                Assert.False(VPNCloudMqttService.GetMqttClient().IsConnected);
            }
            finally
            {
                service.ResetMqttClient();
                Directory.Delete(dir, true);
            }
        }
    }
}
