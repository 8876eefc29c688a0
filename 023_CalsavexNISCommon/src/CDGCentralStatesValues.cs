namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Bit masks of the CDG central's state word (holding register 0). The fault bits 0-8 follow
    /// the order of the device faults in CDGDamageType; bits 13-15 are the three alarm levels, as
    /// CDGCentralState reads them.
    /// </summary>
    public static class CDGCentralStatesValues
    {
        public const int BatteryFault = 0x0001;
        public const int BatteryCharger = 0x0002;
        public const int BatteryVoltage = 0x0004;
        public const int PowerIn = 0x0008;
        public const int BatteryMissing = 0x0010;
        public const int PowerLine = 0x0020;
        public const int Fuzes = 0x0040;
        public const int EEPROMWriting = 0x0080;
        public const int AKCNotAnswer = 0x0100;
        public const int FirstAlarm = 0x2000;
        public const int SecondAlarm = 0x4000;
        public const int ThirdAlarm = 0x8000;
    }
}
