using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Common
{
    /// <summary>
    /// Creates a tool window and stores it through the WindowsManager property; false stops the
    /// showing.
    /// </summary>
    public delegate bool CreateFormDelegate();

    /// <summary>
    /// Shows the video of one camera in a single-view popup window.
    /// </summary>
    public delegate void ShowPopupVideo1x1Delegate(ICamera camera);
}

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// A device tree that can collapse all nodes but the one leading to obj.
    /// </summary>
    public interface ICollapsingNodes
    {
        void OnlyOneExpand(object obj);
    }

    /// <summary>
    /// The window that exports recordings to AVI files.
    /// </summary>
    public interface IAviExport_GUI
    {
    }

    /// <summary>
    /// The window that exports recordings in the native data format.
    /// </summary>
    public interface IDatExport_GUI
    {
    }
}
