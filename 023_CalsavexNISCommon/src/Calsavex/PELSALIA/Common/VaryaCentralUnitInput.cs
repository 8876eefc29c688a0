/*
 * Defines a central-unit input that keeps the base input's log types, orders and command handling,
 * and adds two states to the base set. Both constructors pass straight to the base class, so the
 * name, parent id and JSON device description are handled there.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class VaryaCentralUnitInput : VaryaInput
    {
        public VaryaCentralUnitInput()
            : base()
        {
        }

        public VaryaCentralUnitInput(string name, long parent, VaryaJSONInput jsonIODevice)
            : base(name, parent, jsonIODevice)
        {

        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                return base.PossibleLogTypes;
            }
        }


        internal override void DoCommand(Order order)
        {
            base.DoCommand(order);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
        }

        /// <summary>
        /// Builds a new list on each read: the base states, then flmError and synchronized.
        /// XmlIgnore keeps this computed set out of XML output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var result = new List<State>();
                result.AddRange(base.PossibleStates);
                result.Add(State.flmError);
                result.Add(State.synchronized);
                return result;
            }
        }
    }
}
