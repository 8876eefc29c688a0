/*
 * Requests and parses the text description of a point on a device. A request is encoded as device
 * address, point number and description type. A reply is decoded from the same three fields at
 * offsets 0, 2 and 4, followed by ASCII text that fills the rest of the payload.
 */
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Interfaces;
using Bellarel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bellarel.Comunication.TCPFrame
{
    public class DescriptionFrame : TCPFrameBase, IActualiseFrame
    {
        public int? DeviceAddress { get; set; }
        public int? PointNumber { get; set; }
        public BellarelDescriptionEnum? DescriptionType { get; set; }
        public byte[] DescriptionArray { get; set; }
        public String Desc { get; set; }

        public DescriptionFrame(IBellarelLogger l) : base(l, MessageType.NM_MT_DESC)
        {
            DescriptionArray = new byte[] { };
        }

        public DescriptionFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_DESC)
        {
            DescriptionArray = new byte[] { };
        }

        public override string ToString()
        {
            return base.ToString() + $"DeviceAddress: {DeviceAddress}, Point: {PointNumber}, DescType:{DescriptionType}";
        }

        protected override void DecodeData()
        {
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            PointNumber = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
            DescriptionType = (BellarelDescriptionEnum)ByteExtensions.GetPart(Data, 4, 1).GetFromLittleEndianToInt();
            // Everything after the five header bytes is the text; the null branch below leaves
            // Desc empty rather than null when GetPart yields no slice.
            var descarr = ByteExtensions.GetPart(Data, 5, Data.Length - 5);
            if (descarr != null)
            {
                // NUL padding is stripped anywhere in the string, so "Gate" followed by two zero
                // bytes becomes "Gate".
                Desc = Encoding.ASCII.GetString(descarr).Replace("\0", string.Empty);
            }
            else
            {
                Desc = "";
            }

        }

        protected override byte[] EncodeData()
        {
            List<byte> buff = new List<byte>();
            // Unset fields are left out entirely, so all three must be set for the payload to
            // follow the offsets that DecodeData reads.
            if(DeviceAddress.HasValue)
            {
                buff.AddRange(DeviceAddress.Value.getLittleEndian());
            }
            if(PointNumber.HasValue)
            {
                buff.AddRange(PointNumber.Value.getLittleEndian());
            }
            if(DescriptionType.HasValue)
            {
                // The type is written as a single byte, as DecodeData expects.
                buff.Add((byte)DescriptionType.Value);
            }
            return buff.ToArray();
        }
    }
}
