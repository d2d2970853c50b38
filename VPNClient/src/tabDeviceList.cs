/*
 * Shows the signed-in client's gateways and their devices as a two-level tree, lets the user open
 * or close tunnels from the Tunnel column, applies MQTT status messages, and saves or loads
 * connection state as JSON. ReloadDeviceList rebuilds DeviceTreeNode roots from the service's
 * DeviceGroup, carries connected flags over from the list the service already holds, and hands the
 * new list back through SetDeviceList. The click, MQTT and file handlers all read and write that
 * shared list through GetDeviceList and SetDeviceList. Snapshot files go through
 * ReloadDeviceListWithSnapshot, which matches a saved list against the server and requests gateway
 * connections in one batch within the license count. The broadcast/multicast combo box picks one
 * connected gateway for ConnectOVPN and records its uuid in m_ovpnTunnelUuid, which the disconnect
 * paths check.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Newtonsoft.Json;

namespace VPNClient
{
    public partial class TabDeviceList : RoundTab
    {
        /// <summary>
        /// Service singleton set in the constructor; it owns the shared device list, the server
        /// calls and the per-device connect and disconnect operations used throughout this class.
        /// </summary>
        private VPNCloudService m_service = null;
        /// <summary>
        /// Uuid of the gateway picked in the broadcast/multicast combo box. It is null at start and
        /// after a disconnect clears it, and "" after "None" is picked. The MQTT and click
        /// disconnect paths compare it with a gateway uuid to decide whether the VPN must also be
        /// dropped.
        /// </summary>
        private string m_ovpnTunnelUuid;

        /// <summary>
        /// Holds the task from the last batch connect in ReloadDeviceListWithSnapshot, which waits
        /// on it and reads it right away in the same call.
        /// </summary>
        private Task<ActivationResponse> async_response;

        // Name cell fonts, shared by every cell format.
        private static readonly Font deviceFont = new Font("Verdana", 9, FontStyle.Regular);
        /// <summary>
        /// Bold font for gateway rows, meaning nodes whose gateway field is set; device rows get
        /// deviceFont.
        /// </summary>
        private static readonly Font gatewayFont = new Font("Verdana", 9, FontStyle.Bold);

        /// <summary>
        /// The static initializer builds one TabDeviceList, and every constructor call then
        /// overwrites this field with itself, so GetInstance returns the most recently constructed
        /// tab.
        /// </summary>
        private static TabDeviceList m_instance = new TabDeviceList();

        /// <summary>
        /// Wires all TreeListView callbacks onto the designer controls, so InitializeComponent has
        /// to run first; every delegate below assumes the model objects are DeviceTreeNode and
        /// casts without checking.
        /// </summary>
        public TabDeviceList()
        {
            InitializeComponent();
            m_instance = this;
            m_service = VPNCloudService.GetInstance();
            // Filtering must be on for the ModelFilter installed by txtFilter_Enter to have any
            // effect.
            this.treeListViewDevice.UseFiltering = true;

            // A row is expandable only when it has a server gateway object with at least one
            // device; with Devices null the lifted comparison null > 0 is false, so such gateways
            // show no expander. Device rows built by ReloadDeviceList leave gateway unset and so
            // never expand.
            this.treeListViewDevice.CanExpandGetter = delegate (object x) {
                DeviceTreeNode node = (DeviceTreeNode)x;
                if (node.gateway != null) {
                    if (node.gateway.Devices?.Count > 0) {
                        return true;
                    }
                }
                return false;
            };
            // Supplies children from node.devices, the list built by ReloadDeviceList or loaded
            // from a snapshot, not from the server's gateway.Devices used for the expander test
            // above.
            this.treeListViewDevice.ChildrenGetter = delegate (object x)
            {
                IEnumerable s = new ArrayList();
                // On UnauthorizedAccessException the collapse and warning are posted with
                // BeginInvoke so they run after this getter has returned, and the tree gets an
                // empty child list meanwhile.
                try
                {
                    DeviceTreeNode node = (DeviceTreeNode)x;
                    s = node.devices;
                }
                catch (UnauthorizedAccessException e)
                {
                    // alert
                    this.BeginInvoke(new MethodInvoker(() => {
                        treeListViewDevice.Collapse(x);
                        MessageBox.Show(this, e.Message, "treeListViewDevice", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }));
                    s = new ArrayList();
                }
                return s;
            };
            // Height in pixels for every row; the action and status images are drawn inside it.
            this.treeListViewDevice.RowHeight = 26;
            // Name column text; a null model shows "-" instead of throwing on the cast.
            this.olvName.AspectGetter = delegate (object x) {
                if (x != null) {
                    DeviceTreeNode node = (DeviceTreeNode)x;
                    return node.name;
                }
                else {
                    return "-";
                }
            };
            this.olvType.ImageGetter = delegate (object x) {
                DeviceTreeNode node = (DeviceTreeNode)x;
                // Picks an icon from imageListType, which is laid out as rows of three (device,
                // client, gateway) per status. Types 2 to 5 all map to the gateway column.
                // Example: status 3 and type 4 give 3 * 3 + 2 = 11, the gateway online icon;
                // status 0 and type 1 give 1, the client unknown icon. An index outside the list
                // yields no image.
                int idx = node.status * 3 + (node.type >= 2 && node.type <= 5 ? 2 : node.type);
                if (idx >= 0 && idx < imageListType.Images.Count)
                    return imageListType.Images[idx];
                return null;
            };

            this.olvAction.ImageGetter = delegate (object x) {
                DeviceTreeNode node = (DeviceTreeNode)x;
                // stat stays 0, so an unconnected row shows image 0 ("disconnect") and a connected
                // one image 1 ("connect").
                int stat = 0;
                if (node.connected) {
                    return imageListAction.Images[1];
                }
                else {
                    return imageListAction.Images[stat];
                }
            };

            // Virtual IP column; gateways show the server's vpnIp and devices either their vpnIp
            // or "---", as set in ReloadDeviceList.
            this.olvVIP.AspectGetter = delegate (object x)
            {
                if (x != null)
                {
                    DeviceTreeNode node = (DeviceTreeNode)x;
                    return node.vip;
                }
                else
                {
                    return "-";
                }
            };

            // Local IP / MAC column: "---" for gateways, otherwise a MAC, "---" or an IP depending
            // on the device type chosen in ReloadDeviceList.
            this.olvIP.AspectGetter = delegate (object x)
            {
                if (x != null)
                {
                    DeviceTreeNode node = (DeviceTreeNode)x;
                    return node.ip;
                }
                else
                {
                    return "-";
                }
            };

            // Adds the click, button and cell-format handlers after the getters are in place.
            SetupWithButton();

        }

        /// <summary>
        /// Returns whichever instance was constructed last, per the static field's initializer and
        /// the constructor's assignment.
        /// </summary>
        public static TabDeviceList GetInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// Dispatches MQTT status messages: gateway state changes are applied to the stored list by
        /// UpdateDeviceList, while device or gateway configuration updates rebuild the whole tree
        /// from the server, but only while signed in. TUNNEL_CTRL_FAIL is taken and ignored; any
        /// other action is just logged.
        /// </summary>
        public void MqttActionHandler(MqttResponse payload)
        {
            int action = payload.msg.action;
            switch (action) 
            {
                // Gateway connect/disconnect
                case MqttActionType.DEACTIVATED:
                case MqttActionType.OFFLINE:
                case MqttActionType.ONLINE:
                case MqttActionType.CONNECT:
                case MqttActionType.DISCONNECT:
                case MqttActionType.DISABLE:
                case MqttActionType.ENABLE:
                case MqttActionType.ACTIVE_DISCONNECT:
                    UpdateDeviceList(payload);
                    break;
                case MqttActionType.TUNNEL_CTRL_FAIL:
                    break;
                // Device Update   type=10 when route table automapping set disable
                case MqttActionType.UPDATE_DEVICE:
                case MqttActionType.UPDATE_GATEWAY:    // type=11 when route table automapping set enable or manualmapping update/insert/delete.
                    if(m_service.IsSignedIn()){
                        // ReloadDeviceList marshals itself onto the control's thread with Invoke,
                        // so this call does not need to.
                        ReloadDeviceList(); 
                    }
                    break;
                default:
                    Console.WriteLine("Unknown");
                    break;
            }
        }

        /// <summary>
        /// Overload that handles only KICK: it shows the popup first and then signs out through the
        /// given sign-in tab; every other action is logged as unknown.
        /// </summary>
        public void MqttActionHandler(MqttResponse payload, TabSignIn signin)
        {
            int action = payload.msg.action;
            Console.WriteLine(string.Format("MqttActionHandler - action: {0}", action));

            switch (action)
            {
                // USER_LICENSE_UPDATED capacity related nodes set 0 UUIDs
                case MqttActionType.KICK:
                    m_service.ShowPopup("Logout", "Connected node related license status is updated. Please sign in MRC client sw again.");
                    signin.MqttSignOut();
                    break;
                default:
                    Console.WriteLine("Unknown");
                    break;
            }
        }

        /// <summary>
        /// Connects one device by uuid. It scans every stored gateway's devices; for a match under
        /// an unconnected gateway it first checks the enable flag, requests the client-to-gateway
        /// link, and checks the node limit and tunnel control, returning false on any refusal. It
        /// then calls ConnectDevice, marks the gateway connected and saves the list. Returns true
        /// only if a match got through; false also for a null uuid or no stored list. The device's
        /// own connected flag is left for the caller.
        /// </summary>
        private bool UpdateGatewayConnected(String dev_uuid) {
            bool isConnected = false;
            if(dev_uuid == null)
                return isConnected;
            // Update treeview nodes
            List<DeviceTreeNode> lstNodes = m_service.GetDeviceList();
            if (lstNodes != null)
            {
                for (int i = 0; i < lstNodes.Count; i++)
                {
                    // 2) select the clicked node to update connected status.
                    // Search device list.
                    for (int j = 0; j < lstNodes[i].devices.Count; j++)
                    {
                        if (dev_uuid == lstNodes[i].devices[j].uuid)
                        {
                            // A gateway that is already connected skips all server checks and goes
                            // straight to ConnectDevice.
                            if (!lstNodes[i].connected)
                            { 
                                if (!lstNodes[i].gateway.enable) {
                                    string text = "Unable to open the tunnel because MRC Gateway has been disabled.\n";
                                    text += "Contact the administrator for support.";
                                    m_service.ShowPopup("Tunnel Control", text);
                                    // A disabled gateway and all its devices are marked not
                                    // connected before the early return.
                                    lstNodes[i].connected = false;
                                    for (int k = 0; k < lstNodes[i].devices.Count; k++)
                                    {
                                        lstNodes[i].devices[k].connected = false;
                                    }
                                    return isConnected;
                                }
                                // Create Client to GW connect-bit in MRC server.
                                ActivationResponse ret = m_service.ConnectClientToGateway(lstNodes[i].gateway.uuid);
                                // Get CMD:1105 GW_CONNECTED mqtt message to make sure connected. Modified for gw connected after clicking connect immediatly( before mqtt CMD:1105)
                                if (m_service.GetConnectedNodeIsFull()) {
                                    // Checked after the connect request, so the limit reported by
                                    // the service reflects this attempt; the gateway is not marked
                                    // connected and ConnectDevice is not called.
                                    string text = "Unable to open the MRC Gateway tunnel because the maximum number of concurrently connected nodes has been reached.\n";
                                    text += "Contact the administrator for support.";
                                    m_service.ShowPopup("Tunnel Control", text);
                                    return isConnected;
                                }
                                // An error with a false-tunnel list means the gateway's tunnel
                                // control refused the link. ret is dereferenced here, so
                                // ConnectClientToGateway must return an object.
                                if (ret.error && ret.falseTunnelUuids != null)
                                {
                                    String text = "The Gateway \"" + lstNodes[i].gateway.name + "\" has enabled Tunnel Control.\n";
                                    text += "Please ensure that the correct USB is inserted or the digital input signal is set to 'on' before establishing a remote connection.";
                                    m_service.ShowPopup("Tunnel Control", text);
                                    return isConnected;
                                }
                            }
                            if (dev_uuid == lstNodes[i].devices[j].uuid)
                            {
                                m_service.ConnectDevice(lstNodes[i].devices[j]);
                            }           
                            // Only the gateway's flag is set here; the caller toggles the clicked
                            // device's connected flag itself.
                            lstNodes[i].connected = true;
                            // Save DeviceList
                            m_service.SetDeviceList(lstNodes);
                            isConnected = true;
                        }
                    }
                }

                return isConnected;
            }
            else
            {
                Console.WriteLine("oldRoot == null");
                return isConnected;
            }
        }
        /// <summary>
        /// Disconnects every stored gateway whose uuid is in gwIds and that is currently connected:
        /// server link off, connected flag cleared, DisconnectDevice on the gateway node. An empty
        /// gwIds returns before anything, including the popup.
        /// </summary>
        private void UpdateGatewayDisConnected( IEnumerable<String> gwIds, bool showPopMessage) {
            if (!gwIds.Any())
                return;
            // Update treeview nodes
            List<DeviceTreeNode> lstNodes = m_service.GetDeviceList();
            if (lstNodes != null)
            {
                for (int i = 0; i < lstNodes.Count; i++)
                {
                    // Gateways already not connected are skipped, so repeated or stale ids cause
                    // no extra server calls.
                    if (gwIds.Contains(lstNodes[i].gateway.uuid) && lstNodes[i].connected)
                    {
                        // Disconnect client to gateway node.
                        m_service.DisConnectClientToGateway(lstNodes[i].gateway.uuid);
                        lstNodes[i].connected = false;
                        // disable all device firewall rule.
                        m_service.DisconnectDevice(lstNodes[i]);
                    }
                }
                // The list is saved even when nothing matched.
                m_service.SetDeviceList(lstNodes);
                // The node-limit popup is shown whenever requested and gwIds is not empty, whether
                // or not any gateway was actually disconnected.
                if (showPopMessage)
                {
                    String text = "Unable to open the MRC Gateway tunnel because the maximum number of concurrently connected nodes has been reached.\n";
                    text += "Contact the administrator for support.";
                    m_service.ShowPopup("Tunnel Control", text);
                }
            }
            else
            {
                Console.WriteLine("oldRoot == null");
            }
        }
        /// <summary>
        /// Applies one gateway status message to the stored list. The first gateway with a matching
        /// uuid may be disconnected along with all its devices, then gets the new status (unless
        /// the action is ACTIVE_DISCONNECT) and, for DISABLE or ENABLE, the new enable flag; the
        /// list is then saved. Device nodes are never looked up by this uuid.
        /// </summary>
        private void UpdateDeviceList(MqttResponse payload)
        {
            // Get config payload and update device tree status.
            // Gateway node only (no child update)
            String dev_uuid = payload.msg.gwUuid;
            // The raw gwStatus number is cast straight to the enum; the negative check below is
            // the only range check.
            DeviceTreeNode.Status status = (DeviceTreeNode.Status)payload.msg.gwStatus;
            int action = payload.msg.action;
            bool setDisconnect = false;
            bool setEnable = true;
            // DISABLE, DEACTIVATED and ACTIVE_DISCONNECT drop the client's connection to the
            // gateway. Only DISABLE and ENABLE change its enable flag, and ACTIVE_DISCONNECT leaves
            // the status untouched.
            if (action == MqttActionType.DISABLE) {
                setDisconnect = true;
                setEnable = false;
            }
            if (action == MqttActionType.ENABLE) {
                setEnable = true;
            }
            if (action == MqttActionType.DEACTIVATED)
            {
                setDisconnect = true;
            }
            if (action == MqttActionType.ACTIVE_DISCONNECT) {
                setDisconnect = true;
            }
            // A null gateway id, a negative status or a negative action only logs and leaves the
            // list unchanged.
            if (dev_uuid == null || (int)status < 0 || action < 0)
            {
                Console.WriteLine("MQTT Update Failed, id or status error");
            }
            else
            {
                // Update treeview nodes
                List<DeviceTreeNode> lstNodes = m_service.GetDeviceList();
                if (lstNodes != null)
                {
                    for (int i = 0; i < lstNodes.Count; i++)
                    {
                        // 2) select the clicked node to update connected status.
                        if (dev_uuid == lstNodes[i].gateway.uuid) {

                            // Clears the gateway's flag, drops the VPN if this gateway carries it,
                            // removes the server link, and then stops every child device.
                            if (setDisconnect) {
                                // clear app connection status
                                lstNodes[i].connected = false;
                                if (m_ovpnTunnelUuid == lstNodes[i].gateway.uuid)
                                {
                                    // m_ovpnTunnelUuid only matches after a pick from the
                                    // populated drop-down, so index 0 ("None") exists. Changing
                                    // the index raises SelectedIndexChanged, which already
                                    // disconnects the VPN; the lines below then clear the id to
                                    // null.
                                    cbxL2L3BroadMulticast.SelectedIndex = 0;
                                    m_ovpnTunnelUuid = null;
                                    m_service.DisconnectVPN();
                                }
                                // Deactivate Client to GW connect-bit in MRC server.
                                m_service.DisConnectClientToGateway(dev_uuid);

                                // stop all device
                                if (lstNodes[i].devices != null)
                                {
                                    // Each child is marked not connected and has its per-device
                                    // rule removed, whether or not it was connected before.
                                    for (int j = 0; j < lstNodes[i].devices.Count; j++)
                                    {
                                        lstNodes[i].devices[j].connected = false;
                                        m_service.DisconnectDevice(lstNodes[i].devices[j]);
                                    }
                                }
                            }
                            if (action != MqttActionType.ACTIVE_DISCONNECT)
                            {
                                // The status goes to both the tree node and its server
                                // ClientGateway object, since later code reads either one.
                                lstNodes[i].status = (int)status;
                                lstNodes[i].gateway.status = (int)status;
                                // Set treenode device status
                                if (lstNodes[i].gateway.status <= (int)DeviceTreeNode.Status.Offline)
                                {
                                    // At or below Offline each device's status is parked in
                                    // actual_status and shown as 0; above it the parked value
                                    // comes back. Example: a device at status 3 goes to 0 when its
                                    // gateway drops to Offline and returns to 3 when the gateway
                                    // comes back. A second offline message in a row copies the
                                    // already zeroed status into actual_status.
                                    for (int j = 0; j < lstNodes[i].devices.Count; j++)
                                    {
                                        lstNodes[i].devices[j].actual_status = lstNodes[i].devices[j].status;
                                        lstNodes[i].devices[j].status = 0;      // grey icon
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < lstNodes[i].devices.Count; j++)
                                    {
                                        lstNodes[i].devices[j].status = lstNodes[i].devices[j].actual_status;
                                    }
                                }
                            }
                            // Only these two actions touch the enable flag, on both the node and
                            // its server object; other actions leave it as it was.
                            if (action == MqttActionType.DISABLE || action == MqttActionType.ENABLE)
                            {
                                lstNodes[i].enable = setEnable;
                                lstNodes[i].gateway.enable = setEnable;
                            }
                            // Save DeviceList
                            m_service.SetDeviceList(lstNodes);
                        // Stops after the first matching gateway, so duplicate uuids in the list
                        // are not updated.
                        break;
                        }
                    }
                }
                else
                {
                    Console.WriteLine("oldRoot == null");
                }
            }
        }
        /// <summary>
        /// Hooks up the Tunnel column click toggle, the row refresh on button click, and per-cell
        /// font and colour formatting.
        /// </summary>
        private void SetupWithButton() {
            // Set up the action button
            this.olvAction.IsButton = false;
            this.olvAction.ButtonSizing = OLVColumn.ButtonSizingMode.CellBounds;
            this.olvAction.EnableButtonWhenItemIsDisabled = true;
            this.olvAction.TextAlign = HorizontalAlignment.Center;
            // MouseUp action
            this.treeListViewDevice.CellClick += delegate (object sender, CellClickEventArgs e)
            {
                // On the Action column ?
                if (e.ColumnIndex == 2)
                {
                    // Column index 2 is the Tunnel column (Name, Status, Tunnel, Virtual IP, Local
                    // IP / MAC). A click on a disabled node shows a popup and changes nothing.
                    DeviceTreeNode node = (DeviceTreeNode)e.Model;
                    if (node != null)
                    {
                        if (!node.enable) {
                            String text = "Unable to open the tunnel because MRC Gateway has been disabled.\n";
                            text += "Contact the administrator for support.";
                            m_service.ShowPopup("Tunnel Control", text);
                            return;
                        }
                        // Opening: a gateway row requests the server link and stops on the node
                        // limit or a tunnel-control refusal; a device row goes through
                        // UpdateGatewayConnected, which also opens its gateway when needed. Either
                        // way a refusal returns before the connected flag is toggled.
                        if (!node.connected)
                        {
                            // require nodes before updating status
                            if (node.gateway != null)
                            {  //Gateway node
                                   // Create Client to GW connect-bit in MRC server.
                                ActivationResponse ret = m_service.ConnectClientToGateway(node.uuid);
                                // Get CMD:1105 GW_CONNECTED mqtt message to make sure connected. Modified for gw connected after clicking connect immediatly( before mqtt CMD:1105)
                                if (m_service.GetConnectedNodeIsFull()) {
                                    String text = "Unable to open the MRC Gateway tunnel because the maximum number of concurrently connected nodes has been reached.\n";
                                    text += "Contact the administrator for support.";
                                    m_service.ShowPopup("Tunnel Control", text);
                                    return;
                                }
                                if (ret.error && ret.falseTunnelUuids != null)
                                {
                                    String text = "The Gateway \"" + node.name + "\" has enabled Tunnel Control.\n";
                                    text += "Please ensure that the correct USB is inserted or the digital input signal is set to 'on' before establishing a remote connection.";
                                    m_service.ShowPopup("Tunnel Control", text);
                                    return;
                                }
                            }
                            else
                            {   //Device node
                                // A false result means the device was not found or its gateway
                                // refused, so the row keeps its current state.
                                if (UpdateGatewayConnected(node.uuid) == false)
                                    return;
                            }
                        }
                        else
                        {
                            // require nodes before updating status
                            if (node.gateway != null)
                            {  //Gateway node
                                // Deactivate the parent node.
                                m_service.DisConnectClientToGateway(node.uuid);
                                // If this gateway carries the broadcast/multicast VPN, the combo
                                // box is reset to "None" and the VPN dropped along with the
                                // gateway link.
                                if (node.uuid == m_ovpnTunnelUuid)
                                {
                                    cbxL2L3BroadMulticast.SelectedIndex = 0;
                                    m_ovpnTunnelUuid = null;
                                    m_service.DisconnectVPN();
                                }
                            }
                            else
                            {   //Device node
                                // A device row only has its own rule removed; its gateway stays
                                // connected.
                                m_service.DisconnectDevice(node);
                            }
                        }
                        // 3) change the state
                        node.connected = !node.connected;

                        // 4) refresh/restore child state
                        if (node.devices != null) {
                            // Children take the parent's new flag and get ConnectDevice or
                            // DisconnectDevice to match. This runs for any node whose devices list
                            // is not null, so closing a gateway also stops every device under it.
                            for (int i = 0; i < node.devices.Count; i++)
                            {
                                DeviceTreeNode child = node.devices[i];
                                child.connected = node.connected;
                                if (child.connected)
                                {   // activate firewall rule for device
                                    m_service.ConnectDevice(child);
                                }
                                else
                                {   // deactivate firewall rule for device
                                    m_service.DisconnectDevice(child);
                                }
                            }
                        }
                    }
                }
            };

            // Redraws the clicked row so its Tunnel image and colours match the toggled state.
            this.treeListViewDevice.ButtonClick += delegate(object sender, CellClickEventArgs e) {
                this.treeListViewDevice.RefreshObject(e.Model);
            };
            // Draw the name with the appropriate color
            this.treeListViewDevice.UseCellFormatEvents = true;
            // Column 0 picks the font by row kind. For devices, exactly one of columns 3 and 4 is
            // coloured: Virtual IP when the device has a vip, Local IP / MAC when vip is "---".
            // Gateways colour column 3 and never column 4. Green means connected, red not
            // connected.
            this.treeListViewDevice.FormatCell += delegate (object sender, FormatCellEventArgs e) {
                if (e.ColumnIndex == 0)
                {
                    DeviceTreeNode node = (DeviceTreeNode)e.Model;
                    if (node.gateway == null) {
                        e.SubItem.Font = deviceFont;
                    }
                    else {
                        e.SubItem.Font = gatewayFont;
                    }
                }
                else if (e.ColumnIndex == 3)
                {
                    // Black is set first so a cell that is not coloured below shows in black.
                    e.SubItem.ForeColor = Color.Black;
                    DeviceTreeNode node = (DeviceTreeNode)e.Model;
                    if (node.gateway != null)
                    {
                        if (node.connected)
                        {
                            e.SubItem.ForeColor = Color.Green;
                        }
                        else
                        {
                            e.SubItem.ForeColor = Color.Red;
                        }
                    }
                    else
                    {
                        if (node.vip != "---") 
                        {
                            if (node.connected)
                            {
                                e.SubItem.ForeColor = Color.Green;
                            }
                            else
                            {
                                e.SubItem.ForeColor = Color.Red;
                            }
                        }
                            
                    }
                }
                else if (e.ColumnIndex == 4)
                {
                    e.SubItem.ForeColor = Color.Black;
                    DeviceTreeNode node = (DeviceTreeNode)e.Model;
                    if (node.gateway == null)
                    {
                        if (node.vip == "---")
                        {
                            if (node.connected)
                            {
                                e.SubItem.ForeColor = Color.Green;
                            }
                            else
                            {
                                e.SubItem.ForeColor = Color.Red;
                            }
                        }
                    }
                }
            };
        }

        public string CalculateVIP(int type, int group, int gateway, int device)
        {
            String strIP;
            String strSuffix;
            int thirdOctet;
            int fourOctet;
            // VIP = (10.group# + gateway# + device#)*
            if (type == 1)
            {   // Auto
                strIP = ((group >> 8)).ToString() + "." + ((group % 256)).ToString();
                // The suffix is always empty, so the result is just the four octets.
                strSuffix = "";
                thirdOctet = 0;
                fourOctet = 0;
                if (gateway > 0)
                {
                    thirdOctet = (gateway - 1) / 8 + 1;
                    fourOctet = ((gateway - 1) % 8) * 32 + 1 + device;
                    strIP = strIP + "." + thirdOctet.ToString() + "." + fourOctet.ToString();
                    return strIP + strSuffix;
                }
                else
                {
                    return "-";
                }
            }
            else
            {   // Manual
                if ((gateway > 0) && (gateway <= 250))
                {
                    int vip = 4 + gateway;
                    return ((group >> 8)).ToString() + "." + ((group % 256)).ToString() + ".0." + vip.ToString();
                }
                else
                {
                    return "10.0.0.254";
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree from the server's DeviceGroup on the control's thread, using a
        /// blocking Invoke when called from another thread. Not signed in, no group or no clients
        /// gives an empty tree, and the stored list is then left as it was. Otherwise new nodes get
        /// connected flags from the stored list, moved or vanished devices have their rules
        /// updated, and the new list replaces the stored one.
        /// </summary>
        public void ReloadDeviceList()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(ReloadDeviceList));
                return;
            }
            //list treenode
            DeviceGroup group = null;
            if (m_service.IsSignedIn())
            {
                group = m_service.GetDeviceGroup();
            }
            if (group == null) {
                this.treeListViewDevice.Roots = new ArrayList();
            }
            else if (group.Clients == null) {
                this.treeListViewDevice.Roots = new ArrayList();
            }
            else {
                List<DeviceTreeNode> nodes = new List<DeviceTreeNode>();
                foreach (ClientGateway cgateway in group.Clients) {
                    DeviceTreeNode gateway = new DeviceTreeNode();
                    gateway.uuid = cgateway.uuid;
                    gateway.name = cgateway.name;
                    gateway.type = cgateway.type;
                    gateway.enable = cgateway.enable;
                    gateway.broadcast = cgateway.broadcast;
                    gateway.multicast = cgateway.multicast;
                    gateway.tunnelControl = cgateway.tunnelControl;
                    gateway.status = cgateway.status;
                    // A server status of 0 is shown as Offline.
                    if (cgateway.status == 0) gateway.status = (int)DeviceTreeNode.Status.Offline;
                    gateway.vip = cgateway.vpnIp;
                    gateway.ip = "---";
                    // Setting the gateway field marks this node as a gateway for the expander
                    // test, the fonts, the colours and the click handler; device nodes leave it
                    // unset.
                    gateway.gateway = cgateway;
                    gateway.connected = false;
                    nodes.Add(gateway);
                    // Every gateway starts with an empty device list, so the reconciliation loops
                    // and ChildrenGetter never see null even when the server sends no Devices.
                    gateway.devices = new List<DeviceTreeNode>();
                    if (cgateway.Devices != null)
                    {
                        List<DeviceTreeNode> devices = new List<DeviceTreeNode>();
                        for (int i = 0; i < cgateway.Devices.Count; i++)
                        {
                            DeviceTreeNode device = new DeviceTreeNode();
                            // Device rows use ClientType.DEVICE, which the search filter always
                            // lets through.
                            device.type = ClientType.DEVICE;
                            device.connected = false;
                            device.enable = cgateway.enable;
                            // gateway.gateway is cgateway, so this reads the same device entry as
                            // the lines around it.
                            device.name = gateway.gateway.Devices[i].name;
                            device.uuid = cgateway.Devices[i].uuid;
                            // Only health-checked devices show a status, and only while their
                            // gateway is Online or above; otherwise the shown status is 0. The
                            // real value stays in actual_status for UpdateDeviceList to restore.
                            if (gateway.gateway.Devices[i].healthCheck > 0)
                            {
                                device.actual_status = cgateway.Devices[i].status;
                                if (gateway.gateway.status >= (int)DeviceTreeNode.Status.Online)
                                {
                                    device.status = device.actual_status;
                                }
                                else
                                    device.status = 0;
                            }
                            else
                            {
                                device.status = 0;
                            }
                            // Only type 2 devices under an auto-mapping gateway get a virtual IP;
                            // everything else shows "---", which FormatCell uses to pick the
                            // coloured column.
                            if ((cgateway.autoMapping) && (cgateway.Devices[i].type == 2))
                            {
                                device.vip = cgateway.Devices[i].vpnIp;
                            }
                            else
                            {
                                device.vip = "---";
                            }
                            // Type 1 devices show their MAC, type 3 show "---", and all other
                            // types their IP.
                            if (cgateway.Devices[i].type == 1)
                            {
                                device.ip = cgateway.Devices[i].deviceMac;
                            }
                            else if (cgateway.Devices[i].type == 3)
                            {
                                device.ip = "---";
                            }
                            else
                            {
                                device.ip = cgateway.Devices[i].deviceip;
                            }
                            devices.Add(device);
                        }
                        gateway.devices = devices;
                    }
                }
                // Roots is set before the reconciliation below writes connected flags into these
                // same node objects; the Refresh after it redraws them.
                this.treeListViewDevice.Roots = nodes;

                // Compare old list to new list
                // Restore previous connected status on treeListViewDevice from old device list.
                List<DeviceTreeNode> lstOld = m_service.GetDeviceList();
                if (lstOld != null)
                {
                    bool isModified = false;
                    bool isGWexisted = false;
                    bool isDevexisted = false;

                    foreach (DeviceTreeNode oldNode in lstOld) {
                        isGWexisted = false; 
                        foreach (DeviceTreeNode newNode in nodes) {
                            if (oldNode.gateway.uuid == newNode.gateway.uuid)
                            {
                                isGWexisted = true;
                                // Update new gw connected status
                                newNode.connected = oldNode.connected;

                                for (int j = 0; j < oldNode.devices.Count; j++)
                                {
                                    isDevexisted = false;
                                    DeviceTreeNode devOld = oldNode.devices[j];
                                    for (int k = 0; k < newNode.devices.Count; k++)
                                    {
                                        DeviceTreeNode devNew = newNode.devices[k];
                                        if (devNew.name.Equals(devOld.name))
                                        {
                                            isDevexisted = true;
                                            // Update new device connected status
                                            devNew.connected = devOld.connected;
                                            // verify device ip modified
                                            isModified = devOld.ip != devNew.ip;
                                            isModified |= devOld.vip != devNew.vip;
                                            if ((oldNode.gateway.autoMapping != newNode.gateway.autoMapping)) {
                                                isModified = true;
                                            }
                                            
                                            // Check old device status connected
                                            if (devNew.connected && (isModified))
                                            {
                                                // Update Firewall rule for device (Disconnect rule from old IP)
                                                m_service.DisconnectDevice(devOld);
                                                // Add Firewall rule for device (Connecting rule to new IP)
                                                m_service.ConnectDevice(devNew);
                                            }
                                            break;
                                        }
                                    }
                                    if (!isDevexisted)
                                    {   // device not existed
                                        Console.WriteLine("olddevice " + devOld.name + " non-exists");
                                        if (devOld.connected)
                                        {
                                            m_service.DisconnectDevice(devOld);
                                        }
                                    }                                        
                                }
                                break;
                            }
                        }
                        if (!isGWexisted) {   // device not existed
                            Console.WriteLine("oldgateway " + oldNode.name + " non-exists");
                            oldNode.connected = false;
                            for (int d = 0; d < oldNode.devices.Count; d++)
                            {
                                DeviceTreeNode devOld = oldNode.devices[d];
                                if (devOld.connected)
                                {
                                    m_service.DisconnectDevice(devOld);
                                }
                            }
                        }
                    }
                }
                // Redraws after the flags were restored, then the new list replaces the stored one
                // for every other handler.
                this.treeListViewDevice.Refresh();
                m_service.SetDeviceList(nodes);
            }
        }

        /// <summary>
        /// Applies a saved list. Each snapshot gateway is matched to the live server gateway by
        /// uuid and adopts its object and status; each matched device gets its saved status and
        /// connected flag, and its rule is applied right away. Gateways or devices missing on the
        /// server are marked Offline. Then gateways the snapshot turns off are disconnected, the
        /// gateways to connect are chosen within the license count and requested in one blocking
        /// call, and refusals are rolled back. It reads group.Clients unchecked, so a signed-in
        /// group must exist.
        /// </summary>
        private void ReloadDeviceListWithSnapshot( List<DeviceTreeNode> list) {
            //list treenode
            Queue<String> activeQueue = new Queue<String>();
            // activeQueue holds snapshot gateways still on the server that the current list shows
            // connected, and subactiveQueue those marked connected in the snapshot. So the
            // Intersect below gives the gateways that stay connected, and Except those that the
            // snapshot newly connects.
            Queue<String> subactiveQueue = new Queue<String>();
            // Gateways the snapshot marks not connected that the stored list shows connected; they
            // are disconnected before the license count is worked out.
            Queue<String> disconnectQueue = new Queue<String>();
            DeviceGroup group = m_service.GetDeviceGroup();
            List<DeviceTreeNode> lstOld = m_service.GetDeviceList();

            for (int i = 0; i < list.Count; i++)
            {
                DeviceTreeNode gateway = list[i];
                
                // Compare Snapshot to DeviceGroup
                // 1) is gateway existed or not?
                int j = 0;
                for (; j < group.Clients.Count; j++)
                {
                    ClientGateway cgateway = group.Clients[j];
                    if (gateway.gateway.uuid == cgateway.uuid)
                    {
                        // Filled regardless of the snapshot's flag, so a gateway connected now but
                        // off in the snapshot lands here and also in disconnectQueue.
                        if (lstOld != null && lstOld.Any(o => o.uuid == gateway.uuid && o.connected))
                            activeQueue.Enqueue(gateway.uuid);
                        // From here on the snapshot node points at the live server object, so the
                        // device loop and tunnel handling read current server devices.
                        gateway.gateway = cgateway;
                        gateway.status = cgateway.status;
                        if (cgateway.status == 0) gateway.status = (int)DeviceTreeNode.Status.Offline;
                        if (gateway.connected)
                        {
                            subactiveQueue.Enqueue(gateway.uuid);
                        }
                        else {
                            //  check gateway connection in old list
                            if (lstOld != null) {
                                for (int k = 0; k < lstOld.Count; k++) {
                                    // update gateway connected status.
                                    if (lstOld[k].uuid == gateway.uuid) {
                                        if (lstOld[k].connected) {
                                            disconnectQueue.Enqueue(gateway.uuid);
                                        }
                                    }
                                }
                            }                            
                        }
                        //  2) compare devices
                        for (int k = 0; k < gateway.devices.Count; k++)
                        {
                            DeviceTreeNode device = gateway.devices[k];
                            int l = 0;
                            // Devices are matched by name; the server RemoteDevice takes the
                            // snapshot's status and flag, and the per-device rule is set or
                            // cleared now, before any gateway connection is requested.
                            for (; l < cgateway.Devices.Count; l++)
                            {
                                RemoteDevice cdevice = cgateway.Devices[l];
                                if (device.name.Equals(cdevice.name))
                                {
                                    cdevice.status = device.status;
                                    cdevice.connected = device.connected;
                                    if (cdevice.connected)
                                    {
                                        m_service.ConnectDevice(device);
                                    }
                                    else
                                    {
                                        m_service.DisconnectDevice(device);
                                    }
                                    break;
                                }                                
                            }
                            // A snapshot device with no same-named server device is shown Offline;
                            // its connected flag is left as saved.
                            if (l >= cgateway.Devices.Count)
                            {
                                device.status = (int)DeviceTreeNode.Status.Offline;
                            }
                        }
                        break;
                    }
                }
                // The loop ran to the end without a match, so the gateway is gone from the server;
                // it and all its devices are marked Offline, with their connected flags left as
                // saved.
                if (j >= group.Clients.Count) {
                    gateway.status = (int)DeviceTreeNode.Status.Offline;
                    for (int k = 0; k < gateway.devices.Count; k++)
                    {
                        gateway.devices[k].status = (int)DeviceTreeNode.Status.Offline;
                    }
                }
            }

            // Connect gateway and deivces
            #region connect async paralleling
            // Make sure device was connected. If failed to connect, change back data stuctures to default configuration.
            // 1) Get old connected gateways
            var intersect = activeQueue.Intersect(subactiveQueue);
            // 2) Get new connected gateways
            var except = subactiveQueue.Except(activeQueue);

            // configure client to gw config
            String[] disconnectIds = disconnectQueue.ToArray();
            // 3) disconnect preivous new null gateway
            UpdateGatewayDisConnected(disconnectIds, false);

            // Connections left after the disconnects, compared with licenseNode plus
            // max_connection. Example: 5 connected, 1 disconnected gives 4; a limit of 3 + 2 = 5
            // with two new gateways gives 4 + 2 = 6, over the limit, so only the kept gateways are
            // requested and the new ones go to the popup path. With one new gateway 4 + 1 = 5 fits
            // and all snapshot gateways are requested.
            int subactive_gw_connect_cnt = group.currentConnected - disconnectIds.Count();
            int license_gw_connect_cnt = group.licenseNode + group.max_connection;
            ClientGatewayConfigs clientGatewayConfigs = new ClientGatewayConfigs();
            clientGatewayConfigs.clientUuid = m_service.GetClientId();
            clientGatewayConfigs.client_name = m_service.GetClientName();
            // Starts empty, so when nothing qualifies hasGateways is false and the server is not
            // called.
            clientGatewayConfigs.gatewayUuids = new string[0];

            if (subactive_gw_connect_cnt >= license_gw_connect_cnt)
            {
                // the max connection remained
                clientGatewayConfigs.gatewayUuids = intersect.ToArray();
                // These gateways were not connected in the stored list, so the call mainly saves
                // the list and shows the node-limit popup.
                String[] disconnectGWs = except.ToArray();
                // disconnect previous connected gateways
                UpdateGatewayDisConnected(disconnectGWs, true);
            }
            else
            {
                int newConnectionCnt = except.Count() + subactive_gw_connect_cnt;
                if (newConnectionCnt <= license_gw_connect_cnt)
                {
                    // connect previous & new gatewaysgp
                    clientGatewayConfigs.gatewayUuids = subactiveQueue.ToArray();
                }
                else
                {
                    // the max connection remained
                    clientGatewayConfigs.gatewayUuids = intersect.ToArray();
                    String[] disconnectGWs = except.ToArray();
                    // disconnect previous connected gateways
                    UpdateGatewayDisConnected(disconnectGWs, true);
                }
            }

            // 4) toggle connection instead of using # of connections
            bool hasGateways = clientGatewayConfigs.gatewayUuids.Any();
            if (hasGateways) {
                // The async call is started on the thread pool and waited on, so this method
                // blocks until the batch answer arrives; its continuations do not need the calling
                // thread, so the Wait can complete.
                async_response = Task.Run(async () => await m_service.ConnectClientToGatewaysAsync(clientGatewayConfigs));            
                async_response.Wait();
            }
            // handle false tunnel control gateways
            Queue<String> tunnelQueue = new Queue<String>();
            // With no ids the server is not called and async_response may still hold an older
            // task, so the result is read only when hasGateways is set.
            ActivationResponse response = hasGateways ? async_response.Result : null;
            // Each gateway refused by tunnel control is marked not connected, its server status
            // set to 1 and its name collected; its devices found by name on the server become
            // Offline and not connected. The collected names are shown quoted and comma-separated
            // in one popup.
            if (response != null && response.falseTunnelUuids != null)
            {
                foreach (String uuid in response.falseTunnelUuids)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        DeviceTreeNode gateway = list[i];
                        // matching configured member in devicelist
                        for (int j = 0; j < group.Clients.Count; j++)
                        {
                            ClientGateway cgateway = group.Clients[j];
                            // reachable gateway uualid matching
                            if (gateway.gateway.uuid == uuid && cgateway.uuid == uuid)
                            {
                                gateway.connected = false;
                                cgateway.status = 1;
                                tunnelQueue.Enqueue(gateway.name);
                                for (int k = 0; k < gateway.devices.Count; k++)
                                {
                                    DeviceTreeNode device = gateway.devices[k];
                                    for (int l = 0; l < gateway.gateway.Devices.Count; l++)
                                    {
                                        if (device.name.Equals(gateway.gateway.Devices[l].name))
                                        {
                                            device.status = (int)DeviceTreeNode.Status.Offline;
                                            device.connected = false;
                                            break;
                                        }
                                    }
                                }
                                
                                break;
                            }
                        }
                    }
                }
                // show pop message in case of errorcode 1005.
                string activatedTunnelGWs = string.Join(", ", tunnelQueue.Select(s => "\"" + s + "\""));
                String text = "Gateway " + activatedTunnelGWs + " has enabled Tunnel Control.\n";
                text += "Please ensure that the correct USB is inserted or the digital input signal is set to 'on' before establishing a remote connection.";
                m_service.ShowPopup("Device List", text);
                
            }
            #endregion
            // set the correct connected stutus.
            m_service.SetDeviceList(list);
            // set treeview nodes
            treeListViewDevice.Roots = list;
        }

        /// <summary>
        /// Runs only while the service holds no list. It tries the default snapshot file, which
        /// btnSnapshot writes as a bare JSON list. Any read or parse exception is logged and leaves
        /// snapshotList null, so the code falls back to a full server load plus
        /// InitConnectedClientList.
        /// </summary>
        public void InitSetupDeviceList() {
            if (m_service.GetDeviceList() == null)
            {
                List<DeviceTreeNode> snapshotList = null;
                try
                {
                    string filename = m_service.GetSnapshotFilename();
                    if (filename != null)
                    {
                        // Get Device snapshot
                        using (StreamReader sr = new StreamReader(filename))
                        {
                            // Save devicelist
                            snapshotList = JsonConvert.DeserializeObject<List<DeviceTreeNode>>(sr.ReadToEnd()); // reject get err
                            sr.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("InitSetupDeviceList Exception: " + ex.Message);
                }

                // Jump snapshot
                if (snapshotList != null)
                {
                    m_service.WriteEventLogs("Reload Device List with Snapshot");
                    ReloadDeviceListWithSnapshot(snapshotList);
                }
                else
                {   // Load whole device list from live server.
                    ReloadDeviceList();
	                m_service.InitConnectedClientList();
                }
            }
        }

        /// <summary>
        /// When the tab becomes visible, the tree is loaded from the server only if nothing is
        /// stored; otherwise the stored list is shown as is, without a server call. The handler is
        /// wired on this control, so sender is this tab.
        /// </summary>
        private void TabDeviceList_VisibleChanged(object sender, EventArgs e)
        {
            TabDeviceList tab = (TabDeviceList)sender;
            if (tab.Visible) {
                // Update DeviceList info from VPN server origin JSON format.                        
                if (m_service.GetDeviceList() == null) {
                    ReloadDeviceList();
                }else {
                    treeListViewDevice.Roots = m_service.GetDeviceList();
                }
            }
        }

        /// <summary>
        /// While signed in, the handler is unhooked and the button disabled, then the 3000 ms pause
        /// and the reload run on the UI thread before both are restored. Not signed in, the click
        /// does nothing.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            if (m_service.IsSignedIn())
            {
                btnRefresh.Click -= btnRefresh_Click;
                btnRefresh.Enabled = false;
                Thread.Sleep(3000);
                ReloadDeviceList();
                btnRefresh.Click += btnRefresh_Click;
                btnRefresh.Enabled = true;
                // preventing MouseOver bug.
                btnRefresh.Focus();
            }
        }

        /// <summary>
        /// Wired to TextChanged, so each keystroke collapses the tree and installs a new filter.
        /// Gateways stay if their name contains the text, which is case-sensitive ("Gate" keeps
        /// "Gateway-1" but not "gateway-1"); device rows always stay, and empty text keeps
        /// everything.
        /// </summary>
        private void txtFilter_Enter(object sender, EventArgs e)
        {
            // Collapse all nodes.
            this.treeListViewDevice.CollapseAll();
            // Filter key
            this.treeListViewDevice.ModelFilter = new ModelFilter(x =>
            {
                DeviceTreeNode node = (DeviceTreeNode)x;
                return node.name.Contains(txtFilter.Text) || node.type == ClientType.DEVICE || txtFilter.Text == "";
            });
        }

        /// <summary>
        /// The placeholder is cleared only while it is still the exact placeholder text. Clearing
        /// raises TextChanged, which installs a filter that passes every row.
        /// </summary>
        private void txtFilter_Click(object sender, EventArgs e)
        {
            if (txtFilter.Text == "Search Gateway")
            {
				txtFilter.Text = "";
				txtFilter.ForeColor = Color.Black;		
            }
        }

        /// <summary>
        /// Writes the stored list as a bare JSON array to the service's snapshot file, the format
        /// InitSetupDeviceList reads on the next start. No stored list does nothing silently; a
        /// null filename shows the failure popup. Write exceptions are not caught here.
        /// </summary>
        private void btnSnapshot_Click(object sender, EventArgs e)
        {
            // Save device list status to *.lst
            List<DeviceTreeNode> root = m_service.GetDeviceList();
            if (root != null) {
                string filename = m_service.GetSnapshotFilename();
                if (filename != null)
                {
                    StreamWriter sw = new StreamWriter(filename);
                    String serializeText = JsonConvert.SerializeObject(root);
                    sw.Write(serializeText);
                    sw.Flush();
					sw.Close();
                    m_service.ShowPopup("Save as Default", "Device List status has been saved as default.");
				}
                else {
                    m_service.ShowPopup("Save as Default", "Save as default failure.");
                }
			}
        }

        /// <summary>
        /// Save as wraps the list with the client id through GenListFile. An empty stored list
        /// shows a popup, and a cancelled dialog does nothing. Any exception while opening or
        /// writing the file ends in the failure popup.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            List<DeviceTreeNode> root = m_service.GetDeviceList();
            if (root == null)
            {
                m_service.ShowPopup("Save as Default", "Device List is empty.");
            }
            else {
                if (saveFileDlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        StreamWriter sw = new StreamWriter(saveFileDlg.FileName);
                        // Save as wraps the list with the client id, which Load requires to match.
                        ListFile listFile = m_service.GenListFile(m_service.GetClientId(), root);
                        var fileText = JsonConvert.SerializeObject(listFile);
                        sw.Write(fileText);
                        sw.Flush();
                        sw.Close();
                    }
                    catch (Exception)
                    {
                        m_service.ShowPopup("Save device list", "The device list saves failed. Please check the file location.");
                    }
                }
            }
        }

        /// <summary>
        /// Loads a ListFile and applies it with ReloadDeviceListWithSnapshot only when its client
        /// id matches the current client and it has devices; a mismatch shows a popup. Any
        /// exception, whether from reading, parsing or the reload itself, ends in the generic
        /// load-failure popup.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            if ( openFileDlg.ShowDialog() == DialogResult.OK )
            {
                String text;
                List<DeviceTreeNode> list;
                try
                {
                    ListFile loadFile;
                    using (StreamReader sr = new StreamReader(openFileDlg.FileName))
                    {
                        loadFile = JsonConvert.DeserializeObject<ListFile>(sr.ReadToEnd());
                        list = loadFile.devices;
                        sr.Close();
                    }
                    if (loadFile.clientUuid == m_service.GetClientId())
                    {
                        if (loadFile.devices != null)
                        {
                            ReloadDeviceListWithSnapshot(list);
                            // device list is updated
                        }
                    }
                    else
                    {
                        // alert popup                    
                        text = "The device list loads failed due to a different client. Please check the list file.";
                        m_service.ShowPopup("Load device list", text);
                    }
                }
                catch (Exception)
                { 
                    // alert popup                    
                    text = "The device list loads failed. Please check the list file is correct.";
                    m_service.ShowPopup("Load device list", text);
                }                
            }
        }
            
        /// <summary>
        /// Rebuilds the items on every drop-down: "None" at index 0, then each connected gateway
        /// with broadcast or multicast above 0, so the list always reflects current connections. A
        /// null name is added as "".
        /// </summary>
        private void cbxL2L3BroadMulticast_DropDown(object sender, EventArgs e)
        {
            cbxL2L3BroadMulticast.Items.Clear();
            cbxL2L3BroadMulticast.Items.Add("None");
            List<DeviceTreeNode> nodes = m_service.GetDeviceList();
            if (nodes != null)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    if ((nodes[i].connected) && ((nodes[i].broadcast > 0) || (nodes[i].multicast > 0)))
                    {
                        cbxL2L3BroadMulticast.Items.Add(nodes[i].name ?? "");
                    }
                }
            }
        }

        /// <summary>
        /// Index 0 ("None") stores "" as the tunnel id, turns the status bar flag off and drops the
        /// VPN. Any other index looks up gateways by name and reconnects the VPN to a new match; an
        /// index below 0, as when the items are cleared, does nothing.
        /// </summary>
        private void cbxL2L3BroadMulticast_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = cbxL2L3BroadMulticast.SelectedIndex;
            if (index < 0)
                return;
            // SelectedItem is the name text added in the drop-down handler, so the lookup below
            // compares names, not uuids.
            string selectedOptionName = cbxL2L3BroadMulticast.SelectedItem.ToString();
            if (index == 0)
            {
                m_ovpnTunnelUuid = "";
                MainForm.GetInstance().SetL2L3BroadMulticastStatusBar(false);
                m_service.DisconnectVPN();
            }
            else
            {
                List<DeviceTreeNode> nodes = m_service.GetDeviceList();
                if (nodes != null)
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // Find selected option uuid & establish vpn tunnel connection
                        if (selectedOptionName == nodes[i].name)
                        {
                            // Re-picking the current gateway does nothing. Matching is by name, so
                            // with duplicate names m_ovpnTunnelUuid ends as the last matching
                            // gateway.
                            if (nodes[i].uuid != m_ovpnTunnelUuid)
                            {
                                // Save ovpn connected Uuid
                                m_ovpnTunnelUuid = nodes[i].uuid;
                                // close tun0 for device connection
                                m_service.DisconnectVPN();
                                // ConnectOVPN runs on the thread pool without being awaited,
                                // with the uuid picked now.
                                Console.WriteLine("ConnectOVPN: " + m_ovpnTunnelUuid);
                                string tunnelUuid = m_ovpnTunnelUuid;
                                // Connect to new vpn server
                                Task.Run(() => m_service.ConnectOVPN(tunnelUuid, selectedOptionName));
                            }
                        }
                    }
                }
            }
        }
    }
}
