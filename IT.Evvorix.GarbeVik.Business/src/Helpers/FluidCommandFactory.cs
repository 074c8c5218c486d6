/*
 * Builds FluidCommand objects for the device. Every factory method here uses target H and type
 * Generic and differs only in the payload. The payload is a fixed keyword, a register write as
 * "register,value", or a time sync as "TS,seconds".
 */
using IT.Evvorix.GarbeVik.Business.Models;
using System;

namespace IT.Evvorix.GarbeVik.Business.Helpers
{
    public static class FluidCommandFactory
    {
        public static readonly string _BLE_REALTIME_START = "BLE_REALTIME_START";
        public static readonly string _BLE_REALTIME_STOP = "BLE_REALTIME_STOP";
        public static readonly string _BLE_GET_HISTORY = "BLE_GET_HISTORY";
        public static readonly string _BLE_DELETE_HISTORY = "BLE_DELETE_HISTORY";
        public static readonly string _PAYLOAD_STATUS = "Status";
        public static readonly string _TYPE_GENERIC = "Generic";
        public static readonly string _TYPE_REQUEST = "Request";
        public static readonly string _TARGET_CLIENT = "C";
        public static readonly string _TARGET_HAL = "H";

        /// <summary>
        /// Sends the float as an integer in tenths. For example, 4.25 becomes 42.5, and Math.Round,
        /// which rounds halves to even by default, gives 42, so the payload reads "registry,42";
        /// 3.7 gives 37.
        /// </summary>
        public static FluidCommand CreateSetRegistryCommand(int registry, float value)
        {
            int fixedPointValue = (int)Math.Round(value * 10.0f);
            return CreateSetRegistryCommand(registry, fixedPointValue);
        }

        /// <summary>
        /// Register and value are joined with a comma, so 24583 and 42 give "24583,42".
        /// </summary>
        public static FluidCommand CreateSetRegistryCommand(int registry, int value)
        {            
            return CreateGenericCommand($"{registry},{value}");
        }

        public static FluidCommand CreateGenericCommand(string payload)
        {
            return new FluidCommand(_TARGET_HAL, _TYPE_GENERIC, payload);
        }

        public static FluidCommand CreateTimeSyncCommand(DateTime newUtcDateTime)
        {
            // Seconds are counted from DateTime.MinValue, year 1, not from 1970. The subtraction
            // ignores DateTime.Kind, so the argument must already be UTC.
            long utcTimestamp = (long)(newUtcDateTime - DateTime.MinValue).TotalSeconds;

            return new FluidCommand(_TARGET_HAL, _TYPE_GENERIC, $"TS,{utcTimestamp}");
        }

        public static FluidCommand CreateRequestStatusCommand()
        {
            return new FluidCommand(_TARGET_HAL, _TYPE_GENERIC, _PAYLOAD_STATUS);
        }

        public static FluidCommand CreateDeleteHistoryCommand()
        {
            return new FluidCommand(_TARGET_HAL, _TYPE_GENERIC, _BLE_DELETE_HISTORY);
        }

        public static FluidCommand CreateRealtimeStartCommand()
        {
            return new FluidCommand(_TARGET_HAL, _TYPE_GENERIC, _BLE_REALTIME_START);
        }

        public static FluidCommand CreateRealtimeStopCommand()
        {
            return new FluidCommand(_TARGET_HAL, _TYPE_GENERIC, _BLE_REALTIME_STOP);
        }

        public static FluidCommand CreateGetHistoryCommand()
        {
            return new FluidCommand(_TARGET_HAL, _TYPE_GENERIC, _BLE_GET_HISTORY);
        }
    }
}
