/*
 * Binding converter that turns an integer alarm code into its localized alarm label from
 * GuiResources, going through AlarmsTypeEnum so that each single named code maps to one resource
 * string. Code 0 gives an empty string, and any code without a named member throws.
 */
using IT.Evvorix.GarbeVik.Presentation.Enums;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using MvvmCross.Platform.Converters;
using System;

namespace IT.Evvorix.GarbeVik.Presentation.Converters
{
    /// <summary>
    /// AlarmTypeString
    /// </summary>
    public class AlarmTypeString : MvxValueConverter<int, string>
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
            AlarmsTypeEnum alarmEnum = AlarmsTypeEnum.Unknown;
            // The decimal text of any int parses as this int-based enum. A combined code such as 3
            // (NoConnection plus Max) therefore becomes an unnamed value instead of failing.
            Enum.TryParse<AlarmsTypeEnum>(value.ToString(), out alarmEnum);
            switch (alarmEnum)
            {
                case AlarmsTypeEnum.Antitheft:
                    return GuiResources.alarm_antitheft;
                case AlarmsTypeEnum.Compressor:
                    return GuiResources.alarm_compressor;
                case AlarmsTypeEnum.Door:
                    return GuiResources.alarm_door;
                case AlarmsTypeEnum.Hi:
                    return GuiResources.alarm_high;
                case AlarmsTypeEnum.Low:
                    return GuiResources.alarm_low;
                case AlarmsTypeEnum.Max:
                    return GuiResources.alarm_max;
                case AlarmsTypeEnum.Min:
                    return GuiResources.alarm_min;
                case AlarmsTypeEnum.NoConnection:
                    return GuiResources.alarm_connection;
                // Code 0 maps to an empty label.
                case AlarmsTypeEnum.Unknown:
                    return "";
                default:
                    // Combined or out-of-range codes such as 3 or 256 have no case above and end
                    // here.
                    throw new NotImplementedException();


            }
        }
    }
}
