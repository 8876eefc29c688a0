/*
 * A serializable element group for a controller's outputs; its full constructor hands only the
 * name and parent id to the base class.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexOutputElementGroup : ValbeBexElementGroup
    {
        public ValbeBexOutputElementGroup(string name, long contId, long parentId) : base(name, parentId)
        {
        }

        public ValbeBexOutputElementGroup()
        {
        }
    }
}
