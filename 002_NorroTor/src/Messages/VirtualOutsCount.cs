/*
 * Requests the number of virtual outputs with "GetVirtualOutsCount".
 */
namespace NorroTor.Messages
{
	public class VirtualOutsCount : RemoteProcedureCallCountBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetVirtualOutsCount";
			}
		}

	
		public VirtualOutsCount() : base() { }
	}
}
