using IT.Evvorix.GarbeVik.Business.Enums;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using MvvmCross.Platform.Converters;
using System;

namespace IT.Evvorix.GarbeVik.Presentation.Converters
{
    /// <summary>
    /// UnitTypeString
    /// </summary>
    public class UnitTypeString : MvxValueConverter<int, string>
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override string Convert(int value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // TryParse on the digit string accepts any integer, even one with no named member, so
            // an unnamed value reaches the default branch and throws. Only failed parsing falls
            // back to Unknown.
            UnitTypeEnum unit = UnitTypeEnum.Unknown;
            Enum.TryParse<UnitTypeEnum>(value.ToString(), out unit);
            switch (unit)
            {
                case UnitTypeEnum.Celsius:
                    return GuiResources.celsius;
                case UnitTypeEnum.Fahrenheit:
                    return GuiResources.fahrenheit;
                case UnitTypeEnum.Voltage:
                    return GuiResources.voltage;
                case UnitTypeEnum.Unknown:
                    return string.Empty;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
