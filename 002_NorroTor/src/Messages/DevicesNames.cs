/*
 * Requests device names with "GetDevicesNames"; the name-list base adds the start offset when it
 * is nonzero and parses length-prefixed text entries.
 */
namespace NorroTor.Messages
{
	public class DevicesNames : RemoteProcedureCallNamesBase
    {
        protected override string ProcedureName
        {
            get
            {
                return "GetDevicesNames";
            }
        }

        public DevicesNames() : base() { }

        public DevicesNames(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
    }
}
