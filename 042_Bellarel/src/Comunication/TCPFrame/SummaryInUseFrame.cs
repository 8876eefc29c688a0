/*
 * Represents an in-use summary message with the same body layout as SummaryDeviceFrame. Decoding
 * reads a two-byte address and a one-byte status from Data, and five properties test bits 0 to 4
 * of that status. Encoding differs by writing only the address, with no extra byte.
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
    public class SummaryInUseFrame : TCPFrameBase
    {
        #region Constructors

        /// <summary>
        /// Creates an empty instance of <see cref="SummaryInUseFrame"/>
        /// </summary>
        public SummaryInUseFrame(int dev, IBellarelLogger l)
            : base(l, MessageType.NM_MT_SMRY_INUSE)
        {
            DeviceAddress = dev;
        }

        /// <summary>
        /// Initialize new instance of <see cref="SummaryInUseFrame"/> and parse raw data
        /// </summary>
        /// <param name="arr">Raw frame</param>
        public SummaryInUseFrame(byte[] arr, IBellarelLogger l)
            : base(arr, l, MessageType.NM_MT_SMRY_INUSE)
        {
        }

        #endregion Constructors
        #region Properties

        public int? DeviceAddress { get; set; }

        /// <summary>
        /// Stays null until DecodeData sets it; each flag property returns false while it is null
        /// rather than reading a bit.
        /// </summary>
        public int? Status { get; set; }

        public bool IsCommunicationFault
        {
            get
            {
                // Status 0x0C sets bits 2 and 3, so IsCriticalDiagAlarm and IsWarning read true
                // and the other three read false.
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 0) : false;
            }
        }

        public bool IsCommunicationSiteFault
        {
            get
            {
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 1) : false;
            }
        }

        public bool IsCriticalDiagAlarm
        {
            get
            {
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 2) : false;
            }
        }

        public bool IsWarning
        {
            get
            {
                return Status != null ? ByteExtensions.IsBitSetInt(Status.Value, 3) : false;
            }
        }

        public bool IsTamper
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
            // The address comes from bytes 0 and 1 and the status from byte 2; any later bytes are
            // ignored.
            DeviceAddress = ByteExtensions.GetFromLittleEndianToInt(ByteExtensions.GetPart(Data, 0, 2));
            Status = ByteExtensions.GetFromLittleEndianToInt(ByteExtensions.GetPart(Data, 2, 1));

        }

        /// <summary>
        /// Encodes SummaryInUseFrame to bytes
        /// </summary>
        /// <returns></returns>
        protected override byte[] EncodeData()
        {
            var l = new List<byte>();
            // With no address the body is empty, and EncodeHeader then writes the length bytes
            // 0x01, 0x00, as it does for any empty body.
            if (DeviceAddress != null)
                l.AddRange(DeviceAddress.Value.getLittleEndian());
            return l.ToArray();
        }
        #endregion

        #region Public Methods

        public override string ToString()
        {
            string r = base.ToString();
            // Lists the address and communication fault first, then the site fault and diagnostic
            // flags in parentheses, then tamper.
            String p = "DeviceAddress = " + DeviceAddress + ",IsCommunicationFault = " + IsCommunicationFault +
                ", " + String.Format("({0}, {1})", "IsCommunicationSiteFault = " + IsCommunicationSiteFault + ", IsCriticalDiagAlarm = " + IsCriticalDiagAlarm,
                ", IsWarning = " + IsWarning) +
                ", IsTamper = " + IsTamper;
            return String.Format("{0} {1}", r, p);
        }
        #endregion
    }
}
