/*
 * Requests device ids with "GetDevicesIds", optionally starting at a given list offset.
 */
namespace NorroTor.Messages
{
    public class DevicesIds : RemoteProcedureCallIdsBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetDevicesIds";
			}
		}

		public DevicesIds() : base() { }

		public DevicesIds(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
