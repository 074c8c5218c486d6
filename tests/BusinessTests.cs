/*
 * Tests the business layer against the simulated Plugin.BLE controllers: MessagePack record
 * parsing, command and chunk formatting, and the FluidService state machine through realtime
 * updates, history download and error replies. Record writes a measure byte for byte as the
 * simulated controller does, so hand-built and streamed data look alike. Most async tests build a
 * TestEnv, connect a FluidService to a controller by serial, and poll with TestEnv.Eventually for
 * effects that the controller's send loop delivers on another thread. Some tests drive the state
 * machine directly through IContext.ChangeState and IncomingChunk. History tests read the stored
 * file HISTORY5/serial under the env's storage folder.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Enums;
using IT.Evvorix.GarbeVik.Business.Extensions;
using IT.Evvorix.GarbeVik.Business.Helpers;
using IT.Evvorix.GarbeVik.Business.Mappers;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Business.Services.States;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.TIOService.Services;
using MessagePack;
using PellaVia.Portable.Serialization;
using Plugin.BLE;
using Xunit;

namespace GarbeVik.Tests
{
    public class BusinessTests
    {
        /// <summary>
        /// Uses the same key order and MessagePack forms as the controller's Send(RecordData). A
        /// record with an id below 128 therefore takes 22 bytes: a 1-byte map header, three 2-byte
        /// keys, a 1-byte fixint id, the default time as a 9-byte uint64 and the value as a 5-byte
        /// float32.
        /// </summary>
        public static byte[] Record(int id, float value, long time = 1765000000000)
        {
            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            writer.WriteMapHeader(3);
            writer.Write("i");
            writer.Write(id);
            writer.Write("t");
            writer.Write(time);
            writer.Write("v");
            writer.Write(value);
            writer.Flush();
            return buffer.WrittenSpan.ToArray();
        }

        [Fact]
        public void MsgPackCollection_KeepsACutRecordAndSkipsADamagedOne()
        {
            var a = Record(103, 45);
            var damaged = Record(104, -180);
            // 0xC1 is the one byte MessagePack never uses, so record 104 cannot be read. The
            // records after it must still come out.
            damaged[0] = 0xC1;
            var data = a.Concat(damaged).Concat(Record(105, 230)).Concat(Record(106, 1)).Concat(Record(107, 5)).ToArray();
            var measures = new MsgPackCollection(data).Select(MeasuresMapper.CreateEntity).ToList();
            Assert.Equal(new[] { 103, 105, 106, 107 }, measures.Select(m => m.Id));
            Assert.Equal(45f, measures[0].Value);
            // The default time of 1765000000000 Unix milliseconds comes back as this UTC DateTime.
            Assert.Equal(new DateTime(2025, 12, 6, 5, 46, 40, DateTimeKind.Utc), measures[0].Time);

            // Record 133 is 23 bytes, because its id needs the 2-byte uint8 form. Keeping only 10
            // of them ends the stream inside a record.
            var cut = a.Concat(Record(120, 40)).Concat(Record(133, 1).Take(10)).ToArray();
            var enumerator = (MsgPackCollectionEnumerator)new MsgPackCollection(cut).GetEnumerator();
            var ids = new List<int>();
            int consumed = 0;
            while (enumerator.MoveNext())
            {
                ids.Add(MeasuresMapper.CreateEntity(enumerator.Current).Id);
                consumed = enumerator.ConsumedBytes;
            }
            Assert.Equal(new[] { 103, 120 }, ids);
            // After the last whole record ConsumedBytes is 44, the two 22-byte records. The 10 cut
            // bytes are not counted.
            Assert.Equal(2 * a.Length, consumed);
        }

        [Fact]
        public void FluidCommand_IsJsonWithRegisterValuesInTenths()
        {
            var json = new SerializationJson();
            // The payload is the register, a comma and the value in tenths as an integer: 4.25
            // gives 42, -18.3 gives -183, and 1 gives 1.
            Assert.Equal("{\"Target\":\"H\",\"Type\":\"Generic\",\"Payload\":\"24583,42\"}", json.Serialize(FluidCommandFactory.CreateSetRegistryCommand(24583, 4.25f)));
            Assert.Equal("24589,-183", FluidCommandFactory.CreateSetRegistryCommand(24589, -18.3f).Payload);
            Assert.Equal("28672,1", FluidCommandFactory.CreateSetRegistryCommand(28672, 1).Payload);
            Assert.Equal("BLE_GET_HISTORY", FluidCommandFactory.CreateGetHistoryCommand().Payload);
        }

        [Fact]
        public void ByteChunks_AreTwentyBytesOrLengthPrefixed()
        {
            var data = Enumerable.Range(1, 45).Select(i => (byte)i).ToArray();
            // Without a size, chunks are 20 bytes and the last keeps the remainder: 45 bytes give
            // 20, 20 and 5.
            Assert.Equal(new[] { 20, 20, 5 }, new ByteChunksCollection(data).Select(c => c.Length));
            var prefixed = new ByteChunksCollection(data.Take(10).ToArray(), 8).ToList();
            // With size 8 each chunk is 9 bytes: a length byte, then up to 8 data bytes, with zero
            // padding when short. The 10 bytes give a full chunk of 8, then a chunk of 2 padded
            // with six zeros. This is the framing the controller's send loop uses.
            Assert.Equal(new byte[] { 8, 1, 2, 3, 4, 5, 6, 7, 8 }, prefixed[0]);
            Assert.Equal(new byte[] { 2, 9, 10, 0, 0, 0, 0, 0, 0 }, prefixed[1]);
        }

        [Fact]
        public async Task StartRealtime_DeliversRecordsAndStoresTheDeviceOnce()
        {
            using var env = new TestEnv();
            var fluid = await env.ConnectAsync("GV1001");
            var received = new List<Measure>();
            // Records arrive from the controller's send loop on another thread, hence the lock.
            fluid.RealtimeReceived += (s, e) => { lock (received) received.AddRange(e.Snapshot); };
            bool stored = false;
            env.Resolve<IKnownDevicesService>().DeviceInfoUpdated += (s, e) => stored = true;
            await fluid.StartRealtimeUpdatesAsync();
            // Done once every realtime record of the data file has arrived and DeviceInfoUpdated
            // has fired.
            await TestEnv.Eventually(() => received.Count == env.Device("GV1001").Data.Realtime.Count && stored);
            Assert.IsType<ReceiveRealTimeState>(fluid.CurrentState);
            Assert.Equal(env.Device("GV1001").Data.Realtime.Select(r => (r.I, r.V)), received.Select(m => (m.Id, (float)m.Value)));

            // A new KnownDevicesService instance still returns the serial and type sent in the
            // start reply's OK line.
            var known = new KnownDevicesService().GetDeviceInfo(env.Device("GV1001").Id);
            Assert.Equal(Tuple.Create("GV1001", FridgeTypeEnum.Gold), known);

            var late = new List<Measure>();
            // Subscribing after the records arrived hands over the current snapshot at once: late
            // holds as many measures as received as soon as the handler is added.
            fluid.RealtimeReceived += (s, e) => late.AddRange(e.Snapshot);
            Assert.Equal(received.Count, late.Count);
        }

        /// <summary>
        /// A start reply that is already buffered when its wait state is entered.
        /// </summary>
        [Fact]
        public async Task StartReply_AlreadyBufferedHandsTheRestOnAndLeavesNoTimeout()
        {
            using var env = new TestEnv();
            var fluid = await env.ConnectAsync("GV1001");
            var ctx = (IContext)fluid;
            var received = new List<Measure>();
            fluid.RealtimeReceived += (s, e) => received.AddRange(e.Snapshot);
            var record = Record(103, 45);
            // The wait state starts with the whole OK line and the first 5 of the record's 22
            // bytes already buffered. Entering it moves straight to ReceiveRealTimeState.
            ctx.ChangeState(new WaitStartRealtimeResponseState(System.Text.Encoding.ASCII.GetBytes("OK\tGV1001\tGold\r\n").Concat(record.Take(5)).ToList()));
            Assert.IsType<ReceiveRealTimeState>(fluid.CurrentState);
            // The other 17 bytes complete the record, so exactly one measure of 45 comes out.
            fluid.CurrentState.IncomingChunk(ctx, record.Skip(5).ToArray());
            Assert.Equal(45f, Assert.Single(received).Value);
            // After 32 s the state is still ReceiveRealTimeState, so no timeout started by the
            // wait state fires later.
            await Task.Delay(TimeSpan.FromSeconds(32));
            Assert.IsType<ReceiveRealTimeState>(fluid.CurrentState);
        }

        /// <summary>
        /// The stop is sent while the controller still streams its records.
        /// </summary>
        [Fact]
        public async Task StopRealtime_ReturnsToIdleAndCommandsReachTheController()
        {
            // With 400 records the controller is still streaming when the stop is sent. With 4
            // credits the phone must wait for a fresh grant every four chunks it writes.
            using var env = new TestEnv(d => { d.Controllers[0].Credits = 4; d.Controllers[0].Realtime = Enumerable.Range(0, 400).Select(i => new RecordData { I = 103, V = i }).ToList(); });
            var fluid = await env.ConnectAsync("GV1001");
            // Sixty start/stop rounds with 0 to 4 ms between them, each call bounded by 10 s. A
            // stop that races the stream must still end in IdleState every time.
            for (int i = 0; i < 60; i++)
            {
                await fluid.StartRealtimeUpdatesAsync().WaitAsync(TimeSpan.FromSeconds(10));
                Assert.IsType<ReceiveRealTimeState>(fluid.CurrentState);
                await Task.Delay(i % 5);
                await fluid.StopRealtimeUpdatesAsync().WaitAsync(TimeSpan.FromSeconds(10));
                Assert.IsType<IdleState>(fluid.CurrentState);
            }
            // After all the rounds, a register write must still reach the controller.
            await fluid.GenericCommandWithoutResponseAsync(FluidCommandFactory.CreateSetRegistryCommand(28672, 1));
            var controller = env.Device("GV1001").Controller;
            await TestEnv.Eventually(() => controller.Registers.ContainsKey(28672));
            // The register command must be the last whole command the controller parsed.
            Assert.Equal("{\"Target\":\"H\",\"Type\":\"Generic\",\"Payload\":\"28672,1\"}", controller.Commands.Last());
            Assert.Equal(1, controller.Registers[28672]);
        }

        [Fact]
        public async Task DownloadHistory_StoresTheRecordsDeletesThemAndRefusesASecondOne()
        {
            using var env = new TestEnv();
            var fluid = await env.ConnectAsync("GV1001");
            var device = env.Device("GV1001");
            var history = device.Data.History.ToList();
            await fluid.DownloadHistoryAsync();

            var lines = File.ReadAllLines(Path.Combine(env.Storage, "HISTORY5", "GV1001"));
            // Every stored line parses back to the id, value and time of a record in the data
            // file, in the same order.
            Assert.Equal(history.Select(r => (r.I, r.V, r.T)), lines.Select(MeasuresMapper.CreateEntity)
                .Select(m => (m.Id, (float)m.Value, (long?)new DateTimeOffset(m.Time).ToUnixTimeMilliseconds())));
            // After a download the phone sends BLE_DELETE_HISTORY, which empties the controller's
            // history.
            await TestEnv.Eventually(() => device.Data.History.Count == 0);
            Assert.Contains("BLE_DELETE_HISTORY", device.Controller.Commands.Last());
            Assert.True(await env.Resolve<IHistoryStorageService>().HistoryAlreadyExistsAsync("GV1001"));

            device.Data.History.Add(new RecordData { I = 103, V = 50 });
            int errors = 0;
            fluid.ProtocolError += (s, e) => errors++;
            // A second download throws even though the controller has a new record. ProtocolError
            // fires once, and the stored file keeps its earlier lines.
            await Assert.ThrowsAnyAsync<Exception>(() => fluid.DownloadHistoryAsync());
            await TestEnv.Eventually(() => errors == 1);
            Assert.Equal(lines, File.ReadAllLines(Path.Combine(env.Storage, "HISTORY5", "GV1001")));
        }

        [Fact]
        public async Task DownloadHistory_EndsInProtocolErrorWhenRecordsStopBeforeTheEnd()
        {
            using var env = new TestEnv();
            var fluid = await env.ConnectAsync("GV1001");
            var ctx = (IContext)fluid;
            int errors = 0;
            fluid.ProtocolError += (s, e) => errors++;
            ctx.ChangeState(new WaitGetHistoryResponseState(new List<byte>()));
            // The OK line and one record, with no empty map after them to end the history.
            fluid.CurrentState.IncomingChunk(ctx, System.Text.Encoding.ASCII.GetBytes("OK\tGV1001\r\n").Concat(Record(103, 42)).ToArray());
            Assert.IsType<ReceiveHistoryState>(fluid.CurrentState);
            // With no further data, ReceiveHistoryState gives up. ProtocolError fires once, the
            // history file is closed, and the history does not count as present.
            await TestEnv.Eventually(() => errors == 1, 35);
            Assert.IsType<ProtocolErrorState>(fluid.CurrentState);
            Assert.False(env.Resolve<IHistoryStorageService>().IsHistoryFileOpen);
            Assert.False(await env.Resolve<IHistoryStorageService>().HistoryAlreadyExistsAsync("GV1001"));
        }

        [Fact]
        public async Task DownloadHistory_OfAnEmptyHistoryClosesItsFile()
        {
            using var env = new TestEnv();
            // Cleared before connecting, so the reply holds only the OK line and the empty map
            // that ends it.
            env.Device("GV1001").Data.History.Clear();
            var fluid = await env.ConnectAsync("GV1001");
            await fluid.DownloadHistoryAsync();
            Assert.False(env.Resolve<IHistoryStorageService>().IsHistoryFileOpen);
            Assert.Empty(File.ReadAllLines(Path.Combine(env.Storage, "HISTORY5", "GV1001")));

            // The same FluidService is deinitialized, pointed at GV2002 and used again. Its
            // download gives a file of 3 lines.
            await fluid.DeInitializeAsync();
            await env.Adapter.ConnectToDeviceAync(env.Device("GV2002"));
            await fluid.InitializeAsync(env.Device("GV2002"));
            await fluid.DownloadHistoryAsync();
            Assert.Equal(3, File.ReadAllLines(Path.Combine(env.Storage, "HISTORY5", "GV2002")).Length);
        }

        /// <summary>
        /// A link whose reply, with the end of an empty history, arrives before its send returns.
        /// </summary>
        private class InstantReplyLink : ITioService
        {
            public event EventHandler<ReceivedChunkEventArgs> DataChunkReceived;
            public Guid DeviceId => Guid.Empty;
            public Task InitializeAsync(Plugin.BLE.Abstractions.Contracts.IDevice aDevice) => Task.CompletedTask;
            public Task DeInitializeAsync() => Task.CompletedTask;

            public Task SendDataAsync(byte[] data)
            {
                if (System.Text.Encoding.ASCII.GetString(data).Contains("BLE_GET_HISTORY"))
                    DataChunkReceived?.Invoke(this, new ReceivedChunkEventArgs(System.Text.Encoding.Latin1.GetBytes("OK\tGV1001\r\n\u0080")));
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task DownloadHistory_EndsWhenItsReplyComesBeforeTheSendReturns()
        {
            using var env = new TestEnv();
            await env.Resolve<IHistoryStorageService>().GetHistoryFilesAsync();
            // The service is built on the instant link with no connected device, so
            // InitializeAsync gets null.
            var fluid = new FluidService(new InstantReplyLink(), env.Resolve<IKnownDevicesService>());
            await fluid.InitializeAsync(null);
            // Bounded by 10 s: the download must still finish in IdleState although its end
            // arrived before the send returned.
            await fluid.DownloadHistoryAsync().WaitAsync(TimeSpan.FromSeconds(10));
            Assert.IsType<IdleState>(fluid.CurrentState);
            // The file is named after the serial in the OK line and holds no records.
            Assert.Empty(File.ReadAllLines(Path.Combine(env.Storage, "HISTORY5", "GV1001")));
        }

        [Fact]
        public async Task ErrorReply_EndsInProtocolError()
        {
            using var env = new TestEnv();
            // GV3003 answers every request with its Reply line.
            var fluid = await env.ConnectAsync("GV3003");
            string error = null;
            fluid.ProtocolError += (s, e) => error = System.Text.Encoding.UTF8.GetString(e.Data);
            await fluid.StartRealtimeUpdatesAsync();
            // The state is already ProtocolErrorState when the start returns. The event, carrying
            // the raw reply as Data, is awaited separately.
            Assert.IsType<ProtocolErrorState>(fluid.CurrentState);
            await TestEnv.Eventually(() => error != null);
            Assert.Equal("ERROR\r\n", error);
        }

        [Fact]
        public async Task TioLink_PrefixedChunksWaitForCredits()
        {
            // One credit per grant, so the controller must grant again after every chunk the phone
            // writes.
            using var env = new TestEnv(d => d.Controllers[1].Credits = 1);
            var fluid = await env.ConnectAsync("GV2002");
            var received = new List<Measure>();
            fluid.RealtimeReceived += (s, e) => { lock (received) received.AddRange(e.Snapshot); };
            await fluid.StartRealtimeUpdatesAsync().WaitAsync(TimeSpan.FromSeconds(10));
            await fluid.GenericCommandWithoutResponseAsync(FluidCommandFactory.CreateSetRegistryCommand(24587, -20f)).WaitAsync(TimeSpan.FromSeconds(10));
            var controller = env.Device("GV2002").Controller;
            await TestEnv.Eventually(() => controller.Registers.ContainsKey(24587) && received.Count == 12);
            // -20 is sent in tenths as -200.
            Assert.Equal(-200, controller.Registers[24587]);
            // The start and register commands together arrive as 8 chunks, each sent on its own
            // grant.
            Assert.Equal(8, controller.ChunksReceived);
            Assert.Equal(-185f, received[0].Value);
        }

        [Fact]
        public async Task TioLink_GrantsCreditsAgainWhenTheyRunOut()
        {
            // 70 history records need many chunks, so the phone has to keep granting credits to
            // the controller.
            using var env = new TestEnv(d => d.Controllers[0].History = Enumerable.Range(0, 70).Select(i => new RecordData { I = 103, V = i }).ToList());
            var fluid = await env.ConnectAsync("GV1001");
            await fluid.DownloadHistoryAsync();
            Assert.Equal(70, File.ReadAllLines(Path.Combine(env.Storage, "HISTORY5", "GV1001")).Length);
            // CreditsReceived sums every credit the phone wrote to the controller, across all its
            // grants.
            Assert.Equal(128, env.Device("GV1001").Controller.CreditsReceived);
        }

        [Fact]
        public void DeviceName_IsTheKnownSerialThenTheCompleteThenTheShortLocalName()
        {
            using var env = new TestEnv();
            // Before any device info is known, GV1001 gives its complete local name and GV2002 its
            // short local name.
            Assert.Equal("GarbeVik Gold", env.Device("GV1001").GetSomeName());
            Assert.Equal("GV-B", env.Device("GV2002").GetSomeName());
            env.Resolve<IKnownDevicesService>().SetDeviceInfo(env.Device("GV1001").Id, "GV1001", FridgeTypeEnum.Gold);
            // Once a serial is stored for the device, it takes the place of the advertised names.
            Assert.Equal("GV1001", env.Device("GV1001").GetSomeName());
        }
    }
}
