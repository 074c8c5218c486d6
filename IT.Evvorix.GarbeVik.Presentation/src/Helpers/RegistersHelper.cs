using IT.Evvorix.GarbeVik.Presentation.Resources;
using System;

namespace IT.Evvorix.GarbeVik.Presentation.Helpers
{
    /// <summary>
    /// RegistersHelper Static Class
    /// </summary>
    public static class RegistersHelper
    {
        /// <summary>
        /// Get Description
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>String</returns>
        public static String GetDescription(int id)
        {
            // Register ids are the larger codes, for example 28674 for eco where the sensor table
            // uses 125. Unlisted ids return an empty string, never null.
            switch (id)
            {
                case 28674: return CoreResources.eco;
                case 28675: return CoreResources.sp1;
                case 28676: return CoreResources.sp2;
                case 28677: return CoreResources.sp3;
                case 24576: return CoreResources.refrigerator_temp;
                case 24577: return CoreResources.evaportator_temp;
                case 24583: return CoreResources.sp_temp;
                case 24580: return CoreResources.main_voltage;
                default: return string.Empty;

            }
        }
    }
}
