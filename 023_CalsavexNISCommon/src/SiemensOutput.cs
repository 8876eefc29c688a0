/*
 * Represents a switchable output on a Siemens panel, numbered up to MaxNb 512. turnOn and turnOff
 * orders are forwarded to the parent Siemens object found by ParentId; other orders, or a parent
 * that is not a Siemens, are ignored.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common {
    [Serializable]
    public class SiemensOutput : Output {
        /// <summary>
        /// Name and output number joined by " | ", e.g. "Siren | 3".
        /// </summary>
        public override string DisplayName { get { return this.Name + " | " + this.Nb.ToString(); } }
        public SiemensOutput() { }
        /// <summary>
        /// Argument order is name, number, then parentId, whereas the other Siemens element
        /// constructors take parentId second.
        /// </summary>
        public SiemensOutput(string name, int nb, long parentId) : base(name, nb, parentId) { }
        internal override void DoCommand(Order order) {
            Siemens sie = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as Siemens;
            if (sie != null)
                switch (order.Kind) {
                    case OrderKind.turnOn:
                        sie.SetOutput(this);
                        break;
                    case OrderKind.turnOff:
                        sie.ResetOutput(this);
                        break;
                }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders { get { return new List<Order>() { new Order(OrderKind.turnOn), new Order(OrderKind.turnOff) }; } }
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes { get { List<LogType> l = new List<LogType>() { LogType.no_LogType }; l.AddRange(base.PossibleLogTypes); return l; } }
        public override int MaxNb { get { return 512; } }
    }
}
