/*
 * Serializable record of one alarm zone. It holds identity fields, state flags, the
 * przypisanieDoPodsystemow int array, and the last tamper, alarm and open times.
 */
using System;

namespace Quasaren.Common.Structs.Devices.Alarm
{
    [Serializable]
    public struct StructZone
    {
        public int num;
        public string name;
        public string description;
        public int status;
        public bool enabled;
        public bool connected;
        public bool tamper;
        public bool fault;
        public bool alarm;
        public bool open;
        public bool bypassed;
        /// <summary>
        /// The array is a reference, so copies of the struct share it. Editing its elements through
        /// one copy changes the others.
        /// </summary>
        public int[] przypisanieDoPodsystemow;
        public bool LowBattery;
        public bool DoorOpenToLongAlarm;
        public bool DoorForcedAlarm;
        public DateTime LastTamperStamp;
        public DateTime LastAlarmStamp;
        public DateTime LastOpenStamp;
    }
}
