/*
 * Requests control output names with "GetControlOutsNames", optionally from a start offset, and
 * decodes them as text entries.
 */
namespace NorroTor.Messages
{
    public class ControlOutsNames : RemoteProcedureCallNamesBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetControlOutsNames";
			}
		}


		public ControlOutsNames() : base() { }

		public ControlOutsNames(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
