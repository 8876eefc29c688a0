/*
 * Configures a report-generation reaction: a filter, a time filter, an optional log category, PDF
 * and CSV output flags, a report name, and optional e-mail delivery whose settings come from the
 * embedded sendViaMailControl. NewCommandReaction copies these between the controls and a
 * GenerateRaportReaction, restores combo selections by matching stored Ids, and routes the result
 * through controlCommandReaction as the mail control does. The combo lists are loaded from
 * MessagesSender when the control is built. The add buttons and the preview button branch on
 * IsNewClient: legacy clients get a separate window, while other clients get a tab linked under
 * ConfigurationMenuParent.
 */
using Calsavex.NIS.Common;
using System;
using System.Windows;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// This control allows to configure Generate raport action reaction.
    /// </summary>
    public partial class GenerateRaportCommandControl : System.Windows.Controls.UserControl, INewCommandReaction
    {
        private GenerateRaportReaction commandReaction;

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (commandReaction == null)
                {
                    commandReaction = new GenerateRaportReaction();
                }
                // Filter and time filter are read by casting SelectedItem, so both need a
                // selection before this getter runs; IsFilterNotChoose and IsTimeFilterNotChoose
                // let callers check that first.
                commandReaction.FilterId = ((Filter)filterCbControl1.cb.SelectedItem).Id;
                commandReaction.TimeFilterId = ((SetTimeFilter)timeFilterCbControl1.cb.SelectedItem).Id;
                // The category is optional: no selection is stored as CategoryId 0, which the
                // setter reads back as none.
                if (categoryCbControl1.cb.SelectedItem != null)
                {
                    commandReaction.CategoryId = ((LogCategory)categoryCbControl1.cb.SelectedItem).Id;
                }
                else
                {
                    commandReaction.CategoryId = 0;
                }
                commandReaction.PdfInclude = PdfCheckBox.IsChecked;
                commandReaction.CsvInclude = CsvCheckBox.IsChecked;
                commandReaction.Name = textboxName.Value;
                // Mail settings are copied from the embedded mail control field by field, with
                // recipients rebuilt from its list view items.
                commandReaction.SMTP = sendViaMailControl.nTextBoxSMTP.Value;
                commandReaction.SSL = sendViaMailControl.CheckboxSsl.IsChecked.Value;
                commandReaction.SMTPPort = (int)sendViaMailControl.nUpDownPort.Value;
                commandReaction.From = sendViaMailControl.nTextBoxFrom.Value;
                commandReaction.Subject = sendViaMailControl.nTextBoxSubject.Value;
                commandReaction.AddresseList.Clear();
                foreach (Email conn in sendViaMailControl.listViewEmails.Items)
                {
                    commandReaction.AddresseList.Add(conn.Name);
                }
                commandReaction.Text = sendViaMailControl.textBoxMessage.Text;
                commandReaction.DecryptedUsername = sendViaMailControl.nTextBoxLogin.Value;
                commandReaction.DecryptedPassword = sendViaMailControl.nTextBoxPassword.Value;
                // Email records whether the report is also sent by mail, and is taken from the
                // showEmail checkbox.
                commandReaction.Email = showEmail.IsChecked.Value;
                // As in the mail control, the reaction is passed through controlCommandReaction
                // and read back with an as-cast.
                controlCommandReaction.NewCommandReaction = commandReaction;
                commandReaction = controlCommandReaction.NewCommandReaction as GenerateRaportReaction;
                return commandReaction;
            }

            set
            {
                commandReaction = value as GenerateRaportReaction;
                // index stays -1 when no item has the stored Id, which clears the selection. For
                // example, filter Ids 5, 9 and 12 with FilterId 9 step position through 0 and 1,
                // so index 1 is selected.
                int index = -1;
                int position = -1;
                foreach (Filter item in filterCbControl1.cb.Items)
                //used foreach for lack of other idea how to find a number (a place in a collection) of filter in which ID = commandReaction.FilterId
                {
                    position++;
                    if (item.Id == commandReaction.FilterId)
                    {
                        index = position;
                        break;
                    }
                }
                filterCbControl1.cb.SelectedIndex = index;
                // Both counters are reset before each search, so a result from the previous combo
                // does not carry over.
                index = -1;
                position = -1;
                foreach (SetTimeFilter item in timeFilterCbControl1.cb.Items)
                {
                    position++;
                    if (item.Id == commandReaction.TimeFilterId)
                    {
                        index = position;
                        break;
                    }
                }
                timeFilterCbControl1.cb.SelectedIndex = index;
                index = -1;
                position = -1;
                // CategoryId 0 skips the search and leaves index at -1, so no category is
                // selected, mirroring the getter.
                if (commandReaction.CategoryId != 0)
                {
                    foreach (LogCategory item in categoryCbControl1.cb.Items)
                    //used foreach for lack of other idea how to find a number (a place in a collection) of filter in which ID = commandReaction.FilterId
                    {
                        position++;
                        if (item.Id == commandReaction.CategoryId)
                        {
                            index = position;
                            break;
                        }
                    }
                }
                categoryCbControl1.cb.SelectedIndex = index;
                PdfCheckBox.IsChecked = commandReaction.PdfInclude;
                CsvCheckBox.IsChecked = commandReaction.CsvInclude;
                textboxName.Value = commandReaction.Name;
                showEmail.IsChecked = commandReaction.Email;

                // Visibility is set directly from the flag here, rather than left to the checkbox
                // handler.
                if (commandReaction.Email)
                    visibilityEmail.Visibility = Visibility.Visible;
                else
                    visibilityEmail.Visibility = Visibility.Collapsed;
  
                sendViaMailControl.nTextBoxSMTP.Value = commandReaction.SMTP;
                sendViaMailControl.CheckboxSsl.IsChecked = commandReaction.SSL;
                sendViaMailControl.nUpDownPort.Value = commandReaction.SMTPPort;
                sendViaMailControl.nTextBoxFrom.Value = commandReaction.From;
                sendViaMailControl.nTextBoxSubject.Value = commandReaction.Subject;
                // Stored recipients are appended to the mail control's list, which is rebound
                // after each one with the newest row selected.
                foreach (var adresse in commandReaction.AddresseList)
                {
                    var connectionHolder = new Email();
                    connectionHolder.Name = adresse;
                    sendViaMailControl.lEmailes.Add(connectionHolder);
                    sendViaMailControl.listViewEmails.ItemsSource = null;
                    sendViaMailControl.listViewEmails.ItemsSource = sendViaMailControl.lEmailes;
                    sendViaMailControl.listViewEmails.SelectedIndex = sendViaMailControl.listViewEmails.Items.Count - 1;
                }
                sendViaMailControl.textBoxMessage.Text = commandReaction.Text;
                sendViaMailControl.nTextBoxLogin.Value = commandReaction.DecryptedUsername;
                sendViaMailControl.nTextBoxPassword.Value = commandReaction.DecryptedPassword;
                // controlCommandReaction is filled last, and SetControls then refreshes it from
                // the reaction.
                controlCommandReaction.NewCommandReaction = commandReaction;
                controlCommandReaction.SetControls();
            }
        }

        /// <summary>
        /// The non-legacy branches pass this menu to Link.LinkToTab, and the preview handler also
        /// queries it with GetControl. It must be set before those handlers run on such clients.
        /// </summary>
        internal QUASAREN2_Controls.ConfigurationMenu ConfigurationMenuParent;

        public GenerateRaportCommandControl()
        {
            InitializeComponent();
            SetTexts();

            // Each combo list is fetched here; the legacy add handlers fetch their list again
            // after the config window call returns.
            filterCbControl1.MyItemSource = Common.ClientSide.MessagesSender.Instance.GetFilters();
            timeFilterCbControl1.MyItemSource = Common.ClientSide.MessagesSender.Instance.GetSetTimeFilters();
            categoryCbControl1.MyItemSource = Common.ClientSide.MessagesSender.Instance.GetLogCategories(true);
            this.DataContext = this;
        }

        public bool IsNewClient 
        {
            get
            {

                // Any client type other than LEGACY counts as new.
                if (Common.ClientSide.ClientInfo.AppClientType != Common.ClientSide.ClientType.LEGACY)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool CanShowPreview
        {
            get
            {
                // A preview needs a filter, a time filter and a category all selected; the output
                // flags and mail settings play no part.
                if(!IsFilterNotChoose() && !IsTimeFilterNotChoose() && !IsCategoryNotChoose())
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }
        public GenerateRaportCommandControl(CommandReaction cr) : this()
        {
            NewCommandReaction = cr;
        }
        private void SetTexts()
        {
            previewRaport.Title = string.Empty;
            previewRaport.BtnContent = Translation.dictionary.Instance["Preview"];
        }

        public bool TorlarenClient { get; set; }

        /// <summary>
        /// Returns the first LogCategory in the item source whose Id equals the combo control's
        /// SelectedIndex, or null if none does. The two helpers below follow the same pattern for
        /// filters and time filters.
        /// </summary>
        LogCategory getCategoryFromCBControl()
        {
            foreach(var item in categoryCbControl1.MyItemSource)
            {
                if(item is LogCategory)
                {
                    if((item as LogCategory).Id == categoryCbControl1.SelectedIndex)
                    {
                        return (item as LogCategory);
                    }
                }
            }
            return null;
        }

        Filter getFilterFromCBControl()
        {
            foreach (var item in filterCbControl1.MyItemSource)
            {
                if (item is Filter)
                {
                    if ((item as Filter).Id == filterCbControl1.SelectedIndex)
                    {
                        return (item as Filter);
                    }
                }
            }
            return null;
        }
        SetTimeFilter getTimeFilterFromCBControl()
        {
            foreach (var item in timeFilterCbControl1.MyItemSource)
            {
                if (item is SetTimeFilter)
                {
                    if ((item as SetTimeFilter).Id == timeFilterCbControl1.SelectedIndex)
                    {
                        return (item as SetTimeFilter);
                    }
                }
            }
            return null;
        }

        public bool IsPDForCSVnotCheck()
        {
            // A null IsChecked on either box makes this false; it returns true only when both
            // boxes are definitely unchecked.
            if(PdfCheckBox.IsChecked.HasValue && CsvCheckBox.IsChecked.HasValue)
            {
                if(!PdfCheckBox.IsChecked.Value && !CsvCheckBox.IsChecked.Value)
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsFilterNotChoose()
        {
            // -1 means the combo control has no selection; the two methods below test their own
            // combos the same way.
            if (filterCbControl1.SelectedIndex == -1)
                return true;
            else
                return false;
        }

        public bool IsCategoryNotChoose()
        {
            if (categoryCbControl1.SelectedIndex == -1)
                return true;
            else
                return false;
        }

        public bool IsTimeFilterNotChoose()
        {
            if (timeFilterCbControl1.SelectedIndex == -1)
                return true;
            else
                return false;
        }

        private void filterCbControl1_addButtonClick(object sender, EventArgs e)
        {
            // Legacy clients edit filters in a separate window and then reload the combo list so
            // changes show up. Other clients open the editor as a tab with the current filter, and
            // the list is not reloaded here.
            if (!IsNewClient)
            {
                Show.ControlInWindow(new ConfigFilters(getFilterFromCBControl()));
                filterCbControl1.MyItemSource = Common.ClientSide.MessagesSender.Instance.GetFilters();
            }
            else
            {
                Link.LinkToTab(ConfigurationMenuParent, new ConfigFilters(), getFilterFromCBControl());
            }
        }

        private void timeFilterCbControl1_addButtonClick(object sender, EventArgs e)
        {
            if (!IsNewClient)
            {
                Show.ControlInWindow(new TimeFilters.ConfigTimeFilters(getTimeFilterFromCBControl()));
                timeFilterCbControl1.MyItemSource = Common.ClientSide.MessagesSender.Instance.GetSetTimeFilters();
            }
            else
            {
                Link.LinkToTab(ConfigurationMenuParent, new TimeFilters.ConfigTimeFilters(), getTimeFilterFromCBControl());
            }
        }

        private void TimeTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only digits from the main row or the keypad, plus Back, Delete, Left and Right, pass
            // through. Every other key, Tab included, is marked handled, so the text box never
            // receives it.
            if ((e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9)
               || (e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9)
               || (e.Key == System.Windows.Input.Key.Back)
               || (e.Key == System.Windows.Input.Key.Delete)
               || (e.Key == System.Windows.Input.Key.Left)
               || (e.Key == System.Windows.Input.Key.Right))
            {
                return;
            }

            e.Handled = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Visibility follows the sender's current state, so the same handler serves both
            // checking and unchecking.
            if((sender as System.Windows.Controls.CheckBox).IsChecked.Value)
            {
                visibilityEmail.Visibility = Visibility.Visible;
            }
            else
            {
                visibilityEmail.Visibility = Visibility.Collapsed;
            }
        }
        private void previewRaport_Click(object sender, RoutedEventArgs e)
        {
            if (CanShowPreview)
            {
                if (!IsNewClient)
                {
                    // Legacy clients open the event list in its own window with the chosen filter,
                    // time filter and category.
                    Show.ControlInWindow(new EventListWindow(getFilterFromCBControl(), getTimeFilterFromCBControl(), getCategoryFromCBControl(), true));
                }
                else
                {
                    // Other clients link a new EventListWindow as a tab, then fetch the instance
                    // the menu holds for that type and run the preview on it rather than on the
                    // local object.
                    var control = new EventListWindow();
                    Link.LinkToTab(ConfigurationMenuParent, control);
                    (ConfigurationMenuParent.GetControl(control.GetType()) as EventListWindow).PreviewEvents(getFilterFromCBControl(), getTimeFilterFromCBControl(), getCategoryFromCBControl(), true);
                }
            }
        }

        private void PreviewChanged(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Re-evaluated on the mouse event this handler is wired to, so the preview button's
            // enabled state follows the current selections.
            if (CanShowPreview)
            {
                previewRaport.IsEnabled = true;
            }
            else
            {
                previewRaport.IsEnabled = false;
            }
        }

        private void categoryCbControl1_addButtonClick(object sender, System.EventArgs e)
        {
            // Same split as the filter add button: legacy clients get a window and a reloaded
            // list, and other clients get a tab link.
            if (!IsNewClient)
            {
                Show.ControlInWindow(new ConfigLogCategories(getCategoryFromCBControl()));
                categoryCbControl1.MyItemSource = Common.ClientSide.MessagesSender.Instance.GetLogCategories(true);
            }
            else
            {
                Link.LinkToTab(ConfigurationMenuParent, new ConfigLogCategories(), getCategoryFromCBControl());
            }
        }
    }    
}
