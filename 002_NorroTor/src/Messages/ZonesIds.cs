/*
 * Requests zone ids with "GetZonesIds", optionally starting at a list offset.
 */
namespace NorroTor.Messages
{
    public class ZonesIds : RemoteProcedureCallIdsBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetZonesIds";
			}
		}

		public ZonesIds() : base() { }

		public ZonesIds(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
