using IT.Evvorix.GarbeVik.Presentation.Helpers;
using MvvmCross.Platform.Converters;
using System;

namespace IT.Evvorix.GarbeVik.Presentation.Converters
{
    /// <summary>
    /// SensorIdString
    /// </summary>
    public class SensorIdString : MvxValueConverter<int, string>
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="id"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override string Convert(int id, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Thin binding wrapper; ids not in the sensor table display as an empty string.
            return SensorsHelper.GetDescription(id);
        }
    }
}
