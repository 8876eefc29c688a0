/*
 * Serializable ElementGroup for ambient virtual inputs that adds no members beyond the base class.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientVirtualInputElemGroup : ElementGroup
    {
        
        public AmbientVirtualInputElemGroup() : base() { }
        public AmbientVirtualInputElemGroup(string name, long parentId) : base(name, parentId)
        {
        }
    }
}
