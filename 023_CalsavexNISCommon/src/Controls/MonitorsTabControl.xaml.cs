/*
 * Shows one tab per monitor's panel window, with header buttons to close, minimize, lock, log out,
 * edit and go back to the menu. MonitorTabItems is the source list, and every change to it and
 * every resize of the control recomputes the tab widths. The tab control's item view is sorted by
 * MonitorNb. Each MonitorTabItem wraps an IPanelWindow, follows the shared ClientSide lock flag
 * and rebuilds its close-button tag when the PanelWindows count changes. The converters unpack
 * that tag for XAML. Button handlers read the monitor number from the sender's Tag and pass it to
 * PanelWindows, MainWindows, Visualization or ClientSide.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;

using Bindable = Seldelor.Utilities.Bindable.BindableBase;
using X = Translation.dictionary;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Each converter below expects a MonitorCloseButtonTag and reads a single field from it; any
    /// other value makes the cast give null and the property read throw. All four are one-way, so
    /// ConvertBack always throws.
    /// </summary>
    [ValueConversion(typeof(MonitorCloseButtonTag), typeof(int))]
    public class MonitorCloseButtonTagToMonitorNbConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as MonitorCloseButtonTag).MonitorNb;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(MonitorCloseButtonTag), typeof(bool))]
    public class MonitorCloseButtonTagToShowXConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as MonitorCloseButtonTag).ShowX;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(MonitorCloseButtonTag), typeof(bool))]
    public class MonitorCloseButtonTagToShowLockConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as MonitorCloseButtonTag).ShowLock;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(MonitorCloseButtonTag), typeof(bool))]
    public class MonitorCloseButtonTagToShowMinConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as MonitorCloseButtonTag).ShowMin;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Holds a snapshot of the close-button state, taken when it is built. ShowX depends on the
    /// PanelWindows count through CanUseX, so MonitorTabItem builds a new tag each time that count
    /// changes. The properties are internal, so XAML bindings cannot read them directly and go
    /// through the converters above.
    /// </summary>
    public class MonitorCloseButtonTag
    {
        internal int MonitorNb { get; private set; }
        internal bool ShowX { get; private set; }
        internal bool ShowMin { get; private set; }
        internal bool ShowLock { get; private set; }

        public MonitorCloseButtonTag(int monitorNb)
        {
            MonitorNb = monitorNb;
            ShowX = MonitorsTabControl.CanUseX;
            ShowMin = LoggedUser.Instance.CanMinimize;
            ShowLock = true;
        }
    }

    /// <summary>
    /// Interaction logic for MonitorsTabControl.xaml
    /// </summary>
    public partial class MonitorsTabControl : UserControl
    {
        /// <summary>
        /// Defaults to 1 and follows the tab selection through myTabControl_SelectionChanged.
        /// </summary>
        public int SelectedMonitorNb
        {
            get { return (int)GetValue(SelectedMonitorNbProperty); }
            set { SetValue(SelectedMonitorNbProperty, value); }
        }

        public static readonly DependencyProperty SelectedMonitorNbProperty =
            DependencyProperty.Register("SelectedMonitorNb", typeof(int), typeof(MonitorsTabControl), new PropertyMetadata(1));

        public ObservableCollection<MonitorTabItem> MonitorTabItems { get; private set; }

        public MonitorsTabControl()
        {
            InitializeComponent();

            // Sorting on MonitorNb keeps the tabs in monitor order, whatever order they were added
            // in.
            myTabControl.Items.SortDescriptions.Add(new SortDescription("MonitorNb", ListSortDirection.Ascending));

            DataContext = this;
            MonitorTabItems = new ObservableCollection<MonitorTabItem>();
            // Any add or remove recomputes tab widths for the new count.
            MonitorTabItems.CollectionChanged += (s, e) =>
            {
                AdjustTabItems();
            };
        }

        /// <summary>
        /// The add raises CollectionChanged, so widths are adjusted first. Selecting the new tab
        /// then updates SelectedMonitorNb through the selection handler.
        /// </summary>
        public void AddNewMonitorTabItem(IPanelWindow panelWindow)
        {
            MonitorTabItem monitorTabItem = new MonitorTabItem(panelWindow);
            MonitorTabItems.Add(monitorTabItem);

            myTabControl.SelectedItem = monitorTabItem;
        }

        /// <summary>
        /// Drops the tab for monitorNumber only when its window shows no panel (ShownPanelId -1).
        /// The window for that monitor is then removed and recreated whether or not a tab matched.
        /// Any exception is shown in a message box and not rethrown.
        /// </summary>
        public void ReplaceTabItem(NIS.Common.Panel panel, int monitorNumber)
        {
            try
            {
                foreach (MonitorTabItem tab in myTabControl.Items)
                {
                    if (tab.MonitorNb == monitorNumber && tab.MyContent.ShownPanelId == -1)
                    {
                        MonitorTabItems.Remove(tab);
                        PanelWindows.Instance.Remove(monitorNumber);
                        // Leaves the loop right after the removal, so the changed item collection
                        // is not enumerated further.
                        break;
                    }
                }

                PanelWindows.Instance.Remove(monitorNumber);
                PanelWindows.Instance.CreateAndShowPanelWindowINeeded(monitorNumber);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// First throws when no tab has this number. Afterwards the first tab is selected.
        /// </summary>
        public void Remove(int monitorNb)
        {
            MonitorTabItems.Remove(MonitorTabItems.First(x => x.MonitorNb == monitorNb));
            myTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Half of Width goes to every item as FullWidth (less 4), and the other half is split
        /// among the other Count-1 items as ShortWidth. For example, Width 800 with 3 tabs gives
        /// FullWidth 396 and ShortWidth 200. A single tab gets FullWidth equal to Width, and its
        /// ShortWidth is left unchanged. With no tabs nothing is set. Width, not ActualWidth, is
        /// used, so the results are NaN unless Width is set.
        /// </summary>
        void AdjustTabItems()
        {
            if (MonitorTabItems.Count == 1)
            {
                MonitorTabItems[0].FullWidth = Width;
                return;
            }

            double fullWidth = Width / 2.0;
            double shortWidth = fullWidth / (MonitorTabItems.Count - 1);

            foreach (var item in MonitorTabItems)
            {
                item.FullWidth = fullWidth - 4;
                item.ShortWidth = shortWidth;
            }
        }

        private void MonitorsTabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustTabItems();
        }

        private void buttonClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DoXClickedAction(sender);
        }

        /// <summary>
        /// A middle click on a header acts like the X, but only when CanUseX allows it.
        /// </summary>
        private void headerGrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.MiddleButton == System.Windows.Input.MouseButtonState.Pressed && CanUseX)
            {
                DoXClickedAction(sender);
            }
        }

        private void myTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MonitorTabItem monitorTabItem = myTabControl.SelectedItem as MonitorTabItem;
            if (monitorTabItem != null)
            {
                SelectedMonitorNb = monitorTabItem.MonitorNb;
            }
        }

        private void buttonMinimize_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int monitorNb = GetMonitorNumber(sender);
            MainWindows.Instance.Minimize(monitorNb);
        }

        /// <summary>
        /// If this is the last panel window, or the user lacks quick access to panels, the X logs
        /// the user out and does not close the window. For example, with 2 windows and quick access
        /// the window is closed, and with 1 window the user is logged out.
        /// </summary>
        private void DoXClickedAction(object sender)
        {
            if (PanelWindows.Instance.Count == 1 || !CurrentLoggedUser.QuickAccessToPanels)
            {
                ClientSide.ClientSide.Instance.Logout();
                return;
            }

            int monitorNb = GetMonitorNumber(sender);
            PanelWindows.Instance[monitorNb].ClosePanelWindow(true);
        }

        /// <summary>
        /// Tag must hold a number: int.Parse throws otherwise. The Click handlers below use
        /// TryParse and do nothing on a bad Tag.
        /// </summary>
        private int GetMonitorNumber(object sender)
        {
            return int.Parse((sender as FrameworkElement).Tag.ToString());
        }

        /// <summary>
        /// Closes the monitor's window directly, without the logout fallback of DoXClickedAction.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            int monitorNb;
            if (Int32.TryParse((sender as Button).Tag.ToString(), out monitorNb))
                PanelWindows.Instance[monitorNb].ClosePanelWindow(true);
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            int monitorNb;
            if (Int32.TryParse((sender as Button).Tag.ToString(), out monitorNb))
                MainWindows.Instance.Minimize(monitorNb);
        }

        private void ButtonLogout_Click(object sender, RoutedEventArgs e)
        {
            ClientSide.ClientSide.Instance.Logout();
        }

        private void ButtonSwitchUser_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Only one panel window may be in edit mode at a time. The Tag is parsed before that
        /// check, so a non-numeric Tag throws even when edit mode would be refused.
        /// </summary>
        private void ButtonEditMode_Click(object sender, RoutedEventArgs e)
        {
            int monitorNb = GetMonitorNumber(sender);
            if (PanelWindows.Instance.WindowInEditMode != null)
            {
                MessageBox.Show(X.Instance["Another panel is in Edit Mode"]);
                return;
            }
            PanelWindows.Instance[monitorNb].StartEditMode();
        }

        private void ButtonBackToMenu_Click(object sender, RoutedEventArgs e)
        {
            int monitorNb;
            if (Int32.TryParse((sender as Button).Tag.ToString(), out monitorNb))
                Visualization.Instance.OpenConfigurationMenuOnMonitor(monitorNb);
        }

        static LoggedUser CurrentLoggedUser
        {
            get { return LoggedUser.Instance; }
        }

        /// <summary>
        /// True for users of type None or Manager, or users who may close the app. For anyone else
        /// it is true only when they have quick access and more than one panel window is open.
        /// Because it is read live, callers get the value at the time of the call.
        /// </summary>
        internal static bool CanUseX
        {
            get
            {
                bool canCloseClient = (int)CurrentLoggedUser.Type == (int)UserType.None
                    || CurrentLoggedUser.Type == UserType.Manager
                    || CurrentLoggedUser.CanCloseApp;

                return (CurrentLoggedUser.QuickAccessToPanels
                    && PanelWindows.Instance.Count > 1)
                    || canCloseClient;
            }
        }

        /// <summary>
        /// This only sets the lock. Unlocking goes through MonitorTabItem.IsScreenLocked or other
        /// ClientSide users.
        /// </summary>
        private void ButtonLock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
            {
                ClientSide.ClientSide.Instance.IsScreenLocked = true;
            }
        }
    }

    /// <summary>
    /// The view model for one tab, bound by the tab header's buttons and labels.
    /// </summary>
    public class MonitorTabItem : Bindable
    {
        double _ShortWidth;
        public double ShortWidth
        {
            get { return _ShortWidth; }
            internal set { SetProperty(ref _ShortWidth, value); }
        }

        double _FullWidth;
        public double FullWidth
        {
            get { return _FullWidth; }
            internal set { SetProperty(ref _FullWidth, value); }
        }

        MonitorCloseButtonTag _MyMonitorCloseButtonTag;
        public MonitorCloseButtonTag MyMonitorCloseButtonTag
        {
            get { return _MyMonitorCloseButtonTag; }
            private set { SetProperty(ref _MyMonitorCloseButtonTag, value); }
        }

        public int MonitorNb { get; private set; }

        /// <summary>
        /// Forwards to the single ClientSide flag, so every tab shows the same lock state. Change
        /// notices come from OnClientSidePropertyChanged.
        /// </summary>
        public bool IsScreenLocked
        {
            get
            {
                return ClientSide.ClientSide.Instance.IsScreenLocked;
            }
            set
            {
                ClientSide.ClientSide.Instance.IsScreenLocked = value;
            }
        }

        public string LockTitle
        {
            get
            {
                if (!IsScreenLocked)
                    return Translation.dictionary.Instance["Lock"];
                else
                    return Translation.dictionary.Instance["Click to unblock"];
            }
        }

        /// <summary>
        /// The visibility fields start at default(Visibility), which is Visible. Any field not set
        /// in the constructor stays visible until it is changed.
        /// </summary>
        Visibility _CloseVisibility;
        public Visibility CloseVisibility
        {
            get { return _CloseVisibility; }
            private set { SetProperty(ref _CloseVisibility, value); }
        }

        Visibility _MinimizeVisibility;
        public Visibility MinimizeVisibility
        {
            get { return _MinimizeVisibility; }
            set { SetProperty(ref _MinimizeVisibility, value); }
        }

        Visibility _LogoutVisibility;
        public Visibility LogoutVisibility
        {
            get { return _LogoutVisibility; }
            set { SetProperty(ref _LogoutVisibility, value); }
        }

        Visibility _SwitchUserVisibility;
        public Visibility SwitchUserVisibility
        {
            get { return _SwitchUserVisibility; }
            set { SetProperty(ref _SwitchUserVisibility, value); }
        }

        Visibility _BackToMenuVisibility;
        public Visibility BackToMenuVisibility
        {
            get { return _BackToMenuVisibility; }
            set { SetProperty(ref _BackToMenuVisibility, value); }
        }

        Visibility _EditModeVisibility;
        public Visibility EditModeVisibility
        {
            get { return _EditModeVisibility; }
            set { SetProperty(ref _EditModeVisibility, value); }
        }

        /// <summary>
        /// Most labels are looked up in the translation dictionary on each read. Minimize and
        /// BackToMenu return fixed literals.
        /// </summary>
        public string Close { get { return X.Instance["CloseWindow"]; } }
        public string Minimize { get { return "Minimize"; } }
        public string Logout { get { return X.Instance["Logout"]; } }
        public string Lock { get { return X.Instance["Lock"]; } }
        public string SwitchUser { get { return X.Instance["Change User"]; } }
        public string BackToMenu { get { return "Powrót do konfiguracji"; } }
        public string EditMode { get { return X.Instance["Edit Mode"]; } }

        public IPanelWindow MyContent { get; private set; }
        public string ShortTitle { get; private set; }

        /// <summary>
        /// currentUser is captured once, so later permission checks in the count handler use the
        /// user who was logged in at construction.
        /// </summary>
        public MonitorTabItem(IPanelWindow panelWindow)
        {
            LoggedUser currentUser = LoggedUser.Instance;

            ClientSide.ClientSide.Instance.PropertyChanged += OnClientSidePropertyChanged;
            MonitorNb = panelWindow.MonitorNb;
            MyContent = panelWindow;
            ShortTitle = $"{X.Instance["MonitorNb"]}: {MonitorNb}";
            MinimizeVisibility = currentUser.CanMinimize ? Visibility.Visible : Visibility.Collapsed;
            SwitchUserVisibility = currentUser.CanCloseApp ? Visibility.Visible : Visibility.Collapsed;
            // MyMonitorCloseButtonTag stays null, and CloseVisibility stays Visible, until
            // PanelWindows first reports a count change. After that both are rebuilt on every
            // change.
            PanelWindows.Instance.CollectionCountHasChanged += (s, e) =>
            {
                MyMonitorCloseButtonTag = new MonitorCloseButtonTag(MonitorNb);
                CloseVisibility = currentUser.QuickAccessToPanels && PanelWindows.Instance.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            };

            // A window that shows no panel hides the edit-mode and back-to-menu buttons; other
            // windows keep them visible.
            if (MyContent.ShownPanelId == -1)
            {
                EditModeVisibility = Visibility.Collapsed;
                BackToMenuVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Raises both notices for any ClientSide property change, whatever its name, so the lock
        /// button and its title stay current.
        /// </summary>
        private void OnClientSidePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("IsScreenLocked");
            OnPropertyChanged("LockTitle");
        }
    }
}
