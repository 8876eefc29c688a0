/*
 * Builds a sensor-alarm list frame for one device and decodes a sensor-alarm list payload into one
 * AlarmListElement per sensor. DecodeData reads the address and sensor count from the first four
 * payload bytes, then unpacks a 2-bit status per sensor from the rest. Each element reads bit 0 as
 * alarm and bit 1 as tamper. EncodeData sends only the little-endian device address.
 */
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using Bellarel.Interfaces;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class SensorAlarmListFrame : TCPFrameWithElements<AlarmListElement>
    {
        public int? DeviceAddress { get; set; }
        public int? SensorCount { get; set; }
        public byte[] SensorAlarmPointStates { get; set; }
       
        public SensorAlarmListFrame(int dev, IBellarelLogger l) : base(l,MessageType.NM_MT_SENSOR_ALARMS)
        {
            this.DeviceAddress = dev;
            SensorAlarmPointStates = new byte[0];
        }
        public SensorAlarmListFrame(byte[] arr,IBellarelLogger l) : base(arr,l,MessageType.NM_MT_SENSOR_ALARMS) {
            SensorAlarmPointStates = new byte[0];
        }
        public override string ToString()
        {
            return base.ToString() + string.Format("DeviceAddress: {0}, SensorCount: {1} Alarms:{2}", DeviceAddress, SensorCount, string.Join(" ",Elements));
        }
        protected override void DecodeData()
        {
            DeviceAddress = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            SensorCount = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            SensorAlarmPointStates = Data.GetPart(4, Data.Length - 4);
        
            if (SensorCount != null && SensorAlarmPointStates.Length > 0)
            {
                // Four sensors share each state byte. The loop ends at the sensor count or the
                // last state byte, whichever comes first, and empty state bytes give no elements.
                for (int i = 0; i < SensorCount && i / 4 < SensorAlarmPointStates.Length; i++)
                {
                    // The shift is (i % 4) * 2 because multiplication binds tighter than >>. For
                    // example, i = 5 reads bits 2–3 of byte 1, so a byte of 0x0C gives status 3
                    // (alarm and tamper) for sensor number 6.
                    int status = (SensorAlarmPointStates[i / 4] >> (i % 4) * 2) & 0x03;
                    AddElem(new AlarmListElement(i + 1, status));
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
    public class AlarmListElement : IElementsListItem
    {
        public int? Number { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Bit 0 of the 2-bit status decoded from the frame.
        /// </summary>
        public bool IsAlarm {
            get {
                return Status.IsBitSetInt(0);
            }
        }
        public bool IsTamper
        {
            get
            {
                return Status.IsBitSetInt(1);
            }
        }
        public AlarmListElement(int nb,  int status)
        {
            Number = nb;
            Status = status;
        }
        public override string ToString()
        {
            return string.Format("Number:{0}, Alarm:{1}, Tamper:{2}", Number, IsAlarm, IsTamper);
        }
    }
}
