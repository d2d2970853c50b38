// Stands in for the installer that registers MELRAVEXService (JaltaRel.exe --install / --uninstall).
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace JaltaRel
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "MELRAVEXService", StartType = ServiceStartMode.Automatic });
        }
    }
}
