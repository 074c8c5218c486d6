/*
 * Read-only MQTT broker settings: host, port, SSL flag and base topic.
 */
namespace IT.Evvorix.GarbeVik.Business.Services
{
    public interface IMqttConfiguration
    {
        string Address { get; }
        string BaseTopic { get; }
        int Port { get; }
        bool UseSsl { get; }
    }
}
