using System;

namespace ZENRIREN.Core.Public.Entities
{
    /// <summary>
    /// A reader that can drive an output.
    /// </summary>
    [Serializable]
    public class AssociatedReader : AssociatedElement
    {
    }
}
