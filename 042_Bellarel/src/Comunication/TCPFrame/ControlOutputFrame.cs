/*
 * Builds and parses the control message that switches one output point of one device on or off.
 * The outgoing constructor fills the three fields and EncodeData writes them in order. DecodeData
 * turns an incoming payload back into the same fields, reading two-byte little-endian device and
 * point addresses followed by a one-byte state.
 */
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class ControlOutputFrame : TCPFrameBase
    {
        public int? DeviceAddress { get; set; }
        public int? PointAddress { get; set; }
        public int? State { get; set; }

        public ControlOutputFrame(int dev, int point, bool state, IBellarelLogger l) : base(l, MessageType.NM_MT_CONTROL)
        {
            DeviceAddress = dev;
            PointAddress = point;
            // Stored as 0 or 1 so that EncodeData can write it as a single byte.
            State = state ? 1 : 0;
        }

        public ControlOutputFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_CONTROL)
        {
        }

        protected override void DecodeData()
        {
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            PointAddress = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
            State = ByteExtensions.GetPart(Data, 4, 1).GetFromLittleEndianToInt();
        }

        protected override byte[] EncodeData()
        {
            List<byte> buffer = new List<byte>();
            // Each field is written only when it has a value, so an unset field shortens the
            // payload instead of being zero-filled.
            if (DeviceAddress.HasValue) { buffer.AddRange(DeviceAddress.Value.getLittleEndian()); }
            if (PointAddress.HasValue) { buffer.AddRange(PointAddress.Value.getLittleEndian()); }
            if (State.HasValue) { buffer.Add(Convert.ToByte(State.Value)); }
            return buffer.ToArray();
        }

        public override string ToString()
        {
            return base.ToString() + $"DeviceAddress: {DeviceAddress}, Pointaddress: {PointAddress}, State:{State}";
        }
    }
}
