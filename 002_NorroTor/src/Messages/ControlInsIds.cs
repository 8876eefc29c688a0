/*
 * Requests control input ids with "GetControlInsIds"; a nonzero start offset is appended to the
 * request body as a tagged value.
 */
namespace NorroTor.Messages
{
    public class ControlInsIds : RemoteProcedureCallIdsBase
    {
        protected override string ProcedureName
        {
            get
            {
                return "GetControlInsIds";
            }
        }

        public ControlInsIds() : base() { }

        public ControlInsIds(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
    }
}
