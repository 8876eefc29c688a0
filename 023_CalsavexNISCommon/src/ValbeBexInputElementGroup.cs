/*
 * A serializable element group for a controller's inputs; its full constructor hands only the name
 * and parent id to the base class.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexInputElementGroup : ValbeBexElementGroup
    {
        public ValbeBexInputElementGroup(string name, long contId, long parentId) : base(name,  parentId)
        {
        }

        public ValbeBexInputElementGroup()
        {
        }
    }
}
