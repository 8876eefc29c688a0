using Calsavex.NIS.Common.ClientSide;
using Calteto.CaltetoDB;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoZones: ElementGroup
    {
        public CaltetoZones():base()
        {

        }

        public CaltetoZones(string name, long parentId, ClientType rootOwner) : base(name, parentId)
        {
            Owner = rootOwner;
        }

        /// <summary>
        /// A new element wraps an empty CaltetoDBZone, so its name comes from that zone's default
        /// Name.
        /// </summary>
        public override SystemElem CreateNewElement()
        {
            return CreateZone(new CaltetoDBZone());
        }

        public CaltetoZone AddZone(CaltetoDBZone sDBzone)
        {
            return CreateZone(sDBzone);
        }

        private CaltetoZone CreateZone(CaltetoDBZone sDBzone)
        {
            return new CaltetoZone(sDBzone, Id, Owner);
        }
    }
}
