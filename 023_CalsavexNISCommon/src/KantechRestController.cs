/*
 * Represents a Kantech REST controller, the parent of doors, inputs and relays, identified by its
 * device number ControlerNb and offering controller-specific states and log types ahead of the
 * base ones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class KantechRestController : SystemElem, IKantechRestElement, IHasChildrenToChangeParentId
    {
        public int ControlerNb { get; set; }

        public KantechRestController() : base()
        { }

        public KantechRestController(string name, long parentId, int controlerNb) : base(name, parentId)
        {
            this.ControlerNb = controlerNb;
        }

        [XmlIgnore()]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The controller's own states come first, followed by the base list.
                List<State> res = new List<State>() { State.damage, State.alarm };
                res.AddRange(base.PossibleStates);
                return res;
            }
        }
        [XmlIgnore()]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<Logs.Enum.LogType>() { Logs.Enum.LogType.CARD_READER_DEVICE, Logs.Enum.LogType.DOOR_FORCE_OPENING, Logs.Enum.LogType.DOOR_REFUSED_OPENING, Logs.Enum.LogType.ALL, Logs.Enum.LogType.ALL_INPUTS_OUTPUTS };
                res.AddRange(base.PossibleLogTypes);
                return res;
            }
        }

        /// <summary>
        /// Matching uses ControlerNb alone, so controllers with different names or Ids but the same
        /// number count as the same device.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            return (objectToCompare is KantechRestController && (objectToCompare as KantechRestController).ControlerNb == this.ControlerNb);
        }
    }
}
