/*
 * Builds the Sign In page and drives the whole session from one button. A click signs in through
 * the shared VPNCloudService and retries once with a typed access code when the reply asks for
 * two-factor authentication. On success it starts the count-down, Tailscale, the MQTT connection
 * and the device list, then writes the entered fields back to client.cfg. SignOut takes the same
 * pieces down and is reached from the button, from the end of the count-down and, through
 * MqttSignOut, from the MQTT side. MQTT messages arrive off the UI thread and are marshalled back
 * before they touch the device list.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VPNClient
{
    /// <summary>
    /// The Sign In page: server, group, user and password (prefilled from client.cfg) and one
    /// button that signs in or out. A sign-in starts the service period count-down, Tailscale, the
    /// MQTT link and the device list; a sign-out undoes all of it.
    /// </summary>
    public class TabSignIn : RoundTab
    {
        /// <summary>
        /// btnSignIn_Click, the MQTT disconnect handler and SignOut all read the session state from
        /// this instance through IsSignedIn.
        /// </summary>
        private VPNCloudService m_service = VPNCloudService.GetInstance();
        private VPNCloudMqttService m_mqttService = new VPNCloudMqttService();
        /// <summary>
        /// Reused for every sign-in and reset after each two-factor attempt, whether that attempt
        /// succeeds, fails or is cancelled, so no code carries over to the next click.
        /// </summary>
        private TwoFactorAuth m_twoFA = new TwoFactorAuth("", false, false);
        /// <summary>
        /// Null while signed out; OnSignedIn creates a new timer for each session and SignOut stops
        /// and drops it.
        /// </summary>
        private CountDownTimer m_timer;

        private TextBox txtServer;
        private TextBox txtGroup;
        private TextBox txtUser;
        private TextBox txtPassword;
        private Button btnSignIn;

        public TabSignIn()
        {
            RoundPanel pnlSignIn = new RoundPanel { BackColor = SystemColors.ControlLightLight, Location = new Point(14, 14), Size = new Size(732, 412) };
            string[] names = { "Server", "Group", "User", "Password" };
            TextBox[] boxes = new TextBox[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                pnlSignIn.Controls.Add(new Label { Text = names[i], Location = new Point(180, 93 + i * 45), AutoSize = true });
                // Rows are 45 pixels apart and each box sits 3 pixels above its label, so for
                // Password (i = 3) the label is at y 228 and the box at y 225. Name becomes "txt"
                // plus the label, giving txtServer, txtGroup, txtUser and txtPassword.
                boxes[i] = new TextBox { Name = "txt" + names[i], Location = new Point(300, 90 + i * 45), Size = new Size(250, 24) };
                pnlSignIn.Controls.Add(boxes[i]);
            }
            txtServer = boxes[0];
            txtGroup = boxes[1];
            txtUser = boxes[2];
            txtPassword = boxes[3];
            txtPassword.UseSystemPasswordChar = true;
            // The name btnSignInOut keeps this button apart from the main window's tab button; its
            // caption tells which action the next click takes.
            btnSignIn = new Button { Name = "btnSignInOut", Text = "Sign In", BackColor = Color.CadetBlue, ForeColor = Color.White, Location = new Point(300, 280), Size = new Size(120, 33) };
            btnSignIn.Click += btnSignIn_Click;
            pnlSignIn.Controls.Add(btnSignIn);
            Controls.Add(pnlSignIn);

            // Prefills the boxes from the loaded client.cfg. The password is blank here whenever
            // OnSignedIn saved it with save_pwd off.
            ClientConfig cfg = ConfigLoader.GetInstance().GetConfig();
            txtServer.Text = cfg.server;
            txtGroup.Text = cfg.group;
            txtUser.Text = cfg.uid;
            txtPassword.Text = cfg.pwd;

            // MQTT events come on the link's own thread; the device list is changed on the UI thread.
            m_mqttService.OnVPNCloudMqttServiceMessageReceived += (s, payload) => BeginInvoke(new MethodInvoker(() =>
            {
                TabDeviceList.GetInstance().MqttActionHandler(payload);
                // Every message goes to both MqttActionHandler overloads, in this order; only the
                // second one is given this tab.
                TabDeviceList.GetInstance().MqttActionHandler(payload, this);
            }));
            m_mqttService.OnVPNCloudMqttServiceConnected += (s, msg) => m_mqttService.SetMQTTConn(1);
            m_mqttService.OnVPNCloudMqttServiceDisconnected += (s, msg) =>
            {
                m_mqttService.SetMQTTConn(2);
                // After a sign-out a dropped link leaves the status bar as SignOut set it; only a
                // live session shows the change.
                if (m_service.IsSignedIn())
                    MainForm.GetInstance().SetSignedInStatusBar(2);
            };
        }

        private void btnSignIn_Click(object sender, EventArgs e)
        {
            // The same button signs out while a session is active, and that click makes no sign-in
            // call.
            if (m_service.IsSignedIn())
            {
                SignOut();
                return;
            }
            // The first attempt sends an empty access code; only a reply with two_factor_auth set
            // leads to a second attempt with the typed code.
            ActivationResponse ret = m_service.SignIn(txtServer.Text, txtGroup.Text, txtUser.Text, txtPassword.Text, "");
            if (ret != null && !ret.error && ret.two_factor_auth)
            {
                m_twoFA.TwoFA_status = true;
                if (!AskAccessCode(ret.expire_access_code))
                {
                    m_twoFA.ResetTwoFA();
                    // Cancelling the code dialog ends the click quietly, with no popup and no
                    // sign-in.
                    return;
                }
                // The reply to this second call replaces the first, so a wrong code falls into the
                // error branch below and shows the text for its errorCode.
                ret = m_service.SignIn(txtServer.Text, txtGroup.Text, txtUser.Text, txtPassword.Text, m_twoFA.TwoFA_access_code);
                m_twoFA.ResetTwoFA();
            }
            // Null means no reply at all. An answered error shows the local text for its errorCode
            // when ErrorCode knows that code, and the server's own message otherwise.
            if (ret == null)
            {
                m_service.ShowPopup("Sign In", "Unable to reach the MRC server " + txtServer.Text + ".");
            }
            else if (ret.error)
            {
                m_service.ShowPopup("Sign In", ErrorCode.TextDictionary.TryGetValue(ret.errorCode, out string text) ? text : ret.message);
            }
            else
            {
                OnSignedIn(ret);
            }
        }

        /// <summary>
        /// Asks for the e-mailed code in the six boxes of YoyoForm; false when the dialog is not
        /// closed with OK.
        /// </summary>
        private bool AskAccessCode(string expire)
        {
            YoyoForm form = YoyoForm.GetInstance();
            // YoyoForm is one shared dialog, so its boxes are cleared first; otherwise the digits
            // of the last attempt would be sent again on OK.
            foreach (TextBox box in form.textBox)
            {
                box.Text = "";
            }
            form.ExpireStatus = expire;
            form.ShowDialog(this);
            if (form.InputResult != InputBoxResult.OK)
                return false;
            // The six boxes are joined in order, so "4","0","2","9","1","7" give "402917".
            m_twoFA.TwoFA_access_code = string.Concat(form.textBox.Select(box => box.Text));
            m_twoFA.TwoFA_submit_status = true;
            return true;
        }

        private void OnSignedIn(ActivationResponse ret)
        {
            MainForm main = MainForm.GetInstance();
            main.SetSignedInStatusBar(1);
            main.SetVirtualIP(ret.ip);
            // diffTime from the reply, converted to a double, seeds the count-down, whose ticks
            // come back through CountDownTimer_OnTimechanged.
            m_timer = new CountDownTimer(Convert.ToDouble(ret.diffTime));
            m_timer.OnTimechanged += CountDownTimer_OnTimechanged;
            m_timer.StartCountDownTimer();

            m_service.ConnectTailscale();
            MqttConfigs configs = m_mqttService.CreateMqttConfigs(txtServer.Text, ret.groupUuid, ret.uuid, ret.mqttServer, ret.mqtt_password, ret.ssl_cacrt);
            // The configs are built on this thread from the reply's broker, password and CA
            // fields. The connect itself runs on the thread pool, so the click handler does not
            // wait for the TCP and TLS handshake.
            Task.Run(() => m_mqttService.ConnectM2MQTTServer(configs));

            TabDeviceList.GetInstance().InitSetupDeviceList();
            main.doMainFormbtnTabDeviceList_Click();
            btnSignIn.Text = "Sign Out";

            ClientConfig cfg = ConfigLoader.GetInstance().GetConfig();
            cfg.server = txtServer.Text;
            cfg.group = txtGroup.Text;
            cfg.uid = txtUser.Text;
            // The password is kept only when save_pwd is set; otherwise the saved value is
            // emptied, even if an earlier sign-in stored one.
            cfg.pwd = cfg.save_pwd ? txtPassword.Text : "";
            ConfigLoader.GetInstance().SaveConfig(cfg);
        }

        private void CountDownTimer_OnTimechanged(object sender, string remain)
        {
            MainForm.GetInstance().SetServiceAvailableTime(remain);
            // "" is the count-down's end: the service period is over.
            if (remain == "")
            {
                SignOut();
                m_service.ShowPopup("Sign In", ErrorCode.TextDictionary[ErrorCode.EXPIRED_LICENSE]);
            }
        }

        public void SignOut()
        {
            // m_timer is null after any sign-out, so a repeated SignOut skips this block, and a
            // stopped timer cannot trigger a second sign-out.
            if (m_timer != null)
            {
                m_timer.StopCountDownTimer();
                m_timer = null;
            }
            // The service sign-out runs before the MQTT reset, so any disconnect event the reset
            // raises comes after it.
            m_service.SignOut();
            m_mqttService.ResetMqttClient();
            MainForm main = MainForm.GetInstance();
            main.SetSignedInStatusBar(0);
            main.SetVirtualIP("");
            main.SetServiceAvailableTime("");
            main.SetL2L3BroadMulticastStatusBar(false);
            main.doMainFormbtnTabSignIn_Click();
            btnSignIn.Text = "Sign In";
        }

        /// <summary>
        /// Sign-out asked by the server over MQTT; may come from any thread.
        /// </summary>
        public void MqttSignOut()
        {
            this.InvokeIfrequired(SignOut);
        }
    }
}
