/*
 * An expander-mounted input: it is built through the same JSON path as VaryaInput, and each
 * override of log types, orders, commands and states returns or calls the VaryaInput version
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Logs.Enum;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class VaryaExpanderInput : VaryaInput
	{
		public VaryaExpanderInput() : base() { }

		public VaryaExpanderInput(string name, long parent, VaryaJSONInput jsonIODevice) : base(name, parent, jsonIODevice) { }

		[XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				return base.PossibleLogTypes;
			}
		}
		
		[XmlIgnore]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				return base.PossibleOrders;
				
			}
		}

		internal override void DoCommand(Order order)
		{
			base.DoCommand(order);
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
