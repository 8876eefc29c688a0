/*
 * PC-controlled output of a Texecom panel. It offers only turn on and turn off. DoCommand looks up
 * the parent Texecom by ParentId and turns the output number Nb on or off there. The name comes
 * from a fixed dictionary key and cannot be edited.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class TexecomOutput : Output
    {
        public TexecomOutput()
            : base()
        {

        }

        public TexecomOutput(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Replaces the inherited orders entirely rather than extending them.
                return new List<Order>
                {
                    new Order(OrderKind.turnOn),
                    new Order(OrderKind.turnOff),
                };
            }
        }

        internal override void DoCommand(Order order)
        {
            // The as cast gives null for a parent of another type, and the order is then ignored.
            var texecom = SingletonBase<AppObjects>.Instance.GetAppObjectById(this.ParentId) as Texecom;
            if (texecom != null)
            {

                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        // The output is addressed by Nb, not by Id.
                        texecom.TurnOnPCControlledOutput(Nb);
                        break;

                    case OrderKind.turnOff:
                        texecom.TurnOffPCControlledOutput(Nb);
                        break;

                    default:
                        // Any other order kind is ignored.
                        break;
                }
            }
        }

        public override String DefaultNameDictionaryKey
        {
            get
            {
                return "PCControlledOutput";
            }
        }


        public override bool NameIsEditable
        {
            get
            {
                return false;
            }
        }
    }
}
