/*
 * Sets a virtual input's state with "SetVirtualInputState", sending the id and the numeric state.
 */
using NorroTor.Enums;

namespace NorroTor.Messages
{
    public class SetVirtualInputState : InputSetStateBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "SetVirtualInputState";
			}
		}
		
		public SetVirtualInputState(uint idVirtualInput, StateInputOutput state) : base(idVirtualInput, state) { }
	}
}
