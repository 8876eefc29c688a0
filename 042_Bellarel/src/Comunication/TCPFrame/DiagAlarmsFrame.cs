/*
 * Requests and parses the list of diagnostic alarms of one device. The request carries only the
 * device address. The reply holds the address, an alarm count and a bit field with one bit per
 * alarm, which DecodeData expands into DiagAlarmListElement items numbered from 1, where Exists
 * reflects that alarm's bit.
 */
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Interfaces;
using Bellarel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class DiagAlarmsFrame : TCPFrameWithElements<DiagAlarmListElement>
    {
        public int? DeviceAddress { get; set; }
        public int? DiagAlarmsCount { get; set; }
        /// <summary>
        /// Holds the raw bit field of the last decoded reply; it is not public.
        /// </summary>
        byte[] Alarms { get; set; }

        public DiagAlarmsFrame(byte[] f, IBellarelLogger l) : base(f, l, MessageType.NM_MT_DIAG_ALARMS)
        {

        }

        public DiagAlarmsFrame(int dev, IBellarelLogger l) : base(l, MessageType.NM_MT_DIAG_ALARMS)
        {
            DeviceAddress = dev;
        }

        protected override void DecodeData()
        {
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            DiagAlarmsCount = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
            Alarms = ByteExtensions.GetPart(Data, 4, Data.Length - 4);

            if (DiagAlarmsCount != null && Alarms != null)
            {
                // The loop stops at the declared count or when the bit field runs out, whichever
                // comes first, so a count of 12 with a single byte yields only 8 elements. Bits
                // are read least significant first, so byte 0x81 sets alarms 1 and 8.
                for (int i = 0; i < DiagAlarmsCount && i / 8 < Alarms.Length; i++)
                {
                    var a = (Alarms[i / 8] >> (i % 8)) & 1;
                    AddElem(new DiagAlarmListElement(i + 1, (a == 0) ? false : true));
                }
            }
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

        public override string ToString()
        {
            return base.ToString() + $"DeviceAddress: {DeviceAddress}, DiagAlarmCount: {DiagAlarmsCount} Alarms:{String.Join(" ", Elements)}";
        }
    }

    public class DiagAlarmListElement : IElementsListItem
    {
        public int? Number { get; set; }
        public bool Exists { get; private set; }

        public DiagAlarmListElement(int dev, bool exist)
        {
            Number = dev;
            Exists = exist;
        }

        public override string ToString()
        {
            return $"Number:{Number} Exists:{Exists}";
        }
    }
}
