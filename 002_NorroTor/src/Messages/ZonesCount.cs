/*
 * Requests the number of zones with "GetZonesCount".
 */
namespace NorroTor.Messages
{
	public class ZonesCount : RemoteProcedureCallCountBase
	{
		protected override string ProcedureName
		{
			get
			{
				return "GetZonesCount";
			}
		}

		public ZonesCount() : base() { }
	}
}
