/*
 * Drives the client's main menu bar. It localizes the item headers, shows or hides items by the
 * logged-in user's type and permission flags, and opens configuration and tool windows from the
 * click handlers. It also keeps a quick-access list of the user's panels. Initialize stores the
 * monitor number before it first fills that list, and SetMainMenu then applies the role-based
 * visibility. The panel list keeps currentPanelMenuItems and PanelListMenu.Items in step: it grows
 * or shrinks both at their ends and refreshes the remaining items in order, rather than rebuilding
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Translation;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Client.TimeFilters;
using System.Windows.Input;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// A UserController for the main menu of the Client.
    /// The menu is automatically changed depending on the user type.
    /// </summary>
    public partial class MainWindowMenu
    {
        /// <summary>
        /// Monitor passed to every panel menu item created by AddMenuItems; it stays 0 until
        /// Initialize assigns it.
        /// </summary>
        private int monitorNb;
        /// <summary>
        /// Parallel to PanelListMenu.Items: RemoveMenuItems uses indexes from this list to remove
        /// from that collection, so both must hold the same items at the same positions.
        /// </summary>
        private List<OpenPanelOnMonitorMenuItem> currentPanelMenuItems;

        /// <summary>
        /// Reads LoggedUser.Instance on every access instead of caching it, so each visibility
        /// check uses whatever instance is current at that moment.
        /// </summary>
        private LoggedUser CurrentLoggedUser => LoggedUser.Instance;

        /// <summary>
        /// Constructor method for MainWindowMenu, initializes components and sets up texts.
        /// </summary>
        public MainWindowMenu()
        {
            InitializeComponent();
            SetTexts();
            currentPanelMenuItems = new List<OpenPanelOnMonitorMenuItem>();
            // Nothing in this class hides this item again, and SetConfigMenu does nothing for
            // Client, so it stays visible for every user type.
            GroupsAndUsersMenuItem.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Initializes the MainWindowMenu with an action when the Edit mode is clicked and the monitor number.
        /// </summary>
        /// <param name="onEditModeClicked">Action to be performed when Edit mode is clicked.</param>
        /// <param name="monitorNumber">Number of the monitor.</param>
        internal void Initialize(Action onEditModeClicked, int monitorNumber)
        {
            // Each call adds one more handler, so calling Initialize twice would run
            // onEditModeClicked twice per click.
            Edit.Click += (s, e) => { onEditModeClicked(); };
            monitorNb = monitorNumber;
            // Runs after monitorNb is assigned, so the panel items created here open on the right
            // monitor.
            UpdatePanelListMenu();
            MainAlarmBar.Initialize(monitorNumber);
        }

        /// <summary>
        /// Sets the main menu depending on the user type and permissions.
        /// </summary>
        internal void SetMainMenu()
        {
            // Admin has no case here, so Admin keeps the visibility set in XAML; Edit is shown for
            // Admin only through SetEditModeVisibility. This switch only hides items and never
            // restores them.
            switch (CurrentLoggedUser.Type) 
            {
                case UserType.User:
                    Edit.Visibility = Visibility.Hidden;
                    break;
                case UserType.Client:
                    Config.Visibility = Visibility.Hidden;
                    Edit.Visibility = Visibility.Hidden;
                    // Events is switched only for Client; other user types keep whatever
                    // visibility the menu already had.
                    Events.Visibility = CurrentLoggedUser.ShowEventsMenu ? Visibility.Visible : Visibility.Collapsed;
                    break;
            }
            // The section setters run after the role switch and only set the items each of them
            // owns, so the order among them does not change the result.
            SetFileMenu();
            SetConfigMenu();
            SetPanelListMenuVisibility();
            SetPermissionsMenuFilesOnServer();
            SetPermissionsMenuPasswordChange();
        }

        /// <summary>
        /// Sets up the menu for Edit mode or not.
        /// </summary>
        /// <param name="enableEditMode">Boolean representing if Edit mode is enabled or not.</param>
        internal void SetForEditMode(bool enableEditMode)
        {
            // Entering edit mode disables the settings items, Config and Edit itself, so edit mode
            // can only be left by a later call with false from outside the menu.
            ServerSettingsMenuItem.IsEnabled = !enableEditMode;
            ClientSettingsMenuItem.IsEnabled = !enableEditMode;
            Config.IsEnabled = !enableEditMode;
            Edit.IsEnabled   = !enableEditMode;
            // The check mark mirrors the mode, so the disabled Edit item still shows that edit
            // mode is on.
            Edit.IsChecked   = enableEditMode;
        }

        /// <summary>
        /// Sets the visibility of the Edit menu.
        /// </summary>
        internal void SetEditModeVisibility()
        {
            // Only makes Edit visible and never hides it; hiding for other user types is done in
            // SetMainMenu.
            if (CurrentLoggedUser.Type == UserType.Admin)
            {
                Edit.Visibility = Visibility.Visible;
            }
        }

        #region Sets
        // Sets all the texts for the appropriate language.
        private void SetTexts()
        {
            //Main menu
            File.Header = dictionary.Instance["File"];
            ServerSettingsMenuItem.Header = dictionary.Instance["Server settings"];
            ClientSettingsMenuItem.Header = dictionary.Instance["Client settings"];
            DiagnosticMenuItem.Header = dictionary.Instance["Diagnostic window"];
            LogOutMenuItem.Header = dictionary.Instance["Logout"];
            SwitchUserMenuItem.Header = dictionary.Instance["Change User"];
            FilesOnServerMenuItem.Header = dictionary.Instance["Files on server"];
            PasswordChangeMenuItem.Header = dictionary.Instance["Password change"];
            Config.Header = dictionary.Instance["Config"];
            PanelsMenuItem.Header = dictionary.Instance["Panels"];
            DevicesMenuItem.Header = dictionary.Instance["Devices"];
            ActionTriggersMenuItem.Header = dictionary.Instance["Scenarios"];
            SchedulesMenuItem.Header = dictionary.Instance["Schedules"];
            LogCategoriesMenuItem.Header = dictionary.Instance["LogCategories"];
            Edit.Header = dictionary.Instance["Edit"];
            Help.Header = dictionary.Instance["Help"];
            BackupMenuItem.Header = dictionary.Instance["Backup"];
            AlarmsPrioritiesMenuItem.Header = dictionary.Instance["Events and priorities"];
            CompositionZoneMenuItem.Header = dictionary.Instance["Virt. zone templates"];
            VariablesMenuItem.Header = dictionary.Instance["Virtual variables"];
            TriggersMenuItem.Header = dictionary.Instance["Triggers"];
            TimeFilterMenuItem.Header = dictionary.Instance["TimeFilter"];
            FilterMenuItem.Header = dictionary.Instance["ItemsAndEventsFilter"];
        }

        // Changes the file menu depending on the user type and permissions.
        private void SetFileMenu()
        {
            // Any user type other than Admin, User or Client leaves the File items untouched.
            switch (CurrentLoggedUser.Type)
            {
                default:
                    break;
                case UserType.Admin:
                    ServerSettingsMenuItem.Visibility = Visibility.Visible;
                    ClientSettingsMenuItem.Visibility = Visibility.Visible;
                    DiagnosticMenuItem.Visibility = Visibility.Visible;
                    BackupMenuItem.Visibility = Visibility.Visible;
                    LogOutMenuItem.Visibility = Visibility.Visible;
                    break;
                case UserType.User:
                    LogOutMenuItem.Visibility = Visibility.Visible;
                    break;
                case UserType.Client:
                    // A Client sees exactly one of Logout or Change User, depending on whether it
                    // may close the application.
                    if (CurrentLoggedUser.CanCloseApp)
                    {
                        LogOutMenuItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        SwitchUserMenuItem.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }

        // Changes the config menu depending on the user type and permissions.
        private void SetConfigMenu()
        {
            switch (CurrentLoggedUser.Type) 
            {
                case UserType.Admin:
                    GroupsAndUsersMenuItem.Visibility = Visibility.Visible;
                    PanelsMenuItem.Visibility = Visibility.Visible;
                    DevicesMenuItem.Visibility = Visibility.Visible;
                    ActionTriggersMenuItem.Visibility = Visibility.Visible;
                    SchedulesMenuItem.Visibility = Visibility.Visible;
                    AlarmsPrioritiesMenuItem.Visibility = Visibility.Visible;
                    CompositionZoneMenuItem.Visibility = Visibility.Visible;
                    VariablesMenuItem.Visibility = Visibility.Visible;
                    TriggersMenuItem.Visibility = Visibility.Visible;
                    TimeFilterMenuItem.Visibility = Visibility.Visible;
                    FilterMenuItem.Visibility = Visibility.Visible;
                    LogCategoriesMenuItem.Visibility = Visibility.Visible;
                    break;
                case UserType.User:    
                    GroupsAndUsersMenuItem.Visibility = Visibility.Visible;
                    break;
            }
            // Runs for every user type, so the Permissions item depends only on the available
            // devices and not on the role.
            SetPermissionsMenuItemVisibility();
        }

        private void SetPermissionsMenuItemVisibility()
        {
            // An empty result, for example when no current app object qualifies, collapses the
            // item so that it takes no space in the menu.
            List<AppObject> panels = GlobalMethods.ObtainPermissionDevices(ClientSide.Instance.CurrentAppObjects);
            PermissionsMenuItem.Visibility = panels.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SetPanelListMenuVisibility()
        {
            // Collapsed is used rather than Hidden, so the menu bar closes the gap when quick
            // access is off.
            PanelListMenu.Visibility = CurrentLoggedUser.QuickAccessToPanels ? Visibility.Visible : Visibility.Collapsed;
        }

        // Changes the files on server option depending on permissions.
        private void SetPermissionsMenuFilesOnServer()
        {
            FilesOnServerMenuItem.Visibility = CurrentLoggedUser.FilesOnServerAccess ? Visibility.Visible : Visibility.Collapsed;
        }

        // Changes the password change option depending on permissions.
        private void SetPermissionsMenuPasswordChange()
        {
            // Shown for every user type, with no permission check.
            PasswordChangeMenuItem.Visibility = Visibility.Visible;
        }
        #endregion //Sets

        #region File
        private void ServerSettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigServerSettings());
        }

        private void ClientSettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.DialogWindow(new ConfigClientSettings());
        }

        private void BackupMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new BackupWindow());
        }

        private void FilesOnServerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.DialogWindow(new ReportsWindow());
        }

        private void DiagnosticMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new DiagnosticWindow());
        }

        private void LogOutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ClientSide.Instance.Logout();
        }

        private void SwitchUserMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The panel and monitor layout is synchronized and saved before the change-user dialog
            // opens, so the current user's setup is written before any logout happens.
            StartupPanelsAndMonitors.Instance.SynchronizeAndSave();
            var wind = new ChangeUser { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            bool? result = wind.ShowDialog();
            // ShowDialog returns a nullable bool; a false or null result leaves the current user
            // logged in and changes nothing.
            if (result == true)
            {
                var passedValueUser = wind.passedValueUser;
                var passedMd5 = wind.passedMd5;
                ClientSide.Instance.LogoutAndLogInNewUser(passedValueUser, passedMd5);
            }
        }

        private void PasswordChangeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            UserPasswordChangeWindow.ShowInput();
        }
        #endregion //File

        #region Config
        /// <summary>
        /// The Preview event fires before the menu opens, so permission visibility is recomputed
        /// from the current app objects each time Config is pressed, not just once in SetMainMenu.
        /// </summary>
        private void Config_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetPermissionsMenuItemVisibility();
        }

        private void GroupsAndUsersMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigGroupsAndUsers());
        }
        private void MenuItem_Click_Panels(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigPanels());
        }

        private void MenuItem_Click_Devices(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigDevices());
        }

        private void MenuActionTriggers_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ActionTriggers.ActionTriggersView());
        }

        private void MenuSchedules_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigSchedules());
        }

        private void PermissionsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.DialogWindow(new ConfigPermission());
        }

        private void AlarmsPrioritiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigPrioritiesMainWindow());
        }

        private void CompositionZoneMenuIteam_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new VirtualZoneCompositionConfig());
        }

        private void MenuVariables_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigVariables());
        }
        private void MenuTriggers_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigTriggers());
        }
        private void MenuTimeFilter_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigTimeFilters());
        }
        private void MenuFilter_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigFilters());
        }
        private void LogCategoriesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new ConfigLogCategories());
        }
        #endregion //Config

        #region Events
        private void Events_Click(object sender, RoutedEventArgs e)
        {
            Show.ControlInWindow(new EventListWindow());
        }
        #endregion

        #region PanelList
        private void panelListMenu_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The list is refreshed only on the press that opens the submenu; a press while it is
            // already open does not request the panel list again.
            if (!PanelListMenu.IsSubmenuOpen)
            {
                UpdatePanelListMenu();
            }
        }

        private void UpdatePanelListMenu()
        {
            // A null result leaves the existing menu items exactly as they were.
            List<Panel> panelsForUser = MessagesSender.Instance.GetPanelsForCurrentUser();

            if(panelsForUser != null)
            {
                var panelsForUserInfo = panelsForUser
                    .Select(x => new PanelInfo(x))
                    .ToList();

                // Example: 5 panels and 3 items gives +2, so two items are added; 2 panels and 3
                // items gives -1, so the last item is removed.
                int neededCountDifference = panelsForUserInfo.Count - currentPanelMenuItems.Count;

                if (neededCountDifference > 0)
                {
                    AddMenuItems(neededCountDifference);
                }
                else if (neededCountDifference < 0)
                {
                    RemoveMenuItems(Math.Abs(neededCountDifference));
                }

                // After resizing, both lists have the same count, so every index used in
                // UpdateAllMenuItems is valid in both.
                UpdateAllMenuItems(panelsForUserInfo);
            }
        }

        private void AddMenuItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // The monitor is fixed when the item is created; existing items are reused and not
                // recreated, so they keep the monitorNb they were given.
                var menuItem = new OpenPanelOnMonitorMenuItem(monitorNb);
                currentPanelMenuItems.Add(menuItem);
                PanelListMenu.Items.Add(menuItem);
            }
        }

        private void RemoveMenuItems(int count)
        {
            // Items are removed from the end. Example: 5 items and count 2 give startingIndex 3.
            // RemoveAt(3) is then called twice, because each removal shifts the next item down
            // into index 3.
            int startingIndex = currentPanelMenuItems.Count - count;
            currentPanelMenuItems.RemoveRange(startingIndex, count);

            for (int i = 0; i < count; i++)
            {
                PanelListMenu.Items.RemoveAt(startingIndex);
            }
        }

        private void UpdateAllMenuItems(List<PanelInfo> panelsForUserInfo)
        {
            for (int i = 0; i < panelsForUserInfo.Count; i++)
            {
                var menuItem = currentPanelMenuItems[i];
                var panelInfo = panelsForUserInfo[i];
                // Items are matched to panels by position, so the menu order follows the order of
                // the list returned for the user.
                menuItem.Update(panelInfo);
            }
        }
#endregion //PanelList

#region Help
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Opens the about box through the same dialog helper used for the settings windows.
            Show.DialogWindow(new aboutBox());
        }
        #endregion //Help
    }
}
