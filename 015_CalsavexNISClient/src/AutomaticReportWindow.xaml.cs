/*
 * Builds a dialog that collects the settings for an automatic report (name, time filter, filter,
 * trigger, optional log category, PDF or CSV output and optional e-mail delivery) and turns them
 * into a CreateReport on save. The constructor fills every combo box and the list of existing
 * action triggers from the MessagesSender singleton, preselects any filter, time filter or
 * category passed in, and validates once. Edits to the name, combos and format boxes rerun
 * MyValidate. Many actions branch on IsNewClient: one path opens editors in separate windows and
 * reloads lists, the other links to tabs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.ActionTriggers;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;
using Utilities;
using DorsaTor.Essential;
using Trigger = DorsaTor.Essential.Trigger;

namespace Calsavex.NIS.Client
{
    public partial class AutomaticReportWindow : CfgControlWithPrimitiveValidation
    {
        /// <summary>
        /// Any of filter, time or cat may be null; a null argument leaves that combo box without a
        /// preset selection.
        /// </summary>
        public AutomaticReportWindow(Filter filter, SetTimeFilter time, LogCategory cat)
        {
            InitializeComponent();

            // Handlers are attached before the item sources are set, so setting them or the
            // preselection below can already fire validation; the explicit MyValidate call at the
            // end makes sure the initial state is checked either way.
            SetEventsToControls();

            cbFilter.MyItemSource = MessagesSender.Instance.GetFilters();
            cbTime.MyItemSource = MessagesSender.Instance.GetSetTimeFilters();
            cbTrigger.MyItemSource = MessagesSender.Instance.GetTriggers();
            cbCategory.MyItemSource = MessagesSender.Instance.GetLogCategories(true);
            // Kept as a snapshot for the duplicate-name check; it is not reloaded while the window
            // stays open.
            actionTriggerList = MessagesSender.Instance.GetActionTriggers();

            SetItemsToControls(filter, time, cat);

            MyValidate();
        }

        #region Properties

        public override string WindowName => Texts.AutomaticReport;

        /// <summary>
        /// Only the width is fixed in practice, because SizeToContentProperty lets the height
        /// follow the content.
        /// </summary>
        public override Size WindowSize =>
            IsNewClient
                ? new Size(445, 600)
                : new Size(395, 500);

        public override SizeToContent SizeToContentProperty => SizeToContent.Height;

        public override EnumButtons WindowButtons => EnumButtons.Ok | EnumButtons.Cancel;

        #endregion

        #region Events

        internal override void OnSave()
        {
            // Zero is sent as the category id when no category is chosen, since the category is
            // the one selection MyValidate does not require.
            long catId = 0;

            var logCategory = getCategoryFromCBControl();
            if (logCategory != null)
                catId = logCategory.Id;

            // Only the Name of each Email row is forwarded as the list of recipients.
            List<string> emailLogins = new List<string>();
            foreach (Email item in sendViaMailControl.listViewEmails.Items)
            {
                emailLogins.Add(item.Name);
            }

            var cr = new CreateReport(
                nameReport.Value,
                getTimeFromCBControl().Id,
                getFilterFromCBControl().Id,
                getTriggerFromCBControl().Id,
                catId,
                pdfCheckBox.IsChecked.Value,
                csvCheckBox.IsChecked.Value,
                showEmail.IsChecked.Value,
                sendViaMailControl.nTextBoxSMTP.Value,
                (bool)sendViaMailControl.CheckboxSsl.IsChecked,
                (int)sendViaMailControl.nUpDownPort.Value,
                sendViaMailControl.nTextBoxFrom.Value,
                sendViaMailControl.nTextBoxSubject.Value,
                sendViaMailControl.textBoxMessage.Text,
                sendViaMailControl.nTextBoxLogin.Value,
                sendViaMailControl.nTextBoxPassword.Value,
                emailLogins);

            if (!IsNewClient)
            {
                Show.ControlInWindow(new ActionTriggersView(cr));
            }
            else
            {
                // On this path the new trigger is found by polling the server: a snapshot of
                // triggers is taken before the view is built, and the loop below reads the list
                // every 500 ms until it changes.
                try
                {
                    var actionTriggerBefore = GetActionTriggerList();
                    var control = new ActionTriggersView(cr);
                    List<ActionTrigger> actionTriggerAfter = null;

                    do
                    {
                        actionTriggerAfter = GetActionTriggerList();
                        Thread.Sleep(500);

                    } while (actionTriggerAfter.Count <= actionTriggerBefore.Count && !actionTriggerAfter.Exists(x => x.Name.Equals(nameReport.Value)));

                    ActionTrigger newActionTrigger = null;

                    // A trigger is linked only when the count grew; if the loop ended merely
                    // because the name was found, newActionTrigger stays null and the tab opens
                    // with no trigger selected.
                    if (actionTriggerAfter.Count > actionTriggerBefore.Count)
                        newActionTrigger = actionTriggerAfter.Find(x => x.Name.Equals(nameReport.Value));


                    LinkToTab(control.GetType(), newActionTrigger);
                }
                catch (Exception ex)
                {
                    // Any failure while polling or linking is written to the log file under the
                    // window's title instead of being shown to the user.
                    LogsTools.AddLogToFile(Texts.AutomaticReport + ":\n" + ex);
                }
            }
        }

        private List<ActionTrigger> GetActionTriggerList()
        {
            return MessagesSender.Instance.GetActionTriggers();
        }

        /// <summary>
        /// Combo boxes revalidate on MouseLeave rather than on a selection change, so keyboard-only
        /// changes to them are checked only after the next other edit. The e-mail checkbox is not
        /// wired here and does not affect validation.
        /// </summary>
        private void SetEventsToControls()
        {
            nameReport.TextChanged += Object_ValueChanged;
            cbFilter.MouseLeave += Object_ValueChanged;
            cbCategory.MouseLeave += Object_ValueChanged;
            cbTime.MouseLeave += Object_ValueChanged;
            cbTrigger.MouseLeave += Object_ValueChanged;
            pdfCheckBox.Click += Object_ValueChanged;
            csvCheckBox.Click += Object_ValueChanged;
        }

        private void Object_ValueChanged(object sender, EventArgs e)
        {
            MyValidate();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, whose translated message goes
        /// to Validate; an empty name is reported before a duplicate one. The duplicate test
        /// compares against the snapshot taken in the constructor.
        /// </summary>
        private void MyValidate()
        {
            var reportNameExists = actionTriggerList.Exists(x => x.Name.Equals(nameReport.Value));

            if (string.IsNullOrWhiteSpace(nameReport.Value))
            {
                Validate(Translation.dictionary.Instance["Name can not be empty"]);
                return;
            }
            else if (reportNameExists)
            {
                Validate(Translation.dictionary.Instance["Name is reapeted"]);
                return;
            }

            if (cbTime.SelectedIndex == -1)
            {
                Validate(Translation.dictionary.Instance["ChooseTimeFilter"]);
                return;
            }

            if (cbFilter.SelectedIndex == -1)
            {
                Validate(Translation.dictionary.Instance["ChooseFilter"]);
                return;
            }

            if (cbTrigger.SelectedIndex == -1)
            {
                Validate(Translation.dictionary.Instance["ChooseTrigger"]);
                return;
            }

            if (!pdfCheckBox.IsChecked.Value && !csvCheckBox.IsChecked.Value)
            {
                Validate(Translation.dictionary.Instance["ChoosePDForCSV"]);
                return;
            }

            // All rules passed, so Validate receives an empty message.
            Validate(string.Empty);
        }

        /// <summary>
        /// For each non-null argument the combo's items are scanned in order and the position of
        /// the item with a matching Id becomes the selection. Example: items with Ids 7, 3, 9 and
        /// filter.Id 3 give index 1; if no Id matches, the index stays -1 and the selection is
        /// cleared. The trigger combo is never preselected here.
        /// </summary>
        private void SetItemsToControls(Filter filter, SetTimeFilter time, LogCategory cat)
        {
            int selectedIndex = -1;
            int id = -1;

            if (filter != null)
            {
                foreach (var item in cbFilter.cb.Items)
                {
                    ++id;
                    if (((Filter)item).Id == filter.Id)
                    {
                        selectedIndex = id;
                        break;
                    }
                }

                cbFilter.cb.SelectedIndex = selectedIndex;
            }

            if (time != null)
            {
                selectedIndex = -1;
                id = -1;

                foreach (var item in cbTime.cb.Items)
                {
                    ++id;
                    if (((SetTimeFilter)item).Id == time.Id)
                    {
                        selectedIndex = id;
                        break;
                    }
                }

                cbTime.cb.SelectedIndex = selectedIndex;
            }

            if (cat != null)
            {
                selectedIndex = -1;
                id = -1;

                foreach (var item in cbCategory.cb.Items)
                {
                    ++id;
                    if (((LogCategory)item).Id == cat.Id)
                    {
                        selectedIndex = id;
                        break;
                    }
                }

                cbCategory.cb.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Returns the first item whose Id equals the combo's SelectedIndex, or null when none
        /// does; the three getters below follow the same pattern for their own item types.
        /// </summary>
        private LogCategory getCategoryFromCBControl()
        {
            foreach (var item in cbCategory.MyItemSource)
            {
                if (item is LogCategory && (item as LogCategory).Id == cbCategory.SelectedIndex)
                    return item as LogCategory;
            }

            return null;
        }

        private Filter getFilterFromCBControl()
        {
            foreach (var item in cbFilter.MyItemSource)
            {
                if (item is Filter && (item as Filter).Id == cbFilter.SelectedIndex)
                    return item as Filter;
            }

            return null;
        }

        private SetTimeFilter getTimeFromCBControl()
        {
            foreach (var item in cbTime.MyItemSource)
            {
                if (item is SetTimeFilter && (item as SetTimeFilter).Id == cbTime.SelectedIndex)
                    return item as SetTimeFilter;
            }

            return null;
        }

        private Trigger getTriggerFromCBControl()
        {
            foreach (var item in cbTrigger.MyItemSource)
            {
                if (item is Trigger && (item as Trigger).Id == cbTrigger.SelectedIndex)
                    return item as Trigger;
            }

            return null;
        }

        /// <summary>
        /// The else below binds to the inner IsNewClient check, so nothing happens at all unless a
        /// user of type User is logged in. The older path reloads the filter list after the editor
        /// window closes so new filters appear; the tab path does not reload.
        /// </summary>
        private void cbFilter_addButtonClick(object sender, EventArgs e)
        {
            var user = Common.ClientSide.LoggedUser.Instance;

            if (user.IsLogged && user.Type == UserType.User)
                if (!IsNewClient)
                {
                    Show.ControlInWindow(new ConfigFilters(getFilterFromCBControl()));
                    cbFilter.MyItemSource = MessagesSender.Instance.GetFilters();
                }
                else
                {
                    LinkToTab(new ConfigFilters().GetType(), getFilterFromCBControl());
                }
        }

        /// <summary>
        /// Same pattern as the filter button, for time filters: edit in a window and reload, or
        /// link to a tab with the current selection.
        /// </summary>
        private void cbTime_addButtonClick(object sender, EventArgs e)
        {
            var user = Common.ClientSide.LoggedUser.Instance;

            if (user.IsLogged && user.Type == UserType.User)
                if (!IsNewClient)
                {
                    Show.ControlInWindow(new TimeFilters.ConfigTimeFilters(getTimeFromCBControl()));
                    cbTime.MyItemSource = MessagesSender.Instance.GetSetTimeFilters();
                }
                else
                {
                    LinkToTab(new TimeFilters.ConfigTimeFilters().GetType(), getTimeFromCBControl());
                }
        }

        /// <summary>
        /// Same pattern for triggers; the trigger list is reloaded only on the window path.
        /// </summary>
        private void cbTrigger_addButtonClick(object sender, EventArgs e)
        {
            var user = Common.ClientSide.LoggedUser.Instance;

            if (user.IsLogged && user.Type == UserType.User)
                if (!IsNewClient)
                {
                    Show.ControlInWindow(new ConfigTriggers(getTriggerFromCBControl()));
                    cbTrigger.MyItemSource = MessagesSender.Instance.GetTriggers();
                }
                else
                {
                    LinkToTab(new ConfigTriggers().GetType(), getTriggerFromCBControl());
                }
        }

        /// <summary>
        /// Shows the e-mail settings panel while the sender checkbox is checked and collapses it
        /// otherwise, so it can serve both the checked and unchecked events.
        /// </summary>
        private void Email_Checked(object sender, RoutedEventArgs e)
        {
            if ((bool)(sender as CheckBox).IsChecked)
            {
                visibilityEmail.Visibility = Visibility.Visible;
            }
            else
            {
                visibilityEmail.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same pattern for log categories; the reload passes true, matching the argument used when
        /// the combo was first filled.
        /// </summary>
        private void cbCategory_addButtonClick(object sender, EventArgs e)
        {
            var user = Common.ClientSide.LoggedUser.Instance;

            if (user.IsLogged && user.Type == UserType.User)
                if (!IsNewClient)
                {
                    Show.ControlInWindow(new ConfigLogCategories(getCategoryFromCBControl()));
                    cbCategory.MyItemSource = MessagesSender.Instance.GetLogCategories(true);
                }
                else
                {
                    LinkToTab(new ConfigLogCategories().GetType(), getCategoryFromCBControl());
                }
        }

        #endregion

        private List<ActionTrigger> actionTriggerList;
    }
}
