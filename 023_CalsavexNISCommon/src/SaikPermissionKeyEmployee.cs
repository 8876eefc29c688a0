/*
 * Permission subtype adding employee and group identifiers, each in numeric and external string
 * form; the constructor sets Code and Membership to empty strings.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SaikPermissionKeyEmployee : SaikPermission
    {
        public SaikPermissionKeyEmployee()
        {
            Code = "";
            Membership = "";
        }

        public int GroupId { get; set; }
        public string ExternallGroupId { get; set; }
        public string EmployeeExtId { get; set; }
        public int EmployeeId { get; set; }

        public override int CompareTo(SaikPermission other)
        {
            // Null and other subtypes return 0. Otherwise a base difference or any of the four
            // employee and group fields gives 1.
            if (other == null)
                return 0;
            SaikPermissionKeyEmployee otherK = other as SaikPermissionKeyEmployee;
            if (otherK != null)
                if (base.CompareTo(other) == 1 || this.EmployeeExtId != otherK.EmployeeExtId || this.EmployeeId != otherK.EmployeeId
                    || this.GroupId != otherK.GroupId || this.ExternallGroupId != otherK.ExternallGroupId)
                    return 1;
            return 0;
        }
    }
}
