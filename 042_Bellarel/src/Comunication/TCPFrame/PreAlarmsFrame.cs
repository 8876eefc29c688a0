/*
 * Builds a pre-alarm frame for one device and decodes a pre-alarm payload into one
 * PreAlarmListElem per sensor alarm point. The address constructor sets DeviceAddress, and
 * EncodeData writes that address little-endian as the whole payload. The byte-array constructor
 * passes existing frame bytes to the base. DecodeData reads the address and point count from the
 * first four payload bytes. It then unpacks one state bit per point from the remaining bytes into
 * the element list.
 */
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using Bellarel.Interfaces;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class PreAlarmsFrame : TCPFrameWithElements<PreAlarmListElem>
    {
        public int? DeviceAddress { get; set; }
        public int? SensorAlarmPoints { get; set; }
        public byte[] SensorAlarmPointStates { get; set; }

        public PreAlarmsFrame(int dev, IBellarelLogger l) : base(l,MessageType.NM_MT_PRE_ALARMS)
        {
            DeviceAddress = dev;
            SensorAlarmPoints = 0;
            SensorAlarmPointStates = new byte[0];
        }
        public PreAlarmsFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_PRE_ALARMS)
        {
            SensorAlarmPoints = 0;
            SensorAlarmPointStates = new byte[0];
        }
        protected override void DecodeData()
        {
            DeviceAddress = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            SensorAlarmPoints = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            SensorAlarmPointStates = Data.GetPart(4, Data.Length - 4);
            // No elements are added when the state bytes are empty. The loop also stops at the
            // last available byte, so a count larger than the bytes can cover yields fewer
            // elements.
            if (SensorAlarmPoints != null && SensorAlarmPointStates.Length > 0)
            {
                for (int i = 0; i < SensorAlarmPoints && i / 8 < SensorAlarmPointStates.Length; i++)
                {
                    // Point i uses bit i % 8 of byte i / 8, least significant bit first. For
                    // example, i = 10 reads bit 2 of byte 1 and becomes element number 11.
                    if (((SensorAlarmPointStates[i / 8] >> (i % 8)) & 0x01) != 0)
                    {
                        AddElem(new PreAlarmListElem(i + 1, true));
                    }
                    else
                    {
                        AddElem(new PreAlarmListElem(i + 1, false));
                    }
                }
            }
        }
        public override string ToString()
        {
            return base.ToString() + string.Format("DeviceAddress: {0}, SensorAlarmPointsCount: {1} Alarms:{2}", DeviceAddress, SensorAlarmPoints,string.Join(" ",Elements));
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
     
     public class PreAlarmListElem : IElementsListItem
    {
         public int? Number { get; set; }
         public bool IsPreAlarm { get; set; }
         public PreAlarmListElem(int num,bool pre)
        {
            Number = num;
            IsPreAlarm = pre;
        }
         public override string ToString()
         {
             return string.Format("Number:{0} prealarm:{1}", Number, IsPreAlarm);
         }
     }
}
