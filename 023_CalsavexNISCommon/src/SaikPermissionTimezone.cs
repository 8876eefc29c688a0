/*
 * Timezone permission adding TimezoneId and TimezoneType; its comparison uses only the inherited
 * fields.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SaikPermissionTimezone : SaikPermission
    {
        public int TimezoneId { get; set; }
        public int TimezoneType { get; set; }

        public SaikPermissionTimezone()
        {
            Code = "";
            Membership = "";
        }
    }
}
