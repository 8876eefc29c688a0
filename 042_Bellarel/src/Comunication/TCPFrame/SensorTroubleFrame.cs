/*
 * Builds a sensor trouble frame for one device and decodes a trouble payload into one
 * SensorTroubleListElem per sensor alarm point. DecodeData reads the address and point count from
 * the first four payload bytes, then unpacks one trouble bit per point from the remaining bytes.
 * EncodeData sends only the little-endian device address.
 */
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using Bellarel.Interfaces;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class SensorTroubleFrame : TCPFrameWithElements<SensorTroubleListElem>
    {
        public int? DeviceAddress { get; set; }
        public int? SensorAlarmPoints { get; set; }
        /// <summary>
        /// Raw state bytes after the four-byte header, kept alongside the decoded elements.
        /// </summary>
        public byte[] SensorAlramPointsTroubleStates { get; set; }
        public SensorTroubleFrame(int dev, IBellarelLogger l) : base(l,MessageType.NM_MT_SENSOR_TRBL)
        {
            DeviceAddress = dev;
            SensorAlramPointsTroubleStates = new byte[0];
        }
        public SensorTroubleFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_SENSOR_TRBL) {
            SensorAlramPointsTroubleStates = new byte[0];
        }
        protected override void DecodeData()
        {
            DeviceAddress = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            SensorAlarmPoints = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            SensorAlramPointsTroubleStates = Data.GetPart(4, Data.Length - 4);
            // Empty state bytes give no elements. Otherwise the loop ends at the point count or
            // the last state byte, whichever comes first.
            if (SensorAlarmPoints != null && SensorAlramPointsTroubleStates.Length > 0)
            {
                for (int i = 0; i < SensorAlarmPoints && i / 8 < SensorAlramPointsTroubleStates.Length; i++)
                {
                    // Point i uses bit i % 8 of byte i / 8 through the IsBitSet helper. For
                    // example, i = 9 tests bit 1 of byte 1 and becomes element number 10.
                    if (SensorAlramPointsTroubleStates[i / 8].IsBitSet(i % 8))
                    {
                        AddElem(new SensorTroubleListElem(i + 1, true));
                    }
                    else
                    {
                        AddElem(new SensorTroubleListElem(i + 1, false));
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
        public override string ToString()
        {
            return base.ToString() + string.Format("DeviceAddress: {0}, SensorCount: {1}, Elements:{2} ",  DeviceAddress, SensorAlarmPoints,string.Join(" ",Elements));
        }
    }
    public class SensorTroubleListElem : IElementsListItem
    {
        public int? Number { get; set; }
        public bool HasTrouble { get; set; }
        public SensorTroubleListElem(int num,bool hasAlarm)
        {
            Number = num;
            HasTrouble = hasAlarm;
        }
        public override string ToString()
        {
            return string.Format("Number: {0}, HasTrouble: {1}", Number, HasTrouble);
        }
    }
 }
