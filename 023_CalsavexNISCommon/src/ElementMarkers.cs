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

    /// <summary>
    /// A visual element whose width is not offered for editing (it follows its height).
    /// </summary>
    public interface IWidthHidden
    {
    }

    /// <summary>
    /// A visual element whose height is not offered for editing.
    /// </summary>
    public interface IHeightHidden
    {
    }

    /// <summary>
    /// A visual element whose opacity is not offered for editing and is not applied from it.
    /// </summary>
    public interface IOpacityHidden
    {
    }

    /// <summary>
    /// A visual element that shows no command buttons for its device.
    /// </summary>
    public interface ICommandsHidden
    {
    }

    /// <summary>
    /// A visual element whose type cannot be changed in the properties window.
    /// </summary>
    public interface IChangeTypeHidden
    {
    }

    /// <summary>
    /// A device element that shows its device's measured value beside its image.
    /// </summary>
    public interface IShowValue
    {
    }
}
