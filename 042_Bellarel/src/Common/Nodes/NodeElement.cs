using System.Collections.Generic;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Enums;
using Bellarel.Interfaces;

namespace Bellarel.Common.Nodes
{
    /// <summary>
    /// A point of a device (a control or, as SensorNodeElement, a sensor zone) with its name. A
    /// point with no description is named after its kind and number, e.g. "ControlPoint 2".
    /// </summary>
    public class NodeElement : INodeElement
    {
        public string Name { get; set; }
        public int Nb { get; set; }

        public NodeElement(string name, int nb, BellarelDescriptionEnum type)
        {
            Name = name;
            Nb = nb;
        }

        public NodeElement(int nb, BellarelDescriptionEnum type) : this(type + " " + nb, nb, type)
        {
        }
    }

    /// <summary>
    /// A sensor zone, with the ranges and GPS positions the manager reports for it.
    /// </summary>
    public class SensorNodeElement : NodeElement
    {
        public List<RangeInfoElement> Ranges { get; set; } = new List<RangeInfoElement>();
        public List<PositionInfoElement> Positions { get; set; } = new List<PositionInfoElement>();

        public SensorNodeElement(string name, int nb, BellarelDescriptionEnum type) : base(name, nb, type)
        {
        }

        public SensorNodeElement(int nb, BellarelDescriptionEnum type) : base(nb, type)
        {
        }
    }

    /// <summary>
    /// A long-range zone of a sensor point: the side of the cable and the start and end of the range.
    /// </summary>
    public class RangeInfoElement
    {
        public int Point { get; set; }
        public RangeSide Side { get; set; }
        public int Start { get; set; }
        public int End { get; set; }

        public RangeInfoElement(int point, RangeSide side, int start, int end)
        {
            Point = point;
            Side = side;
            Start = start;
            End = end;
        }
    }

    /// <summary>
    /// A GPS point on the path of a sensor point (the point that the zone holding it is).
    /// </summary>
    public class PositionInfoElement
    {
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public float Altitude { get; set; }

        public PositionInfoElement(int point, float latitude, float longitude, float altitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }
    }
}
