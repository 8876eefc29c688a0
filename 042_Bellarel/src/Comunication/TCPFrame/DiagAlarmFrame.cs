/*
 * Parses a report of one point's diagnostic alarm state: device address and point address as
 * two-byte little-endian values, then a state byte. Setters are private, so the values come only
 * from DecodeData, and EncodeData sends an empty payload.
 */
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;

namespace Bellarel.Comunication.TCPFrame
{
    public class DiagAlarmFrame : TCPFrameBase
    {
        public int? DeviceAddress { get; private set; }
        public int? PointAddress { get; private set; }
        public bool? AlarmState { get; private set; }

        public DiagAlarmFrame(byte[] f, IBellarelLogger l) : base(f, l, MessageType.NM_MT_DIAG_ALARM)
        {

        }

        public override string ToString()
        {
            return base.ToString() + " Device: " + DeviceAddress.ToString() + " Point: " + PointAddress.ToString() + " AlarmStatus: " + AlarmState.ToString();
        }

        protected override void DecodeData()
        {
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            PointAddress = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
            // Only a byte equal to exactly 1 counts as active; any other value gives false.
            AlarmState = (Data[4] == 1);
        }

        protected override byte[] EncodeData()
        {
            return new byte[] { };
        }
    }
}
