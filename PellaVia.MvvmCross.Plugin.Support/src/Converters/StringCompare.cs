using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace PellaVia.MvvmCross.Plugin.Support.Converters
{
    /// <summary>
    /// True when the bound string equals the converter parameter, e.g. "Text StringCompare(Serial, 'GV1001')".
    /// </summary>
    public class StringCompare : MvxValueConverter<string, bool>
    {
        protected override bool Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Equals(value, parameter as string, StringComparison.Ordinal);
        }
    }
}
