/*
 * Serves as the entry point of a Windows service: run interactively, it registers or unregisters
 * the executable as a service, otherwise it hands control to Service through ServiceBase.Run.
 * Registration first creates a Logs folder beside the executable, and unregistration then deletes
 * the log file. Any unhandled exception is appended to that log file with a timestamp.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Configuration.Install;

namespace JaltaRel
{
    static class Program
    {
        // logs path
        private static string logPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Logs";
        private static string logFile = logPath + "\\logs.txt";
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            if (Environment.UserInteractive)
            {
                // Arguments are joined with no separator, so only a lone exact flag matches;
                // "--install" "x" becomes "--installx", falls to default and does nothing.
                string parameter = string.Concat(args);
                switch (parameter)
                {
                    case "--install":
                        {
                            SetupDir();
                            // The result of SetupDir is ignored, so registration goes ahead even
                            // if the folder could not be created.
                            ManagedInstallerClass.InstallHelper(new string[] { Assembly.GetExecutingAssembly().Location });
                            break;
                        }
                    case "--uninstall":
                        {
                            ManagedInstallerClass.InstallHelper(new string[] { "/u", Assembly.GetExecutingAssembly().Location });
                            // Only logs.txt is removed; the Logs folder stays.
                            CleanUp();
                            break;
                        }
                    default:
                        break;
                }
            }
            else
            {
                ServiceBase.Run(new Service());
            }
        }

        private static bool SetupDir()
        {
            if (!Directory.Exists(logPath))
            {
                try
                {
                    Directory.CreateDirectory(logPath);
                }
                catch (Exception e)
                {
                    // Error.txt is resolved against the current working directory, not the log
                    // folder.
                    File.AppendAllText("Error.txt", "Set-up dir failed. Error message: " + e.Message + "\n");
                    return false;
                }
            }
            return true;
        }

        private static void CleanUp()
        {
            if(File.Exists(logFile))
            {
                File.Delete(logFile);
            }
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // log the exception
            Exception exception = (Exception)e.ExceptionObject;
            // The inner message is appended with no separator, so "Outer" and "Inner" give
            // "OuterInner".
            string msg = exception.Message + (exception.InnerException != null ? exception.InnerException.Message : string.Empty);
            bool isCreated = SetupDir();
            if(isCreated)
            {
                File.AppendAllText(logFile, "[" + DateTime.Now.ToString() + "] Message:" + msg + "\n");
            }       

        }

    }
}
