// Stand-in for MQTTnet's MqttClientOptions: ClientManager.cs only uses it as a property type.
namespace MQTTnet.Client.Options
{
    public class MqttClientOptions
    {
    }
}
