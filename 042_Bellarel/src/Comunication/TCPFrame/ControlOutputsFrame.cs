/*
 * Handles the message that carries the on/off states of many points of one device as a bit field.
 * DecodeData reads the device address and point count, then unpacks one bit per point, least
 * significant bit first, into PointListElement items numbered from 1. EncodeData writes the
 * address and, when there are elements and a count, packs the elements' IsActive flags back into
 * bytes the same way.
 */
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Interfaces;
using Bellarel.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class ControlOutputsFrame : TCPFrameWithElements<PointListElement>
    {
        public int? DeviceAddress { get; set; }
        public int? PointsControl { get; set; }
        public byte[] PointsStates { get; set; }

        public ControlOutputsFrame(int dev, IBellarelLogger l) : base(l, MessageType.NM_MT_CONTROLS)
        {
            DeviceAddress = dev;
            PointsStates = new byte[] { };
        }

        public ControlOutputsFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_CONTROLS)
        {
            PointsStates = new byte[] { };
        }

        protected override void DecodeData()
        {
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            PointsControl = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
            PointsStates = ByteExtensions.GetPart(Data, 4, Data.Length - 4);

            // Example: a count of 10 with state bytes 0x05 0x02 makes points 1 and 3 active from
            // the first byte and point 10 (i = 9, bit 1 of the second byte) active; points beyond
            // the available bytes are skipped.
            for (int i=0; PointsStates != null  && i < PointsControl; i++)
            {
                if (PointsStates != null && i / 8 < PointsStates.Length)
                {
                    var state = (PointsStates[i / 8] >> (i % 8)) & 1;
                    AddElem(new PointListElement(i + 1, state));
                }
            }
        }

        protected override byte[] EncodeData()
        {
            List<byte> buffer = new List<byte>();
            if(DeviceAddress.HasValue)
            {
                buffer.AddRange(DeviceAddress.Value.getLittleEndian());
            }
            if(Elements != null && Elements.Count() > 0)
            {
                // The count and the bit field go out only together. BitArray.CopyTo puts element 0
                // in bit 0 of the first byte, which matches the decode order, and the byte count
                // rounds up, so 10 elements take 2 bytes.
                if(PointsControl.HasValue)
                {
                    buffer.AddRange(PointsControl.Value.getLittleEndian());
                    var arr = new BitArray(Elements.Select(x => x.IsActive).ToArray());
                    var bytes = new byte[(arr.Length + 7) / 8];
                    arr.CopyTo(bytes, 0);
                    buffer.AddRange(bytes);
                }
                
            }
            return buffer.ToArray();
        }

        public override string ToString()
        {
            return base.ToString() + $"DeviceAddress: {DeviceAddress}, PointCount: {PointsControl}, Controls:{String.Join(" ", Elements)}";
        }
    }

    public class PointListElement : IElementsListItem
    {
        public int? Number { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Only bit 0 of Status counts, so a decoded value of 0 or 1 maps directly to false or
        /// true.
        /// </summary>
        public bool IsActive => Status.IsBitSetInt(0);

        public PointListElement(int nb, int status)
        {
            Number = nb;
            Status = status;
        }

        public override string ToString()
        {
            return $"Number:{Number}, Active:{IsActive}";
        }
    }
}
