/*
 * Reads one virtual input's state by id through the shared state-request base.
 */
namespace NorroTor.Messages
{
	public class VirtualInputState :  InOutStateBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetVirtualInputState";
			}
		}

		public VirtualInputState(uint idVirtualInput) : base(idVirtualInput) { }
    }
}
