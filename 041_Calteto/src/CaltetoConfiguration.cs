/*
 * Holds one configuration snapshot: CaltetoServer.GetCaltetoConfiguration fills it and passes it
 * in the configuration-changed event. Each list stays null until it is assigned.
 */
using System.Collections.Generic;
using Calteto.Elements;
using Calteto.CaltetoDB;

namespace Calteto
{
    public class CaltetoConfiguration
    {    
        public List<SDoor> Doors { get; set; }
        public List<CaltetoDBLocker> Lockers { get; set; } = null;
        public List<CaltetoDBZone> Zones { get; set; } = null;
        public List<CaltetoDBLocation> Locations { get; set; } = null;
        public List<CaltetoDBFunction> Functions { get; set; } = null;


        public CaltetoConfiguration()
        {
           
        }
    }
}
