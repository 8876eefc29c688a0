/*
 * Code-behind for the slidable bars control: slides the bottom menu panel in and out with
 * storyboards from its resources and lets the user drag a separator to resize the bottom bar.
 * isShown records whether the last storyboard run was a show or a hide, so the show and hide
 * handlers act only when the bottom bar is docked and the panel is in the opposite state. Dragging
 * polls the mouse with a timer; each tick writes one new height to the bottom bar, the console
 * view and the layout manager's bottom row.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.SlidableBars;
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client.SlidableBars
{
  /// <summary>
  /// Interaction logic for SlidableBarsView.xaml
  /// </summary>
  public partial class SlidableBarsView : UserControl, ISlidableBarsView
  {

    /// <summary>
    /// Starts false, so the first show request on a docked bar is accepted and the first hide
    /// request is ignored.
    /// </summary>
    bool isShown = false;

    Timer _timer = new Timer();
    /// <summary>
    /// Base for drag-resizing: the new height is this value minus a third of the mouse Y position
    /// relative to this control.
    /// </summary>
    long startHeight = 500;
    public SlidableBarsViewModel ViewModel { get; set; }
    public SlidableBarsView()
    {
      InitializeComponent();
      ViewModel = new SlidableBarsViewModel();
      DataContext = ViewModel;
    }

    public SlidableBarsView(SlidableBarsViewModel viewModel)
    {
      ViewModel = viewModel;
      DataContext = ViewModel;
    }


    #region Methods
    /// <summary>
    /// Replacing DataContext makes the bindings switch to the new view model before the layout is
    /// refreshed.
    /// </summary>
    public void LoadViewModel(SlidableBarsViewModel vieModel)
    {
      ViewModel = vieModel;
      DataContext = ViewModel;
      RefreshLayout();
    }

    public void RefreshLayout()
    {
      this.UpdateLayout();
    }

    public void StartEditMode()
    {
      borderBottom.Background = Brushes.Gray;
      borderBottom.Opacity = 0.6;
    }

    #endregion Methods

    #region Click Events
    private void btnLeftMenuHide_Click(object sender, RoutedEventArgs e)
    {

    }

    private void btnLeftMenuShow_Click(object sender, RoutedEventArgs e)
    {

    }

    private void btnTopMenuHide_Click(object sender, RoutedEventArgs e)
    {

    }

    private void btnTopMenuShow_Click(object sender, RoutedEventArgs e)
    {

    }

    private void btnRightMenuHide_Click(object sender, RoutedEventArgs e)
    {

    }

    private void btnRightMenuShow_Click(object sender, RoutedEventArgs e)
    {

    }

    private void btnBottomMenuHide_Click(object sender, MouseEventArgs e)
    {
      if (ViewModel.bottomDockStatus == SlidableBarsDockStatus.Docked && isShown)
      {
        ShowHideMenu("sbHideBottomMenu", pnlBottomMenu);
      }
    }

    private void btnBottomMenuShow_Click(object sender, MouseEventArgs e)
    {
      if (ViewModel.bottomDockStatus == SlidableBarsDockStatus.Docked && !isShown)
      {
        ShowHideMenu("sbShowBottomMenu", pnlBottomMenu);
      }
    }

    /// <summary>
    /// The key string decides the new isShown value: a key containing Show sets it true, one
    /// containing Hide sets it false, any other leaves it unchanged. The storyboard runs with pnl
    /// as its containing element.
    /// </summary>
    private void ShowHideMenu(string Storyboard, StackPanel pnl)
    {
     
      (Resources[Storyboard] as Storyboard).Begin(pnl);
      if (Storyboard.Contains("Show"))
      {
        isShown = true;
      }
      else
        if (Storyboard.Contains("Hide"))
      {
        isShown = false;
      }
    }
    #endregion Click Events

    public void LoadOnConfigMenu()
    {

    }

    public void LoadOnPanel(SlidableBarTemplate template, IPanelWindowLayoutManager _layoutManager)
    {
      LoadViewModel(new SlidableBarsViewModel());
    }

    public void LoadOnPanel()
    {
    }
    #region MouseEvents

    /// <summary>
    /// Dragging starts only for an undocked bottom bar; a docked bar is shown and hidden through
    /// the storyboard handlers instead.
    /// </summary>
    private void Separator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {

      if (ViewModel.BottomSlidableBar.DockStatus == SlidableBarsDockStatus.Undocked)
      {
        StartTimer();

      }
    }
    #endregion MouseEvent

    /// <summary>
    /// Removing the handler before adding it keeps exactly one Elapsed subscription however many
    /// presses restart the timer; ticks come every 100 ms.
    /// </summary>
    private void StartTimer()
    {
      _timer.Interval = 100;
      _timer.Elapsed -= _timer_Elapsed;
      _timer.Elapsed += _timer_Elapsed;
      _timer.Enabled = true;
    }

    /// <summary>
    /// Elapsed is raised on a thread-pool thread, so the work is queued through
    /// Tools.DispatcherBeginInvoke to read the mouse and update bound properties on the UI thread.
    /// </summary>
    private void _timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      Tools.DispatcherBeginInvoke(() =>
      {
        if (Mouse.LeftButton == MouseButtonState.Pressed)
        {
          var p = Mouse.GetPosition(this);
          // The cast happens before the division, so the result is whole numbers: mouse at Y =
          // 91.7 gives 500 - 91 / 3 = 500 - 30 = 470 for all three targets.
          ViewModel.BottomSlidableBar.Height = startHeight - (long)p.Y / 3;
          ViewModel.NConsoleView.ViewModel.HeightItems = startHeight - (long)p.Y / 3;
          ViewModel.LayoutManager.ResizeBottomRow(startHeight - (long)p.Y / 3);

          Mouse.OverrideCursor = Cursors.SizeNS;
        }
        else
        {
          // Releasing the left button stops the timer and clears the cursor override, which ends
          // the drag.
          _timer.Enabled = false;
          Mouse.OverrideCursor = null;
        }
      });
    }

    /// <summary>
    /// Releasing the left button over the rectangle also shows the docked bottom menu when it is
    /// hidden.
    /// </summary>
    private void Rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (ViewModel.bottomDockStatus == SlidableBarsDockStatus.Docked&& !isShown)
      {
        ShowHideMenu("sbShowBottomMenu", pnlBottomMenu);
      }
    }
  }
}
