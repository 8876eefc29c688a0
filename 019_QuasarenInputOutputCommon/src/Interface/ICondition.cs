/*
 * Contract for a condition with a comparable value, an on/off state, a last-on time stamp, a
 * scenario id and a TriggerOn action.
 */
using Quasaren.Common.Enums.InputOutput;
using System;

namespace Quasaren.InputOutputCommon.Interface
{
	public interface ICondition<T> where T : System.IComparable
	{
		T ConditionValue { get; set; }
		InputOutputState IsOn { get; set; }
		DateTime LastOnStamp { get; }
		int ScenarioId { get; }

		void TriggerOn();
	}
}
