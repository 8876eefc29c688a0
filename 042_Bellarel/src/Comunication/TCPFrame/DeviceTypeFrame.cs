/*
 * Queries device types and parses the per-device records that come back. The outgoing constructor
 * seeds one element with the device address, and EncodeData writes the Number of every element
 * that has one. DecodeData splits the reply into ten-byte records, and each record becomes a
 * DeviceTypeSimpleElem through its byte-array constructor.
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
    public class DeviceTypeFrame : TCPFrameWithElements<DeviceTypeSimpleElem>, IActualiseFrame
    {
        protected override void DecodeData()
        {
            // Records start at offsets 0, 10, 20 and so on; a slice that GetPart returns as null
            // is skipped instead of becoming an element.
            for (int i = 0; i < Data.Length; i += 10)
            {
                byte[] arr = ByteExtensions.GetPart(Data, i, 10);
                if (arr != null)
                {
                    var elem = new DeviceTypeSimpleElem(arr);
                    AddElem(elem);
                }
            }
        }

        protected override byte[] EncodeData()
        {
            List<byte> buffer = new List<byte>();
            foreach (DeviceTypeSimpleElem t in Elements)
            {
                if (t.Number.HasValue)
                {
                    buffer.AddRange(t.Number.Value.getLittleEndian());
                }
            }
            return buffer.ToArray();
        }

        public DeviceTypeFrame(int devAddr, IBellarelLogger l) : base(l, MessageType.NM_MT_DEVC_TYPE)
        {
            var simple = new DeviceTypeSimpleElem(devAddr);
            AddElem(simple);
        }

        public DeviceTypeFrame(byte[] frame, IBellarelLogger l) : base(frame, l, MessageType.NM_MT_DEVC_TYPE)
        {
            // Makes sure Elements is a list after construction, so EncodeData and ToString can
            // enumerate it even when no record was decoded.
            if (Elements == null)
            {
                Elements = new List<DeviceTypeSimpleElem>();
            }
        }

        public override string ToString()
        {
            return base.ToString() + $" Elements:{String.Join(" ", Elements)} ";
        }
    }

    public class DeviceTypeSimpleElem : IElementsListItem
    {
        public int? Type { get; set; }
        public int? TotalDiagAlarms { get; set; }
        public int? TotalAlarms { get; set; }
        public int? TotalPoints { get; set; }
        public int? Number { get; set; }

        public DeviceTypeSimpleElem(int devad)
        {
            Number = devad;
        }

        /// <summary>
        /// Record layout, each field two bytes little-endian: number at 0, type at 2, diagnostic
        /// alarm total at 4, alarm total at 6, point total at 8.
        /// </summary>
        public DeviceTypeSimpleElem(byte[] simple)
        {
            Number = ByteExtensions.GetPart(simple, 0, 2).GetFromLittleEndianToInt();
            Type = ByteExtensions.GetPart(simple, 2, 2).GetFromLittleEndianToInt();
            TotalDiagAlarms = ByteExtensions.GetPart(simple, 4, 2).GetFromLittleEndianToInt();
            TotalAlarms = ByteExtensions.GetPart(simple, 6, 2).GetFromLittleEndianToInt();
            TotalPoints = ByteExtensions.GetPart(simple, 8, 2).GetFromLittleEndianToInt();
        }
    }
}
