using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using VPNClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VPNClient.Tests
{
    /// <summary>
    /// Runs the client's MainForm on its own UI thread, as Program.Main does, with a client.cfg
    /// that points at the MRC server stand-in that test.sh starts (MRC_SERVER).
    /// </summary>
    static class Gui
    {
        public static readonly string State = Environment.GetEnvironmentVariable("MRC_STATE") ?? "/tmp/mrc-stubs";
        public static readonly string MqttPort = Environment.GetEnvironmentVariable("MQTT_PORT") ?? "8883";
        public static readonly VPNCloudService Service = VPNCloudService.GetInstance();
        // Started by the first test that needs the window, so MqttTests run without it.
        static readonly Lazy<MainForm> main = new Lazy<MainForm>(Show);
        public static MainForm Main => main.Value;

        static MainForm Show()
        {
            File.WriteAllText("client.cfg", JsonConvert.SerializeObject(new { server = Environment.GetEnvironmentVariable("MRC_SERVER") ?? "127.0.0.1:8080", group = "demo", uid = "alice", pwd = "alice123", save_pwd = true, start_as_service = true }));
            ManualResetEventSlim shown = new ManualResetEventSlim();
            MainForm form = null;
            // The UI thread must not touch Main while this runs.
            Thread ui = new Thread(() =>
            {
                form = MainForm.GetInstance();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.Wait(60000), "main window not shown");
            return form;
        }

        public static T Get<T>(Func<T> f) => (T)Main.Invoke(f);

        public static void Do(Action a) => Main.Invoke(a);

        // For actions that open a modal box: queued, not waited for.
        public static void Start(Action a) => Main.BeginInvoke(a);

        public static T Find<T>(string name) where T : Control => Get(() => (T)Main.Controls.Find(name, true).Single());

        public static void Click(string name) => Start(() => Find<Button>(name).PerformClick());

        public static void Until(Func<bool> done, string what, int ms = 20000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!Get(done))
            {
                Assert.True(watch.ElapsedMilliseconds < ms, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        public static T WaitForm<T>(Func<Form, bool> match, int ms = 20000) where T : Form
        {
            T form = null;
            Until(() => (form = Application.OpenForms.Cast<Form>().OfType<T>().FirstOrDefault(f => match(f))) != null, typeof(T).Name);
            return form;
        }

        /// <summary>
        /// Waits for the next message box, closes it and gives "title: text".
        /// </summary>
        public static string Popup()
        {
            Form box = WaitForm<Form>(f => f.GetType().Name == "MessageBoxForm");
            return Get(() =>
            {
                string text = box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
                return text;
            });
        }

        public static TabDeviceList DeviceList => TabDeviceList.GetInstance();

        public static void SignIn(string user, string pwd)
        {
            Do(() =>
            {
                Find<TextBox>("txtUser").Text = user;
                Find<TextBox>("txtPassword").Text = pwd;
            });
            Click("btnSignInOut");
        }

        public static void SignInAlice()
        {
            SignIn("alice", "alice123");
            Until(() => Service.IsSignedIn() && Service.GetDeviceList() != null, "sign-in");
            WaitMqtt();
        }

        // A sign-in subscribes 5 s after its MQTT connect; a sign-out before that would leave the
        // next sign-in's link subscribed twice.
        public static void WaitMqtt()
        {
            Until(() => VPNCloudMqttService.m_bMQTTConn == 1, "MQTT link");
            Thread.Sleep(500);
        }

        public static void SignOut()
        {
            if (Get(() => Service.IsSignedIn()))
            {
                // The Sign Out button is on the Sign In tab.
                Click("btnSignIn");
                Click("btnSignInOut");
            }
            Until(() => !Service.IsSignedIn(), "sign-out");
        }

        public static string Log() => File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Sender).Assembly.Location), "Logs", "bgsrv_logs.txt"));

        public static int Run(string file, string args, string input = null)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = input != null }))
            {
                if (input != null)
                {
                    p.StandardInput.Write(input);
                    p.StandardInput.Close();
                }
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
