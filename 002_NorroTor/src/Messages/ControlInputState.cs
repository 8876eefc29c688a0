/*
 * Reads the state of the control input whose id is given, using the shared state-request base.
 */
namespace NorroTor.Messages
{
	public class ControlInputState :  InOutStateBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetControlInputState";
			}
		}

		public ControlInputState(uint idControlInput) : base(idControlInput) { }
    }
}
