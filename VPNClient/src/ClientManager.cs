/*
 * Defines the data shapes the VPN client passes around: integer code tables with display strings,
 * settings and server-reply records, a gateway and device tree, and MQTT message and connection
 * types. The code tables map numbers to text by array position or dictionary key, so each
 * constant's value must stay in step with its string table. The reply records nest the same way: a
 * DeviceGroup or ClientConfig holds ClientGateway entries, and each gateway holds RemoteDevice
 * entries. The records hold data only and have no behaviour. The MQTT types are public while the
 * rest are internal, so they can be used outside this assembly.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;


namespace VPNClient
{
    /// <summary>
    /// Index constants for STRING; DEVICE 0 maps to "Device".
    /// </summary>
    internal static class ClientType
    {
        /// <summary>
        /// The values are positions in STRING; for example, GATEWAY 1 reads STRING[1], which is
        /// "Gateway".
        /// </summary>
        public const int DEVICE = 0;
        public const int GATEWAY = 1;
        public const int CLIENT = 2;

        /// <summary>
        /// The order of STRING must follow the constants. A new type needs its string at the index
        /// equal to its value.
        /// </summary>
        public static string[] STRING = { "Device", "Gateway", "Client" };
    }

    internal static class ConnectionStatus 
    { 
        /// <summary>
        /// UNCONNECTED 0 reads "Closed" and CONNECTED 1 reads "Open" from STRING.
        /// </summary>
        public const int UNCONNECTED = 0;
        public const int CONNECTED = 1;

        public static string[] STRING = { "Closed", "Open" };
    }

    /// <summary>
    /// Action codes start at 1, so STRING is indexed with action - 1; e.g. ONLINE 3 gives "Online".
    /// ACTIVE_DISCONNECT 12 has no entry and would overflow the array.
    /// </summary>
    internal static class MqttActionType
    {
        /// <summary>
        /// The values must stay contiguous from 1 for the action - 1 lookup; for example,
        /// UPDATE_GATEWAY 11 reads index 10, which is "Gateway Update".
        /// </summary>
        public const int DEACTIVATED = 1;
        public const int OFFLINE = 2;
        public const int ONLINE = 3;
        public const int CONNECT = 4;
        public const int DISCONNECT = 5;
        public const int DISABLE = 6;
        public const int ENABLE = 7;
        public const int KICK = 8;
        public const int TUNNEL_CTRL_FAIL = 9;
        public const int UPDATE_DEVICE = 10;
        public const int UPDATE_GATEWAY = 11;
        public const int ACTIVE_DISCONNECT = 12;

        /// <summary>
        /// The eleven entries cover actions 1 to 11. The text shown for CONNECT 4 is "Connected"
        /// and for DISCONNECT 5 is "Disconnected".
        /// </summary>
        public static string[] STRING = { "Deactivated", "Offline", "Online", "Connected", "Disconnected", "Disabled", "Enabled", "Kick", "Tunnel Ctrl Fail", "DeviceList Update", "Gateway Update" };
    }

    /// <summary>
    /// Server error codes with user-facing text; codes not in TextDictionary have no message.
    /// </summary>
    internal static class ErrorCode
    {
        /// <summary>
        /// The codes run from 1103 to 1110 with no gaps, and each one has a message in
        /// TextDictionary.
        /// </summary>
        public const int EXPIRED_LICENSE = 1103;
        public const int CLIENT_NOT_FOUND = 1104;
        public const int OUT_OF_DATA = 1105;
        public const int OUT_OF_NODE = 1106;
        public const int CLIENT_UNAVAILABLE = 1107;
        public const int ACTIVATION_KEY_USE_BY_OTHER_CLIENT = 1108;
        public const int CLIENT_DISABLE = 1109;
        public const int CLIENT_MFA_VERIFY_FAIL = 1110;

        /// <summary>
        /// readonly stops only reassignment of the field; entries can still be added or changed.
        /// Reading an absent code through the indexer throws KeyNotFoundException, while
        /// TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<int, string> TextDictionary = new Dictionary<int, string>
        {
            { EXPIRED_LICENSE, "Client Service Period Expired. Please Check with Administrator." },
            { CLIENT_NOT_FOUND, "Client Account Does Not Exist. Please Check with Administrator." },
            { OUT_OF_DATA, "Monthly Data Usage Limit Reached. Please Check with Administrator." },
            { OUT_OF_NODE, "Concurrent Connected Node Limit Reached. Please Check with Administrator." },
            { CLIENT_UNAVAILABLE, "Client Service Period Not Yet Started. Please Check with Administrator." },
            { ACTIVATION_KEY_USE_BY_OTHER_CLIENT, "Client Activation Key Already Used. Check Account or Use Different Login." },
            { CLIENT_DISABLE, "Client Account Disabled. Please Check with Administrator." },
            { CLIENT_MFA_VERIFY_FAIL, "Incorrect Verification Code. Please Check Email Again." }
        };
    }
    
    /// <summary>
    /// Client settings with field names matching the JSON keys used for serialization.
    /// </summary>
    internal class ClientConfig
    {
        public int type { get; set; }
        public string keyfile { get; set; }
        public string server { get; set; }
        public string group { get; set; }
        public string uid { get; set; }
        public string pwd { get; set; }
        public string code { get; set; }
        public bool save_uid { get; set; }
        public bool save_pwd { get; set; }
        public string key { get; set; }
        public string iface { get; set; }
        public bool start_as_service { get; set; }
        public bool client_to_client { get; set; }
        public bool proxy_server_enable { get; set; }
        public string proxy_server_ip { get; set; }
        /// <summary>
        /// The port is stored as text, not as an int, so it must be parsed before use as a number.
        /// </summary>
        public string proxy_server_port { get; set; }

        /// <summary>
        /// Unlike the other members, this name is PascalCase, so its JSON key is "Clients".
        /// </summary>
        public List<ClientGateway> Clients { get; set; }
    }

    internal class ActivationKey
    {
        public string server { get; set; }
        public string group { get; set; }
        public string uid { get; set; }
        public string uuid { get; set; }
        public string crt { get; set; }
        public string key { get; set; }
        /// <summary>
        /// id is an int here, but ActivationResponse.id is a string.
        /// </summary>
        public int id { get; set; }
        public string cn { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// Activation reply; mqttServer, mqtt_password and ssl_cacrt feed CreateMqttConfigs, with
    /// mqttServer in host:port form.
    /// </summary>
    internal class ActivationResponse
    {
        /// <summary>
        /// Replies pair an error flag with message text, the same pattern used by OvpnResponse and
        /// DeviceGroup.
        /// </summary>
        public bool error { get; set; }
        public string message { get; set; }
        public string key { get; set; }
        public string ssh_config { get; set; }
        public string ss_config { get; set; }
        public string v2ray_config { get; set; }
        public string ip { get; set; }
        public string network { get; set; }
        public string clientExpireFrom { get; set; }
        public string clientExpireTo { get; set; }
        public string diffTime { get; set; }
        public bool two_factor_auth { get; set; }
        public string email { get; set; }
        public string expire_access_code { get; set; }
        public bool autoLogout { get; set; }
        public string name { get; set; }
        public string id { get; set; }
        public string groupUuid { get; set; }
        public string uuid { get; set; }
        public string hsPreAuthKey { get; set; }
        public string mqttServer { get; set; }
        public string vpnServer { get; set; }
        public string mqtt_password { get; set; }
        public string ssl_cacrt { get; set; }
        /// <summary>
        /// errorCode is an int, so it is 0 when never set. 0 has no entry in
        /// ErrorCode.TextDictionary.
        /// </summary>
        public int errorCode { get; set; }
        /// <summary>
        /// The list is null unless it is assigned, so check for null before enumerating it.
        /// </summary>
        public List<string> falseTunnelUuids { get; set; }
    }

    internal class OvpnResponse
    {
        /// <summary>
        /// error marks a failed reply. ovpn carries the returned configuration text as a single
        /// string.
        /// </summary>
        public bool error { get; set; }
        public string message { get; set; }
        public string ovpn { get; set; }
    }

    internal class RemoteDevice
    {
        public string uuid { get; set; }
        public string name { get; set; }
        public string deviceip { get; set; }
        public string vpnIp { get; set; }
        public string deviceMac { get; set; }
        /// <summary>
        /// status, type and network are plain ints, with no enum to check their range.
        /// </summary>
        public int status { get; set; }
        public int type { get; set; }
        public int network { get; set; }
        public bool list { get; set; }
        public bool connected { get; set; }
        public int healthCheck { get; set; }
    }

    internal class ClientGateway
    {
        public string uuid { get; set; }
        public string name { get; set; }
        public int type {  get; set; }
        public int network { get; set; }
        public int status { get; set; }
        public bool enable { get; set; }
        public bool valid { get; set; }
        public bool autoMapping { get; set; }
        public string vpnIp { get; set; }
        public string localip { get; set; }
        public string localmask { get; set; }
        public int broadcast { get; set; }
        public int multicast { get; set; }
        public int tunnelControl { get; set; }

        /// <summary>
        /// Devices puts each gateway's RemoteDevice entries under it, which forms the second level
        /// of the hierarchy.
        /// </summary>
        public List<RemoteDevice> Devices { get; set; }
    }

    internal class DeviceGroup
    {
        public bool error { get; set; }
        public bool show_localip { get; set; }
        public string message { get; set; }
        public string name { get; set; }
        public int network { get; set; }
        public int max_connection { get; set; }
        public int licenseNode { get; set; }
        public int currentConnected { get; set; }

        /// <summary>
        /// The group's gateways use the same ClientGateway shape as ClientConfig.Clients.
        /// </summary>
        public List<ClientGateway> Clients { get; set; }
    }

    /// <summary>
    /// A node in the gateway and device tree; gateway holds the source record and devices the
    /// children.
    /// </summary>
    internal class DeviceTreeNode
    {
        /// <summary>
        /// Gateway status as the server and MQTT send it; values below Offline are unknown.
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// The numbering skips 1, so casting 1 gives an unnamed value. Offline 2, Online 3 and
            /// Connected 4 have the same numbers as MqttActionType OFFLINE, ONLINE and CONNECT.
            /// </summary>
            Unknown = 0,
            Offline = 2,
            Online = 3,
            Connected = 4
        }

        public string name {  get; set; }
        public bool connected { get; set; }
        /// <summary>
        /// status and actual_status are both ints, which can be cast to Status; any value outside
        /// 0, 2, 3 and 4 stays unnamed.
        /// </summary>
        public int status {  get; set; }
        public int actual_status { get; set; }
        public string vip { get; set; }
        public string ip { get; set; }
        public int type { get; set; }
        public string uuid { get; set; }
        /// <summary>
        /// gw_id is an int, while uuid is text; the two identifiers are separate values.
        /// </summary>
        public int gw_id { get; set; }
        public bool enable { get; set; }
        public bool valid { get; set; }
        public int broadcast { get; set; }
        public int multicast { get; set; }
        public int tunnelControl { get; set; }
        public ClientGateway gateway { get; set; }
        /// <summary>
        /// devices is null until a list is assigned, so a leaf node may have no list at all.
        /// </summary>
        public List<DeviceTreeNode> devices { get; set; }
    }

    //Mqtt related
    public class MqttResponse
    {
        /// <summary>
        /// This type is public, and the type of its msg member, Message, is public too. C# requires
        /// this, because a public member cannot expose an internal type.
        /// </summary>
        public bool error {  get; set; }
        public Message msg { get; set; }
    }

    public class Message
    {
        /// <summary>
        /// action is a plain int. Showing it through MqttActionType.STRING needs action - 1.
        /// </summary>
        public int action { get; set; }
        public string gwUuid { get; set; }
        public string devUuid { get; set; }
        public int gwStatus { get; set; }
        public string gwName { get; set; }
        public string devName { get; set; }
        /// <summary>
        /// isAllClients travels alongside the validClient and clientUuids lists; either list is
        /// null when it is not set.
        /// </summary>
        public bool isAllClients { get; set; }
        public List<string> validClient { get; set; }
        public List<string> clientUuids { get; set; }
    }

    /// <summary>
    /// Connection settings built by CreateMqttConfigs; mqtt_pem holds the PEM text of the CA used
    /// to validate the broker.
    /// </summary>
    public class MqttConfigs
    {
        public string mqtt_client_id { get; set; }
        public string server_ip { get; set; }
        public string mqtt_server { get; set; }
        /// <summary>
        /// The port is stored as an int, apart from the host text in mqtt_server.
        /// </summary>
        public int mqtt_port { get; set; }
        public string mqtt_password { get; set; }
        public string mqtt_pem { get; set; }
        public string group_uuid { get; set; }

        /// <summary>
        /// MQTTnet is named in full because this file has no using directive for it.
        /// </summary>
        public MQTTnet.Client.Options.MqttClientOptions mqttOptions {  get; set; }
    }

    //For Publish
    public class ClientGatewayConfigs
    {
        public string clientUuid { get; set; }
        public string client_name { get; set; }
        /// <summary>
        /// Because this is typed as IEnumerable, a deferred query can be assigned. Such a query is
        /// evaluated each time the property is enumerated.
        /// </summary>
        public IEnumerable<string> gatewayUuids { get; set; }
    }

    //List File
    internal class ListFile
    {
        /// <summary>
        /// clientUuid pairs with the saved tree nodes, linking the list to the client it was built
        /// for.
        /// </summary>
        public string clientUuid { get; set; }
        public List<DeviceTreeNode> devices { get; set; }
    }
}
