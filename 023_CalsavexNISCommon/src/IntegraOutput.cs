/*
 * Represents a numbered output of an Integra device and adds only turn-on and turn-off orders on
 * top of the base Output. DoCommand resolves the parent device through the shared AppObjects
 * singleton using ParentId, then forwards the order to it by output number. The log type list puts
 * none ahead of whatever the base class offers.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class IntegraOutput : Output
    {
        public override string DisplayName
        {
            get { return Name + " | " + this.Nb; }
        }
        public int Function { get; set; }

        public IntegraOutput() { }

        public IntegraOutput(string name, int nb, long parentId) : base(name, nb, parentId) { }

        /// <summary>
        /// The parent is looked up on every call; if no object has this ParentId, or it is not an
        /// IntegraEthn, the order is dropped silently. Any kind other than turnOn or turnOff does
        /// nothing.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            IntegraEthn paser = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId) as IntegraEthn;
            if (paser == null)
                return;
            switch (order.Kind)
            {
                case OrderKind.turnOn:
                    paser.TurnOnOutput(Nb);
                    break;
                case OrderKind.turnOff:
                    paser.TurnOffOutput(Nb);
                    break;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders => new List<Order>() { new Order(OrderKind.turnOn), new Order(OrderKind.turnOff) };

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>()
                {
                    LogType.none
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        public override bool NameIsEditable { get => false; }
    }
}
