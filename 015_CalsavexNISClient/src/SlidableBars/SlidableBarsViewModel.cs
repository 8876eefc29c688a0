/*
 * Backs the slidable bars with one bar object per side, the controls placed in the bottom bar and
 * four commands that dock or undock a side through an IPanelWindowLayoutManager. Each command
 * passes the side's current dock status and receives the toggled status through an out parameter
 * into the same public field, so each field holds the status the layout manager last returned. The
 * commands can execute only when LayoutManager is set; of the constructors, only the config-menu
 * one sets it.
 */
using Calsavex.NIS.Client.NConsole;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.SlidableBars;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.SlidableBars
{
  public class SlidableBarsViewModel : ViewModelBase
  {

    private IPanelWindowLayoutManager _layoutManager;
    protected SlidableBarTemplate _slidableBarTemplate;

    protected ObservableCollection<UserControl> _lControlsBottom;
    private RightSlidableBar _rightSlidableBar;
    private LeftSlidableBar _leftSlidableBar;
    private TopSlidableBar _topSlidableBar;
    private BottomSlidableBar _bottomSlidableBar;
    private SlidableBarInitMode _initMode;

    public ObservableCollection<UserControl> LControlsBottom
    {
      get { return _lControlsBottom; }
      set
      {
        SetProperty(ref _lControlsBottom, value);
      }
    }

    /// <summary>
    /// The getters never return null: with no bar assigned they return a new collapsed bar of size
    /// 0 on each call, so changes made to that returned object are not kept.
    /// </summary>
    public RightSlidableBar RightSlidableBar { get=> _rightSlidableBar != null ? _rightSlidableBar : new RightSlidableBar(Visibility.Collapsed, 0); set => _rightSlidableBar = value; }
    public LeftSlidableBar LeftSlidableBar { get => _leftSlidableBar != null ? _leftSlidableBar : new LeftSlidableBar(Visibility.Collapsed, 0); set => _leftSlidableBar = value; }
    public TopSlidableBar TopSlidableBar { get => _topSlidableBar != null ? _topSlidableBar : new TopSlidableBar(Visibility.Collapsed, 0); set => _topSlidableBar = value; }
    /// <summary>
    /// Unlike the other three sides, assigning the bottom bar goes through SetProperty.
    /// </summary>
    public BottomSlidableBar BottomSlidableBar
    {
      get => _bottomSlidableBar != null ? _bottomSlidableBar : new BottomSlidableBar(Visibility.Collapsed, 0); 
      set => SetProperty(ref _bottomSlidableBar, value);
    }

    internal NConsoleView NConsoleView { get; set; }    
    internal IPanelWindowLayoutManager LayoutManager { get; set; }

    #region Contructors
    /// <summary>
    /// Chains to the parameterless constructor first so the commands exist. In config-menu mode it
    /// also adds a new console view as the only bottom control and creates a visible bottom bar 200
    /// high.
    /// </summary>
    public SlidableBarsViewModel(SlidableBarInitMode initMode, IPanelWindowLayoutManager layoutManager) :this() 
    {
      _initMode = initMode;
      if (initMode == SlidableBarInitMode.ForConfigMenu)
      {
        LayoutManager = layoutManager;

        NConsoleView = new NConsoleView();
        LControlsBottom = new ObservableCollection<UserControl>();
        LControlsBottom.Add(NConsoleView);
        BottomSlidableBar = new BottomSlidableBar();
        BottomSlidableBar.Visibility = Visibility.Visible;
        BottomSlidableBar.Height = 200;
      }
    }
    /// <summary>
    /// All sides start Docked; each field is passed to the layout manager and then overwritten with
    /// the status it returns.
    /// </summary>
    public SlidableBarsDockStatus leftDockStatus = SlidableBarsDockStatus.Docked;
    public SlidableBarsDockStatus topDockStatus = SlidableBarsDockStatus.Docked;
    public SlidableBarsDockStatus rightDockStatus = SlidableBarsDockStatus.Docked;
    public SlidableBarsDockStatus bottomDockStatus = SlidableBarsDockStatus.Docked;

    public SlidableBarsViewModel()
    {
      // Every command uses the same can-execute check, which ignores its argument and needs only a
      // non-null LayoutManager.
      DockUndockLeftommand = new RelayCommand(DockUndockLeft, argument => CanDockUndock(argument));
      DockUndockTopCommand = new RelayCommand(DockUndockTop, argument => CanDockUndock(argument));
      DockUndockRightCommand = new RelayCommand(DockUndockRight, argument => CanDockUndock(argument));
      DockUndockBottomCommand = new RelayCommand(DockUndockBottom, argument => CanDockUndock(argument));
    }

    /// <summary>
    /// The manager goes into the private field, not LayoutManager, so CanDockUndock returns false
    /// until LayoutManager is assigned.
    /// </summary>
    public SlidableBarsViewModel(SlidableBarTemplate template, IPanelWindowLayoutManager panelWindowLayoutManager):this()
    {
      _lControlsBottom = new ObservableCollection<UserControl>();
      _slidableBarTemplate = template;
      _layoutManager = panelWindowLayoutManager;
    }
    #endregion Contructors
    #region Commands
    public RelayCommand DockUndockLeftommand { get; private set; }
    public RelayCommand DockUndockTopCommand { get; private set; }
    public RelayCommand DockUndockRightCommand { get; private set; }
    public RelayCommand DockUndockBottomCommand { get; private set; }
    #endregion Commands

    #region CommandMethods
    /// <summary>
    /// The command parameter must be a boxed SlidableBarPosition, or the cast throws
    /// InvalidCastException.
    /// </summary>
    private void DockUndockLeft(object param)
    {
      LayoutManager.DockUndock(leftDockStatus, (SlidableBarPosition)param,out leftDockStatus);
    }
    private void DockUndockTop(object param)
    {
      LayoutManager.DockUndock(topDockStatus, (SlidableBarPosition)param, out topDockStatus);
    }
    private void DockUndockRight(object param)
    {
      LayoutManager.DockUndock(rightDockStatus, (SlidableBarPosition)param, out rightDockStatus);
    }
    /// <summary>
    /// In config-menu mode the bar's current height becomes the undocked row height: with the
    /// constructor's 200, undocking sets the config menu's bottom row to 200 px. On both paths the
    /// returned status is then copied to BottomSlidableBar.DockStatus, which the view checks before
    /// drag-resizing.
    /// </summary>
    private void DockUndockBottom(object param)
    {
      if (_initMode == SlidableBarInitMode.ForConfigMenu)
      {
        LayoutManager.DockUndockCfgMenu(BottomSlidableBar.Height, bottomDockStatus, (SlidableBarPosition)param, out bottomDockStatus);
      }
      else
      {
        LayoutManager.DockUndock(bottomDockStatus, (SlidableBarPosition)param, out bottomDockStatus);
      }
        BottomSlidableBar.DockStatus = bottomDockStatus;
    }
    /// <summary>
    /// Returns true only when LayoutManager is set, so the dock commands never call through a null
    /// manager.
    /// </summary>
    private bool CanDockUndock(object parameter)
    {
      if (LayoutManager != null) return true;
      return false;
    }
    #endregion CommandMethods

  }
}
