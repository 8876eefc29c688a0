/*
 * Requests the parent ids of zones with "GetZonesParents", parsed as an unsigned id list.
 */
namespace NorroTor.Messages
{
	public class ZonesParents : RemoteProcedureCallIdsBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetZonesParents";
			}
		}

		public ZonesParents() : base() { }

		public ZonesParents(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
