/*
 * Maps sensor ids from SensorsId to localized labels from CoreResources, for use by
 * SensorIdString. It covers door counts, defrost counts and running hours. It also repeats the
 * mode, probe, set point and voltage labels from RegistersHelper, so changing one of those labels
 * touches both helpers.
 */
using IT.Evvorix.GarbeVik.Presentation.Resources;
using System;
using IT.Evvorix.GarbeVik.Business.Constants;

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
            // As in RegistersHelper, every case is a constant from SensorsId, and two members
            // sharing a value would not compile here.
            switch (id)
            {             
                // PorteLow and PorteHi fall through to one label, so both ids show as the door
                // count.
                case SensorsId.PorteLow:
                case SensorsId.PorteHi: return CoreResources.num_doors;
                case SensorsId.NumAutoDefrost: return CoreResources.num_auto_defrost;
                case SensorsId.NumManualDefrost: return CoreResources.num_man_defrost;
                case SensorsId.TotalOnHours: return CoreResources.tot_on_hours;
                case SensorsId.CompressorHours: return CoreResources.compressor_hours;
                case SensorsId.DefrostHours: return CoreResources.defrost_hours;
                case SensorsId.FanHours: return CoreResources.fan_hours;
                case SensorsId.LightHours: return CoreResources.light_hours;
                // These ids come from SensorsId, not RegistersId, so their numbers can differ from
                // the register ids that share these labels.
                case SensorsId.ModalitaEco: return CoreResources.eco;
                case SensorsId.ModalitaS1: return CoreResources.sp1;
                case SensorsId.ModalitaS2: return CoreResources.sp2;
                case SensorsId.ModalitaS3: return CoreResources.sp3;
                case SensorsId.MisuraIngressoPr1: return CoreResources.refrigerator_temp;
                case SensorsId.MisuraIngressoPr2: return CoreResources.evaportator_temp;
                case SensorsId.ValoreSetPoint: return CoreResources.sp_temp;
                case SensorsId.MisuraTensione: return CoreResources.main_voltage;
                // Unlisted ids return an empty string instead of throwing.
                default: return string.Empty;
              
            }
        }
    }
}
