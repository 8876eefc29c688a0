/*
 * Requests the number of virtual inputs with "GetVirtualInsCount".
 */
namespace NorroTor.Messages
{
	public class VirtualInsCount : RemoteProcedureCallCountBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetVirtualInsCount";
			}
		}


		public VirtualInsCount() : base() { }
    }
}
