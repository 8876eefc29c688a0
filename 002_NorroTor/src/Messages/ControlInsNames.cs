/*
 * Requests control input names with "GetControlInsNames", optionally from a start offset in the
 * returned list.
 */
namespace NorroTor.Messages
{
    public class ControlInsNames : RemoteProcedureCallNamesBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetControlInsNames";
			}
		}


		public ControlInsNames() : base() { }

		public ControlInsNames(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
