/*
 * Requests virtual input names with "GetVirtualInsNames", optionally from a list offset.
 */
namespace NorroTor.Messages
{
    public class VirtualInsNames : RemoteProcedureCallNamesBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetVirtualInsNames";
			}
		}


		public VirtualInsNames() : base() { }

		public VirtualInsNames(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
