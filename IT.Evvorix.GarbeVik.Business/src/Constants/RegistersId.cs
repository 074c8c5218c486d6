/*
 * Two tables of integer identifiers for the fridge controller: RegistersId holds register numbers
 * and SensorsId holds the numbers of reported values. Several names occur in both tables with
 * different numbers. For example, MisuraIngressoPr1 is 24576 as a register and 103 as a sensor, so
 * an id must be taken from the table that matches its use.
 */
namespace IT.Evvorix.GarbeVik.Business.Constants
{
    /// <summary>
    /// Apart from WorkaroundTermostato, register numbers fall in three bands: from 20481 (0x5001),
    /// from 24576 (0x6000) and from 28672 (0x7000). Inside each band the constants are listed in
    /// ascending order.
    /// </summary>
    public static class RegistersId
    {
        /// <summary>
        /// This is the only register below 20481, outside the three bands.
        /// </summary>
        public const int WorkaroundTermostato       = 10304;
        public const int SbloccoDefinitivo          = 20481;
        public const int TimerAutoblocco            = 20483;
        public const int Compressore                = 20496;
        public const int Sbrinamento                = 20497;
        public const int Evaporatore                = 20498;
        public const int Luce                       = 20499;
        public const int MisuraIngressoPr1          = 24576;
        public const int MisuraIngressoPr2          = 24577;
        public const int MisuraTensione             = 24580;
        public const int UnitaTemperatura           = 24581;
        public const int ValoreSetPoint             = 24583;
        public const int NumeroSetPoint             = 24584;
        public const int SetPointEco                = 24585;
        public const int SetPoint1                  = 24587;
        public const int SetPoint2                  = 24588;
        public const int SetPoint3                  = 24589;
        public const int AlarmConnessione           = 24615;
        public const int AlarmMax                   = 24616;
        public const int AlarmMin                   = 24617;
        public const int AlarmPorta                 = 24624;
        public const int AlarmTensioneBassa         = 24626;
        public const int AlarmTensioneAlta          = 24627;
        public const int AlarmCompressore           = 24628;
        public const int AlarmAntiTheft             = 24629;
        public const int ResetContatore40           = 24640;
        public const int ResetContatore4B           = 24651;
        /// <summary>
        /// In this band ModalitaEco and ModalitaS1 to ModalitaS3 share their names with SensorsId
        /// entries, which hold 125 to 128 there.
        /// </summary>
        public const int BloccoFrigo                = 28672;
        public const int ModalitaEco                = 28674;
        public const int ModalitaS1                 = 28675;
        public const int ModalitaS2                 = 28676;
        public const int ModalitaS3                 = 28677;
        public const int CicloSbrinamento           = 28678;
        public const int TacitazioneAllarmi         = 28679;
        public const int SwitchPorta                = 28688;
    }

    /// <summary>
    /// Sensor numbers run from 52 to 135 with gaps. 103 to 129 run without a gap, while
    /// StatoDevice, InfoNotification, AlarmNotification, UnitaMisura and StatoSwitchPorta stand
    /// apart.
    /// </summary>
    public static class SensorsId
    {
        public const int StatoDevice = 52;
        public const int InfoNotification = 61;
        public const int AlarmNotification = 64;
        public const int MisuraIngressoPr1 = 103;
        public const int MisuraIngressoPr2 = 104;
        public const int MisuraTensione = 105;
        public const int StatoSbrinamento = 106;
        public const int PorteLow = 107;
        public const int PorteHi = 108;
        public const int NumAutoDefrost = 109;
        public const int NumManualDefrost = 110;
        public const int TotalOnHours = 111;
        public const int CompressorHours = 112;
        public const int DefrostHours = 113;
        public const int FanHours = 114;
        public const int LightHours = 115;
        public const int StatoCompressore = 116;
        public const int StatoEvaporatore = 117;
        public const int StatoLuce = 118;
        public const int StatoBloccoFrigo = 119;
        public const int ValoreSetPoint = 120;
        public const int SetPointEco = 121;
        public const int SetPoint1 = 122;
        public const int SetPoint2 = 123;
        public const int SetPoint3 = 124;
        public const int ModalitaEco = 125;
        public const int ModalitaS1 = 126;
        public const int ModalitaS2 = 127;
        public const int ModalitaS3 = 128;
        public const int CellId = 129;
        public const int UnitaMisura = 133;
        public const int StatoSwitchPorta = 135;
    }
}
