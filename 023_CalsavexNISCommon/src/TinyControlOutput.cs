/*
 * An output whose commands are carried out by its parent TinyControlDevice, addressed by the
 * output number Nb. It also lists the orders and log types this output supports.
 */
namespace Calsavex.NIS.Common
{
    using Logs;
    using Logs.Enum;
    using System;
    using System.Collections.Generic;
    using Utilities;
    using Utilities.Multilanguage;
    using Utilities.Tools;
    using System.Xml.Serialization;

    [Serializable]
    public class TinyControlOutput : Output
    {
        public TinyControlOutput() { }

        public TinyControlOutput(string name, int nb, long parentId) : base(name, nb, parentId) { }
        /// <summary>
        /// The parent is looked up by ParentId on every call. The order is ignored if the parent is
        /// not a TinyControlDevice, if the output is not connected, or if the kind is not one of
        /// the three handled.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            var ob = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
            if (ob is TinyControlDevice tcDevice)
            {
                if (IsConnected)
                {
                    switch (order.Kind)
                    {
                        case OrderKind.turnOn:
                            tcDevice.SetOutputOnDevice(Nb, true);
                            break;
                        case OrderKind.turnOff:
                            tcDevice.SetOutputOnDevice(Nb, false);
                            break;
                        case OrderKind.Switch:
                            tcDevice.SwitchOutputOnDevice(Nb);
                            break;
                    }
                }
            }
        }

		 /// <summary>
		 /// Built anew on each read and excluded from XML serialization.
		 /// </summary>
		 [XmlIgnore]
		 public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order> {new Order(OrderKind.turnOff),  new Order(OrderKind.turnOn), new Order(OrderKind.Switch)};
            }
        }

		[XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				// The two output log types come first, followed by those of the base class.
				var resList = new List<LogType> { LogType.TINY_CONTROL_OUTPUT_ON, LogType.TINY_CONTROL_OUTPUT_OFF };
				resList.AddRange(base.PossibleLogTypes);
				return resList;
			}
		}
    }
}
