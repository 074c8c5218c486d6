/*
 * Standard Bluetooth Low Energy identifiers. Each one is a 16-bit SIG-assigned number placed into
 * the base UUID 0000xxxx-0000-1000-8000-00805f9b34fb. They cover the Generic Access, Generic
 * Attribute and Device Information services, plus characteristics and a descriptor read from them.
 */
using System;

namespace IT.Evvorix.GarbeVik.Business.Constants
{
    public static class BleWellKnownUuid
    {
        public static readonly Guid GENERIC_ACCESS = new Guid("00001800-0000-1000-8000-00805f9b34fb");
        public static readonly Guid GENERIC_ATTRIBUTE = new Guid("00001801-0000-1000-8000-00805f9b34fb");
        public static readonly Guid DEVICE_INFORMATION = new Guid("0000180a-0000-1000-8000-00805f9b34fb");        
        public static readonly Guid DEVICE_NAME = new Guid("00002a00-0000-1000-8000-00805f9b34fb");
        public static readonly Guid APPEARANCE = new Guid("00002a01-0000-1000-8000-00805f9b34fb");
        public static readonly Guid PERIPHERAL_PREFERRED_CONNECTION_PARAMETER = new Guid("00002a04-0000-1000-8000-00805f9b34fb");
        public static readonly Guid MANUFACTURER_NAME_STRING = new Guid("00002a29-0000-1000-8000-00805f9b34fb");
        public static readonly Guid MODEL_NUMBER_STRING = new Guid("00002a24-0000-1000-8000-00805f9b34fb");
        public static readonly Guid HARDWARE_REVISION_STRING = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        public static readonly Guid FIRMWARE_REVISION_STRING = new Guid("00002a26-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// This is a descriptor, not a service or characteristic. Writing it turns notifications or
        /// indications on for the characteristic it belongs to.
        /// </summary>
        public static readonly Guid CLIENT_CHARACTERISTIC_CONFIGURATION = new Guid("00002902-0000-1000-8000-00805f9b34fb");

    }
}
