/*
 * Builds and formats loopback frames. The payload is the bytes already in Data, or MessageLength
 * zero bytes for a new frame. DecodeData is empty, so nothing is parsed out of incoming data.
 */
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Enums;

namespace Bellarel.Comunication.TCPFrame
{
    public class LoopbackFrame : TCPFrameBase
    {
        public LoopbackFrame(IBellarelLogger l) : base(l,MessageType.NM_MT_LOOPBACK)
        {
            // With no Data, EncodeData emits this many zeros, so a newly built loopback frame
            // carries two zero bytes.
            this.MessageLength = 2;
        }
        public LoopbackFrame(byte[] a, IBellarelLogger l) : base(a, l, MessageType.NM_MT_LOOPBACK) { }
        protected override void DecodeData() {}

        protected override byte[] EncodeData()
        {
            List<byte> arr = new List<byte>();
            if (Data != null) {
                arr.AddRange(Data);
            } else {
                for (int i = 0; i < MessageLength; i++) {
                    arr.Add(0);
                }
            }
            return arr.ToArray();
        }
        public override string ToString() {
            if (Data != null) {
                return base.ToString() + string.Join(" ",Data);
            } else {
                return base.ToString();
            }
        }
    }
}
