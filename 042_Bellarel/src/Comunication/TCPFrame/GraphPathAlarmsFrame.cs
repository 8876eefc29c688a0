/*
 * Requests and parses the graph-path alarms of one device. The reply holds the device address,
 * alarm point number and graph count, followed by twelve-byte graph records that DecodeData turns
 * into GraphAlarmElement items tagged with the alarm point number. The request carries only the
 * device address.
 */
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Interfaces;
using Bellarel.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class GraphPathAlarmsFrame : TCPFrameWithElements<GraphAlarmElement>, IActualiseFrame
    {
        /// <summary>
        /// A count of 0xFFFF marks a sensor that does not report ranges, so no graphs are decoded;
        /// HasRanges also requires at least one graph.
        /// </summary>
        public bool IsRangingSensor => GraphCount.HasValue && GraphCount != 0xffff;
        public bool HasRanges => IsRangingSensor && GraphCount > 0;

        public int? DeviceAddress { get; set; }
        public int? AlarmPointNumber { get; set; }
        public int? GraphCount { get; set; }
        public byte[] Graphs { get; set; }

        public GraphPathAlarmsFrame(int dev, IBellarelLogger l) : base(l, MessageType.NM_MT_GPS_PATH_ALARMS)
        {
            DeviceAddress = dev;
            Graphs = new byte[] { };
        }

        public GraphPathAlarmsFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_GPS_PATH_ALARMS)
        {
            Graphs = new byte[] { };
        }


        protected override void DecodeData()
        {
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            AlarmPointNumber = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
            GraphCount = ByteExtensions.GetPart(Data, 4, 2).GetFromLittleEndianToInt();
            Graphs = ByteExtensions.GetPart(Data, 6, Data.Length - 6);

            if (IsRangingSensor)
            {
                for (int i = 0; i < GraphCount; i++)
                {
                    // Records sit at offsets 0, 12, 24 and so on, so a count of 2 reads bytes 0 to
                    // 11 and 12 to 23; a null slice is skipped.
                    var gr = ByteExtensions.GetPart(Graphs, i * 12, 12);
                    if (gr != null)
                    {
                        AddElem(new GraphAlarmElement(AlarmPointNumber.Value, gr));
                    }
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
    }
}
