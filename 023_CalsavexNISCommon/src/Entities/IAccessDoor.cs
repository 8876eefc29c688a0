namespace Calsavex.NIS.Common.Entities
{
    /// <summary>
    /// A door of the product's own access system: access areas gather doors, and access groups
    /// grant them.
    /// </summary>
    public interface IAccessDoor : IIdentifiable, INameable
    {
    }
}
