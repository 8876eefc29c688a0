/*
 * Numbered line element under a VAlert system. VAlert.Read sets its sabotage state and adds a log
 * when a non-alarm packet carries its Number. The line offers one sabotageTurnOff order; DoCommand
 * clears sabotage for that order and ignores any other.
 */
using Logs;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VAlertLine : SystemElem
    {
       
        public VAlertLine() { }
		public VAlertLine(string name, int number, long parentId) : base(name, parentId)
		{
			Number = number;
		}

		public int Number { get; set; }

		[XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				// Sabotage is listed ahead of the base log types, and states below follow the same
				// pattern.
				var logTypes = new List<LogType> { LogType.sabotage };
				logTypes.AddRange(base.PossibleLogTypes);
				return logTypes;
			}
		}

		[XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				var states = new List<State> { State.sabotage };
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
                    new Order(OrderKind.sabotageTurnOff)
                };
            }            
		}

		internal override void DoCommand(Order order)
		{
		    if (order.Kind == OrderKind.sabotageTurnOff)
		    {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.sabotage, false);
                return;
		    }
		}
    }
}
