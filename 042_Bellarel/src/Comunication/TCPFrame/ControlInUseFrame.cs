/*
 * Requests and decodes which zone or control points on one device are in use. An outgoing frame
 * carries only the device address. An incoming frame carries the address, a point count and a bit
 * field, and one numbered element is created per point.
 */
using Bellarel.Common;
using Bellarel.Interfaces;
using Bellarel.Utilities;
using Bellarel.Enums;
using System.Collections.Generic;

namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// List of inUse Zone/Control points
    /// </summary>
    public class ControlInUseFrame : TCPFrameWithElements<ControlInUseListElement>
    {
        public int? DeviceAddress { get; set; }
        public int? ControlPointsCount { get; set; }
        public byte[] ControlPointsStates { get; set; }
        public ControlInUseFrame(int dev, IBellarelLogger l) : base(l, MessageType.NM_MT_CONTROL_INUSE)
        {
            DeviceAddress = dev;
            // The states array starts empty; DecodeData replaces it with the payload bytes that
            // follow the two header fields.
            ControlPointsStates = new byte[0];
        }

        public ControlInUseFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_CONTROL_INUSE)
        {
            ControlPointsStates = new byte[0];
        }

        public override string ToString()
        {
            return base.ToString() + string.Format("DeviceAddress: {0}, ControlPointsCount: {1}, Controls in-use:{2} ", DeviceAddress, ControlPointsCount, string.Join(" ", Elements));
        }

        protected override void DecodeData()
        {
            // Bytes 0–1 hold the device address and bytes 2–3 the point count, both little-endian.
            // The state bits follow from byte 4.
            DeviceAddress = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            ControlPointsCount = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            ControlPointsStates = Data.GetPart(4, Data.Length - 4);
            if (ControlPointsCount != null)
            {
                for (int i = 0; i < ControlPointsCount; i++)
                {
                    if (ControlPointsStates != null)
                    {
                        // Point i uses bit i mod 8 of byte i / 8, counting from the lowest bit.
                        // For i = 10 that is bit 2 of byte 1.
                        int stateBit = ((ControlPointsStates[i / 8] >> (i % 8)) & 0x01);
                        // Element numbers are 1-based, so bit index 10 becomes control point 11.
                        AddElem(new ControlInUseListElement(i + 1, stateBit));
                    }
                }
            }
        }

        protected override byte[] EncodeData()
        {
            // Only the device address is encoded; the request carries no point data.
            List<byte> res = new List<byte>();
            if (DeviceAddress != null)
                res.AddRange(DeviceAddress.Value.getLittleEndian());
            return res.ToArray();
        }
    }
    /// <summary>
    /// InUse List element
    /// </summary>
    public class ControlInUseListElement : IElementsListItem
    {
        /// <summary>
        /// Zone/Control point number
        /// </summary>
        public int? Number { get; set; }
        /// <summary>
        /// Zone/Control point state (In use/Out of use)
        /// </summary>
        public int ControlStatus { get; set; }

        public ControlInUseListElement(int num, int st)
        {
            Number = num;
            ControlStatus = st;
        }

        public bool IsInUse
        {
            get
            {
                // Any positive status counts as in use, and decoded elements only ever hold 0 or
                // 1.
                return (ControlStatus > 0);
            }
        }

        public override string ToString()
        {
            return string.Format("Control number:{0}, InUse:{1}", Number, IsInUse);
        }
    }
}
