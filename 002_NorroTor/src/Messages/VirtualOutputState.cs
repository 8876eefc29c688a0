/*
 * Reads one virtual output's state by id through the shared state-request base.
 */
namespace NorroTor.Messages
{
    public class VirtualOutputState : InOutStateBase
	{
		protected override string ProcedureName
		{
			get
			{
				return "GetVirtualOutputState";
			}
		}
		
		public VirtualOutputState(uint idVirtualOutput) : base(idVirtualOutput) { }
	}
}
