/*
 * Converts five raw reply bytes into supply readings. Both voltages are 13.7 plus 0.07 for each
 * step above the reference byte at index 0, and both currents are the raw byte times 9 mA. For
 * example, a reference of 100 and a system byte of 110 give about 14.4, and a reading below the
 * reference gives less than 13.7.
 */
using System;

namespace IntegrationsCommunication.Texecom
{
    public class Voltages
    {
        public double SystemVoltage { get; private set; }
        public double BatteryVoltage { get; private set; }
        public double SystemCurrent { get; private set; }
        public double BatteryChargingCurrent { get; private set; }

        /// <summary>
        /// Needs at least five bytes; a shorter array throws IndexOutOfRangeException.
        /// </summary>
        internal Voltages(byte[] significantBytes)
        {
            byte sysMinus = significantBytes[0];
            byte sys = significantBytes[1];
            byte batt = significantBytes[2];
            byte sysCurr = significantBytes[3];
            byte battCurr = significantBytes[4];

            SystemVoltage = 13.7 + Convert.ToInt32(sys - sysMinus) * 0.07;
            BatteryVoltage = 13.7 + Convert.ToInt32(batt - sysMinus) * 0.07;
            SystemCurrent = Convert.ToInt32(sysCurr) * 9; // in mA
            BatteryChargingCurrent = Convert.ToInt32(battCurr) * 9; // in mA
        }

        public override string ToString()
        {
            return string.Format("SystemVoltage: {0} SystemCurrent: {1} BatteryVoltage: {2} BatteryChargingCurrent: {3}", SystemVoltage, SystemCurrent, BatteryVoltage, BatteryChargingCurrent);
        }
    }
}
