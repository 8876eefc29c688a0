/*
 * Requests the number of control outputs with "GetControlOutsCount".
 */
namespace NorroTor.Messages
{
	public class ControlOutsCount : RemoteProcedureCallCountBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetControlOutsCount";
			}
		}


		public ControlOutsCount() : base() { }
	}
}
