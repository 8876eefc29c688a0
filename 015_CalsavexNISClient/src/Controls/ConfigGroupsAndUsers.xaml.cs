/*
 * Configuration window for groups and operators. It gives its hosting base class the buttons,
 * title, size and visibility to use, and forwards Refresh and Save to a
 * ConfigGroupsAndUsersViewModel created in the constructor. Focus events from the groups and users
 * list views keep the view model's LastSelectedItem pointing at whichever group or user was last
 * selected.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.Controls
{
    public partial class ConfigGroupsAndUsers : CfgControlWithGroupsAndUsersValidations
    {
        public ConfigGroupsAndUsers()
        {
            InitializeComponent();

            // OnRefresh and OnSave both dereference ViewModel, so it has to exist before either
            // runs.
            ViewModel = new ConfigGroupsAndUsersViewModel();
        }

        public override EnumButtons WindowButtons => EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Save | EnumButtons.Refresh;

        public override string WindowName => Texts.GroupsAndOperators;

        public override Visibility VisibilityForUserType
        {
            get
            {
                // Only the Admin type returns Visible; every other user type gets Collapsed.
                if ((LoggedUser.Instance.Type == UserType.Admin) || (LoggedUser.Instance.Type == UserType.Admin))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public override Size WindowSize => new Size(1200, 700);

        internal override void OnRefresh() => ViewModel.Refresh();

        internal override void OnSave() => ViewModel.Save();

        private void usersListView_GotFocus(object sender, RoutedEventArgs e) => SetLastItem(sender);

        private void groupsListView_GotFocus(object sender, RoutedEventArgs e)
        {
            SetLastItem(sender);
            // Clearing the user selection here leaves only the group as the visible selection
            // while the groups list has focus.
            usersListView.UnselectAll();
        }

        private void SetLastItem(object sender)
        {
            var selectedItem = ((ListView)sender).SelectedItem as IGroupOrUserViewModel;

            // If the list has no selection, or the item is not an IGroupOrUserViewModel,
            // LastSelectedItem keeps its previous value; the same item is not reassigned.
            if (selectedItem != null && selectedItem != ViewModel.LastSelectedItem)
                ViewModel.LastSelectedItem = selectedItem;
        }
    }
}
