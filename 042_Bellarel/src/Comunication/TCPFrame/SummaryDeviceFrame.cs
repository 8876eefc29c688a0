/*
 * Represents a device summary message. A received frame yields a device address and a status byte
 * whose low five bits are read as fault, alarm and tamper flags. An outgoing frame carries the
 * address followed by one fixed byte. The parsing constructor only splits the frame; the values
 * appear once the base Decode runs DecodeData.
 */
using Bellarel.Comunication.TCPFrame;
using Bellarel.Enums;
using Bellarel.Common;
using Bellarel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class SummaryDeviceFrame : TCPFrameBase
    {
        #region Constructors

        /// <summary>
        /// Creates an empty instance of <see cref="SummaryDeviceFrame"/>
        /// </summary>
        public SummaryDeviceFrame(int dev, IBellarelLogger l)
            : base(l, MessageType.NM_MT_DEVC_SMRY)
        {
            DeviceAddress = dev;
        }

        /// <summary>
        /// Initialize new instance of <see cref="SummaryDeviceFrame"/> and parse raw data
        /// </summary>
        /// <param name="arr">Raw frame</param>
        public SummaryDeviceFrame(byte[] arr, IBellarelLogger l)
            : base(arr, l, MessageType.NM_MT_DEVC_SMRY)
        {
        }

        #endregion Constructors
        #region Properties

        public int? DeviceAddress { get; set; }

        /// <summary>
        /// Null until decoded, and while null every flag below reads false; the address constructor
        /// does not set it.
        /// </summary>
        public int? Status { get; set; }

        public bool IsCommunicationFail
        {
            get
            {
                // Bits 0 to 4 map in order to communication fail, site fault, critical diagnostic,
                // warning diagnostic and tamper; Status 0x12 sets bits 1 and 4, so IsAnySiteFault
                // and IsTamperAlarm read true.
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 0) : false;
            }
        }

        public bool IsAnySiteFault
        {
            get
            {
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 1) : false;
            }
        }

        public bool IsAnyCriticalDiagAlarmActive
        {
            get
            {
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 2) : false;
            }
        }

        public bool IsAnyWarningDiagAlarmActive
        {
            get
            {
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 3) : false;
            }
        }

        public bool IsTamperAlarm
        {
            get
            {
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 4) : false;
            }
        }
        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Decodes device address and status from data
        /// </summary>
        protected override void DecodeData()
        {
            // Bytes 0 and 1 hold the address and byte 2 holds the status; the status part is one
            // byte, so only bits 0 to 7 can be set.
            DeviceAddress = ByteExtensions.GetFromLittleEndianToInt(ByteExtensions.GetPart(Data, 0, 2));
            Status = ByteExtensions.GetFromLittleEndianToInt(ByteExtensions.GetPart(Data, 2, 1));

        }

        /// <summary>
        /// Encodes SummaryDeviceFrame to bytes
        /// </summary>
        /// <returns></returns>
        protected override byte[] EncodeData()
        {
            var l = new List<byte>();
            if (DeviceAddress != null)
                l.AddRange(DeviceAddress.Value.getLittleEndian());

            // The constant 0x01 is written even when no address is set, so the body is never empty
            // and is one byte longer than in SummaryInUseFrame.
            l.Add(0x01);
            return l.ToArray();
        }
        #endregion

        #region Public Methods

        public override string ToString()
        {
            string r = base.ToString();
            // Groups the site-fault and both diagnostic flags in one parenthesised pair, between
            // the communication flag and the tamper flag.
            String p = "DeviceAddress = " + DeviceAddress + ",IsCommunicationFail = " + IsCommunicationFail +
                ", " + String.Format("({0}, {1})", "IsAnySiteFault = " + IsAnySiteFault + ", IsAnyCriticalDiagAlarmActive = " + IsAnyCriticalDiagAlarmActive,
                ", IsAnyWarningDiagAlarmActive = " + IsAnyWarningDiagAlarmActive) +
                ", IsTamperAlarm = " + IsTamperAlarm;
            return String.Format("{0} {1}", r, p);
        }
        #endregion
    }
}
