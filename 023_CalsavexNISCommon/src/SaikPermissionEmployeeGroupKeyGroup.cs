/*
 * Permission subtype holding numeric key and group ids plus their external string forms. The
 * constructor starts Code and Membership as empty strings, which ToolTipText then omits.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SaikPermissionEmployeeGroupKeyGroup : SaikPermission
    {


        public SaikPermissionEmployeeGroupKeyGroup()
        {
            Code = "";
            Membership = "";
        }

        public int KeyId { get; set; }
        public int GroupId { get; set; }
        public string ExternallGroupId { get; set; }
        public string ExternallKeyId { get; set; }

        public override int CompareTo(SaikPermission obj)
        {
            // Only another instance of this exact type can report 1, when an identifier or a base
            // field differs. Null or any other subtype yields 0 and counts as unchanged.
            int result = 0;

            if (obj != null)
                if (obj is SaikPermissionEmployeeGroupKeyGroup)
                {
                    SaikPermissionEmployeeGroupKeyGroup tmpc = obj as SaikPermissionEmployeeGroupKeyGroup;
                    if (KeyId != tmpc.KeyId ||
                        GroupId != tmpc.GroupId ||
                        ExternallGroupId != tmpc.ExternallGroupId ||
                        ExternallKeyId != tmpc.ExternallKeyId ||
                        base.CompareTo(tmpc) != 0)
                        result = 1;
                }

            return result;
        }
    }
}
