/*
 * Reads a mate-status frame whose first payload byte sets IsActive, while the frame built for
 * sending has an empty payload.
 */
using Bellarel.Common;
using Bellarel.Enums;

namespace Bellarel.Comunication.TCPFrame
{
    public class MateStatFrame : TCPFrameBase
    {
        public bool? IsActive { get; private set; }
        public MateStatFrame(IBellarelLogger l) : base(l, MessageType.NM_MT_MATE_STAT) { }
        public MateStatFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_MATE_STAT){}
        protected override void DecodeData() {
            // Only 0x01 gives true and any other value gives false. IsActive stays null until
            // decoding runs.
            IsActive = Data[0] == 0x01;
        }
        protected override byte[] EncodeData() { return new byte[0]; }
        public override string ToString()
        {
            return base.ToString() + string.Format(" IsActive: {0}", IsActive);
        }
    }
}
