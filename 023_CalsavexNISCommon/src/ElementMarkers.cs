namespace Calsavex.NIS.Common
{
    /// <summary>
    /// An element that works without a licence: the key policies never mark it expired and it
    /// does not count against the licensed devices.
    /// </summary>
    public interface INotLicensed
    {
    }

    /// <summary>
    /// An element that the configuration does not let the user delete.
    /// </summary>
    public interface IUndeletableElement
    {
    }

    /// <summary>
    /// A parent whose received children are moved to the id of the local parent it replaces.
    /// </summary>
    public interface IHasChildrenToChangeParentId
    {
    }

    /// <summary>
    /// A visual element whose angle is not offered for editing.
    /// </summary>
    public interface IAngleHidden
    {
    }
}
