/*
 * Extension methods that look up Plugin.BLE devices by id and pick a display name for a device.
 * GetSomeName prefers the string stored through IKnownDevicesService, then the advertised complete
 * local name, then the short local name, and last the name the adapter reports.
 */
using Plugin.BLE.Abstractions.Contracts;
using System.Linq;
using System;
using IT.Evvorix.GarbeVik.Business.Services;
using MvvmCross.Platform;

namespace IT.Evvorix.GarbeVik.Business.Extensions
{
    public static class CrossBluetoothLE_Extension
    {
        /// <summary>
        /// Returns null when the plugin, its adapter or the connected list is null, or when no
        /// device has the id. Only the first match is returned.
        /// </summary>
        public static IDevice GetConnectedDevice(this IBluetoothLE ble, Guid aDeviceId)
        {
            return ble?
                .Adapter?
                .ConnectedDevices?
                .FirstOrDefault(t => (t.Id == aDeviceId));
        }

        /// <summary>
        /// Same null rules as GetConnectedDevice, applied to the discovered list instead.
        /// </summary>
        public static IDevice GetDiscoveredDevice(this IBluetoothLE ble, Guid aDeviceId)
        {
            return ble?
                .Adapter?
                .DiscoveredDevices?
                .FirstOrDefault(t => (t.Id == aDeviceId));
        }

        /// <summary>
        /// A null device yields an empty string. Each source is used only when it is non-empty, so
        /// an empty stored string falls through to the advertisement names.
        /// </summary>
        public static string GetSomeName(this IDevice device)
        {
            if (device == null)
            {
                return string.Empty;
            }

            //if I have a custom name we return
            var devVal = Mvx.Resolve<IKnownDevicesService>();
            if (devVal != null)
            {
                var vals = devVal.GetDeviceInfo(device.Id);
                if (!string.IsNullOrEmpty(vals?.Item1))
                {
                    return vals?.Item1;
                }
            }            

            var ret = GetCompleteLocalName(device);
            if (!(String.IsNullOrEmpty(ret)))
            {
                return ret;
            }
            ret = GetShortLocalName(device);
            if (!(String.IsNullOrEmpty(ret)))
            {
                return ret;
            }
            return device.Name;
        }

        /// <summary>
        /// Only the first CompleteLocalName record is used, with its bytes read as UTF-8. No record
        /// or no device gives an empty string.
        /// </summary>
        public static string GetCompleteLocalName(this IDevice device)
        {
            var rec = device?.AdvertisementRecords?.FirstOrDefault(t => (t.Type == Plugin.BLE.Abstractions.AdvertisementRecordType.CompleteLocalName));
            if (rec == null)
            {
                return string.Empty;
            }
            return System.Text.Encoding.UTF8.GetString(rec.Data, 0, rec.Data.Length);
        }

        public static string GetShortLocalName(this IDevice device)
        {
            var rec = device?.AdvertisementRecords?.FirstOrDefault(t => (t.Type == Plugin.BLE.Abstractions.AdvertisementRecordType.ShortLocalName));
            if (rec == null)
            {
                return string.Empty;
            }
            return System.Text.Encoding.UTF8.GetString(rec.Data, 0, rec.Data.Length);
        }
    }
}
