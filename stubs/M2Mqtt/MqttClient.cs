// Stand-in for the M2Mqtt package (uPLibrary.Networking.M2Mqtt), which no registry here serves: the
// members its callers use, handing on to MQTTnet.
using System;
using System.Threading;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public delegate void MqttMsgPublishedEventHandler(object sender, MqttMsgPublishedEventArgs e);

    public class MqttClient
    {
        private readonly MqttClientOptionsBuilder _options;
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();
        private int _messageId;

        /// <summary>
        /// Raised when the broker has acknowledged a published message (QoS 1 and 2), or once it is
        /// sent (QoS 0).
        /// </summary>
        public event MqttMsgPublishedEventHandler MqttMsgPublished;

        public MqttClient(string brokerHostName, int brokerPort, bool secure)
        {
            _options = new MqttClientOptionsBuilder()
                .WithTcpServer(brokerHostName, brokerPort)
                .WithProtocolVersion(MqttProtocolVersion.V311)
                .WithTlsOptions(o => o.UseTls(secure));
        }

        public byte Connect(string clientId)
        {
            var result = _client.ConnectAsync(_options.WithClientId(clientId).Build()).GetAwaiter().GetResult();
            return (byte)result.ResultCode;
        }

        public void Disconnect()
        {
            _client.DisconnectAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns the message id at once; MqttMsgPublished follows with the same id.
        /// </summary>
        public ushort Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            var messageId = (ushort)Interlocked.Increment(ref _messageId);
            var msg = new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(message)
                .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)qosLevel)
                .WithRetainFlag(retain)
                .Build();
            _client.PublishAsync(msg).ContinueWith(t =>
                MqttMsgPublished?.Invoke(this, new MqttMsgPublishedEventArgs(messageId, t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && t.Result.IsSuccess)));
            return messageId;
        }
    }
}

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public abstract class MqttMsgBase
    {
        public const byte QOS_LEVEL_AT_LEAST_ONCE = 0x01;
    }

    public class MqttMsgPublishedEventArgs : EventArgs
    {
        public ushort MessageId { get; }
        public bool IsPublished { get; }

        public MqttMsgPublishedEventArgs(ushort messageId, bool isPublished)
        {
            MessageId = messageId;
            IsPublished = isPublished;
        }
    }
}
