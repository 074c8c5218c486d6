/*
 * Binding converter that shows a Bluetooth LE device by the name from the GetSomeName extension,
 * with a placeholder when that name is missing.
 */
using IT.Evvorix.GarbeVik.Business.Extensions;
using MvvmCross.Platform.Converters;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace IT.Evvorix.GarbeVik.Presentation.Converters
{
    /// <summary>
    /// DeviceString
    /// </summary>
    public class DeviceString : MvxValueConverter<IDevice, string>
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override string Convert(IDevice value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string name = value.GetSomeName();
            // Null and empty names are both replaced by the fixed placeholder, so the bound label
            // never comes out blank.
            if (string.IsNullOrEmpty(name))
            {
                return "(No Name)";
            }
            return name;
        }
    }
}
