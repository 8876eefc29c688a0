/*
 * Serves as the top-level configuration window and implements IPanelWindow for one monitor. Each
 * tab of TabControlMenu holds a host control whose DataContext is a TabController over an inner
 * TabControl of CfgControl pages. The constructor gives every reachable page a back reference and
 * decides which top tabs show. Init must then be called to bind the monitor number, the window
 * title and the slidable bars. Pages are found for selection or lookup by walking each host's
 * inner tab items, Back walks StepsHistory, and ClosePanelWindow raises HasBeenClosed with the
 * monitor number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.QUASAREN2_Controls.MenuControl;
using Calsavex.NIS.Client.QUASAREN2_Windows;
using Calsavex.NIS.Client.SlidableBars;
using Utilities.WPF;

namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    public partial class ConfigurationMenu : IPanelWindow
    {
        public int CurrentMonitor;
        private IPanelWindowLayoutManager _layoutManager;
        private ShownSlidableBar _shownSlidableBar;
        public int StepIndex;
        /// <summary>
        /// Holds inner tab items in the order they were selected, newest last. Back selects the
        /// second-to-last entry and then drops two entries, so it needs at least two entries to
        /// act.
        /// </summary>
        public List<TabItem> StepsHistory = new List<TabItem>();

        public ConfigurationMenu()
        {
            InitializeComponent();

            // Runs right after InitializeComponent so the pages already exist. It reaches only
            // pages under hosts whose TabController already has a SelectedTab; pages of other
            // hosts get no reference.
            SetConfigMenuReferenceOnChildren();

            system.Header = Translation.Texts.System;
            config.Header = Translation.dictionary.Instance["Config"];
            composition.Header = Translation.dictionary.Instance["Composition"];
            panels.Header = Translation.Texts.Panels;
            events.Header = Translation.Texts.Events;
            // A tab shows when its host has a page for this user; the panels editor by its own rule.
            foreach (TabItem tab in TabControlMenu.Items)
                tab.Visibility = tab.Content is CfgControl page ? page.TabVisibility : ((UIElement)tab.Content).Visibility;

            // Counts the top tabs still visible after the rule above.
            List<TabItem> list = TabControlMenu.Items.Cast<TabItem>().Where(x => x.Visibility == Visibility.Visible).ToList();

            // With exactly one visible top tab, that tab is collapsed as well. With none or
            // several, the visibilities stay as set.
            if (list.Count == 1)
                list[0].Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only handles top tabs holding a UserControl with a TabController DataContext; others are
        /// skipped. For each of these, it walks the items of the TabControl that owns the
        /// controller's SelectedTab and sets ConfigurationMenuParent on the CfgControl that
        /// FindChild returns for each item.
        /// </summary>
        private void SetConfigMenuReferenceOnChildren()
        {
            foreach (var item in TabControlMenu.Items)
            {
                if (!(
                    item is TabItem &&
                    (item as TabItem).Content is UserControl &&
                    ((item as TabItem).Content as UserControl).DataContext is TabController
                    ))
                    continue;
                var tabController = ((item as TabItem).Content as UserControl).DataContext as TabController;
                if (tabController.SelectedTab == null)
                    continue;
                foreach (var tabItem in (tabController.SelectedTab.Parent as TabControl).Items)
                {
                    var CfgItem = (tabItem as TabItem).FindChild<CfgControl>();
                    if (CfgItem != null)
                    {
                        CfgItem.ConfigurationMenuParent = this;
                    }
                }
            }
        }

        /// <summary>
        /// Raised by ClosePanelWindow, with the monitor number as the argument.
        /// </summary>
        internal event EventHandler<int> HasBeenClosed;

        /// <summary>
        /// Must run after construction. Until then MonitorNb is 0, FullDescription shows its
        /// default and the layout manager is null. Setting DataContext to this makes the menu
        /// itself the binding source for its markup.
        /// </summary>
        public void Init(int monitorNb)
        {
            MonitorNb = monitorNb;

            DataContext = this;

            PanelsBrowserCtrl.CurrentMonitor = MonitorNb;

            // For monitor 2 this reads "<Configuration> (<MonitorNb>: 2)", with the bracketed
            // words taken from the translation dictionary.
            FullDescription = Translation.dictionary.Instance["Configuration"] + " (" + Translation.dictionary.Instance["MonitorNb"] + ": " + MonitorNb + ")";

            InitializeSlidableBars();
        }

        private void InitializeSlidableBars()
        {
            // The layout manager wraps MainGrid. The same instance is passed to the
            // ShownSlidableBar and exposed through PanelWindowLayoutManager.
            _layoutManager = new PanelWindowLayoutManager(new PanelWindowLayout(MainGrid));
            _shownSlidableBar = new ShownSlidableBar(SlidableBarsControl, _layoutManager, true);
        }

        #region IPanelWindow Members

        public int MonitorNb { get; private set; }

        public long ShownPanelId
        {
            get { return -1; }
        }

        public bool InEditMode
        {
            get { return false; }
        }

        public Common.ClientSide.StartupMonitorParameters ActualMonitorParameters
        {
            // Built fresh on every read from MonitorNb and the fixed ShownPanelId of -1.
            get { return new StartupMonitorParameters(MonitorNb, ShownPanelId); }
        }

        public string Templates
        {
            get { return Translation.dictionary.Instance["Templates"]; }
        }

        public string FullDescription
        {
            get { return (string) GetValue(FullDescriptionProperty); }
            private set { SetValue(FullDescriptionProperty, value); }
        }

        /// <summary>
        /// Bindings show the default "???" until Init sets the description.
        /// </summary>
        public static readonly DependencyProperty FullDescriptionProperty =
            DependencyProperty.Register("FullDescription", typeof (string),
                typeof (ConfigurationMenu), new PropertyMetadata("???"));

        public void OpenPanel(Common.Panel panel, long pointId, double zoomValue)
        {
            Tools.DispatcherInvoke(delegate { }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        public void SetAlarm(ILogAdapter log)
        {
        }

        /// <summary>
        /// The monitor entry is removed from PanelWindows only when remove is true, but
        /// HasBeenClosed fires in both cases.
        /// </summary>
        public void ClosePanelWindow(bool remove)
        {
            if (remove)
                PanelWindows.Instance.Remove(MonitorNb);

            FireHasBeenClosedEvent();
        }

        private void FireHasBeenClosedEvent()
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot cause a null invocation.
            var h = HasBeenClosed;
            if (h != null)
                h(this, MonitorNb);
        }

        public void StartEditMode()
        {
            return;
        }

        public void ExitEditMode()
        {
            return;
        }

        public void ExitEditModeWithoutChanges()
        {
        }

        /// <summary>
        /// The setter replaces the manager that Init created; a later Init call creates a new one
        /// again.
        /// </summary>
        public IPanelWindowLayoutManager PanelWindowLayoutManager
        {
            get { return _layoutManager; }
            set { _layoutManager = value; }
        }

        public void RefreshStatusBar()
        {
        }

        public string AvatarImage
        {
            get { return "/Client;component/QUASAREN2_Images/avatar.png"; }
        }

        public string AccountType
        {
            // Read from LoggedUser on every get rather than captured once.
            get { return LoggedUser.Instance.Type.ToString(); }
        }

        public string UserName
        {
            get { return LoggedUser.Instance.Name; }
        }

        public string ClickToLogout
        {
            get { return Translation.dictionary.Instance["Logout"]; }
        }

        #endregion

        /// <summary>
        /// Hides, without closing, every open LoginWindow once this menu has loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (Window item in Application.Current.Windows)
                if (item is LoginWindow)
                    item.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Finds the host whose inner TabControl contains the item and selects at both levels: the
        /// controller's SelectedTab and the top tab. A null item, or an item that no host contains,
        /// changes nothing.
        /// </summary>
        public void SelectSubTabItem(TabItem item)
        {
            if (item == null)
                return;
            foreach (var tabItem in TabControlMenu.Items)
            {
                if (!(
                    tabItem is TabItem &&
                    (tabItem as TabItem).Content is UserControl &&
                    ((tabItem as TabItem).Content as UserControl).DataContext is TabController
                    ))
                    continue;
                var tabController = ((tabItem as TabItem).Content as UserControl).DataContext as TabController;
                if (tabController.SelectedTab == null)
                    continue;
                if ((tabController.SelectedTab.Parent as TabControl).Items.Contains(item))
                {
                    // A host whose top tab is not Visible is skipped, and the search goes on to
                    // later hosts.
                    if (((TabItem) tabItem).Visibility != Visibility.Visible)
                        continue;
                    tabController.SelectedTab = item;
                    TabControlMenu.SelectedItem = tabItem;
                    break;
                }
            }
        }

        /// <summary>
        /// Matches pages by exact runtime type, so a subclass of controlType does not match. It
        /// passes selected to the page through SetElement. The break leaves only the inner loop, so
        /// every host with a visible page of that type is selected in turn and the last one stays
        /// selected.
        /// </summary>
        public void SelectSubTabItem(Type controlType, object selected = null)
        {
            foreach (var tabItem in TabControlMenu.Items)
            {
                if (!(
                    tabItem is TabItem &&
                    (tabItem as TabItem).Content is UserControl &&
                    ((tabItem as TabItem).Content as UserControl).DataContext is TabController
                    ))
                    continue;
                var tabController = ((tabItem as TabItem).Content as UserControl).DataContext as TabController;
                if (tabController.SelectedTab == null)
                    continue;
                foreach (var item in (tabController.SelectedTab.Parent as TabControl).Items)
                {
                    var CfgItem = (item as TabItem).FindChild<CfgControl>();
                    if (CfgItem != null && CfgItem.GetType() == controlType)
                    {
                        // Unlike the overload above, this checks the visibility of the inner tab
                        // item, not of the host's top tab.
                        if (((TabItem) item).Visibility != Visibility.Visible)
                            continue;
                        tabController.SelectedTab = item as TabItem;
                        TabControlMenu.SelectedItem = tabItem as TabItem;
                        CfgItem.SetElement = selected;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first page of exactly controlType, in top-tab then inner-tab order, whether
        /// visible or not, or null when there is none. It changes no selection.
        /// </summary>
        public CfgControl GetControl(Type controlType)
        {
            foreach (var tabItem in TabControlMenu.Items)
            {
                if (!(
                    tabItem is TabItem &&
                    (tabItem as TabItem).Content is UserControl &&
                    ((tabItem as TabItem).Content as UserControl).DataContext is TabController
                    ))
                    continue;
                var tabController = ((tabItem as TabItem).Content as UserControl).DataContext as TabController;
                if (tabController.SelectedTab == null)
                    continue;
                foreach (var item in (tabController.SelectedTab.Parent as TabControl).Items)
                {
                    var CfgItem = (item as TabItem).FindChild<CfgControl>();
                    if (CfgItem != null && CfgItem.GetType() == controlType)
                    {
                        return CfgItem;
                    }
                }
            }
            return null;
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            // There is no visibility check here. If the previous entry's host is hidden, the
            // selection is skipped but both entries are still removed.
            if (StepsHistory.Count > 1)
            {
                SelectSubTabItem(StepsHistory[StepsHistory.Count - 2]);
                // The indexes are read after SelectSubTabItem returns, so the result depends on
                // whether the selection appended to the history. From [A, B, C], an appended B
                // gives [A, B, C, B] and the two removals leave [A, B]; with nothing appended they
                // leave [A].
                StepsHistory.RemoveAt(StepsHistory.Count - 2);
                StepsHistory.RemoveAt(StepsHistory.Count - 1);
            }
        }

        public void BackTabItem()
        {
            // Acts only when the previous entry's own tab item is Visible; otherwise the history
            // is left as it is.
            if (StepsHistory.Count > 1 && StepsHistory[StepsHistory.Count - 2].Visibility == Visibility.Visible)
            {
                SelectSubTabItem(StepsHistory[StepsHistory.Count - 2]);
                StepsHistory.RemoveAt(StepsHistory.Count - 2);
                StepsHistory.RemoveAt(StepsHistory.Count - 1);
            }
        }

        public void SortAlarmBar()
        {
        }

        public void RemoveAlarmFromBar(ILogAdapter log)
        {
        }

        public void MuteAlarms(ILogAdapter log)
        {
        }

        public void UpdateAlarmBarSettings()
        {
        }
    }
}
