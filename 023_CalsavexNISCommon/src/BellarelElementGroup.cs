using System;

namespace Calsavex.NIS.Common
    {
    /// <summary>
    /// Adds no behaviour. It only gives Bellarel groups a distinct type.
    /// </summary>
    [Serializable]
    public class BellarelElementGroup : ElementGroup
        {
        public BellarelElementGroup() : base()
            {
            }
        public BellarelElementGroup(string name, long parent) : base(name, parent)
            {
            }
        }
    }
