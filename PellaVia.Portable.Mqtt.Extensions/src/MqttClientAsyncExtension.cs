using System.Collections.Generic;
using System.Threading.Tasks;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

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
            // The handler is added before Publish so a confirmation that arrives quickly is not
            // missed; the task completes on the MqttMsgPublished event that carries the id of this
            // message, not on another message's.
            var tcs = new TaskCompletionSource<MqttMsgPublishedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            var early = new List<MqttMsgPublishedEventArgs>();
            int messageId = -1;
            MqttMsgPublishedEventHandler handler = (sender, e) =>
            {
                lock (early)
                {
                    if (messageId < 0)
                        early.Add(e);
                    else if (e.MessageId == messageId)
                        tcs.TrySetResult(e);
                }
            };
            client.MqttMsgPublished += handler;
            // QoS 1 makes the broker acknowledge receipt; the message is not retained.
            ushort id = client.Publish(topic, data, MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE, false);
            lock (early)
            {
                messageId = id;
                var ack = early.Find(e => e.MessageId == id);
                if (ack != null)
                    tcs.TrySetResult(ack);
            }
            tcs.Task.ContinueWith(t => client.MqttMsgPublished -= handler);
            return tcs.Task;
        }
    }
}
