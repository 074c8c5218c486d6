/*
 * Binding converter that formats a float reading for display. It first swaps specific exact values
 * for error texts from CoreResources, then applies an optional format string passed as the binding
 * parameter.
 */
using IT.Evvorix.GarbeVik.Presentation.Resources;
using MvvmCross.Platform.Converters;
using System;

namespace IT.Evvorix.GarbeVik.Presentation.Converters
{
    /// <summary>
    /// FloatString
    /// </summary>
    public class FloatString : MvxValueConverter<float, string>
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override string Convert(float value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A parameter that is not a string becomes null here, so the value falls to plain
            // ToString.
            string format = parameter as string;
            // Equality is exact, and each error text answers to two values: both -1000 and -10000
            // give the same text, while a reading like -999.9 is formatted normally.
            if (value == -1000f || value == -10000f)
            {
                return CoreResources.ErrMinus10000;
            }
            else if (value == 1000f || value == 10000f)
            {
                return CoreResources.ErrPlus10000;
            }
            else if (value == 1003f || value == 10003f)
            {
                return CoreResources.ErrPlus10003;
            }
            else if (String.IsNullOrEmpty(format))
            {
                return value.ToString();
            }
            else
            {
                // The format is a composite pattern with the value as argument 0; for example
                // "{0:F1}" turns 21.46 into 21.5, using the current culture rather than the
                // culture argument.
                return String.Format(format, value);
            }
        }
    }
}
