/*
 * Handles the communication status message in both directions. The sending constructor puts one
 * device number in the element list, and EncodeData writes the numbers. Received payloads are cut
 * into 4-byte records, and each becomes a DeviceStatus element.
 */
using Bellarel.Common;
using Bellarel.Interfaces;
using Bellarel.Utilities;
using Bellarel.Enums;
using System;
using System.Collections.Generic;

namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// Communication status frame
    /// </summary>
    public class CommunicationStatusFrame : TCPFrameWithElements<DeviceStatus>
    {
        public CommunicationStatusFrame(byte[] frame, IBellarelLogger l) : base(frame, l, MessageType.NM_MT_COMM_STAT)
        {

        }
        /// <summary>
        /// Constructor for sending frame (set device number to get his status)
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="l"></param>
        public CommunicationStatusFrame(int dev, IBellarelLogger l) : base(l, MessageType.NM_MT_COMM_STAT)
        {

            AddElem(new DeviceStatus(dev));
        }
        /// <summary>
        /// Decoding data from Frame
        /// </summary>
        protected override void DecodeData()
        {
            // The payload is read in 4-byte steps, so an 8-byte payload gives two records, at
            // offsets 0 and 4.
            for (int i = 0; i < Data.Length; i += 4)
            {
                DeviceStatus web = new DeviceStatus(Data.GetPart(i, 4));
                AddElem(web);
            }
        }
        /// <summary>
        /// Create byte array for send frame 
        /// </summary>
        /// <returns></returns>
        protected override byte[] EncodeData()
        {
            List<byte> res = new List<byte>();
            foreach (DeviceStatus d in Elements)
            {
                // Elements with no number are skipped, and only device numbers are written; status
                // values are not sent.
                if(d.Number != null)
                    res.AddRange(d.Number.Value.getLittleEndian());
            }
            return res.ToArray();
        }

        public override string ToString()
        {
            return String.Format("{0} {1}", base.ToString(), String.Join(" ", Elements));
        }
    }

    public class DeviceStatus : IElementsListItem
    {

        /// <summary>
        /// is device connected
        /// </summary>
        public bool? IsConnected { get; private set; }

        public int? Number { get; set; }

        /// <summary>
        /// Bellarel device status from bellarel_types
        /// </summary>
        public byte? CommStatus { get; private set; }

        public DeviceStatus(int DeviceAddr)
        {
            Number = DeviceAddr;
            // A status built for a request starts with CommStatus 0, and IsConnected stays null.
            CommStatus = 0;
        }

        public DeviceStatus(byte[] simple)
        {
            // Bytes 0–1 hold the little-endian device number and byte 2 is the connected flag,
            // true only when it equals 1. Byte 3 holds the communication status.
            Number = simple.GetPart(0, 2).GetFromLittleEndianToInt();
            IsConnected = (simple.GetPart(2, 1).GetFromLittleEndianToInt() == 1);
            CommStatus = Convert.ToByte(simple.GetPart(3, 1).GetFromLittleEndianToInt());
        }

        public override string ToString()
        {
            return String.Format("DeviceAddress: {0}, IsConnected: {1}, CommStatus: {2}", Number, IsConnected, CommStatus);
        }
    }
}
