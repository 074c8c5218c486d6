/*
 * Maps register ids from RegistersId to localized labels from CoreResources; RegisterIdString
 * calls it to label bound register ids.
 */
using IT.Evvorix.GarbeVik.Presentation.Resources;
using System;
using IT.Evvorix.GarbeVik.Business.Constants;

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
            // Case labels must be compile-time constants, so each RegistersId member used here is
            // a const. Two members with the same value would stop this switch from compiling.
            switch (id)
            {
                case RegistersId.ModalitaEco: return CoreResources.eco;
                case RegistersId.ModalitaS1: return CoreResources.sp1;
                case RegistersId.ModalitaS2: return CoreResources.sp2;
                case RegistersId.ModalitaS3: return CoreResources.sp3;
                case RegistersId.MisuraIngressoPr1: return CoreResources.refrigerator_temp;
                case RegistersId.MisuraIngressoPr2: return CoreResources.evaportator_temp;
                case RegistersId.ValoreSetPoint: return CoreResources.sp_temp;
                case RegistersId.MisuraTensione: return CoreResources.main_voltage;
                // Ids without a case give an empty label rather than an exception, unlike the
                // enum-based converters.
                default: return string.Empty;

            }
        }
    }
}
