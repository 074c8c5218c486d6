/*
 * Binding converter that treats the bound string as a resource key. It returns the matching
 * GuiResources text in GuiResources.Culture and ignores the binding's culture argument.
 */
using IT.Evvorix.GarbeVik.Presentation.Resources;
using MvvmCross.Platform.Converters;
using System;
using System.Text;

namespace IT.Evvorix.GarbeVik.Presentation.Converters
{
    /// <summary>
    /// ResourceString
    /// </summary>
    public class ResourceString : MvxValueConverter<string, string>
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="key"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected override string Convert(string key, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or empty keys return an empty string before any lookup.
            if (String.IsNullOrEmpty(key)) return String.Empty;
            // GetString returns null for a key with no entry, so an unknown key yields null rather
            // than the key itself.
            return GuiResources.ResourceManager.GetString(key, GuiResources.Culture);
        }
    }
}
