/*
 * Numbered output driven by pulse-width modulation: it offers on, off and a duty order, keeps the
 * current duty in Duty, and reports IsOn from the active on state.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PWMOutput : SimpleElemWithNb, ISetValueChanged
    {
        public double Duty { get; set; }

        public PWMOutput() { }

        public override void SetValue(double value)
        {
            // Incoming values are scaled by a tenth, so a raw value of 500 becomes a duty of 50.
            Duty = value * 0.1;
        }

        public PWMOutput(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State> { State.on };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>
                {
                    new Order(OrderKind.turnOn),
                    new Order(OrderKind.turnOff),
                    new NumericOrder(OrderKind.setDuty, 0, 100, 50)
                };
            }
        }

        [XmlIgnore, IgnorePropertyOnComparasion]
        public bool IsOn
        {
            get
            {
                return HasActive(State.on);
            }
        }

        public void SetValueChanged(AppObject appObjectWithAcualValue)
        {
            // Copies only the duty from another PWMOutput; an object of any other type leaves Duty
            // unchanged.
            if (appObjectWithAcualValue is Calsavex.NIS.Common.PWMOutput)
                Duty = ((appObjectWithAcualValue as Calsavex.NIS.Common.PWMOutput)).Duty;
        }
    }
}
