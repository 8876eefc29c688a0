/*
 * Decodes the system-status bytes of a reply into a flat list of TexecomSystemStatus values. The
 * constructor walks the bytes in order and gives each one an absolute block number, startBlock
 * plus its position. That number selects the private flag enum used to read the byte. The byte,
 * cast to that enum, goes to GetEnumListFromFlags for its status values, so the order of the
 * blocks decides the order of the list.
 */
using Utilities.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Text;

namespace IntegrationsCommunication.Texecom
{
    public class SystemStatus
    {
        /// <summary>
        /// Filled once by the constructor; the private setter keeps callers from replacing the
        /// list.
        /// </summary>
        public List<TexecomSystemStatus> Status { get; private set; }

        /// <summary>
        /// startBlock is the block offset of bytesData[0], so startBlock 2 with three bytes decodes
        /// blocks 2, 3 and 4; bytes beyond block 7 add nothing.
        /// </summary>
        internal SystemStatus(int startBlock, byte[] bytesData)
        {
            Status = new List<TexecomSystemStatus>();

            for (int index = 0; index < bytesData.Length; index++)
            {
                Status.AddRange(GetStatusFromByte(index + startBlock, bytesData[index]));
            }
        }

        /// <summary>
        /// byteIndex is the absolute block number, not the position in the reply; any value outside
        /// 0–7 matches no case and returns an empty list.
        /// </summary>
        private List<TexecomSystemStatus> GetStatusFromByte(int byteIndex, byte byteData)
        {
            List<TexecomSystemStatus> data = new List<TexecomSystemStatus>();

            switch (byteIndex)
            {
                case 0:
                    data = ((Block0Flags)byteData).GetEnumListFromFlags<TexecomSystemStatus>();
                    break;
                case 1:
                    data = ((Block1Flags)byteData).GetEnumListFromFlags<TexecomSystemStatus>();
                    break;
                case 2:
                    data = ((Block2Flags)byteData).GetEnumListFromFlags<TexecomSystemStatus>();
                    break;
                case 3:
                    data = ((Block3Flags)byteData).GetEnumListFromFlags<TexecomSystemStatus>();
                    break;
                case 4:
                    data = ((Block4Flags)byteData).GetEnumListFromFlags<TexecomSystemStatus>();
                    break;
                case 5:
                    data = ((Block5Flags)byteData).GetEnumListFromFlags<TexecomSystemStatus>();
                    break;
                case 6:
                    data = ((Block6Flags)byteData).GetEnumListFromFlags<TexecomSystemStatus>();
                    break;
                case 7:
                    data = ((Block7Flags)byteData).GetEnumListFromFlags<TexecomSystemStatus>();
                    break;
            }

            return data;
        }

        /// <summary>
        /// Joins the statuses with single spaces after a fixed label; an empty list leaves just the
        /// label.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("System Status: {0}", string.Join(" ", Status));

            return sb.ToString();
        }

        // ------/ Nested Classes /------

        #region Nested classes

        /// <summary>
        /// System status block 0 (Block offset 0).
        /// </summary>
        [Flags]
        private enum Block0Flags
        {
            /// <summary>
            /// Bit positions follow the block byte with bit 0 as the least significant bit, so a
            /// byte of 0x03 in block 0 sets ATSPathFault and MainsPowerOff.
            /// </summary>
            ATSPathFault = 1 << 0,
            MainsPowerOff = 1 << 1,
            AuxiliaryFuseBlown = 1 << 2,
            BellTamper = 1 << 3,
            AuxiliaryTamper = 1 << 4,
            PanelLidTamper = 1 << 5,
            EngineerWorking = 1 << 6,
            ConfirmDevices = 1 << 7
        }

        /// <summary>
        /// System status block 1 (Block offset 1).
        /// </summary>
        [Flags]
        private enum Block1Flags
        {
            ServiceRequired = 1 << 0,
            BellFuseBlown = 1 << 1,
            BatteryFault = 1 << 2,
            BatteryTestOn = 1 << 3,
            CourtesyLight = 1 << 4,
            SystemOpen = 1 << 5,
            FullyArmed = 1 << 6,
            ComsFailed = 1 << 7
        }

        /// <summary>
        /// System status block 2 (Block offset 2).
        /// </summary>
        [Flags]
        private enum Block2Flags
        {
            ComsSuccessful = 1 << 0,
            ComsActive = 1 << 1,
            UDLLockout = 1 << 2,
            UDLCallActive = 1 << 3,
            UDLEnabled = 1 << 4,
            ConfirmedAlarm = 1 << 5,
            Custom1StageA = 1 << 6,
            Custom1StageB = 1 << 7
        }

        /// <summary>
        /// System status block 3 (Block offset 3).
        /// </summary>
        [Flags]
        private enum Block3Flags
        {
            Custom2StageA = 1 << 0,
            Custom2StageB = 1 << 1,
            Custom2StageAorB = 1 << 2,
            RadioPadFailed = 1 << 3,
            RadioPadSuccessful = 1 << 4,
            NoRadioPadSignal = 1 << 5,
            RadioPadLost = 1 << 6,
            Custom3StageA = 1 << 7
        }

        /// <summary>
        /// System status block 4 (Block offset 4).
        /// </summary>
        [Flags]
        private enum Block4Flags
        {
            Custom3StageB = 1 << 0,
            Custom3StageAorB = 1 << 1,
            Custom4StageA = 1 << 2,
            Custom4StageB = 1 << 3,
            Custom4StageAorB = 1 << 4,
            Com1Fault = 1 << 5,
            Com2Fault = 1 << 6,
            Com1NoSignal = 1 << 7
        }

        /// <summary>
        /// System status block 5 (Block offset 5).
        /// </summary>
        [Flags]
        private enum Block5Flags
        {
            Com2NoSignal = 1 << 0,
            ComsFault = 1 << 1,
            RadioJamming = 1 << 2,
            RadioRXTamper = 1 << 3,
            DetectorTest = 1 << 4,
            ATSRemoteTest = 1 << 5,
            NoATSAvailable = 1 << 6,
            CIEFault = 1 << 7
        }

        /// <summary>
        /// System status block 6 (Block offset 6).
        /// </summary>
        [Flags]
        private enum Block6Flags
        {
            PSUFuseBlown = 1 << 0,
            PSUBatteryFault = 1 << 1,
            WDTestActive = 1 << 2,
            PSUMainsFault = 1 << 3,
            Com1PowerOn = 1 << 4,
            Com2PowerOn = 1 << 5,
            Com3PowerOn = 1 << 6,
            IPPathFault = 1 << 7
        }

        /// <summary>
        /// System status block 7 (Block offset 7).
        /// </summary>
        [Flags]
        private enum Block7Flags
        {
            /// <summary>
            /// Block 7 names only bits 0–2; the higher bits of that byte have no member here.
            /// </summary>
            LowFobBattery = 1 << 0,
            PSFailure = 1 << 1,
            ChargerFault = 1 << 2
        }

        #endregion
    }
}
