using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace VPNClient
{
    /// <summary>
    /// The client's one link to the MRC server (HTTP + JSON at client.cfg's server), to the
    /// background service MELRAVEXService (through sender) and to the tunnel programs (Tailscale,
    /// OpenVPN). Built once; MainForm, TabSignIn and TabDeviceList share it.
    /// </summary>
    class VPNCloudService
    {
        private const string SERVICE_NAME = "MELRAVEXService";
        private const string ROUTE_MASK = "255.255.255.255";

        private static readonly VPNCloudService m_instance = new VPNCloudService();

        public Sender sender;

        private static readonly string m_appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private readonly HttpClient m_http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private string m_server;
        private ActivationResponse m_activation;
        private List<DeviceTreeNode> m_deviceList;
        private bool m_nodeIsFull;
        // Routes added for connected devices, by address, with the parameters they were added with.
        private readonly Dictionary<string, string[]> m_routes = new Dictionary<string, string[]>();
        private Process m_ovpn;

        private VPNCloudService()
        {
            sender = new Sender(this);
        }

        public static VPNCloudService GetInstance()
        {
            return m_instance;
        }

        #region MRC server

        private async Task<T> PostAsync<T>(string path, object body)
        {
            StringContent content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            HttpResponseMessage reply = await m_http.PostAsync(m_server + path, content).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(await reply.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Runs the call off the UI thread and waits for it; null when the server cannot be reached
        /// or answers something that is not JSON.
        /// </summary>
        private T Post<T>(string path, object body) where T : class
        {
            try
            {
                return Task.Run(() => PostAsync<T>(path, body)).Result;
            }
            catch (Exception ex)
            {
                WriteEventLogs("MRC server " + path + " failed: " + ex.GetBaseException().Message);
                return null;
            }
        }

        /// <summary>
        /// Signs in; code is the two-factor code of the second call ("" on the first). Only a reply
        /// without error and without a two-factor request signs the client in.
        /// </summary>
        public ActivationResponse SignIn(string server, string group, string uid, string pwd, string code)
        {
            m_server = (server.Contains("://") ? server : "http://" + server).TrimEnd('/');
            ActivationResponse ret = Post<ActivationResponse>("/api/client/signin", new { group, uid, pwd, code });
            if (ret != null && !ret.error && !ret.two_factor_auth)
            {
                m_activation = ret;
            }
            return ret;
        }

        /// <summary>
        /// Closes the client's gateways, the VPN, the routes and Tailscale, and forgets the sign-in
        /// and the device list.
        /// </summary>
        public void SignOut()
        {
            if (!IsSignedIn())
                return;
            Post<ActivationResponse>("/api/client/signout", new { clientUuid = GetClientId() });
            DisconnectVPN();
            try
            {
                ClearDeviceRoute();
            }
            catch (InvalidOperationException ex)
            {
                WriteEventLogs(ex.Message);
            }
            DisconnectTailscale();
            m_activation = null;
            m_deviceList = null;
        }

        public bool IsSignedIn()
        {
            return m_activation != null;
        }

        public string GetClientId()
        {
            return m_activation?.uuid ?? "";
        }

        public string GetClientName()
        {
            return m_activation?.name ?? "";
        }

        public string GetClientVirtualIP()
        {
            return m_activation?.ip ?? "";
        }

        /// <summary>
        /// The signed-in client's group with its gateways and devices; null on any failure.
        /// </summary>
        public DeviceGroup GetDeviceGroup()
        {
            DeviceGroup group = Post<DeviceGroup>("/api/client/group", new { clientUuid = GetClientId() });
            return (group == null || group.error) ? null : group;
        }

        public List<DeviceTreeNode> GetDeviceList()
        {
            return m_deviceList;
        }

        public void SetDeviceList(List<DeviceTreeNode> list)
        {
            m_deviceList = list;
        }

        public void InitConnectedClientList()
        {
            ClearConnectedClientList();
        }

        /// <summary>
        /// Leaves the client with no open gateway on the server.
        /// </summary>
        public void ClearConnectedClientList()
        {
            if (IsSignedIn())
                Post<ActivationResponse>("/api/client/clear", new { clientUuid = GetClientId() });
        }

        public ActivationResponse ConnectClientToGateway(string uuid)
        {
            ClientGatewayConfigs configs = new ClientGatewayConfigs { clientUuid = GetClientId(), client_name = GetClientName(), gatewayUuids = new[] { uuid } };
            return Task.Run(() => ConnectClientToGatewaysAsync(configs)).Result;
        }

        /// <summary>
        /// Asks the server to open the listed gateways; refusals come back with error set, the node
        /// limit as OUT_OF_NODE and Tunnel Control in falseTunnelUuids.
        /// </summary>
        public async Task<ActivationResponse> ConnectClientToGatewaysAsync(ClientGatewayConfigs configs)
        {
            ActivationResponse ret;
            try
            {
                ret = await PostAsync<ActivationResponse>("/api/client/connect", configs).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ret = new ActivationResponse { error = true, message = ex.GetBaseException().Message };
            }
            m_nodeIsFull = ret.errorCode == ErrorCode.OUT_OF_NODE;
            return ret;
        }

        public void DisConnectClientToGateway(string uuid)
        {
            Post<ActivationResponse>("/api/client/disconnect", new { clientUuid = GetClientId(), gatewayUuids = new[] { uuid } });
        }

        public bool GetConnectedNodeIsFull()
        {
            return m_nodeIsFull;
        }

        #endregion

        #region Routes through MELRAVEXService

        private bool IsServiceInstalled()
        {
            try
            {
                return ServiceController.GetServices().Any(s => s.ServiceName == SERVICE_NAME);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds MELRAVEXService and, when it is missing, registers it with JaltaRel.exe --install
        /// from this folder. A failure is logged and the start goes on.
        /// </summary>
        public void CheckAndRegisterJaltaRel()
        {
            if (IsServiceInstalled())
                return;
            try
            {
                WriteEventLogs(SERVICE_NAME + " not found, registering it.");
                using (Process p = Process.Start(new ProcessStartInfo(Path.Combine(m_appDir, "JaltaRel.exe"), "--install") { UseShellExecute = false, CreateNoWindow = true }))
                {
                    p.WaitForExit(30 * 1000);
                }
            }
            catch (Exception ex)
            {
                WriteEventLogs("Register " + SERVICE_NAME + " failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Queues a route command for the service; without the service nothing is queued, so the
        /// worker does not retry a task that nobody answers.
        /// </summary>
        private void SetRouteTask(CmdList.cmds cmd, string[] param)
        {
            if (IsServiceInstalled())
            {
                sender.SetTask((int)cmd, param);
            }
            else
            {
                WriteEventLogs($"{SERVICE_NAME} missing, {cmd} not sent: {string.Join(" ", param)}");
            }
        }

        // The device's virtual IP when it has one, else its local IP; null when neither is an address.
        private static string RouteAddress(DeviceTreeNode device)
        {
            string address = device.vip != "---" ? device.vip : device.ip;
            return IPAddress.TryParse(address ?? "", out _) ? address : null;
        }

        public void ConnectDevice(DeviceTreeNode device)
        {
            string address = RouteAddress(device);
            if (address == null || m_routes.ContainsKey(address))
                return;
            m_routes[address] = new[] { address, ROUTE_MASK, GetClientVirtualIP() };
            SetRouteTask(CmdList.cmds.addRoute, m_routes[address]);
        }

        public void DisconnectDevice(DeviceTreeNode device)
        {
            string address = RouteAddress(device);
            if (address == null || !m_routes.TryGetValue(address, out string[] param))
                return;
            m_routes.Remove(address);
            SetRouteTask(CmdList.cmds.delRoute, param);
        }

        /// <summary>
        /// Deletes every route still added; throws InvalidOperationException when MELRAVEXService
        /// is not installed.
        /// </summary>
        public void ClearDeviceRoute()
        {
            if (!IsServiceInstalled())
                throw new InvalidOperationException(SERVICE_NAME + " is not installed.");
            foreach (string[] param in m_routes.Values)
            {
                sender.SetTask((int)CmdList.cmds.delRoute, param);
            }
            m_routes.Clear();
        }

        #endregion

        #region OpenVPN and Tailscale

        /// <summary>
        /// Fetches the gateway's OpenVPN config, writes it beside the program and starts openvpn
        /// with it.
        /// </summary>
        public void ConnectOVPN(string uuid, string name)
        {
            OvpnResponse ret = Post<OvpnResponse>("/api/client/ovpn", new { clientUuid = GetClientId(), gatewayUuid = uuid });
            if (ret == null || ret.error)
            {
                ShowPopup("L2/L3 Broadcast Multicast", "Unable to get the VPN settings of \"" + name + "\". " + ret?.message);
                return;
            }
            try
            {
                string file = Path.Combine(m_appDir, "ovpn", uuid + ".ovpn");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, ret.ovpn);
                m_ovpn = Process.Start(new ProcessStartInfo("openvpn", "--config \"" + file + "\"") { UseShellExecute = false, CreateNoWindow = true });
                MainForm.GetInstance().InvokeIfrequired(() => MainForm.GetInstance().SetL2L3BroadMulticastStatusBar(true));
            }
            catch (Exception ex)
            {
                ShowPopup("L2/L3 Broadcast Multicast", "Unable to start OpenVPN: " + ex.Message);
            }
        }

        public void DisconnectVPN()
        {
            if (m_ovpn != null)
            {
                try
                {
                    m_ovpn.Kill();
                    m_ovpn.WaitForExit(5000);
                }
                catch (Exception)
                {
                    // Already ended.
                }
                m_ovpn = null;
            }
            MainForm.GetInstance().InvokeIfrequired(() => MainForm.GetInstance().SetL2L3BroadMulticastStatusBar(false));
        }

        // Runs a command-line tool, logs its first argument and output, and gives its exit code
        // (-1 when it cannot be started).
        private int RunTool(string file, string arguments)
        {
            try
            {
                using (Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true }))
                {
                    WriteEventLogs(file + " " + arguments.Split(' ')[0] + ": " + p.StandardOutput.ReadToEnd().Trim());
                    p.WaitForExit();
                    return p.ExitCode;
                }
            }
            catch (Exception ex)
            {
                WriteEventLogs(file + " failed: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Brings Tailscale up at the sign-in's vpnServer with its pre-authorised key.
        /// </summary>
        public void ConnectTailscale()
        {
            RunTool("tailscale", "up --login-server " + m_activation.vpnServer + " --authkey " + m_activation.hsPreAuthKey);
        }

        public void DisconnectTailscale()
        {
            RunTool("tailscale", "down");
        }

        public bool IsTailscaleConn()
        {
            return RunTool("tailscale", "status") == 0;
        }

        public void KillTailscale()
        {
            foreach (Process p in Process.GetProcessesByName("tailscaled"))
            {
                try
                {
                    p.Kill();
                }
                catch (Exception ex)
                {
                    WriteEventLogs("Kill tailscaled failed: " + ex.Message);
                }
            }
        }

        #endregion

        /// <summary>
        /// The signed-in client's default snapshot file beside the program; null when signed out.
        /// </summary>
        public string GetSnapshotFilename()
        {
            return IsSignedIn() ? Path.Combine(m_appDir, GetClientId() + ".lst") : null;
        }

        public ListFile GenListFile(string clientUuid, List<DeviceTreeNode> devices)
        {
            return new ListFile { clientUuid = clientUuid, devices = devices };
        }

        /// <summary>
        /// A message box over the main window, shown on the UI thread; the caller waits for it.
        /// </summary>
        public void ShowPopup(string title, string text)
        {
            MainForm form = MainForm.GetInstance();
            form.InvokeIfrequired(() => MessageBox.Show(form, text, title, MessageBoxButtons.OK, MessageBoxIcon.Information));
        }

        public void ShowMessage(string text, string title)
        {
            ShowPopup(title, text);
        }

        public void WriteEventLogs(string message)
        {
            sender.WriteEventLogs(message);
        }
    }
}
