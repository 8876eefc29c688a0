using System;

namespace ZENRIREN.Core.Public.Entities
{
    /// <summary>
    /// A door magnet input that can drive an output.
    /// </summary>
    [Serializable]
    public class AssociatedDoorMagnet : AssociatedElement
    {
    }
}
