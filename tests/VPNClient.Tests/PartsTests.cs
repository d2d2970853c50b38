/*
 * Tests cover the parts the client relies on: Sender's log rotation and retry pacing, reading and
 * saving client.cfg, the virtual IP calculation, service registration at start, and JaltaRel's
 * unhandled-exception log. Most tests assert that Main is set before they use the shared Service
 * or the log. Reflection reaches Sender's private queue and lock so the retry test can stop the
 * worker. It also reaches JaltaRel's private exception handler. Files the tests change are
 * restored or deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Xunit;
using static VPNClient.Tests.Gui;

namespace VPNClient.Tests
{
    /// <summary>
    /// The parts that the client's features rest on: Sender's log and retries, client.cfg, the virtual
    /// IP rule, the service registration at start, and JaltaRel's crash log.
    /// </summary>
    public class PartsTests
    {
        [Fact]
        public void SenderLogRotatesAbove5MBAndKeepsFiveBackups()
        {
            Assert.NotNull(Main);
            string dir = Path.Combine(Path.GetDirectoryName(typeof(Sender).Assembly.Location), "Logs");
            string log = Path.Combine(dir, "bgsrv_logs.txt");
            foreach (string old in Directory.GetFiles(dir, "bgsrv_logs_*.txt"))
                File.Delete(old);
            // Six dated backups are made, 20200101 through 20200106.
            for (int i = 1; i <= 6; i++)
                File.WriteAllText(Path.Combine(dir, $"bgsrv_logs_2020010{i}000000.txt"), "old");
            // At exactly 5242880 bytes the next write does not rotate, but it pushes the log above
            // 5 MB.
            File.WriteAllText(log, new string('x', 5 * 1024 * 1024));
            Service.WriteEventLogs("not rotated at exactly 5 MB");
            Assert.Equal(6, Directory.GetFiles(dir, "bgsrv_logs_*.txt").Length);

            // This write rotates, so the current log becomes a seventh backup. The two oldest,
            // 20200101 and 20200102, are then deleted to keep five.
            Service.WriteEventLogs("rotated above 5 MB");
            string[] backups = Directory.GetFiles(dir, "bgsrv_logs_*.txt").Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(5, backups.Length);
            Assert.DoesNotContain("bgsrv_logs_20200101000000.txt", backups);
            Assert.DoesNotContain("bgsrv_logs_20200102000000.txt", backups);
            Assert.EndsWith("Message: rotated above 5 MB" + Environment.NewLine, File.ReadAllText(log));
            // After rotation the new log holds only this one message.
            Assert.True(new FileInfo(log).Length < 100);
        }

        [Fact]
        public void SenderWaitsBetweenRetriesOfAFailedSend()
        {
            Assert.NotNull(Main);
            Sender sender = new Sender(Service);
            // Counts the send attempts for command 133 in the log.
            int Tries() => Regex.Matches(Log(), "Send command \"133\"").Count;
            int before = Tries();
            // Without the service the send fails at once, and the task stays at the head.
            sender.SetTask(133, new[] { "10.1.2.3", "255.255.255.255", "10.8.0.101" });
            Thread.Sleep(1000);
            // Within one second a failing send that waits between retries makes at least one try
            // and at most 150.
            Assert.InRange(Tries() - before, 1, 150);

            // Clears the queue under the write lock and enqueues task -1 in its place, so
            // waitWorker can return and the worker stops retrying.
            var queue = (Queue<Tuple<int, string[]>>)typeof(Sender).GetField("taskMgmt", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sender);
            var gate = (ReaderWriterLockSlim)typeof(Sender).GetField("lock_", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            gate.EnterWriteLock();
            queue.Clear();
            queue.Enqueue(Tuple.Create(-1, (string[])null));
            gate.ExitWriteLock();
            sender.waitWorker();
        }

        [Fact]
        public void ClientConfigIsReadAndSaved()
        {
            Assert.NotNull(Main);
            ConfigLoader loader = ConfigLoader.GetInstance();
            ClientConfig cfg = loader.GetConfig();
            Assert.Equal("demo", cfg.group);
            Assert.True(cfg.start_as_service);
            // The original file is kept so the finally block can put it back unchanged.
            string saved = File.ReadAllText("client.cfg");
            try
            {
                cfg.proxy_server_port = "3128";
                loader.SaveConfig(cfg);
                Assert.Equal("3128", JsonConvert.DeserializeObject<ClientConfig>(File.ReadAllText("client.cfg")).proxy_server_port);
            }
            finally
            {
                // cfg may be the loader's own object, so the field is reset as well as the file.
                cfg.proxy_server_port = null;
                File.WriteAllText("client.cfg", saved);
            }
        }

        [Theory]
        [InlineData(1, 2561, 9, 3, "10.1.2.4")]
        [InlineData(1, 2561, 0, 3, "-")]
        [InlineData(0, 2561, 5, 0, "10.1.0.9")]
        [InlineData(0, 2561, 251, 0, "10.0.0.254")]
        public void CalculateVIPFollowsTheGroupGatewayDeviceRule(int type, int group, int gateway, int device, string vip)
        {
            Assert.Equal(vip, DeviceList.CalculateVIP(type, group, gateway, device));
        }

        [Fact]
        public void StartRegistersTheMissingService()
        {
            Assert.NotNull(Main);
            // Start writes this line to the log when it has to register the service.
            Assert.Contains("MELRAVEXService not found, registering it.", Log());
        }

        [Fact]
        public void JaltaRelLogsUnhandledExceptions()
        {
            string logs = Path.Combine(Path.GetDirectoryName(typeof(JaltaRel.Service).Assembly.Location), "Logs", "logs.txt");
            File.Delete(logs);
            // Calls the private handler directly with an exception wrapping an inner one. The
            // logged line should end with both messages run together, followed by \n.
            typeof(JaltaRel.Service).Assembly.GetType("JaltaRel.Program").GetMethod("CurrentDomainUnhandledException", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new Exception("outer", new Exception("inner")), true) });
            Assert.EndsWith("] Message:outerinner\n", File.ReadAllText(logs));
        }
    }
}
