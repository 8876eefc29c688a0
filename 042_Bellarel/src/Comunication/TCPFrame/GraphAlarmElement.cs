/*
 * Holds one point of a graph alarm: the element number plus latitude, longitude and altitude, read
 * from a byte record as three consecutive 4-byte floats.
 */
using System;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Interfaces;
using Bellarel.Utilities;

namespace Bellarel.Comunication.TCPFrame
{
    public class GraphAlarmElement : IElementsListItem
    {
        public byte[] dataArray { get; set; }
        public int? Number { get; set; }
        public GraphAlarmElement(int nr, byte[] ar)
        {
            dataArray = ar;
            Number = nr;
            // Offsets 0, 4 and 8 each hold a float in BitConverter's machine byte order, so ar
            // must supply at least 12 bytes.
            Latitude = BitConverter.ToSingle(ar.GetPart(0, 4), 0);
            Longitude = BitConverter.ToSingle(ar.GetPart(4, 4), 0);
            Altitude = BitConverter.ToSingle(ar.GetPart(8, 4), 0);
        }
        public float Altitude { get; private set; }
        public float Longitude { get; private set; }
        public float Latitude { get; private set; }
    }
}
