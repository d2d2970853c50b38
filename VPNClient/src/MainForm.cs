/*
 * Main window of the client, kept as a single instance built by a static field and reached through
 * GetInstance. Other code drives its status strip through the Set methods, which either light a
 * label or hide it, and switches pages by index through SetTabIndex, which keeps the tab control
 * and the menu button highlight in step. On closing, the form takes down the VPN, MQTT and
 * Tailscale links in a fixed order. On application exit it also clears device routes and shuts
 * down the service worker while a virtual IP is set.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using Timer = System.Windows.Forms.Timer;
using System.Security.Cryptography;
using MRC_Client;
using System.Reflection.Emit;
using System.ServiceProcess;
using uPLibrary.Networking.M2Mqtt;

namespace VPNClient
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Page indices of tabCtrl; each is also the slot of its menu button in m_tabBtn, so both
        /// numberings must stay in step.
        /// </summary>
        private const int TAB_SIGNIN = 0;
        private const int TAB_DEVICELIST = 1;
        private const int TAB_OPTION = 2;
        private const int TAB_USAGE = 3;
        /// <summary>
        /// Only sizes m_tabBtn; the constructor fills slots 0 to 3 and the rest stay null.
        /// </summary>
        private const int TAB_END = 7;

        /// <summary>
        /// Built on first use of the MainForm type, so InitializeComponent and the constructor's
        /// config and service calls run at that moment.
        /// </summary>
        private static MainForm m_instance = new MainForm();
        private VPNCloudService m_service = VPNCloudService.GetInstance();

        private VPNCloudMqttService m_mqttservice = new VPNCloudMqttService();
        private uPLibrary.Networking.M2Mqtt.MqttClient MQTTClient = null;
        private Button[] m_tabBtn = new Button[TAB_END];

        /// <summary>
        /// Wraps a NetworkInterface so a list control shows it by its Name through ToString, while
        /// getNic still returns the interface itself.
        /// </summary>
        private class InterfaceItem
        {
            private NetworkInterface nic;

            public InterfaceItem(NetworkInterface nic)
            {
                this.nic = nic;
            }

            public NetworkInterface getNic()
            {
                return nic;
            }

            public override string ToString()
            {
                return nic.Name;
            }
        }

        private MainForm()
        {
            InitializeComponent();


            // Ties the shutdown cleanup in OnApplicationExit to the application rather than to
            // this form's own closing.
            Application.ApplicationExit += new EventHandler(this.OnApplicationExit);


            m_tabBtn[TAB_SIGNIN] = btnSignIn;
            m_tabBtn[TAB_DEVICELIST] = btnDeviceList;
            m_tabBtn[TAB_OPTION] = btnOption;
            m_tabBtn[TAB_USAGE] = btnUsage;


            // Starts on the sign-in page and gives its button the same highlight color that
            // SetTabIndex moves, so the first switch resets it to CadetBlue like the others.
            tabCtrl.SelectedIndex = TAB_SIGNIN;
            m_tabBtn[TAB_SIGNIN].BackColor = ColorTranslator.FromHtml("#5BC0DE");
            m_tabBtn[TAB_SIGNIN].ForeColor = Color.White;

            ConfigLoader scfg = ConfigLoader.GetInstance();
            ClientConfig cfg = scfg.GetConfig();
            // The service-mode label lights only when the loaded config sets start_as_service;
            // otherwise it keeps the Designer's hidden look.
            if (cfg.start_as_service)
            {
                SetServiceMode(true);
            }


            m_service.CheckAndRegisterJaltaRel();

        }

        public static MainForm GetInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it re-invokes itself through Invoke and
        /// blocks until the UI thread has run it. Any status other than 1 or 2 hides the label,
        /// since a ForeColor equal to its BackColor makes the text invisible.
        /// </summary>
        public void SetSignedInStatusBar(int status)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<int>(SetSignedInStatusBar), status);

            }
            else
            {
                // 1登入
                if (status == 1)
                {
                    lbStatusSignedIn.BackColor = Color.LightGreen;
                    lbStatusSignedIn.ForeColor = Color.Black;

                }
                // 2掉線
                else if (status == 2)
                {
                    lbStatusSignedIn.BackColor = Color.Red;
                    lbStatusSignedIn.ForeColor = Color.Black;
                }
                //0是剛開啟
                else
                {
                    lbStatusSignedIn.BackColor = SystemColors.Control;
                    lbStatusSignedIn.ForeColor = SystemColors.Control;
                }
            }
        }

        /// <summary>
        /// Uses the same show and hide scheme as SetSignedInStatusBar but has no Invoke step, so it
        /// expects to be called on the UI thread; SetServiceMode below works the same way.
        /// </summary>
        public void SetL2L3BroadMulticastStatusBar(bool status)
        {
            if (status)
            {
                lbStatusL2L3BroadcastMulticast.BackColor = Color.LightGreen;
                lbStatusL2L3BroadcastMulticast.ForeColor = Color.Black;
            }
            else
            {
                lbStatusL2L3BroadcastMulticast.BackColor = SystemColors.Control;
                lbStatusL2L3BroadcastMulticast.ForeColor = SystemColors.Control;
            }
        }

        public void SetServiceMode(bool mode)
        {
            if (mode)
            {
                lbStatusServiceMode.BackColor = Color.LightGreen;
                lbStatusServiceMode.ForeColor = Color.Black;
            }
            else
            {
                lbStatusServiceMode.BackColor = SystemColors.Control;
                lbStatusServiceMode.ForeColor = SystemColors.Control;
            }
        }
        public void SetProxyEnable(bool proxy_enable)
        {
            if (proxy_enable)
            {
            }
            else
            {
            }
        }
        public void SetVirtualIP(string ip)
        {
            lbStatusVirtualIP.Text = ip;
        }

        public void SetServiceAvailableTime(string service_avatime)
        {
            lbStatusAvaTime.Text = service_avatime;
        }

        /// <summary>
        /// Runs on the UI thread through InvokeIfrequired and does nothing when index is already
        /// selected. For example, going from sign-in (0) to option (2) turns m_tabBtn[0] back to
        /// CadetBlue and m_tabBtn[2] to #5BC0DE. Both the new index and the page selected before it
        /// need a filled m_tabBtn slot.
        /// </summary>
        public void SetTabIndex(int index)
        {
            tabCtrl.InvokeIfrequired(() =>
            {
                if (index != tabCtrl.SelectedIndex)
                {
                    int prev_index = tabCtrl.SelectedIndex;

                    tabCtrl.SelectedIndex = index;

                    m_tabBtn[prev_index].BackColor = Color.CadetBlue;
                    m_tabBtn[prev_index].ForeColor = Color.White;


                    m_tabBtn[index].BackColor = ColorTranslator.FromHtml("#5BC0DE");
                    m_tabBtn[index].ForeColor = Color.White;



                }
            });
        }


        private void aboutSELMERIAPnPVPNCloudClientAToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            new AboutBox().ShowDialog();
        }

        public void ReloadInterface()
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

        }

        private void treeClient_Click(object sender, EventArgs e)
        {

        }

        private void ckbInterface_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void btnTabSignIn_Click(object sender, EventArgs e)
        {
            SetTabIndex(TAB_SIGNIN);
        }
        private void btnTabDeviceList_Click(object sender, EventArgs e)
        {
            SetTabIndex(TAB_DEVICELIST);
        }

        /// <summary>
        /// Lets other classes switch pages as if the menu button were clicked; the handlers never
        /// read the null sender and args.
        /// </summary>
        public void doMainFormbtnTabDeviceList_Click()
        {
            btnTabDeviceList_Click(null, null);
        }

        public void doMainFormbtnTabSignIn_Click()
        {
            btnTabSignIn_Click(null, null);
        }
        private void btnTabOption_Click(object sender, EventArgs e)
        {
            SetTabIndex(TAB_OPTION);
        }

        private void btnTabUsage_Click(object sender, EventArgs e)
        {
            SetTabIndex(TAB_USAGE);
        }

        /// <summary>
        /// Closes links in a set order: SetMQTTConn(2) comes before the MQTT client is fetched, the
        /// VPN goes down before MQTT disconnects, and Tailscale is last.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_service.ClearConnectedClientList();

            m_mqttservice.SetMQTTConn(2);

            MQTTClient = VPNCloudMqttService.GetMqttClient();


            m_service.DisconnectVPN();


            //MQTT如果還是conn 就斷線
            if (MQTTClient != null)
            {
                if (MQTTClient.IsConnected == true)
                {
                    MQTTClient.Disconnect();
                }
            }

            m_service.DisconnectTailscale();

            // Waits 500 ms on the UI thread before checking Tailscale's state; the kill runs only
            // when that check reports it as no longer connected.
            Thread.Sleep(500);
            if (!m_service.IsTailscaleConn())
            {
                m_service.KillTailscale();
            }
        }





        //檢查路徑是否同一個
        private bool CheckSameDir(Process process)
        {




            // Both directory strings are compared with Equals, which is ordinal and
            // case-sensitive, so a path that differs only in letter case counts as a different
            // directory.
            String currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            String exePath = System.IO.Path.GetDirectoryName(process.MainModule.FileName);



            if (exePath.Equals(currentPath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void Openvpn_Kill()
        {            
            // Each of these three helpers queues a delProc task on the service sender, with the
            // process name as its only argument.
            String[] arg1 = { "openvpn" };

            m_service.sender.SetTask((int)CmdList.cmds.delProc, arg1);

        }

        private void V2ray_Kill()
        {          
            String[] arg1 = { "v2ray" };

            m_service.sender.SetTask((int)CmdList.cmds.delProc, arg1);
        }

        private void Ssh_kill()
        {
            String[] arg1 = { "ssh" };

            m_service.sender.SetTask((int)CmdList.cmds.delProc, arg1);
        }



        private void OnApplicationExit(object sender, EventArgs e)
        {

            // Cleanup runs only when GetClientVirtualIP returns a non-empty address.
            if (m_service.GetClientVirtualIP() != "")
            {
                // An InvalidOperationException reaches the user as a missing-service warning that
                // includes its message; any other exception is only written to the console.
                try
                {
                    m_service.ClearDeviceRoute();
                    // Routes are cleared first, then shutDown is queued with no arguments, and
                    // waitWorker is called before exit goes on.
                    m_service.sender.SetTask((int)CmdList.cmds.shutDown, null);
                    m_service.sender.waitWorker();
                }
                catch (InvalidOperationException ex)
                {
                    MessageBox.Show("Can't find MRC service on this computer. Please check the installation state of the service. Inner exception: " + ex.Message, "MRC Service error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (Exception ex2)
                {
                    Console.WriteLine(ex2.Message);
                }

            }

            // This repeats the FormClosing sequence for a Tailscale still connected, for example
            // when that handler did not run.
            if (m_service.IsTailscaleConn())
            {
                m_service.DisconnectTailscale();

                Thread.Sleep(500);
                if (!m_service.IsTailscaleConn())
                {
                    m_service.KillTailscale();
                }
            }


        }
    }
}
