/*
 * Builds a sensor in-use frame for one device and decodes an in-use payload into one
 * SensorInUseListElement per sensor. DecodeData reads the address and sensor count from the first
 * four payload bytes, then takes a 4-bit group per sensor from the remaining bytes. Each element
 * reads bit 3 as in use, bit 2 as pre-alarm support, bit 1 as tamper support and bit 0 as alarm
 * support. EncodeData sends only the little-endian device address.
 */
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Enums;
using System.Collections;
using Bellarel.Utilities;
using Bellarel.Interfaces;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class SensorInUseFrame : TCPFrameWithElements<SensorInUseListElement>
    {
        public int? DeviceAddress { get; set; }
        public int? SensorAlarmPoints { get; set; }
        public byte[] SensorAlramPointsTroubleStates { get; set; }
        public SensorInUseFrame(int dev, IBellarelLogger l):base(l,MessageType.NM_MT_SENSOR_INUSE)
        {
            this.DeviceAddress = dev;
            this.SensorAlramPointsTroubleStates = new byte[0];
        }
        public SensorInUseFrame(byte[] arr, IBellarelLogger l):base(arr,l,MessageType.NM_MT_SENSOR_INUSE) {
            this.SensorAlramPointsTroubleStates = new byte[0];
        }

        protected override void DecodeData()
        {
            DeviceAddress = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            SensorAlarmPoints = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            SensorAlramPointsTroubleStates = Data.GetPart(4, Data.Length - 4);
            if (SensorAlarmPoints != null)
            {
                // The loop always runs SensorAlarmPoints times, but a sensor whose byte lies
                // beyond the data adds no element, so the list can be shorter than the count.
                for (int i = 0; i < SensorAlarmPoints; i++)
                {
                    if (SensorAlramPointsTroubleStates != null && i / 2 < SensorAlramPointsTroubleStates.Length)
                    {
                        // Two sensors share a byte. Even i takes the 4-bit group starting at bit
                        // position 0 and odd i the group at position 4, via the BitArray helpers.
                        // For example, i = 3 reads byte 1 from position 4 and becomes sensor
                        // number 4.
                        int st = new BitArray(SensorAlramPointsTroubleStates[i / 2].ConvertToBoolArray()).GetValue(((i % 2) > 0 ? 4 : 0), 4);
                        AddElem(new SensorInUseListElement(i + 1, st));
                    }
                }
            }
        }
        public override string ToString()
        {
            return base.ToString() + string.Format("DeviceAddress: {0}, SensorAlarmPointsCount: {1}, Sensors in-use:{2} ", DeviceAddress, SensorAlarmPoints, string.Join(" ", Elements));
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
    public class SensorInUseListElement : IElementsListItem
    {
        public int? Number { get; set; }
        /// <summary>
        /// Holds the 4-bit group decoded from the frame, and each Is* property below tests one bit
        /// of it.
        /// </summary>
        public int SensorStatus { get; set; }
        public SensorInUseListElement(int num, int st)
        {
            Number = num;
            SensorStatus = st;
        }
        public bool IsInUse
        {
            get
            {
                return SensorStatus.IsBitSetInt(3);
            }
        }
        public bool IsPreAlarmSupport
        {
            get
            {
                return SensorStatus.IsBitSetInt(2);
            }
        }
        public bool IsTamperSupport
        {
            get
            {
                return SensorStatus.IsBitSetInt(1);
            }
        }
        public bool IsAlarmSupport
        {
            get
            {
                return SensorStatus.IsBitSetInt(0);
            }
        }
        public override string ToString()
        {
            return string.Format("Sensor number:{0}, InUse:{1}, PreAlarmSupport:{2}, TamperSupport:{3}, AlarmSupport:{4}", Number, IsInUse, IsPreAlarmSupport, IsTamperSupport, IsAlarmSupport);
        }
    }
}
