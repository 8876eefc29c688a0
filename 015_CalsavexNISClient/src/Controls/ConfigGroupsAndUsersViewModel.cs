/*
 * Edits groups and their operators. Load pulls filters, groups, panels and card types from
 * MessagesSender and hands the panel and card lists to each group. Commands add, clone and remove
 * groups and operators. RefreshValidationError checks the whole set, and Save sends it back.
 * Selecting a group or an operator updates LastSelectedItem, which moves the IsDirectlySelected
 * flag and re-evaluates the commands' CanExecute. A manager may only edit groups of type User.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorsaTor.Essential;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Utilities.StaticClasses;
using Seldelor.Utilities.Bindable;
using User = DorsaTor.Essential.User;

namespace Calsavex.NIS.Client.Controls
{
    public class ConfigGroupsAndUsersViewModel : ViewModelWithValidation<GroupWithUsers>
    {
        private LoggedUser CurrentLoggedUser => LoggedUser.Instance;

        /// <summary>
        /// Static, so it is shared by every instance and replaced on each Load.
        /// </summary>
        internal static List<Filter> AllFilters { get; private set; }

        internal ConfigGroupsAndUsersViewModel()
        {
            Load();
            InitCommands();
            // Set after Load and InitCommands, so IsSelectedItemAccessible treats the user as a
            // non-manager until this line runs.
            loggedUserIsManager = (CurrentLoggedUser.Type == UserType.Manager);
        }

        internal void Refresh()
        {
            Load();
            // Load replaces Items, so this notification makes bound views rebind to the new list.
            OnPropertyChanged(nameof(Collection));
        }

        #region Properties
        
        private bool loggedUserIsManager;

        private List<Panel> allPanels;

        private List<CardSettings> allCardTypes;

        private GroupWithUsers selectedGroup;

        public GroupWithUsers SelectedGroup
        {
            get { return selectedGroup; }
            set
            {
                SetProperty(ref selectedGroup, value);
                ((RelayCommand<object>)AddUserCommand).RaiseCanExecuteChanged();
                // Runs even when the value is null, which clears the previous item's
                // direct-selection flag.
                LastSelectedItem = SelectedGroup;
                OnPropertyChanged(nameof(IsSelectedItemAccessible));
            }
        }

        private User selectedUser;

        public User SelectedUser
        {
            get { return selectedUser; }
            set
            {
                SetProperty(ref selectedUser, value);
                ((RelayCommand<object>)RemoveUserCommand).RaiseCanExecuteChanged();
                // A null operator leaves LastSelectedItem unchanged, so clearing the operator
                // selection keeps the previous highlight.
                if (value != null)
                    LastSelectedItem = SelectedUser;
            }
        }

        private IGroupOrUserViewModel lastSelectedItem;

        public IGroupOrUserViewModel LastSelectedItem 
        {
            get { return lastSelectedItem; }
            set 
            {
                // The old item is unflagged before the swap, so at most one item carries
                // IsDirectlySelected.
                if (lastSelectedItem != null)
                    lastSelectedItem.IsDirectlySelected = false;

                SetProperty(ref lastSelectedItem, value);

                if (lastSelectedItem != null)
                    lastSelectedItem.IsDirectlySelected = true;
                
                ((RelayCommand<object>)RemoveGroupCommand).RaiseCanExecuteChanged();
                ((RelayCommand<object>)CloneGroupCommand).RaiseCanExecuteChanged();
                OnPropertyChanged(nameof(LastSelectedItem));
            } 
        }

        /// <summary>
        /// For example, a manager with an Admin group selected gets false, while a non-manager gets
        /// true for any selected group.
        /// </summary>
        public bool IsSelectedItemAccessible => SelectedGroup != null
                                                && (!loggedUserIsManager
                                                    || SelectedGroup.Type == UserType.User);

        #endregion

        #region Configuration
        
        private void Load()
        {
            AllFilters = MessagesSender.Instance.GetFilters();
            Items = MessagesSender.Instance.GetGroupsWithUsers();
            allPanels = GenericStatic.EnsureList(MessagesSender.Instance.GetPanels());
            allCardTypes = MessagesSender.Instance.GetCardTypesForKantech();
            // Runs only after both lists are fetched, because each group is initialised with them.
            Items.ForEach(g => g.OnConfigLoad(allPanels, allCardTypes));
        }

        /// <summary>
        /// Each check overwrites errorMessage, so the last failing check wins. For example, with an
        /// empty group name and no Admin group, only the Admin message is shown. An empty string
        /// means every check passed.
        /// </summary>
        public override void RefreshValidationError()
        {
            var errorMessage = string.Empty;

            var groupNames = Items.Select(x => x.Name);

            var users = Items.SelectMany(x => x.Users);

            var userLogins = users.Select(x => x.Login);

            if (groupNames.Any(x => string.IsNullOrEmpty(x)))
                errorMessage = Translation.dictionary.Instance["GroupCannotHaveEmptyName"];

            // The time range is checked only for the selected group, not for every group.
            if (SelectedGroup != null && SelectedGroup.TimeDown > SelectedGroup.TimeUp)
                errorMessage =  Translation.dictionary.Instance["TimeUpHasSmallerValue"];

            if (userLogins.Any(x => string.IsNullOrEmpty(x)))
                errorMessage = Translation.dictionary.Instance["Operator can't have an empty login"];

            // Only the first operator found with an empty password is named.
            var userWithEmptyPassword = users.FirstOrDefault(x => string.IsNullOrEmpty(x.EncodedPass));
            if (userWithEmptyPassword != null)
                errorMessage = $"{Translation.dictionary.Instance["Operator can't have an empty password"]}: {userWithEmptyPassword.Login}";

            // Groups identical names and reports the first one that occurs more than once.
            var repeatedGroupNames = groupNames.GroupBy(x => x).FirstOrDefault(x => x.Count() > 1);
            if (repeatedGroupNames != null)
                errorMessage = $"{Translation.dictionary.Instance["GroupNamesMustBeDifferent"]}: {repeatedGroupNames.Key}";

            var repeatedUserLogins = userLogins.GroupBy(x => x).FirstOrDefault(x => x.Count() > 1);
            if (repeatedUserLogins != null)
                errorMessage = $"{Translation.dictionary.Instance["Login assigned to more than one operator:"]} {repeatedUserLogins.Key}";
            
            if (!Items.Exists(x => x.Type == UserType.Admin))
                errorMessage = Translation.dictionary.Instance["AtLeastOneAdminsGroupMustExists"];
            
            if (Items.Any(x => x.PanelsAreEdited))
                errorMessage = Translation.dictionary.Instance["ConfirmChoiceOfPanels"];

            ValidationError = errorMessage;
        }

        internal void Save()
        {
            // Each group finalises its edits before the whole list is sent.
            Items.ForEach(g => g.OnConfigSave());
            MessagesSender.Instance.SaveGroupsWithUsers(Items);
        }
        #endregion

        #region Commands

        private void InitCommands()
        {
            AddGroupCommand = new RelayCommand(AddGroup);
            CloneGroupCommand = new RelayCommand(CloneGroup, CanCloneGroup);
            RemoveGroupCommand = new RelayCommand(RemoveGroup, CanRemoveGroup);
            AddUserCommand = new RelayCommand(AddUser, CanAddUser);
            RemoveUserCommand = new RelayCommand(RemoveUser, CanRemoveUser);
        }

        public RelayCommand AddGroupCommand { get; private set; }

        public RelayCommand CloneGroupCommand { get; private set; }

        public RelayCommand RemoveGroupCommand { get; private set; }

        public RelayCommand AddUserCommand { get; private set; }

        public RelayCommand RemoveUserCommand { get; private set; }

        private void AddGroup(object param)
        {
            // The new group is built from the panels and card types of the last Load.
            var groupToAdd = new GroupWithUsers(allPanels, allCardTypes);
            AddNewGroup(groupToAdd);
        }
        private bool CanCloneGroup(object param)
        {
            // Needs a group, not an operator, as the last selected item.
            return LastSelectedItem is GroupWithUsers
                           && IsSelectedItemAccessible;
        }

        private void CloneGroup(object param)
        {
            // The clone's name is derived from the selected group's name and kept distinct from
            // all existing group names.
            var name = Tools.GenereteUniqueName(Items.Select(x => x.Name), SelectedGroup.Name);
            var groupToAdd = SelectedGroup.ObtainClone(name);
            AddNewGroup(groupToAdd);
        }

        private void AddNewGroup(GroupWithUsers groupToAdd)
        {
            AddItem(groupToAdd);
            SelectedGroup = groupToAdd;
        }

        private bool CanRemoveGroup(object param)
        {
            return LastSelectedItem is GroupWithUsers
                           && IsSelectedItemAccessible
                           && !SelectedGroup.Users.Exists(x => (x.Id == CurrentLoggedUser.Id));
        }

        private void RemoveGroup(object param)
        {
            RemoveItem(SelectedGroup);
            // Selects the last remaining group, or null when none is left.
            SelectedGroup = Items.LastOrDefault();
        }

        private bool CanAddUser(object param)
        {
            return IsSelectedItemAccessible;
        }

        private void AddUser(object param)
        {
            // The new operator starts with the translated default name and is selected at once,
            // which makes it LastSelectedItem.
            var user = new User(Translation.dictionary.Instance["Operator"]);
            SelectedGroup.AddUser(user);
            SelectedUser = user;
        }

        private bool CanRemoveUser(object param)
        {
            // The logged-in user cannot remove themselves.
            return (SelectedUser != null
                            && CurrentLoggedUser.Id != SelectedUser.Id
                            && IsSelectedItemAccessible);
        }

        private void RemoveUser(object param)
        {
            // Searches every group for the owner instead of relying on SelectedGroup.
            var group = Items.Find(x => x.Users.Contains(SelectedUser));
            group.RemoveUser(SelectedUser);
            // After removal, the group's last operator is selected if one remains.
            if (group.Users.Count > 0)
                SelectedUser = group.Users.Last();
            else
                SelectedGroup = SelectedGroup;
        }

        #endregion
    }
}
