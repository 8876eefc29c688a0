/*
 * Requests the parent ids of devices with "GetDevicesParents", parsed as an unsigned id list.
 */
namespace NorroTor.Messages
{
	public class DevicesParents : RemoteProcedureCallIdsBase
	{
		protected override string ProcedureName
		{
			get
			{
				return "GetDevicesParents";
			}
		}

		public DevicesParents() : base() { }

		public DevicesParents(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
