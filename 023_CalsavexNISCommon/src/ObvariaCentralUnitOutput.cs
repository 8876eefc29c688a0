/*
 * Gives outputs that sit on the central unit their own type while keeping ObvariaOutput's
 * behaviour: each property getter and DoCommand just returns or calls the base member. The
 * constructors forward their arguments unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Output on the central unit itself; it adds nothing, and every override hands straight to
    /// ObvariaOutput.
    /// </summary>
    [Serializable]
    public class ObvariaCentralUnitOutput : ObvariaOutput
    {
        public ObvariaCentralUnitOutput()
            : base()
        {
        }
        /// <summary>
        /// ObvariaOutput takes the output number from the JSON for the Output base and turns a
        /// missing event or area number into 0.
        /// </summary>
        public ObvariaCentralUnitOutput(string name, long parent, ObvariaJSONOutput jsonIODevice) : base(name, parent, jsonIODevice) { }

        [XmlIgnore]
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

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return base.PossibleStates;
            }
        }
    }
}
