// The installer that JaltaRel.exe --install / --uninstall runs to register or remove MELRAVEXService.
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
