/*
 * Stores a string and a fridge type per BLE device id; GetSomeName shows a non-empty string as the
 * device name.
 */
using IT.Evvorix.GarbeVik.Business.Enums;
using System;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    public interface IKnownDevicesService
    {
        event EventHandler<DeviceInfoArgs> DeviceInfoUpdated;

        Tuple<string, FridgeTypeEnum> GetDeviceInfo(Guid aDeviceId);

        void SetDeviceInfo(Guid aDeviceId, string aSerial, FridgeTypeEnum aType);
    }
}
