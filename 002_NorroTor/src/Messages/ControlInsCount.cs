/*
 * Requests the number of control inputs with "GetControlInsCount" through the count base.
 */
namespace NorroTor.Messages
{
    public class ControlInsCount : RemoteProcedureCallCountBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetControlInsCount";
			}
		}


        public ControlInsCount() : base() { }
    }
}
