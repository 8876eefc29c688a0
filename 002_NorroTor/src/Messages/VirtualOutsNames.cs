/*
 * Requests virtual output names with "GetVirtualOutsNames", optionally from a list offset, and
 * parses them as length-prefixed text.
 */
namespace NorroTor.Messages
{
    public class VirtualOutsNames : RemoteProcedureCallNamesBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetVirtualOutsNames";
			}
		}


		public VirtualOutsNames() : base() { }

		public VirtualOutsNames(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
