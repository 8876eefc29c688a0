/*
 * Models a Galaxy RF pilot, an element placed in a partition and identified by UserID. It shows
 * its plain Name, adds alarm to the inherited states and AlarmZone to the inherited log types, and
 * keeps the inherited orders.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyRfPilot : SystemElem, IGalaxyElement
    {
        public GalaxyRfPilot()
        {           
        }

        /// <summary>
        /// No number is appended, unlike CDGZone; the display name is Name alone.
        /// </summary>
        public override string DisplayName
        {
            get { return this.Name; }
        }
        
        /// <summary>
        /// UserID is the key GalaxySortElementsOtherThanDefault uses to order RF pilots.
        /// </summary>
        public int UserID { get; set; }
        public int PartitionNb { get; set; }

        /// <summary>
        /// groupNb is stored as PartitionNb.
        /// </summary>
        public GalaxyRfPilot(string name, long parentId, int groupNb, int userid) : base(name, parentId)
        {
            PartitionNb = groupNb;
            UserID = userid;
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var torRet = new List<State>();
                torRet.AddRange(base.PossibleStates);
                torRet.Add(State.alarm);
                return torRet;
            }
        }


        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get { var logTypesRet = base.PossibleLogTypes.ToList(); logTypesRet.Add(LogType.AlarmZone); return logTypesRet; }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get { return base.PossibleOrders; }
        }

        public long GetParentId()
        {
            return this.ParentId;
        }
    }
}
