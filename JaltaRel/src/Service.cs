// MELRAVEXService: carries out the network commands that the client's Sender signals and feeds through a pipe.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.ServiceProcess;
using VPNClient;

namespace JaltaRel
{
    class Service : ServiceBase
    {
        public Service()
        {
            ServiceName = "MELRAVEXService";
        }

        // Runs on a thread-pool thread; an exception escaping it would end the service, so the
        // client is left to time out and send the task again.
        protected override void OnCustomCommand(int command)
        {
            if (command < (int)CmdList.cmds.intfaceOff || command > (int)CmdList.cmds.delProc)
            {
                return;
            }
            try
            {
                using (var pipe = new NamedPipeClientStream(".", "MELRAVEXPipe_" + command, PipeDirection.InOut))
                {
                    pipe.Connect(5000);
                    var sr = new StreamReader(pipe);
                    var sw = new StreamWriter(pipe);
                    string[] p = { sr.ReadLine(), sr.ReadLine(), sr.ReadLine() };
                    sw.WriteLine(Execute((CmdList.cmds)command, p));
                    sw.Flush();
                }
            }
            catch (Exception)
            {
            }
        }

        private int Execute(CmdList.cmds cmd, string[] p)
        {
            switch (cmd)
            {
                case CmdList.cmds.intfaceOff:
                    return Run("netsh", $"interface set interface name=\"{p[0]}\" admin=disable");
                case CmdList.cmds.intfaceOn:
                    return Run("netsh", $"interface set interface name=\"{p[0]}\" admin=enable");
                case CmdList.cmds.addRoute:
                    return Run("route", $"add {p[0]} mask {p[1]} {p[2]}");
                case CmdList.cmds.delRoute:
                    return Run("route", "delete " + p[0]);
                case CmdList.cmds.delArp:
                    return Run("arp", "-d " + p[0]);
                case CmdList.cmds.crtSymlnk:
                    return Run("cmd", $"/c mklink \"{p[0]}\" \"{p[1]}\"");
                default:
                    foreach (Process proc in Process.GetProcessesByName(p[0]))
                    {
                        proc.Kill();
                    }
                    return 0;
            }
        }

        // Runs an external command without a window and answers its exit code.
        protected virtual int Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, CreateNoWindow = true };
            using (Process proc = Process.Start(info))
            {
                proc.WaitForExit();
                return proc.ExitCode;
            }
        }
    }
}
