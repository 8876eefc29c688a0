/*
 * Serializable pair of a parent id and a simulator type string, with a parameterless constructor
 * for serializers.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class TypeSimulator
    {
        public long ParentIdSim { get; set; }
        public string TypeSim { get; set; }
        public TypeSimulator() { }
        public TypeSimulator(long parentId, string type)
        {
            ParentIdSim = parentId;
            TypeSim = type;
        }
    }
}
