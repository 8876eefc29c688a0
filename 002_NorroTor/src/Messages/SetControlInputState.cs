/*
 * Sets a control input's state with "SetControlInputState", sending its id and the enum state as
 * tagged values.
 */
using NorroTor.Enums;

namespace NorroTor.Messages
{
	public class SetControlInputState : InputSetStateBase
	{

		protected override string ProcedureName
		{
			get
			{
				return "SetControlInputState";
			}
		}


		public SetControlInputState(uint idControlInput, StateInputOutput state) : base(idControlInput, state) { }

	}
}
