using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using MQTTnet;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json.Linq;
using PellaVia.Portable.Mqtt.Extensions;
using Xunit;

namespace GarbeVik.Tests
{
    /// <summary>
    /// Against the broker that .ci/run starts (MQTT_ADDRESS, port 1883).
    /// </summary>
    public class MqttTests
    {
        [Fact]
        public async Task SendHistory_PublishesEachStoredLineThenDeletesTheFile()
        {
            using var env = new TestEnv();
            var received = new List<(string topic, JObject measure)>();
            var subscriber = new MqttClientFactory().CreateMqttClient();
            subscriber.ApplicationMessageReceivedAsync += e =>
            {
                lock (received)
                    received.Add((e.ApplicationMessage.Topic, JObject.Parse(e.ApplicationMessage.ConvertPayloadToString())));
                return Task.CompletedTask;
            };
            await subscriber.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer(env.Address, env.Port).Build());
            await subscriber.SubscribeAsync(env.Topic + "/#");

            var file = Path.Combine(env.Storage, "HISTORY5", "GV1001");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, new[]
            {
                "{\"i\":103,\"t\":1765000000000,\"v\":42.0}",
                "not a measure",
                "{\"i\":104,\"t\":1765000600000,\"v\":-175.0}",
                "{\"i\":64,\"t\":1765001200000,\"v\":8.0}",
            });
            var dashboard = env.Construct<DashboardViewModel>();
            await ((MvxAsyncCommand)dashboard.SendHistoryCommand).ExecuteAsync(null);

            await TestEnv.Eventually(() => received.Count == 4);
            Assert.All(received, r => Assert.Equal(env.Topic + "/GV1001", r.topic));
            Assert.Equal(new[] { 61, 103, 104, 64 }, received.Select(r => (int)r.measure["id"]));
            Assert.Equal(new[] { 0f, 42f, -175f, 8f }, received.Select(r => (float)r.measure["value"]));
            Assert.Equal(1765000600000, (long)received[2].measure["time"]);
            Assert.False(File.Exists(file));

            var second = Path.Combine(env.Storage, "HISTORY5", "GV2002");
            File.WriteAllText(second, "{\"i\":103,\"t\":1765000000000,\"v\":-183.0}\n");
            long length = new FileInfo(second).Length;
            var progress = new Progress();
            await env.Resolve<IHistoryStorageService>().SendHistoryFileAsync(second, progress);
            await TestEnv.Eventually(() => received.Count == 6);
            Assert.Equal(Tuple.Create(length, length), progress.Reports.Last());
            Assert.False(File.Exists(second));
            await subscriber.DisconnectAsync();
        }

        [Fact]
        public async Task SendHistory_WithNothingStored_SaysSo()
        {
            using var env = new TestEnv();
            var dashboard = env.Construct<DashboardViewModel>();
            await ((MvxAsyncCommand)dashboard.SendHistoryCommand).ExecuteAsync(null);
            Assert.Contains("[alert] No history files to send", env.Output);
            Assert.False(dashboard.HasHistoryFiles);
        }

        /// <summary>
        /// A broker of the test's own, which holds back its PUBACK.
        /// </summary>
        [Fact]
        public async Task PublishAsync_EndsOnlyWhenTheBrokerAcknowledges()
        {
            var listener = new TcpListener(IPAddress.IPv6Any, 0);
            listener.Server.DualMode = true;
            listener.Start();
            var client = new uPLibrary.Networking.M2Mqtt.MqttClient(Environment.GetEnvironmentVariable("MQTT_ADDRESS") ?? "localhost", ((IPEndPoint)listener.LocalEndpoint).Port, false);
            var accepted = listener.AcceptTcpClientAsync();
            var connected = Task.Run(() => client.Connect("test"));
            using var broker = await accepted;
            var stream = broker.GetStream();
            Assert.Equal(0x10, (await ReadPacketAsync(stream)).type);
            await stream.WriteAsync(new byte[] { 0x20, 2, 0, 0 });
            await connected;

            var published = client.PublishAsync("garbevik-test/ack", new byte[] { 42 });
            var (type, body) = await ReadPacketAsync(stream);
            Assert.Equal(0x32, type);
            var second = client.PublishAsync("garbevik-test/ack", new byte[] { 43 });
            var (_, secondBody) = await ReadPacketAsync(stream);
            await Task.Delay(500);
            Assert.False(published.IsCompleted);

            int topicLength = body[0] << 8 | body[1];
            await stream.WriteAsync(new byte[] { 0x40, 2, secondBody[2 + topicLength], secondBody[3 + topicLength] });
            Assert.True((await second).IsPublished);
            await Task.Delay(500);
            Assert.False(published.IsCompleted);
            await stream.WriteAsync(new byte[] { 0x40, 2, body[2 + topicLength], body[3 + topicLength] });
            Assert.True((await published).IsPublished);
            listener.Stop();
        }

        private class Progress : IProgress<Tuple<long, long>>
        {
            public readonly List<Tuple<long, long>> Reports = new List<Tuple<long, long>>();
            public void Report(Tuple<long, long> value) => Reports.Add(value);
        }

        private static async Task<(byte type, byte[] body)> ReadPacketAsync(NetworkStream stream)
        {
            var one = new byte[1];
            await stream.ReadExactlyAsync(one);
            byte type = one[0];
            int length = 0, factor = 1;
            do
            {
                await stream.ReadExactlyAsync(one);
                length += (one[0] & 127) * factor;
                factor *= 128;
            } while ((one[0] & 128) != 0);
            var body = new byte[length];
            await stream.ReadExactlyAsync(body);
            return (type, body);
        }
    }
}
