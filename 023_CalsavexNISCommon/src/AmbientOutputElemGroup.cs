/*
 * ElementGroup subtype for ambient outputs with no added members; only its type distinguishes it.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientOutputElemGroup : ElementGroup
    {
        
        public AmbientOutputElemGroup() : base() { }
        public AmbientOutputElemGroup(string name, long parentId) : base(name, parentId)
        {
        }
    }
}
