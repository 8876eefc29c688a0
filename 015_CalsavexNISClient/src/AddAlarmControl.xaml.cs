/*
 * Provides the editor for an alarm command reaction: its name, message, priority and the target
 * that receives it. The constructor loads groups with their users once from MessagesSender and
 * fills the target list from OperatorTarget. The NewCommandReaction setter copies a reaction into
 * the controls, and the getter reads the controls back into it. Both directions also pass the
 * reaction through controlCommandReaction, which handles the settings shared by all command
 * reactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для AddAlarmControl.xaml
    /// </summary>
    public partial class AddAlarmControl : UserControl, INewCommandReaction
    {
        /// <summary>
        /// Created on the first getter call when no reaction has been set, then reused, so repeated
        /// reads update one object.
        /// </summary>
        private AddAlarmReaction commandReaction;

        /// <summary>
        /// Fetched once in the constructor; later reads and Users are based on this snapshot.
        /// </summary>
        private List<DorsaTor.Essential.GroupWithUsers> groupsWithUsers;

        /// <summary>
        /// Builds a new flattened list on each access, so a user who belongs to several groups
        /// appears once per group.
        /// </summary>
        private List<DorsaTor.Essential.User> Users => groupsWithUsers.SelectMany(x => x.Users).ToList();

        public AddAlarmControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            labelMessage.Content = Translation.dictionary.Instance["Message"];

            groupsWithUsers = MessagesSender.Instance.GetGroupsWithUsers();

            nCBTarget.Items.Clear();
            // Items are added in enum declaration order, so SelectedIndex follows that order; the
            // selection handler depends on this.
            foreach (var item in Enum.GetNames(typeof(OperatorTarget)))
            {
                nCBTarget.Items.Add(Translation.dictionary.Instance[item]);
            }

            nCBTarget.Title = Translation.dictionary.Instance["Target"];
            if (nCBTarget.Items.Count > 0)
            {
                nCBTarget.SelectedIndex = 0;
            }
        }

        public AddAlarmControl(CommandReaction cr)
            : this()
        {
            NewCommandReaction = cr;
        }

        #region INewCommandReaction Members

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (commandReaction == null)
                {
                    commandReaction = new AddAlarmReaction();
                }
                commandReaction.Name = nTextBoxName.Value;
                commandReaction.Message = textBoxMessage.Text;
                commandReaction.Priority = controlSetPriority.nUpDownPriority.Text;
                // TargetId is 0 when nothing is chosen in the operator or group box. Otherwise it
                // is the Id of the selected group or user.
                commandReaction.TargetItem = new CommandTargetItem(NComboBox.GetSelectedEnumVal<OperatorTarget>(nCBTarget), nCBOperatorOrGroup.SelectedIndex > -1 ? ((IIdentifiable)nCBOperatorOrGroup.SelectedValue).Id : 0);

                // The reaction goes through the shared control, and the result is taken back with
                // "as". It may be a different object, or null if the result is not an
                // AddAlarmReaction.
                controlCommandReaction.NewCommandReaction = commandReaction;
                commandReaction = controlCommandReaction.NewCommandReaction as AddAlarmReaction;

                return commandReaction;
            }
            set
            {
                commandReaction = value as AddAlarmReaction;

                nTextBoxName.Value = commandReaction.Name;
                textBoxMessage.Text = commandReaction.Message;

                // Groups are the default source. Users are used only when the target is Operator.
                IEnumerable<IIdentifiable> itemSource = groupsWithUsers;

                if (commandReaction.TargetItem != null)
                {
                    NComboBox.SelectItem(nCBTarget, Translation.dictionary.Instance[commandReaction.TargetItem.Target.ToString()]);

                    if (commandReaction.TargetItem.Target == OperatorTarget.Operator)
                    {
                        itemSource = Users;
                    }

                    // Items are matched by Id but selected by their ToString text. If no Id
                    // matches, FirstOrDefault passes null.
                    NComboBox.SelectItem(nCBOperatorOrGroup, itemSource.Where(x => x.Id == commandReaction.TargetItem.TargetId).Select(x => x.ToString()).FirstOrDefault());
                }
                else
                {
                    // A reaction without a target is given the Null target with Id 0, so the
                    // getter and later code always see a TargetItem.
                    commandReaction.TargetItem = new CommandTargetItem(OperatorTarget.Null, 0);
                    NComboBox.SelectItem(nCBTarget, Translation.dictionary.Instance[commandReaction.TargetItem.Target.ToString()]);
                }

                controlSetPriority.nUpDownPriority.Text = commandReaction.Priority;

                controlCommandReaction.NewCommandReaction = commandReaction;
                controlCommandReaction.SetControls();
            }
        }

        #endregion

        #region External methods

        /// <summary>
        /// Returns true for a null name, an empty name or one made only of spaces, such as "   ".
        /// </summary>
        public bool isEmptyNameAlarm()
        {
            bool returnValue = false;

            if (string.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                returnValue = true;
            }

            return returnValue;
        }

        #endregion

        #region Internal methods

        private void nCBTarget_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The operator or group box is shown only for positions 1 and 2 of the target list.
            // Position 1 lists groups and position 2 lists users.
            SPOperatorOrGroup.Visibility = nCBTarget.SelectedIndex == 1 || nCBTarget.SelectedIndex == 2 ? Visibility.Visible : Visibility.Collapsed;

            switch (nCBTarget.SelectedIndex)
            {
                case 1:
                    nCBOperatorOrGroup.Title = Translation.dictionary.Instance["Group"];
                    nCBOperatorOrGroup.ItemsSource = groupsWithUsers;
                    break;
                case 2:
                    nCBOperatorOrGroup.Title = Translation.dictionary.Instance["Operator"];
                    nCBOperatorOrGroup.ItemsSource = Users;
                    break;
            }

            // This compares the translated item text, not the index, with the translation of
            // Source.
            if (nCBTarget.SelectedValue.ToString() == Translation.dictionary.Instance[OperatorTarget.Source.ToString()])
            {
                alert.Visibility = Visibility.Visible;
                alert.Text = Translation.dictionary.Instance["If the target is set to source it should be remembered that the command will be executed only when called from a button on the client"];
            }
            else
            {
                alert.Visibility = Visibility.Collapsed;
            }
        }

        #endregion
    }
}
