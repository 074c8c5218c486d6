// Stand-in for Plugin.BLE's adapter and devices: the Bluetooth LE hardware is simulated. The adapter
// and the cabinet controllers it finds are read from a JSON data file (controllers.json is the sample);
// each controller speaks the TIO UART service: credits, chunks, JSON commands in, text replies and
// MessagePack measure records out.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        private static IBluetoothLE _current;

        /// <summary>
        /// The simulated adapter; unless one is set, it reads controllers.json beside this assembly.
        /// </summary>
        public static IBluetoothLE Current
        {
            // The library's Current is the platform's Bluetooth stack. This one builds a simulated
            // adapter from controllers.json on first use, and its setter lets a test put another
            // adapter in place.
            get { return _current ?? (_current = new BluetoothLE(Path.Combine(AppContext.BaseDirectory, "controllers.json"))); }
            set { _current = value; }
        }
    }

    /// <summary>
    /// One controller of the data file.
    /// </summary>
    public class ControllerData
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string CompleteLocalName { get; set; }
        public string ShortLocalName { get; set; }
        public List<Guid> Services { get; set; } = new List<Guid>();
        public string Serial { get; set; }
        public string Type { get; set; }
        /// <summary>Credits granted to the phone at a time.</summary>
        public int Credits { get; set; } = 32;
        /// <summary>0: plain 20-byte chunks; above 0: length-prefixed chunks of this size.</summary>
        public int ChunkSize { get; set; }
        /// <summary>Set (ERROR, UNSUPPORTED): the line that answers every request.</summary>
        public string Reply { get; set; }
        public List<RecordData> Realtime { get; set; } = new List<RecordData>();
        public List<RecordData> History { get; set; } = new List<RecordData>();
    }

    /// <summary>
    /// A measure record: id, value and, for history, the time in Unix milliseconds (now when absent).
    /// </summary>
    public class RecordData
    {
        public int I { get; set; }
        public float V { get; set; }
        public long? T { get; set; }
    }

    public class BluetoothLEData
    {
        public BluetoothState State { get; set; } = BluetoothState.On;
        public List<ControllerData> Controllers { get; set; } = new List<ControllerData>();
    }

    public class BluetoothLE : IBluetoothLE
    {
        public BluetoothState State { get; }
        public IAdapter Adapter { get; }
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        public BluetoothLE(string dataFile)
        {
            var data = JsonConvert.DeserializeObject<BluetoothLEData>(File.ReadAllText(dataFile));
            // The state is fixed by the data file and StateChanged is never raised. The library
            // follows the radio as it turns on and off.
            State = data.State;
            Adapter = new Adapter(data.Controllers.Select(c => new Device(c)).ToList());
        }
    }

    public class Adapter : IAdapter
    {
        /// <summary>Every controller of the data file.</summary>
        public List<Device> Devices { get; }
        private int _scan;

        public int ScanTimeout { get; set; } = 10000;
        public bool IsScanning { get; private set; }
        public IList<IDevice> DiscoveredDevices { get; } = new List<IDevice>();
        public IList<IDevice> ConnectedDevices { get; } = new List<IDevice>();
        public event EventHandler ScanTimeoutElapsed;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        /// <summary>
        /// DeviceConnectionLost is declared but never raised here. The library raises it when an
        /// open link drops.
        /// </summary>
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        public Adapter(List<Device> devices)
        {
            Devices = devices;
        }

        /// <summary>
        /// Reports every controller that advertises one of the services, then returns; the scan goes
        /// on until it is stopped or ScanTimeout elapses.
        /// </summary>
        public Task StartScanningForDevicesAsync(Guid[] serviceUuids = null)
        {
            // The library's task runs until the scan ends by timeout or stop. This one completes
            // at once, so awaiting it does not mark the end of the scan.
            var scan = ++_scan;
            IsScanning = true;
            DiscoveredDevices.Clear();
            foreach (var device in Devices.Where(d => serviceUuids == null || d.Data.Services.Intersect(serviceUuids).Any()))
            {
                DiscoveredDevices.Add(device);
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
            }
            Task.Delay(ScanTimeout).ContinueWith(_ =>
            {
                if (IsScanning && scan == _scan)
                {
                    IsScanning = false;
                    ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
                }
            });
            return Task.CompletedTask;
        }

        public Task StopScanningForDevicesAsync()
        {
            IsScanning = false;
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAync(IDevice device)
        {
            // Connecting always succeeds at once here, whereas the library throws when a
            // connection fails. Any IDevice not built by this stub fails the cast with
            // InvalidCastException.
            var d = (Device)device;
            d.State = DeviceState.Connected;
            if (!ConnectedDevices.Contains(d))
                ConnectedDevices.Add(d);
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = d });
            return Task.CompletedTask;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            var d = (Device)device;
            d.Controller.Reset();
            d.State = DeviceState.Disconnected;
            ConnectedDevices.Remove(d);
            DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = d });
            return Task.CompletedTask;
        }
    }

    public class Device : IDevice
    {
        public ControllerData Data { get; }
        public Controller Controller { get; }
        public Guid Id => Data.Id;
        public string Name => Data.Name;
        public DeviceState State { get; set; }
        public IList<AdvertisementRecord> AdvertisementRecords { get; } = new List<AdvertisementRecord>();

        public Device(ControllerData data)
        {
            Data = data;
            Controller = new Controller(data);
            if (data.CompleteLocalName != null)
                AdvertisementRecords.Add(new AdvertisementRecord(AdvertisementRecordType.CompleteLocalName, Encoding.UTF8.GetBytes(data.CompleteLocalName)));
            if (data.ShortLocalName != null)
                AdvertisementRecords.Add(new AdvertisementRecord(AdvertisementRecordType.ShortLocalName, Encoding.UTF8.GetBytes(data.ShortLocalName)));
        }

        public Task<IService> GetServiceAsync(Guid id)
        {
            return Task.FromResult<IService>(id == Controller.Service.Id && Data.Services.Contains(id) ? Controller.Service : null);
        }
    }

    public class Service : IService
    {
        private readonly Dictionary<Guid, Characteristic> _characteristics;
        public Guid Id { get; }

        public Service(Guid id, params Characteristic[] characteristics)
        {
            Id = id;
            _characteristics = characteristics.ToDictionary(c => c.Id);
        }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            return Task.FromResult<ICharacteristic>(_characteristics.TryGetValue(id, out var c) ? c : null);
        }
    }

    public class Characteristic : ICharacteristic
    {
        private readonly Action _onStartUpdates;
        private readonly Func<byte[], bool> _onWrite;

        public Guid Id { get; }
        public byte[] Value { get; private set; }
        public CharacteristicWriteType WriteType { get; set; }
        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Characteristic(Guid id, Action onStartUpdates = null, Func<byte[], bool> onWrite = null, byte[] value = null)
        {
            Id = id;
            _onStartUpdates = onStartUpdates;
            _onWrite = onWrite;
            Value = value;
        }

        public void StartUpdates() => _onStartUpdates?.Invoke();

        /// <summary>
        /// This does nothing, so ValueUpdated keeps firing after it. The library's StopUpdates ends
        /// the notifications.
        /// </summary>
        public void StopUpdates()
        {
        }

        /// <summary>
        /// A characteristic with no write handler gives false here. The library throws
        /// InvalidOperationException when a characteristic does not support writing.
        /// </summary>
        public Task<bool> WriteAsync(byte[] data) => Task.FromResult(_onWrite != null && _onWrite(data));

        /// <summary>
        /// The event carries a copy that holds this value, so a later notification cannot change
        /// what a slow handler reads.
        /// </summary>
        public void Notify(byte[] value)
        {
            Value = value;
            ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(new Characteristic(Id, value: value)));
        }
    }

    /// <summary>
    /// The simulated cabinet controller behind a device's TIO service.
    /// </summary>
    public class Controller
    {
        public static readonly Guid TIO_SERVICE_UUID = new Guid("0000FEFB-0000-1000-8000-00805F9B34FB");
        private static readonly Guid UART_TX_DATA_UUID = new Guid("00000002-0000-1000-8000-008025000000");
        private static readonly Guid UART_RX_DATA_UUID = new Guid("00000001-0000-1000-8000-008025000000");
        private static readonly Guid UART_TX_CREDITS_UUID = new Guid("00000004-0000-1000-8000-008025000000");
        private static readonly Guid UART_RX_CREDITS_UUID = new Guid("00000003-0000-1000-8000-008025000000");

        private readonly ControllerData _data;
        private readonly object _sync = new object();
        private readonly SemaphoreSlim _signal = new SemaphoreSlim(0);
        private readonly List<byte> _received = new List<byte>();
        private readonly Queue<byte> _toSend = new Queue<byte>();
        private readonly Characteristic _txData;
        private readonly Characteristic _txCredits;
        private int _phoneCredits;
        private int _grantedToPhone;
        private bool _grantAgain;

        public Service Service { get; }
        /// <summary>The registers written by "register,value" commands, last value kept.</summary>
        public Dictionary<int, int> Registers { get; } = new Dictionary<int, int>();
        /// <summary>Every whole command received, as JSON text.</summary>
        public List<string> Commands { get; } = new List<string>();
        public int ChunksReceived { get; private set; }
        public int CreditsReceived { get; private set; }

        public Controller(ControllerData data)
        {
            _data = data;
            _txData = new Characteristic(UART_TX_DATA_UUID);
            _txCredits = new Characteristic(UART_TX_CREDITS_UUID, OnCreditsSubscribed);
            Service = new Service(TIO_SERVICE_UUID, _txData, _txCredits,
                new Characteristic(UART_RX_DATA_UUID, onWrite: OnDataWritten),
                new Characteristic(UART_RX_CREDITS_UUID, onWrite: OnCreditsWritten));
            Task.Run(SendLoopAsync);
        }

        public void Reset()
        {
            lock (_sync)
            {
                _received.Clear();
                _toSend.Clear();
                _phoneCredits = 0;
            }
        }

        private void OnCreditsSubscribed()
        {
            lock (_sync)
            {
                _grantedToPhone = _data.Credits;
                _txCredits.Notify(_data.ChunkSize > 0 ? new[] { (byte)_data.Credits, (byte)_data.ChunkSize } : new[] { (byte)_data.Credits });
            }
        }

        private bool OnCreditsWritten(byte[] value)
        {
            lock (_sync)
            {
                _phoneCredits += value[0];
                CreditsReceived += value[0];
            }
            _signal.Release();
            return true;
        }

        private bool OnDataWritten(byte[] chunk)
        {
            lock (_sync)
            {
                if (_grantedToPhone <= 0)
                    return false;
                ChunksReceived++;
                _received.AddRange(_data.ChunkSize > 0 ? chunk.Skip(1).Take(chunk[0]) : chunk);
                if (--_grantedToPhone == 0)
                    _grantAgain = true;
                var text = Encoding.ASCII.GetString(_received.ToArray());
                if (text.Contains('{') && text.Count(c => c == '{') == text.Count(c => c == '}'))
                {
                    _received.Clear();
                    Commands.Add(text);
                    Answer((string)JObject.Parse(text)["Payload"]);
                }
            }
            _signal.Release();
            return true;
        }

        private void Answer(string payload)
        {
            if (_data.Reply != null)
            {
                Send(_data.Reply + "\r\n");
                return;
            }
            switch (payload)
            {
                case "BLE_REALTIME_START":
                    Send($"OK\t{_data.Serial}\t{_data.Type}\r\n");
                    _data.Realtime.ForEach(Send);
                    break;
                case "BLE_REALTIME_STOP":
                    Send("OK\r\n");
                    break;
                case "BLE_GET_HISTORY":
                    Send($"OK\t{_data.Serial}\r\n");
                    _data.History.ForEach(Send);
                    Send((RecordData)null);
                    break;
                case "BLE_DELETE_HISTORY":
                    _data.History.Clear();
                    break;
                default:
                    var parts = payload.Split(',');
                    if (parts.Length == 2 && int.TryParse(parts[0], out int register) && int.TryParse(parts[1], out int value))
                    {
                        Registers[register] = value;
                        Console.WriteLine($"[controller {_data.Serial}] register {register} = {value}");
                    }
                    break;
            }
        }

        private void Send(string line)
        {
            foreach (var b in Encoding.ASCII.GetBytes(line))
                _toSend.Enqueue(b);
        }

        /// <summary>
        /// A MessagePack map with the keys i, t and v in that order; null gives the empty map.
        /// </summary>
        private void Send(RecordData record)
        {
            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            if (record == null)
            {
                writer.WriteMapHeader(0);
            }
            else
            {
                writer.WriteMapHeader(3);
                writer.Write("i");
                writer.Write(record.I);
                writer.Write("t");
                writer.Write(record.T ?? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                writer.Write("v");
                writer.Write(record.V);
            }
            writer.Flush();
            foreach (var b in buffer.WrittenSpan)
                _toSend.Enqueue(b);
        }

        /// <summary>
        /// Notifies the queued bytes in chunks, one credit each, and grants the phone its credits
        /// again once it has spent them.
        /// </summary>
        private async Task SendLoopAsync()
        {
            while (true)
            {
                await _signal.WaitAsync().ConfigureAwait(false);
                lock (_sync)
                {
                    if (_grantAgain)
                    {
                        _grantAgain = false;
                        _grantedToPhone = _data.Credits;
                        _txCredits.Notify(new[] { (byte)_data.Credits });
                    }
                    while (_toSend.Count > 0 && _phoneCredits > 0)
                    {
                        _phoneCredits--;
                        int size = _data.ChunkSize > 0 ? _data.ChunkSize : 20;
                        var bytes = new List<byte>();
                        while (bytes.Count < size && _toSend.Count > 0)
                            bytes.Add(_toSend.Dequeue());
                        if (_data.ChunkSize > 0)
                        {
                            bytes.Insert(0, (byte)bytes.Count);
                            bytes.AddRange(new byte[size + 1 - bytes.Count]);
                        }
                        _txData.Notify(bytes.ToArray());
                    }
                }
            }
        }
    }
}
