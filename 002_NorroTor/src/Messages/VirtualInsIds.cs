/*
 * Requests virtual input ids with "GetVirtualInsIds", optionally from a nonzero list offset.
 */
namespace NorroTor.Messages
{
	public class VirtualInsIds : RemoteProcedureCallIdsBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetVirtualInsIds";
			}
		}

		public VirtualInsIds() : base() { }
		
		public VirtualInsIds(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
