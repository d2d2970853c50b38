/*
 * Tests drive JaltaRel.Service's custom-command handler through a subclass whose Run records the
 * command line instead of starting a process and returns a preset exit code. Send plays the pipe's
 * server side: it opens the pipe named for the command code, runs the handler on a worker task,
 * writes each parameter as a line and returns the single reply line. The tests check the route
 * command built from three parameters, that a named process is ended without calling Run, and that
 * an unknown code returns without touching the pipe.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Xunit;

namespace VPNClient.Tests
{
    public class JaltaRelServiceTests
    {
        class TestService : JaltaRel.Service
        {
            public string Command;
            public int Answer;

            public void Custom(int code) => OnCustomCommand(code);

            /// <summary>
            /// Joins file and arguments with a space so a test can compare the whole command line,
            /// and hands back Answer as the exit code.
            /// </summary>
            protected override int Run(string file, string arguments)
            {
                Command = file + " " + arguments;
                return Answer;
            }
        }

        // Plays Sender's side: serves the pipe, writes the three parameters, reads the reply.
        private static string Send(TestService service, int code, params string[] param)
        {
            // The server end exists before the handler starts, so the handler's connection finds
            // it waiting.
            using (var pipe = new NamedPipeServerStream("MELRAVEXPipe_" + code, PipeDirection.InOut, 1, PipeTransmissionMode.Byte))
            {
                Task task = Task.Run(() => service.Custom(code));
                // Both waits are capped at ten seconds, so a handler that never connects or never
                // returns fails the test instead of hanging it.
                Assert.True(pipe.WaitForConnectionAsync().Wait(10000));
                var sr = new StreamReader(pipe);
                var sw = new StreamWriter(pipe);
                foreach (string p in param)
                {
                    sw.WriteLine(p);
                    // Flushing after every line delivers each parameter before the next is
                    // written.
                    sw.Flush();
                }
                string reply = sr.ReadLine();
                Assert.True(task.Wait(10000));
                return reply;
            }
        }

        [Fact]
        public void AddRouteRunsRouteAndAnswersExitCode()
        {
            var service = new TestService { Answer = 1 };
            string reply = Send(service, 132 /* addRoute */, "10.1.2.3", "255.255.255.255", "10.8.0.2");
            Assert.Equal("route add 10.1.2.3 mask 255.255.255.255 10.8.0.2", service.Command);
            Assert.Equal("1", reply);
        }

        [Fact]
        public void DelProcEndsProcessesByName()
        {
            // The random suffix gives the copied sleep binary a unique process name, so ending
            // processes by that name reaches only this one.
            string name = "jrtest_sleep_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", file);
            try
            {
                using (Process proc = Process.Start(file, "30"))
                {
                    var service = new TestService();
                    // Only the name is used here; the other two slots carry "-".
                    Assert.Equal("0", Send(service, 136 /* delProc */, name, "-", "-"));
                    Assert.True(proc.WaitForExit(5000));
                    Assert.Null(service.Command);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void UnknownCodeDoesNothing()
        {
            var service = new TestService();
            var watch = Stopwatch.StartNew();
            service.Custom(140);
            // Touching the pipe would wait for its connect timeout.
            Assert.True(watch.ElapsedMilliseconds < 1000);
            Assert.Null(service.Command);
        }
    }
}
