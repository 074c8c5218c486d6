using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.PlatOne.Entities;

namespace IT.Evvorix.GarbeVik.PlatOne.Services
{
    /// <summary>
    /// Publishes measures of a device to the MQTT broker.
    /// </summary>
    public interface IMqttService
    {
        void Connect(string address, int port, bool useSsl);

        /// <summary>
        /// Ends when the broker has acknowledged the message.
        /// </summary>
        Task PublishHistoryAsync(string baseTopic, string deviceSerial, Measure measure);

        void Disconnect();
    }
}
