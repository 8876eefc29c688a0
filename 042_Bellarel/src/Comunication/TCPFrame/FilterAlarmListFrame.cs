/*
 * Requests and parses the alarm and tamper states of all sensor points on one device. The request
 * holds only the device address. The reply gives the address, a point count and a packed field
 * with two status bits per point, which DecodeData expands into FilterAlarmListElement items
 * numbered from 1.
 */
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Interfaces;
using Bellarel.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class FilterAlarmListFrame : TCPFrameWithElements<FilterAlarmListElement>
    {
        public int? DeviceAddress { get; set; }
        public int? SensorAlarmPoints { get; set; }
        public byte[] SensorAlarmPointStates { get; set; }

        public FilterAlarmListFrame(int dev, IBellarelLogger l) : base(l, MessageType.NM_MT_FILTER_ALARMS)
        {
            DeviceAddress = dev;
            // Starts at zero on the outgoing side, though EncodeData sends only the address.
            SensorAlarmPoints = 0;
            SensorAlarmPointStates = new byte[] { };
        }

        public FilterAlarmListFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_FILTER_ALARMS)
        {
            SensorAlarmPointStates = new byte[] { };
        }

        protected override void DecodeData()
        {
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            SensorAlarmPoints = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
            SensorAlarmPointStates = ByteExtensions.GetPart(Data, 4, Data.Length - 4);

            // Four points share each byte, lowest bits first. Byte 0x1B gives point 1 status 3
            // (alarm and tamper), point 2 status 2 (tamper), point 3 status 1 (alarm) and point 4
            // status 0. Points past the end of the bytes are skipped.
            for (int i = 0; i < SensorAlarmPoints && SensorAlarmPointStates.Length > 0; i++)
            {
                if (SensorAlarmPointStates != null && i / 4 < SensorAlarmPointStates.Length)
                {
                    var status = (SensorAlarmPointStates[i / 4] >> ((i % 4) * 2)) & 3;
                    AddElem(new FilterAlarmListElement(i + 1, status));
                }
            }
        }

        public override string ToString()
        {
            return base.ToString() + $"DeviceAddress: {DeviceAddress}, SensorAlarmPointsCount: {SensorAlarmPoints} Alarms:{string.Join(" ", Elements)}";
        }

        protected override byte[] EncodeData()
        {
            List<byte> buffer = new List<byte>();

            if (DeviceAddress.HasValue)
            {
                buffer.AddRange(DeviceAddress.Value.getLittleEndian());
            }

            return buffer.ToArray();
        }
    }

    public class FilterAlarmListElement : IElementsListItem
    {
        public int? Number { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Bit 0 of the two-bit status is the alarm flag and bit 1 the tamper flag, the same split
        /// FilterAlarmFrame uses for its status byte.
        /// </summary>
        public bool IsAlarm => Status.IsBitSetInt(0);
        public bool IsTamper => Status.IsBitSetInt(1);

        public FilterAlarmListElement(int nb, int st)
        {
            Number = nb;
            Status = st;
        }

        public override string ToString()
        {
            return $"Number:{Number}, Alarm:{IsAlarm}, Tamper:{IsTamper}";
        }
    }
}
