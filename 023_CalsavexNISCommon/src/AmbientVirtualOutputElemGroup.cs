/*
 * ElementGroup subtype for ambient virtual outputs; it declares only constructors and carries no
 * extra data.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientVirtualOutputElemGroup : ElementGroup
    {
        
        public AmbientVirtualOutputElemGroup() : base() { }
        public AmbientVirtualOutputElemGroup(string name, long parentId) : base(name, parentId)
        {
        }
    }
}
