/*
 * Requests control output ids with "GetControlOutsIds"; a nonzero offset is added to the request
 * as a tagged 32-bit value.
 */
namespace NorroTor.Messages
{
    public class ControlOutsIds : RemoteProcedureCallIdsBase
    {
        protected override string ProcedureName
        {
            get
            {
                return "GetControlOutsIds";
            }
        }

        public ControlOutsIds() : base() { }

        public ControlOutsIds(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
    }
}
