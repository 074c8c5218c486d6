using IT.Evvorix.GarbeVik.Presentation.Resources;
using System;

namespace IT.Evvorix.GarbeVik.Presentation.Helpers
{
    /// <summary>
    /// SensorsHelper Static Class
    /// </summary>
    public static class SensorsHelper
    {
        /// <summary>
        /// Get Description
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>String</returns>
        public static String GetDescription(int id)
        {
            // Ids 107 and 108 both map to the door count text. Any id not listed, including 0 and
            // negatives, yields an empty string rather than null, so bindings always get a string.
            switch (id)
            {             
                case 107:
                case 108: return CoreResources.num_doors;
                case 109: return CoreResources.num_auto_defrost;
                case 110: return CoreResources.num_man_defrost;
                case 111: return CoreResources.tot_on_hours;
                case 112: return CoreResources.compressor_hours;
                case 113: return CoreResources.defrost_hours;
                case 114: return CoreResources.fan_hours;
                case 115: return CoreResources.light_hours;
                case 125: return CoreResources.eco;
                case 126: return CoreResources.sp1;
                case 127: return CoreResources.sp2;
                case 128: return CoreResources.sp3;
                // The sensor and register tables share resource keys, so eco, sp1 to sp3 and the
                // temperatures read the same whichever id scheme the screen binds.
                case 103: return CoreResources.refrigerator_temp;
                case 104: return CoreResources.evaportator_temp;
                case 120: return CoreResources.sp_temp;
                case 105: return CoreResources.main_voltage;
                default: return string.Empty;
              
            }
        }
    }
}
