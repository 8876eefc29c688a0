/*
 * Permission subtype stored in a person's AssignedKeys list, adding key and group identifiers in
 * numeric and external string form; Code and Membership start empty.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SaikPermissionKey : SaikPermission
    {


        public SaikPermissionKey()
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
            // CompareKeys calls this per position. Any differing identifier or base field gives 1,
            // and null or a different subtype gives 0.
            int result = 0;

            if (obj != null)
                if (obj is SaikPermissionKey)
                {
                    SaikPermissionKey tmpc = obj as SaikPermissionKey;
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
