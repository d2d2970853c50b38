/*
 * Runs end-to-end xUnit tests that drive the running client's window through the members
 * statically imported from Gui. The servers it talks to (MRC server, MQTT broker, Tailscale and
 * OpenVPN) are started outside this class. Each test signs in, acts through controls, through
 * protected or private methods called by reflection, or through messages sent with mosquitto_pub.
 * It then reads the outcome back from controls, the service, processes and files. xUnit builds a
 * new ClientTests for every test and disposes it afterwards, so each test starts by checking that
 * the main window exists and ends with a sign-out.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using MRC_Client;
using Newtonsoft.Json;
using Xunit;
using static VPNClient.Tests.Gui;

namespace VPNClient.Tests
{
    /// <summary>
    /// What the client does, driven through its own window against the stand-ins that test.sh starts.
    /// </summary>
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// The MQTT test publishes on "/group/" plus this value, so it has to be the group that the
        /// signed-in account's client listens on.
        /// </summary>
        const string GroupUuid = "9f1c2d3e-0000-4000-8000-000000000001";
        /// <summary>
        /// Ids of the six gateways in the list's order, from G1 Factory-PLC to G6 Lab-Gateway, as
        /// the device list, tunnel and selector tests show.
        /// </summary>
        const string G1 = "a0000000-0000-4000-8000-000000000001", G2 = "a0000000-0000-4000-8000-000000000002",
            G3 = "a0000000-0000-4000-8000-000000000003", G4 = "a0000000-0000-4000-8000-000000000004",
            G5 = "a0000000-0000-4000-8000-000000000005", G6 = "a0000000-0000-4000-8000-000000000006";
        /// <summary>
        /// CA file passed to mosquitto_pub so it can verify the broker's TLS certificate.
        /// </summary>
        static readonly string Ca = Path.Combine(State, "ca.pem");

        public ClientTests()
        {
            Assert.NotNull(Main);
        }

        public void Dispose()
        {
            // Signing out after every test keeps one test's session from carrying into the next.
            SignOut();
        }

        static TreeListView Tree => Find<TreeListView>("treeListViewDevice");

        /// <summary>
        /// Each row's Tag is its model, so the rows map straight back to DeviceTreeNode objects in
        /// display order.
        /// </summary>
        static DeviceTreeNode[] Rows() => Get(() => Tree.Items.Cast<ListViewItem>().Select(i => (DeviceTreeNode)i.Tag).ToArray());

        /// <summary>
        /// Searches the gateways first and then every gateway's devices, taking the first node with
        /// that uuid; an unknown uuid makes First throw.
        /// </summary>
        static DeviceTreeNode Node(string uuid) => Get(() => Service.GetDeviceList().Concat(Service.GetDeviceList().SelectMany(n => n.devices)).First(n => n.uuid == uuid));

        static bool Connected(string uuid) => Node(uuid).connected;

        static int OpenOnServer() => Get(() => Service.GetDeviceGroup().currentConnected);

        /// <summary>
        /// A mouse click in the given column of the row that shows the model, as the list gets it.
        /// </summary>
        static void ClickCell(object model, int column, int dx = -1)
        {
            Start(() =>
            {
                TreeListView tree = Tree;
                Rectangle row = tree.Items.Cast<ListViewItem>().First(i => i.Tag == model).Bounds;
                // Summing the widths of the columns to the left gives the cell's left edge. With
                // widths 200 and 100, column 2 starts at row.X + 300, and without dx the click
                // lands in its middle.
                int left = row.X + tree.Columns.Cast<ColumnHeader>().Take(column).Sum(c => c.Width);
                // A dx of 5 in column 0 falls inside the first 16 pixels that the list keeps for a
                // top-level row's expander, so that click toggles expansion instead of raising
                // CellClick.
                int x = dx >= 0 ? left + dx : left + tree.Columns[column].Width / 2;
                // OnMouseClick is protected and is called by reflection; virtual dispatch still
                // runs the list's own override with its hit test and events.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, row.Y + row.Height / 2, 0) });
            });
        }

        /// <summary>
        /// Column 2 is the one whose click opens or closes a node's tunnel in these tests.
        /// </summary>
        static void Tunnel(string uuid) => ClickCell(Node(uuid), 2);

        static void FileDialog(string path)
        {
            Form dialog = WaitForm<Form>(f => f.GetType().Name == "DialogForm");
            // Mono's file dialog can deadlock when it closes while still filling its file view.
            Thread.Sleep(3000);
            Do(() =>
            {
                // The file-name box is found as the combo box whose text ends in ".lst", and the
                // dialog's Save or Open button confirms it.
                dialog.Controls.OfType<ComboBox>().First(c => c.Text.EndsWith(".lst")).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
        }

        static void Publish(string topic, object message, Func<bool> done)
        {
            string json = JsonConvert.SerializeObject(message);
            Stopwatch watch = Stopwatch.StartNew();
            // done is checked before each publish, so nothing more is sent once the client shows
            // the result; the assert fails the test after 30 seconds.
            while (!Get(done))
            {
                // The client subscribes a few seconds after it connects: publish until it acts.
                Assert.True(watch.ElapsedMilliseconds < 30000, "no reaction to " + json);
                // -s makes mosquitto_pub send its whole standard input as one message; json is
                // handed to Run for that.
                Run("mosquitto_pub", $"--cafile {Ca} -h localhost -p {MqttPort} -t {topic} -s", json);
                Thread.Sleep(1500);
            }
        }

        [Fact]
        public void StartShowsTabsStatusBarAndAbout()
        {
            TabControl tabs = Find<TabControl>("tabCtrl");
            Click("btnDeviceList");
            // Selecting a tab button switches tabCtrl, paints the active button #5BC0DE and paints
            // the other CadetBlue; the asserts check both directions.
            Until(() => tabs.SelectedIndex == 1, "Device List tab");
            Assert.Equal(ColorTranslator.FromHtml("#5BC0DE"), Get(() => Find<Button>("btnDeviceList").BackColor));
            Assert.Equal(Color.CadetBlue, Get(() => Find<Button>("btnSignIn").BackColor));
            Click("btnSignIn");
            Until(() => tabs.SelectedIndex == 0, "Sign In tab");
            Assert.Equal(Color.CadetBlue, Get(() => Find<Button>("btnDeviceList").BackColor));
            Assert.Equal(Color.LightGreen, Get(() => Find<Label>("lbStatusServiceMode").BackColor));
            Assert.Contains("1.0.0", Get(() => Main.Text));

            // The first entry of the main window's context menu opens the About box.
            Start(() => Main.ContextMenuStrip.Items[0].PerformClick());
            AboutBox about = WaitForm<AboutBox>(f => true);
            // Holds only when VERSION_DESCRIPTION adds nothing to the label.
            Assert.Equal("Version " + ConfigurationManager.AppSettings["VERSION"], Get(() => about.Controls.Find("labelVersion", false)[0].Text));
            Do(() => about.Close());
        }

        [Fact]
        public void SignInStartsEverythingAndSignOutUndoesIt()
        {
            SignInAlice();
            Assert.Equal(Color.LightGreen, Get(() => Find<Label>("lbStatusSignedIn").BackColor));
            Assert.Equal("10.8.0.101", Get(() => Find<Label>("lbStatusVirtualIP").Text));
            string remain = Get(() => Find<Label>("lbStatusAvaTime").Text);
            // Two different non-empty readings show that the count-down ticks.
            Until(() => Find<Label>("lbStatusAvaTime").Text != remain && Find<Label>("lbStatusAvaTime").Text != "", "count-down");
            Assert.Equal(1, Get(() => Find<TabControl>("tabCtrl").SelectedIndex));
            // Six rows are the gateways alone, none expanded yet.
            Assert.Equal(6, Rows().Length);
            // tailscale status exits 0 while signed in and 1 after sign-out, as the two checks
            // expect.
            Assert.Equal(0, Run("tailscale", "status"));
            Assert.True(VPNCloudMqttService.GetMqttClient().IsConnected);
            // The typed password is kept in client.cfg, so this setup runs with save_pwd on.
            Assert.Equal("alice123", JsonConvert.DeserializeObject<ClientConfig>(File.ReadAllText("client.cfg")).pwd);

            // btnSignIn is the main window's tab button, and btnSignInOut is the page's own
            // button, which now signs out.
            Click("btnSignIn");
            Click("btnSignInOut");
            Until(() => !Service.IsSignedIn() && Find<TabControl>("tabCtrl").SelectedIndex == 0, "sign-out");
            Assert.Equal("", Get(() => Find<Label>("lbStatusVirtualIP").Text));
            Assert.Equal(SystemColors.Control, Get(() => Find<Label>("lbStatusSignedIn").BackColor));
            Assert.Null(VPNCloudMqttService.GetMqttClient());
            Assert.Equal(1, Run("tailscale", "status"));
        }

        [Fact]
        public void RefusedSignInShowsTheServersReason()
        {
            SignIn("alice", "wrong");
            // A wrong password shows the server's reason, while the expired account shows the
            // client's own EXPIRED_LICENSE text.
            Assert.Equal("Sign In: Incorrect user name or password.", Popup());
            SignIn("carol", "carol123");
            Assert.Equal("Sign In: " + ErrorCode.TextDictionary[ErrorCode.EXPIRED_LICENSE], Popup());
            Assert.False(Get(() => Service.IsSignedIn()));
        }

        [Fact]
        public void TwoFactorAccountAsksForTheCode()
        {
            for (int attempt = 0; attempt < 2; attempt++)
            {
                SignIn("bob", "bob123");
                YoyoForm yoyo = WaitForm<YoyoForm>(f => f.Visible);
                // The code is read from the server log, and the last six-digit match is taken so
                // the newest code is used.
                string code = Regex.Matches(File.ReadAllText(Path.Combine(State, "mrc_server.log")), @"verification code (\d{6})").Cast<Match>().Last().Groups[1].Value;
                // The first attempt changes the last digit, so it is surely wrong.
                if (attempt == 0)
                    code = code.Substring(0, 5) + (char)('0' + (code[5] - '0' + 1) % 10);
                Do(() =>
                {
                    for (int i = 0; i < 6; i++)
                        yoyo.textBox[i].Text = code[i].ToString();
                    ((Button)yoyo.AcceptButton).PerformClick();
                });
                if (attempt == 0)
                    Assert.Equal("Sign In: " + ErrorCode.TextDictionary[ErrorCode.CLIENT_MFA_VERIFY_FAIL], Popup());
            }
            // The second pass signs in again with the real code, which must end signed in as Bob.
            Until(() => Service.IsSignedIn() && Service.GetClientName() == "Bob", "two-factor sign-in");
            WaitMqtt();
        }

        [Fact]
        public void DeviceListShowsGatewaysDevicesAndFilter()
        {
            SignInAlice();
            Assert.Equal(new[] { "Factory-PLC", "Warehouse-Cam", "Pump-Station", "Boiler-Room", "Office-Router", "Lab-Gateway" }, Rows().Select(n => n.name));
            ClickCell(Node(G1), 0, 5);
            // Nine rows are the six gateways plus Factory-PLC's three devices, which follow it
            // directly, hence Skip(1).Take(3).
            Until(() => Rows().Length == 9, "gateway expanded");
            Assert.Equal(new[] { "PLC-1", "HMI", "Sensor-Bus" }, Rows().Skip(1).Take(3).Select(n => n.name));
            Do(() => Find<TextBox>("txtFilter").Text = "Boiler");
            Assert.Equal(new[] { "Boiler-Room" }, Rows().Select(n => n.name));
            Do(() => Find<TextBox>("txtFilter").Text = "");
            // After the filter is cleared, only the six gateway rows are back, so G1's devices no
            // longer show.
            Assert.Equal(6, Rows().Length);
        }

        [Fact]
        public void TunnelClicksOpenAndCloseGatewaysAndDevices()
        {
            SignInAlice();
            Tunnel(G1);
            Until(() => Connected(G1), "gateway open");
            // The server then counts exactly one open node.
            Assert.Equal(1, OpenOnServer());

            Tunnel(G3);
            // Pump-Station and Lab-Gateway refuse with a popup instead of opening.
            Assert.Equal("Tunnel Control: The Gateway \"Pump-Station\" has enabled Tunnel Control.\nPlease ensure that the correct USB is inserted or the digital input signal is set to 'on' before establishing a remote connection.", Popup());
            Tunnel(G6);
            Assert.StartsWith("Tunnel Control: Unable to open the tunnel because MRC Gateway has been disabled.", Popup());

            // A device of a closed gateway opens the gateway first, then routes to the device.
            ClickCell(Node(G2), 0, 5);
            // Eight rows are the six gateways plus Warehouse-Cam's two devices.
            Until(() => Rows().Length == 8, "gateway expanded");
            ClickCell(Node("d0000000-0000-4000-8000-000000000201"), 2);
            Until(() => Connected("d0000000-0000-4000-8000-000000000201") && Connected(G2), "device open");
            Assert.Contains("addRoute not sent: 192.168.12.50 255.255.255.255 10.8.0.101", Log());

            Tunnel(G4);
            Until(() => Connected(G4), "third gateway open");
            Tunnel(G5);
            // With G1, G2 and G4 open the node limit is reached, so G5 is refused and stays
            // closed.
            Assert.StartsWith("Tunnel Control: Unable to open the MRC Gateway tunnel because the maximum number of concurrently connected nodes", Popup());
            Assert.False(Connected(G5));

            Tunnel(G1);
            Until(() => !Connected(G1), "gateway closed");
            // Closing G1 leaves the server count at 2.
            Assert.Equal(2, OpenOnServer());
        }

        [Fact]
        public void SaveToDefaultIsRestoredAtTheNextSignIn()
        {
            SignInAlice();
            Tunnel(G1);
            Tunnel(G2);
            Until(() => Connected(G1) && Connected(G2), "gateways open");
            // The path is read before saving so that finally can delete the file even when an
            // assert fails; otherwise later sign-ins would restore these tunnels.
            string snapshot = Get(() => Service.GetSnapshotFilename());
            try
            {
                Click("btnSnapshot");
                Assert.Equal("Save as Default: Device List status has been saved as default.", Popup());
                Until(() => File.Exists(snapshot), "snapshot file");
                SignOut();
                SignInAlice();
                // A fresh sign-in reopens exactly the two saved gateways.
                Assert.True(Connected(G1) && Connected(G2) && !Connected(G4));
                Assert.Equal(2, OpenOnServer());
            }
            finally
            {
                File.Delete(snapshot);
            }
        }

        [Fact]
        public void SaveAsAndLoadRestoreTheListOfThisClientOnly()
        {
            SignInAlice();
            Tunnel(G1);
            Until(() => Connected(G1), "gateway open");
            // A fresh temporary name each run, with the .lst ending the dialog lookup needs.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lst");
            Click("btnSave");
            FileDialog(path);
            Until(() => File.Exists(path) && new FileInfo(path).Length > 0, "list file");
            Tunnel(G1);
            Until(() => !Connected(G1), "gateway closed");

            Click("btnLoad");
            FileDialog(path);
            // Only the one gateway that the list opens counts against the free nodes: no popup.
            Until(() => Connected(G1), "list loaded");
            Assert.Equal(1, OpenOnServer());
            Assert.False(Get(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm")));

            // Replacing the client id in the file makes the same list belong to another client,
            // which Load must refuse.
            File.WriteAllText(path, File.ReadAllText(path).Replace(Service.GetClientId(), "another-client"));
            Click("btnLoad");
            FileDialog(path);
            Assert.Equal("Load device list: The device list loads failed due to a different client. Please check the list file.", Popup());
            File.Delete(path);
        }

        [Fact]
        public void BroadcastSelectorStartsAndStopsOpenVPN()
        {
            SignInAlice();
            Tunnel(G1);
            Until(() => Connected(G1), "gateway open");
            ComboBox selector = Find<ComboBox>("cbxL2L3BroadMulticast");
            // OnDropDown is protected and is invoked by reflection; dropping the list down is what
            // fills it with None plus each open gateway.
            Do(() => typeof(ComboBox).GetMethod("OnDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(selector, new object[] { EventArgs.Empty }));
            Assert.Equal(new[] { "None", "Factory-PLC" }, Get(() => selector.Items.Cast<string>().ToArray()));
            Do(() => selector.SelectedIndex = 1);
            // Choosing a gateway starts exactly one openvpn process and turns the status label
            // green; choosing None ends the process.
            Until(() => Process.GetProcessesByName("openvpn").Length == 1 && Find<Label>("lbStatusL2L3BroadcastMulticast").BackColor == Color.LightGreen, "openvpn");
            Do(() => selector.SelectedIndex = 0);
            Until(() => Process.GetProcessesByName("openvpn").Length == 0, "openvpn ended");
            Assert.Equal(SystemColors.Control, Get(() => Find<Label>("lbStatusL2L3BroadcastMulticast").BackColor));
        }

        [Fact]
        public void MqttActionsChangeTheListAndSignOut()
        {
            SignInAlice();
            string topic = "/group/" + GroupUuid;
            // Each message is repeated until the client shows its effect, here G1 being disabled
            // and then enabled again.
            Publish(topic, new { error = false, msg = new { action = 6, gwUuid = G1, gwStatus = 3 } }, () => !Node(G1).enable);
            Assert.False(Node(G1).gateway.enable);
            Publish(topic, new { error = false, msg = new { action = 7, gwUuid = G1, gwStatus = 3 } }, () => Node(G1).enable);
            // The list is compared by reference, so the wait ends once any new list object is
            // installed.
            var list = Get(() => Service.GetDeviceList());
            // Lab-Gateway comes without a device list.
            Publish(topic, new { error = false, msg = new { action = 11 } }, () => Service.GetDeviceList() != list);
            Assert.Empty(Node(G6).devices);
            // A message on the client sub-topic must bring up a Logout popup and then a sign-out.
            Publish(topic + "/client", new { error = false, msg = new { action = 8 } }, () => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm"));
            Assert.StartsWith("Logout: ", Popup());
            Until(() => !Service.IsSignedIn(), "signed out by the server");
        }

        [Fact]
        public void ClosingTheWindowEndsVpnMqttAndTailscale()
        {
            SignInAlice();
            Tunnel(G1);
            Until(() => Connected(G1), "gateway open");
            Get(() => { Service.ConnectOVPN(G1, "Factory-PLC"); return 0; });
            Until(() => Process.GetProcessesByName("openvpn").Length == 1, "openvpn");

            // Calling the closing handler by reflection, with a UserClosing reason, runs its
            // clean-up while the window itself stays open.
            Do(() => typeof(MainForm).GetMethod("MainForm_FormClosing", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Main, new object[] { Main, new FormClosingEventArgs(CloseReason.UserClosing, false) }));
            Until(() => Process.GetProcessesByName("openvpn").Length == 0, "openvpn ended");
            // After this clean-up the MQTT client object is still there but disconnected, unlike
            // after a sign-out, where GetMqttClient returns null.
            Assert.False(VPNCloudMqttService.GetMqttClient().IsConnected);
            Assert.Equal(1, Run("tailscale", "status"));
            // Every node that was open on the server has been closed.
            Assert.Equal(0, OpenOnServer());
        }
    }
}
