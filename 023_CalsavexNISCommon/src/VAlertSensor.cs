/*
 * Numbered sensor whose ParentId is a VAlertLine's Id. VAlert.Read alarms it when an alarm packet
 * carries both its Number and its line's number. The sensor adds alarm ahead of the base log types
 * and states.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class VAlertSensor : SystemElem
	{
		public VAlertSensor() { }
		public VAlertSensor(string name, int number, long parentId) : base(name, parentId)
		{
			Number = number;
		}

		public int Number { get; set; }

		[XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				var logTypes = new List<LogType> { LogType.alarm };
				logTypes.AddRange(base.PossibleLogTypes);
				return logTypes;
			}
		}

		[XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				var states = new List<State> { State.alarm };
				states.AddRange(base.PossibleStates);
				return states;
			}
		}
	}
}
