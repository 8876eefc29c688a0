/*
 * Requests the parent ids of control outputs with "GetControlOutsParents"; the id-list base
 * decodes each entry from a two- or four-byte tagged value.
 */
namespace NorroTor.Messages
{
    public class ControlOutsParents : RemoteProcedureCallIdsBase
    {
        protected override string ProcedureName
        {
            get
            {
                return "GetControlOutsParents";
            }
        }

        public ControlOutsParents() : base() { }

        public ControlOutsParents(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
    }
}
