using System.Threading.Tasks;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using Nito.AsyncEx;

namespace PellaVia.Portable.Mqtt.Extensions
{
    /// <summary>
    /// Extensions to the MqttClient class for better use in an async manner
    /// </summary>
    public static class MqttClientAsyncExtension
    {
        /// <summary>
        /// Publish a message in an asyncronous fashion. 
        /// Returns the MqttMsgPublishedEventArgs to only return after the broker recieves the message.
        /// </summary>
        /// <param name="client">M2Mqtt Client</param>
        /// <param name="topic">Topic to publish to</param>
        /// <param name="data">Data to sent along with the published message</param>
        public static Task<MqttMsgPublishedEventArgs> PublishAsync(
            this MqttClient client, string topic, byte[] data)
        {
            // The event subscription is made before Publish so a confirmation that arrives quickly
            // is not missed; the task completes on the next MqttMsgPublished event raised by this
            // client.
            var tcs = AsyncFactory<MqttMsgPublishedEventArgs>.FromEvent(client, "MqttMsgPublished");
            // QoS 1 makes the broker acknowledge receipt; the message is not retained.
            client.Publish(topic, data, MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE, false);
            return tcs;
        }
    }
}
