using System;

namespace ZENRIREN.Core.Public.Entities
{
    /// <summary>
    /// A input that can drive an output.
    /// </summary>
    [Serializable]
    public class AssociatedInput : AssociatedElement
    {
    }
}
