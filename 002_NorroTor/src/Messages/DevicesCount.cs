/*
 * Requests the number of devices with "GetDevicesCount" through the count base.
 */
namespace NorroTor.Messages
{
    public class DevicesCount : RemoteProcedureCallCountBase
	{
		protected override string ProcedureName
		{
			get
			{
				return "GetDevicesCount";
			}
		}

		
		public DevicesCount() : base() { }
	}
}
