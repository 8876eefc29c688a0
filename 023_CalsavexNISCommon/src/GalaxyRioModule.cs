/*
 * Models a Galaxy RIO module placed by MagistralNb, RioId and RioNumber under its parent. It
 * offers a fixed set of log types and extends the inherited states.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyRioModule : SystemElem, IGalaxyElement
    {
        public GalaxyRioModule() { }

        public GalaxyRioModule(string name, long parentId, int magistralNb, int rioId, int rioNumber) :base(name, parentId)
        {
            MagistralNb = magistralNb;
            RioId = rioId;
            RioNumber = rioNumber;
        }

        public int MagistralNb { get; set; }
        public int RioId { get; set; }
        /// <summary>
        /// RioNumber is the key GalaxySortElementsOtherThanDefault uses to order RIO modules.
        /// </summary>
        public int RioNumber { get; set; }

        /// <summary>
        /// The base log types are replaced, not extended: only AlarmZone and StopedZoneAlarm are
        /// offered.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get { return new List<LogType>() { LogType.AlarmZone, LogType.StopedZoneAlarm }; }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // open, alarm, sabotage and damage come first, followed by the inherited states.
                var torRet = new List<State>() { State.open, State.alarm, State.sabotage, State.damage };
                torRet.AddRange(base.PossibleStates);
                return torRet;
            }
        }

        public long GetParentId()
        {
            return this.ParentId;
        }
    }
}
