/*
 * Wraps a lock server zone as an element group whose name follows the wrapped zone.
 */
using Calsavex.NIS.Common.ClientSide;
using Calteto.CaltetoDB;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoZone : ElementGroup
    {
        private CaltetoDBZone zone;
       
        public CaltetoZone(): base()
        {

        }

        public CaltetoZone(string name, long parentId, ClientType rootOwner) : base(name, parentId)
        {
            Owner = rootOwner;
        }

        /// <summary>
        /// Chains to take the zone's name, then the Zone setter writes it again from the same zone.
        /// </summary>
        public CaltetoZone(CaltetoDBZone zone, long parentId, ClientType rootOwner):this(zone.Name, parentId, rootOwner)
        {
            Zone = zone;
        }

        public CaltetoDBZone Zone
        {
            get
            {
                return zone;
            }
            set
            {
                // value must not be null, since zone.Name is read right after; each assignment
                // renames the group.
                SetProperty(ref zone, value);
                Name = zone.Name;
            }
        }

        /// <summary>
        /// Reads and writes go straight through to Zone, so the flag is persisted only inside Zone
        /// and a null Zone throws.
        /// </summary>
        [XmlIgnore]
        public bool IsLowZone
        {
            get
            {
                return Zone.IsLow;
            }

            set
            {
                Zone.IsLow = value;
            }
        }

        /// <summary>
        /// The only state offered is noLicense.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates => new List<State>() { State.noLicense };

        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            return base.GetParents(elements);
        }
    }
}
