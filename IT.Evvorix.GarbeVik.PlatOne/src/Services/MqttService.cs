/*
 * Sends a device's measures to an MQTT broker. Connect must come first, since it creates the
 * client that PublishHistoryAsync writes through. Disconnect closes and drops that client, so a
 * later publish needs a new Connect.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.PlatOne.Helpers;
using Newtonsoft.Json;
using PellaVia.Portable.Mqtt.Extensions;
using uPLibrary.Networking.M2Mqtt;

namespace IT.Evvorix.GarbeVik.PlatOne.Services
{
    public class MqttService : IMqttService
    {
        private MqttClient _client;

        public void Connect(string address, int port, bool useSsl)
        {
            _client = new MqttClient(address, port, useSsl);
            // A new random GUID is the client id on each connect, so every connection asks for its
            // own id.
            _client.Connect(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// The topic is the base topic and the serial, e.g. "garbevik/history/GV1001"; the payload is
        /// the measure as JSON: {"id":103,"time":1765000000000,"value":4.5}.
        /// </summary>
        public async Task PublishHistoryAsync(string baseTopic, string deviceSerial, Measure measure)
        {
            // The time goes out as Unix milliseconds in UTC, and Value becomes a JSON number or
            // string, depending on which Measure constructor built it.
            var json = JsonConvert.SerializeObject(new { id = measure.Id, time = EpocHelper.ToUnixEpocMillis(measure.Time), value = measure.Value });
            await _client.PublishAsync($"{baseTopic}/{deviceSerial}", Encoding.UTF8.GetBytes(json)).ConfigureAwait(false);
        }

        public void Disconnect()
        {
            _client?.Disconnect();
            _client = null;
        }
    }
}
