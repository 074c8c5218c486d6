/*
 * Binding converter that shows a Plugin.BLE DeviceState as fixed English text rather than resource
 * strings.
 */
using MvvmCross.Platform.Converters;
using Plugin.BLE.Abstractions;
using System;

namespace IT.Evvorix.GarbeVik.Presentation.Converters
{
    /// <summary>
    /// DeviceStateString
    /// </summary>
    public class DeviceStateString : MvxValueConverter<DeviceState, string>
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override string Convert(DeviceState value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Connected, Connecting and Disconnected have text; the Connecting label carries
            // an ellipsis.
            switch (value)
            {
                case DeviceState.Connected:
                    return "Connected";
                case DeviceState.Connecting:
                    return "Connecting...";
                case DeviceState.Disconnected:
                    return "Disconnected";
                // Any other state value throws a plain Exception during binding instead of showing
                // a fallback label.
                default:
                    throw new System.Exception("State unknown");
            }
        }
    }
}
