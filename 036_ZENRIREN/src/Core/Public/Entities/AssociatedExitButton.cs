using System;

namespace ZENRIREN.Core.Public.Entities
{
    /// <summary>
    /// A exit button that can drive an output.
    /// </summary>
    [Serializable]
    public class AssociatedExitButton : AssociatedElement
    {
    }
}
