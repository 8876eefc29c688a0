/*
 * Requests the parent ids of control inputs with "GetControlInsParents"; the id-list base parses
 * them like any other id list.
 */
namespace NorroTor.Messages
{
	public class ControlInsParents : RemoteProcedureCallIdsBase
	{
		protected override string ProcedureName
		{
			get
			{
				return "GetControlInsParents";
			}
		}
		
		
		public ControlInsParents() : base() { }

		public ControlInsParents(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
