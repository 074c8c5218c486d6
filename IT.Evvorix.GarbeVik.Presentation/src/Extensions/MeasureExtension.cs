/*
 * Extension methods that read a Measure's Value either as a float or as text, each handling a null
 * Value separately.
 */
using IT.Evvorix.GarbeVik.Business.Extensions;
using IT.Evvorix.GarbeVik.PlatOne.Entities;

namespace IT.Evvorix.GarbeVik.Presentation.Extensions
{
    public static class MeasureExtension
    {
        public static float AsFloat(this Measure measure)
        {
            if (measure.Value == null)
            {
                return 0;
            }

            float result = 0.0F;
            // Parsing uses the current culture. Text that fails to parse, such as "n/a", leaves
            // result at 0, so 0 covers both missing and unreadable values.
            float.TryParse(measure.Value?.ToString(), out result);

            return result;
        }

        public static string AsString(this Measure measure)
        {
            if (measure.Value == null)
            {
                // Null is passed on rather than turned into empty text.
                return null;
            }

            return measure.Value.ToString();
        }
    }
}
