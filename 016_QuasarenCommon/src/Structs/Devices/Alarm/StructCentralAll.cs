namespace Quasaren.Common.Structs.Devices.Alarm
{
    /// <summary>
    /// The full description of one alarm panel that is added to or removed from a panel system.
    /// </summary>
    public class StructCentralAll : StructCentralMain
    {
        public string CENTRALA_VERSION;

        public bool Wire2SmokeAlarm;
        public bool WaterflowAlarm;
        public bool PKeyAlarm;
        public bool FKeyAlarm;
        public bool AKeyAlarm;

        public bool[] DuressAlarm;
        public bool[] WirelessLowBattery;
        public bool[] HKeypadLowBattery;

        /// <summary>
        /// The panel's own alarms: the keypad (P, F, A) keys, 2-wire smoke and waterflow, the
        /// flags an alarm reset clears.
        /// </summary>
        public bool IsAlarm()
        {
            return PKeyAlarm || FKeyAlarm || AKeyAlarm || Wire2SmokeAlarm || WaterflowAlarm;
        }
    }
}
