/*
 * Binding converter that shows the last six bytes of a Guid as colon-separated uppercase hex
 * pairs.
 */
using MvvmCross.Platform.Converters;
using System;
using System.Linq;
using System.Text;

namespace IT.Evvorix.GarbeVik.Presentation.Converters
{
    /// <summary>
    /// GuidString
    /// </summary>
    public class GuidString : MvxValueConverter<Guid, string>
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override string Convert(Guid value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ToByteArray gives 16 bytes. Bytes 10 to 15 keep the order of the Guid's text form,
            // so the six kept bytes match its final 12 hex digits.
            var bytes = value.ToByteArray().Skip(10);
            StringBuilder builder = new StringBuilder();
            foreach (var b in bytes)
            {
                // A colon goes before every pair except the first, giving output such as
                // 00:1A:2B:3C:4D:5E.
                if (builder.Length > 0)
                {
                    builder.Append(":");
                }
                builder.AppendFormat("{0:X2}", b);
            }
            return builder.ToString();
        }
    }
}
