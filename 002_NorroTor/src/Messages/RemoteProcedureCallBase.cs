/*
 * Base for procedure-call requests: the request text is the procedure name alone, and the
 * constructor sets the procedure-call function code.
 */
using NorroTor.Enums;

namespace NorroTor.Messages
{
    public abstract class RemoteProcedureCallBase : BuilidRequest
    {
		protected abstract string ProcedureName { get; }

		protected override string RequestData
		{
			get
			{
				return ProcedureName;
			}
		}

		protected RemoteProcedureCallBase() : base()
		{
			FuctionCode = FuctionCode.ProcedureCallRequest;
		}
	}
}
