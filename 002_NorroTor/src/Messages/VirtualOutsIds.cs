/*
 * Requests virtual output ids with "GetVirtualOutsIds"; a nonzero offset is appended to the
 * request as a tagged value.
 */
namespace NorroTor.Messages
{
    public class VirtualOutsIds : RemoteProcedureCallIdsBase
    {
        protected override string ProcedureName
        {
            get
            {
                return "GetVirtualOutsIds";
            }
        }

        public VirtualOutsIds() : base() { }

        public VirtualOutsIds(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
    }
}
