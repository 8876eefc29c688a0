/*
 * Builds a range-alarm frame for a device and decodes a range-alarm payload into RangeAlarmElement
 * records. DecodeData takes the device address and range count from the first four payload bytes.
 * It splits the rest into fixed 11-byte records, and each record becomes an element with number,
 * side, start and stop. EncodeData sends only the little-endian device address.
 */
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Interfaces;
using Bellarel.Utilities;

namespace Bellarel.Comunication.TCPFrame
{
    public class RangeAlarmsFrame : TCPFrameWithElements<RangeAlarmElement>, IActualiseFrame
    {
        public int? DeviceAddress { get; set; }
        /// <summary>
        /// A missing count or a count of 0xFFFF makes this false, and in that case DecodeData adds
        /// no elements.
        /// </summary>
        public bool IsRangingSensor {
            get {
                if (RangeCount != null) {
                    if (RangeCount.Value != 0xFFFF) {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// True only when IsRangingSensor holds and the count is above zero.
        /// </summary>
        public bool HasRanges {
            get {
                if (IsRangingSensor) {
                    if (RangeCount > 0) {
                        return true;
                    }
                }
                return false;
            }
        }

        public int? RangeCount { get; set; }
        public byte[] Ranges { get; set; }
       
        public RangeAlarmsFrame(int dev, IBellarelLogger l) : base (l, MessageType.NM_MT_LRANGE_ALARMS) {
            DeviceAddress = dev;
            Ranges = new byte[0];
        }
        public RangeAlarmsFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_LRANGE_ALARMS)
        {
            Ranges = new byte[0];
        }

        protected override void DecodeData()
        {
            DeviceAddress = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            RangeCount = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            Ranges = Data.GetPart(4, Data.Length - 4);
            if (IsRangingSensor)
            {
                // Record i starts at byte i * 11 of Ranges, so with RangeCount 2 the records are
                // bytes 0–10 and 11–21. A null slice is skipped rather than decoded.
                for (int i = 0; i < RangeCount; i++)
                {
                    byte[] arr = Ranges.GetPart(i * 11, 11);
                    if (arr != null)
                    {
                        AddElem(new RangeAlarmElement(arr));
                    }
                }
            }
        }
        protected override byte[] EncodeData()
        {
            List<byte> arr = new List<byte>();
            if (DeviceAddress != null) {
                arr.AddRange(DeviceAddress.Value.getLittleEndian());
            }
            return arr.ToArray();
        }
    }
    public class RangeAlarmElement : IElementsListItem
    {
        public int? Number { get; set; }
        public byte[] dataArray { get; set; }
        public RangeSide Side { get; set; }
        public int RangeStart { get; set; }
        public int RangeStop { get; set; }
        /// <summary>
        /// Record layout is bytes 0–1 number, byte 2 side cast to RangeSide, bytes 3–6 start and
        /// bytes 7–10 stop, all little-endian.
        /// </summary>
        public RangeAlarmElement(byte[] ar)
        {
            dataArray = ar;
            Number = dataArray.GetPart(0, 2).GetFromLittleEndianToInt();
            Side = (RangeSide)dataArray.GetPart(2, 1).GetFromLittleEndianToInt();
            RangeStart = dataArray.GetPart(3, 4).GetFromLittleEndianToInt();
            RangeStop = dataArray.GetPart(7, 4).GetFromLittleEndianToInt();
        }
    }
}
