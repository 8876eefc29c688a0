/*
 * Decodes a zone's two status bytes into one list of TexecomZoneStatus values, with the low-byte
 * results first. The two lowest bits of the low byte form a value from 0 to 3 that is cast
 * straight to a status. The low byte is also cast to the low flag enum for its remaining bits,
 * while the high byte is read only as flags. IsBypassed and IsTamper search this combined list.
 */
using Utilities.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Text;

namespace IntegrationsCommunication.Texecom
{
    public class ZoneStatus
    {
        public int ZoneNumber { get; private set; }
        public List<TexecomZoneStatus> Statuses { get; private set; }

        internal ZoneStatus(int zoneNumber, byte lowByteData, byte highByteData)
        {
            ZoneNumber = zoneNumber;
            Statuses = new List<TexecomZoneStatus>();

            List<TexecomZoneStatus> lStatus = GetZoneStatusFromLowByteData(lowByteData);
            List<TexecomZoneStatus> hStatus = GetZoneStatusFromHighByteData(highByteData);

            Statuses.AddRange(lStatus);
            Statuses.AddRange(hStatus);
        }

        private List<TexecomZoneStatus> GetZoneStatusFromLowByteData(byte lowByteData)
        {
            List<TexecomZoneStatus> data = new List<TexecomZoneStatus>();
            
            // lowByteData % 4 keeps bits 0 and 1, so a low byte of 0x22 gives 2, while its bit 5
            // is the ManualBypassed flag bit.
            int quotient = lowByteData % 4;
            data.Add((TexecomZoneStatus)quotient);

            var flags = (LowByteZoneStatusFlags)lowByteData;

            data.AddRange(flags.GetEnumListFromFlags<TexecomZoneStatus>());

            return data;
        }

        private List<TexecomZoneStatus> GetZoneStatusFromHighByteData(byte highByteData)
        {
            var flags = (HighByteZoneStatusFlags)highByteData;
            return flags.GetEnumListFromFlags<TexecomZoneStatus>();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Zone {0}: {1}", ZoneNumber, string.Join(" ", Statuses));

            return sb.ToString();
        }

        /// <summary>
        /// True if either bypass status appears anywhere in the combined list.
        /// </summary>
        public bool IsBypassed
        {
            get { return Statuses.Exists(x => x == TexecomZoneStatus.ManualBypassed || x == TexecomZoneStatus.AutoBypassed); }
        }

        public bool IsTamper
        {
            get { return Statuses.Exists(x => x == TexecomZoneStatus.Tamper); }
        }

        // ------/ Nested Classes /------

        #region Nested classes

        [Flags]
        private enum HighByteZoneStatusFlags
        {
            LatchedAlarm = 1 << 0,
            WalkTested = 1 << 1,
            ActivityRequired = 1 << 2
        }

        /// <summary>
        /// Bits 0 and 1 carry the two-bit value read by the modulo rather than independent flags,
        /// and bit 7 is named AlwaysZero.
        /// </summary>
        [Flags]
        private enum LowByteZoneStatusFlags
        {
            NotUsedAsFlagBit0 = 1 << 0,
            NotUsedAsFlagBit1 = 1 << 1,
            FaultPresent = 1 << 2,
            FailedTest = 1 << 3,
            Alarmed = 1 << 4,
            ManualBypassed = 1 << 5,
            AutoBypassed = 1 << 6,
            AlwaysZero = 1 << 7
        }

        #endregion
    }
}
