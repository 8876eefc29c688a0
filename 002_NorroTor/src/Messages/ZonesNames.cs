/*
 * Requests zone names with "GetZonesNames"; a nonzero start offset is added to the request body.
 */
namespace NorroTor.Messages
{
	public class ZonesNames : RemoteProcedureCallNamesBase
	{
        protected override string ProcedureName
        {
            get
            {
                return "GetZonesNames";
            }
        }

        public ZonesNames() : base() { }

        public ZonesNames(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
