/*
 * Groups extension outputs. The type adds nothing beyond ValbeBexElementGroup and passes only name
 * and parentId to the base.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexExOutputElementGroup : ValbeBexElementGroup
    {
        public ValbeBexExOutputElementGroup()
        { }

        public ValbeBexExOutputElementGroup(string name, long contId, long parentId)
           : base(name, parentId)
        {

        }
    }
}
