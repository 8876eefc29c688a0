/*
 * Derives a contiguous zone range from a zone list. For example, zones 5, 6 and 9 give StartZone 5
 * and NumberOfZones 9−5+1=5, a span that includes the unlisted 7 and 8. The list is assumed to be
 * ascending, and First throws on an empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    public struct ReadZoneStatusCommandParameters
    {
        public int StartZone { get; private set; }

        public int NumberOfZones { get; private set; }

        public List<int> Zones { get; private set; }

        public ReadZoneStatusCommandParameters(List<int> zones)
            : this()
        {
            Zones = zones;
            StartZone = zones.First();
            NumberOfZones = zones.Last() - StartZone + 1;
        }

        public override string ToString()
        {
            return $"StartZone={StartZone} NumberOfZones={NumberOfZones} Zones= {string.Join(",", Zones)}";
        }
    }
}
