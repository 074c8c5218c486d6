using System;

namespace IT.Evvorix.GarbeVik.Presentation.Enums
{
    /// <summary>
    /// Alarms Type Enum
    /// </summary>
    public enum AlarmsTypeEnum
    {
        #region Values
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// NoConnection
        /// </summary>
        NoConnection = 1,
        /// <summary>
        /// Max
        /// </summary>
        Max = 2,
        /// <summary>
        /// Min
        /// </summary>
        Min = 4,
        /// <summary>
        /// Door
        /// </summary>
        Door = 8,
        /// <summary>
        /// Low
        /// </summary>
        Low = 16,
        /// <summary>
        /// High
        /// </summary>
        Hi = 32,
        /// <summary>
        /// Compressor
        /// </summary>
        Compressor = 64,
        /// <summary>
        /// Antitheft
        /// </summary>
        Antitheft = 128
	    #endregion
    };
}
