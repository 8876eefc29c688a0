/*
 * Represents a detector that belongs to a KantechServer. It offers only shunt and unshunt orders
 * and forwards them to that server with its detector number. Its state and log type lists add a
 * few entries to those of Detector and remove others.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class KantechDetector : Detector
	{
		public KantechDetector() { }

		public KantechDetector(string name, long parentId, int detectorNb) : base(name, parentId, detectorNb) { }


		internal override void DoCommand(Order order)
		{
			// The parent is found by ParentId in the shared AppObjects instance; if it is not a
			// KantechServer, or the order is neither shunt nor unshunt, nothing happens.
			var parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
			if (parent is KantechServer)
			{
				switch (order.Kind)
				{
					case OrderKind.shuntinput:
						(parent as KantechServer).ShuntInput(DetectorNb);
						return;
					case OrderKind.unshuntinput:
						(parent as KantechServer).UnshuntInput(DetectorNb);
						return;
				}
			}
		}

		[XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				var states = new List<State>()
				{
					State.monitored,
				};
				states.AddRange(base.PossibleStates);
				// List.Remove drops only the first match and does nothing when the base list lacks
				// the value.
				states.Remove(State.sabotage);
				states.Remove(State.bypass);
				states.Remove(State.violation);
				states.Remove(State.armed);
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
					new Order(OrderKind.shuntinput),
					new Order(OrderKind.unshuntinput),
				};
			}
		}


		public override Type TypeofParent
		{
			get
			{
				return typeof(KantechServer);
			}
		}

		public override long LogicalParentID
		{
			get
			{
				return ParentId;
			}
		}

		[XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				var types = new List<LogType>
				{
					LogType.KaDeServAlarmCode13,
					LogType.KaDeServDoorAlarm,
					LogType.KaDeServDoorOpenTooLong,
					LogType.None
				};
				types.AddRange(base.PossibleLogTypes);
				// The two log types are removed after the base ones are added, so they never
				// appear here.
				types.Remove(LogType.BlueFireIntrusion);
				types.Remove(LogType.XbowMouvementOn);
				return types;
			}
		}
	}

}
