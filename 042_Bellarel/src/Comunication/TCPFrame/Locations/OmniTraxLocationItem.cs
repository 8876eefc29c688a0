/*
 * Decodes a location value with the same layout as FlexLocationItem: one int from the raw bytes,
 * Side from bit 14 and Active from bit 15, each as 1 or 0.
 */
using Bellarel.Common;
using Bellarel.Utilities;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Interfaces;



namespace Bellarel.Comunication.TCPFrame.Locations
{
    public class OmniTraxLocationItem : LocationItem
    {
        #region Constructors

        public OmniTraxLocationItem(int type, byte[] arr) : base(type, arr) { }

        #endregion Constructors

        #region Private Methods

        internal override void DecodeLocation()
        {
            Value = ByteExtensions.GetFromLittleEndianToInt(this.Location);
            Side = ByteExtensions.IsBitSetInt(Value, 14) == true ? 1 : 0;
            Active = ByteExtensions.IsBitSetInt(Value, 15) == true ? 1 : 0;
            // The 0x3FFF mask drops the two flag bits, so the largest Meter is 16383, and a raw
            // 0x4010 gives Side 1, Active 0 and Meter 16.
            Meter = 0x3FFF & Value;
        }

        #endregion

        #region properties
        protected int Value { get; private set; }
        public int? Meter { get; private set; }
        public int? Side { get; private set; }
        public int? Active { get; private set; }

        #endregion
    }
}
