/*
 * Keeps a persistent map from device Guid to serial and fridge type in KnownDevices.json. The
 * constructor loads it synchronously. SetDeviceInfo updates an entry, rewrites the whole file and
 * raises DeviceInfoUpdated, while GetDeviceInfo reads from memory only.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PellaVia.Plugin.IO;
using IT.Evvorix.GarbeVik.Business.Enums;
using Nito.AsyncEx;
using Newtonsoft.Json;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    /// <summary>
    /// Serialized to JSON as a whole; each tuple holds the serial first, then the type.
    /// </summary>
    internal class DevicesMap : Dictionary<Guid, Tuple<string, FridgeTypeEnum>>
    {
    }

    public class DeviceInfoArgs : EventArgs
    {
        public readonly Guid DeviceId;
        public readonly string Serial;
        public readonly FridgeTypeEnum Type;

        public DeviceInfoArgs(Guid aDeviceId, string aSerial, FridgeTypeEnum aType)
        {
            DeviceId = aDeviceId;
            Serial = aSerial;
            Type = aType;
        }
    }

    public class KnownDevicesService : IKnownDevicesService
    {
        public event EventHandler<DeviceInfoArgs> DeviceInfoUpdated;

        private const string _FILENAME = "KnownDevices.json";


        private DevicesMap _map;

        public KnownDevicesService()
        {
            // Blocks the constructor until loading finishes, so _map is set before any other
            // member runs.
            AsyncContext.Run(async () =>
            {
                try
                {
                    _map = await LoadMapAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _map = new DevicesMap();
                    await SaveMapAsync(_map).ConfigureAwait(false);
                }
            });

        }

        private static async Task<DevicesMap> LoadMapAsync()
        {
            var json = await CrossIO.File.ReadAllTextAsync(_FILENAME).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<DevicesMap>(json);
        }

        private static Task SaveMapAsync(DevicesMap map)
        {
            var converted = JsonConvert.SerializeObject(map);
            return CrossIO.File.WriteAllTextAsync(_FILENAME, converted);
        }


        public Tuple<string, FridgeTypeEnum> GetDeviceInfo(Guid aDeviceId)
        {
            if (!_map.ContainsKey(aDeviceId))
            {
                // An unknown device yields null rather than an exception.
                return null;
            }

            return _map[aDeviceId];
        }

        public void SetDeviceInfo(Guid aDeviceId, string aSerial, FridgeTypeEnum aType)
        {
            // Overwrites any earlier entry; the file is saved synchronously before the event is
            // raised.
            _map[aDeviceId] = new Tuple<string, FridgeTypeEnum>(aSerial, aType);
            AsyncContext.Run(async () =>
            {
                await SaveMapAsync(_map).ConfigureAwait(false);
            });

            var args = new DeviceInfoArgs(aDeviceId, aSerial, aType);
            DeviceInfoUpdated?.Invoke(this, args);
        }
    }
}
