/*
 * Reads the state of one control output by id through the shared state-request base.
 */
namespace NorroTor.Messages
{
    public class ControlOutputState : InOutStateBase
	{
		protected override string ProcedureName
		{
			get
			{
				return "GetControlOutputState";
			}
		}

		public ControlOutputState(uint idOutput) : base(idOutput) { }

	}
}
