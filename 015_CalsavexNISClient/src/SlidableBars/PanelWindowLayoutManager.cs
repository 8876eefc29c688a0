/*
 * Toggles the slidable bars between docked and undocked by resizing rows of a PanelWindowLayout
 * grid. DockUndock and DockUndockCfgMenu store the requested status and position in DockStatus and
 * Position, then call a Resize method that reads them back, sets a row height and returns the
 * toggled status through the out parameter; the layout is refreshed afterwards. For top and bottom
 * the result is the opposite of the status passed in. Left, right and any other position change no
 * row and report Undocked. Only DockUndock reloads ShownPanels afterwards.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Windows;
using System.Windows.Threading;

namespace Calsavex.NIS.Client.SlidableBars
{
  public class PanelWindowLayoutManager : IPanelWindowLayoutManager
  {

    public PanelWindowLayoutManager(PanelWindowLayout layout)
    {
      _layout = layout;
    }
    #region Properties
    public SlidableBarsDockStatus DockStatus { get; set; }
    public SlidableBarPosition Position { get; set; }

    private PanelWindowLayout _layout;
    #endregion Properties

    #region Methods
    /// <summary>
    /// The properties must be set before the resize call because the Resize methods read Position
    /// and DockStatus instead of taking them as arguments.
    /// </summary>
    public void DockUndock(SlidableBarsDockStatus dockStatus, SlidableBarPosition position, out SlidableBarsDockStatus outDock)
    {
      DockStatus = dockStatus;
      Position = position;
      outDock = ResizeViaSlidableBars();
      _layout.UpdateLayout();

      // The reload of ShownPanels.Instance is handed to Tools.DispatcherInvoke, after the row
      // heights and layout update.
      Tools.DispatcherInvoke(() =>
      {
        ShownPanels.Instance.Reload();
      });
      
    }

    /// <summary>
    /// Same sequence as DockUndock, but it resizes the config menu's bottom row, takes the undocked
    /// height from the caller and does not reload panels.
    /// </summary>
    public void DockUndockCfgMenu(long height, SlidableBarsDockStatus dockStatus, SlidableBarPosition position, out SlidableBarsDockStatus outDock)
    {
      DockStatus = dockStatus;
      Position = position;
      outDock = ResizeViaSlidableBarsCfgMenu(height);
      _layout.UpdateLayout();
    }
    /// <summary>
    /// Sets the config menu's bottom row to an absolute pixel height; SlidableBarsView calls this
    /// on every drag tick while the separator is held.
    /// </summary>
    public void ResizeBottomRow(long height)
    {
      _layout.GetBottomRowConfigMenu().Height = new GridLength(height);
    }

    /// <summary>
    /// Example: Position Bottom, DockStatus Docked, height 200 sets the config-menu bottom row to
    /// 200 px and returns Undocked; calling again with Undocked sets it to 0 and returns Docked.
    /// Top always uses a fixed 100 px.
    /// </summary>
    public SlidableBarsDockStatus ResizeViaSlidableBarsCfgMenu(long height)
    {
      switch (Position)
      {
        case SlidableBarPosition.Left:
          return SlidableBarsDockStatus.Undocked;
        case SlidableBarPosition.Top:
          if (DockStatus == SlidableBarsDockStatus.Docked)
          {
            _layout.GetTopRow().Height = new GridLength(100);
            return SlidableBarsDockStatus.Undocked;
          }
          else
          {
            _layout.GetTopRow().Height = new GridLength(0);
            return SlidableBarsDockStatus.Docked;
          }
        case SlidableBarPosition.Right:
          return SlidableBarsDockStatus.Undocked;

        case SlidableBarPosition.Bottom:

          if (DockStatus == SlidableBarsDockStatus.Docked)
          {
            _layout.GetBottomRowConfigMenu().Height = new GridLength(height);
            return SlidableBarsDockStatus.Undocked;
          }
          else
          {
            _layout.GetBottomRowConfigMenu().Height = new GridLength(0);
            return SlidableBarsDockStatus.Docked;
          }
        default:
          return SlidableBarsDockStatus.Undocked;
      }
    }
    /// <summary>
    /// Same toggle as the config-menu variant, but for the bottom position it sizes the main bottom
    /// row with a fixed 800 px when undocking, and 0 px when docking.
    /// </summary>
    public SlidableBarsDockStatus ResizeViaSlidableBars()
    {
      switch (Position)
      {
        case SlidableBarPosition.Left:
          return SlidableBarsDockStatus.Undocked;
        case SlidableBarPosition.Top:
          if (DockStatus == SlidableBarsDockStatus.Docked)
          {
            _layout.GetTopRow().Height = new GridLength(100);
            return SlidableBarsDockStatus.Undocked;
          }
          else
          {
            _layout.GetTopRow().Height = new GridLength(0);
            return SlidableBarsDockStatus.Docked;
          }
        case SlidableBarPosition.Right:
          return SlidableBarsDockStatus.Undocked;

        case SlidableBarPosition.Bottom:
          if (DockStatus == SlidableBarsDockStatus.Docked)
          {
            _layout.GetBottomRow().Height = new GridLength(800);
            return SlidableBarsDockStatus.Undocked;
          }
          else
          {
            _layout.GetBottomRow().Height = new GridLength(0);
            return SlidableBarsDockStatus.Docked;
          }                        
        default:
          return SlidableBarsDockStatus.Undocked;
      }

    }
    #endregion Methods
  }
}
