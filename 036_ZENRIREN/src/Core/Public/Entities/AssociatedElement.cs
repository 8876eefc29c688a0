using System;

namespace ZENRIREN.Core.Public.Entities
{
    /// <summary>
    /// An element an output can be associated with; Nb is its 1-based number on the controller.
    /// </summary>
    [Serializable]
    public abstract class AssociatedElement
    {
        public string Name { get; set; }

        public int Nb { get; set; }
    }
}
