/*
 * Plain serializable holders for sensor data. One holds a detection range by point, side and start
 * and end values. The other holds a geographic position.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Bellarel.Common;
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using Translation;

namespace Calsavex.NIS.Common
    {
    [Serializable]
    public class BellarelSensorRangeInfo
        {
        /// <summary>
        /// Derived from Side and so excluded from XML. 0 gives "A", 1 gives "B", and any other
        /// value gives the translated "Unknown".
        /// </summary>
        [XmlIgnore]
        public string SideTitle
            {
            get
                {
                if (Side == 0)
                    {
                    return "A";
                    }
                if (Side == 1)
                    {
                    return "B";
                    }
                return dictionary.Instance["Unknown"];
                }
            }

        public int Point { get; set; }

        public int Side { get; set; }
        public int StartRange { get; set; }
        public int EndRange { get; set; }

        public BellarelSensorRangeInfo() : base()
            {
            }
        public BellarelSensorRangeInfo(int point, int side, int start, int end) : base()
            {
            Point = point;
            Side = side;
            StartRange = start;
            EndRange = end;
            }
        }
    [Serializable]
    public class BellarelSensorPositionInfo
        {
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public float Altitude { get; set; }

        public BellarelSensorPositionInfo() : base()
            {
            }
        /// <summary>
        /// Arguments come in altitude, longitude, latitude order, which is not the order the
        /// properties are declared in. Callers must follow the parameter order.
        /// </summary>
        public BellarelSensorPositionInfo(float altitude, float longitude, float latitude) : base()
            {
            Latitude = latitude;
            Altitude = altitude;
            Longitude = longitude;
            }
        }
    }
