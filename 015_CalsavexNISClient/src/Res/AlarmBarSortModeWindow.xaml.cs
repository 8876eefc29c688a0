/*
 * Dialog for choosing how the alarm bar is sorted: the field, the direction, and whether to sort
 * ascending by execution date. The constructor copies the logged user's first saved setting into a
 * fresh SelectedSource, defaulting the direction to Descending, and sets the combo box, radio
 * buttons and checkbox to match. The control handlers then write each choice back into
 * SelectedSource. Save checks read-only mode and the user's sort right, then sends the one-element
 * list built by GetSettings. The window is its own DataContext, so IsSortByDate raises
 * PropertyChanged for XAML bindings.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Translation;
using Utilities;

namespace Calsavex.NIS.Client.Res
{

  

    public partial class AlarmBarSortModeWindow : ToolWindowBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public LoggedUser CurrentUser;
        public ObservableCollection<EnumLogField> MyFields
        {
            get { return _myfields; }
            set
            {
                _myfields = value;
            }
        }
        List<AlarmBarSortSettings> SortSettings { get; set; }

        /// <summary>
        /// Returns the first saved setting, or a new default object when the list is empty, so the
        /// constructor can read its fields without a null check.
        /// </summary>
        AlarmBarSortSettings FirstSource
        {
            get
            {
                var res = SortSettings.FirstOrDefault();
                if (res == null)
                    res = new AlarmBarSortSettings();
                return res;
            }
        }



        public AlarmBarSortSettings SelectedSource { get; set; }

        bool isSortByDate;
        public bool IsSortByDate
        {
            get { return isSortByDate; }
            set
            {
                isSortByDate = value;
                OnPropertyChanged("IsSortByDate");
            }
        }


        /// <summary>
        /// Shows or hides the direction buttons, the execution-date checkbox and the grid together;
        /// they are hidden only when the field is None.
        /// </summary>
        void SetVisibilityForOptions(bool val)
        {
            cbAscendingExecutionDate.Visibility = val ? Visibility.Visible : Visibility.Collapsed;
            rbASC.Visibility = val ? Visibility.Visible : Visibility.Collapsed;
            rbDESC.Visibility = val ? Visibility.Visible : Visibility.Collapsed;
            rbGrid.Visibility = val ? Visibility.Visible : Visibility.Collapsed;

        }
        private ObservableCollection<EnumLogField> _myfields = new ObservableCollection<EnumLogField>();
        public AlarmBarSortModeWindow(List<AlarmBarField> fields)
        {
            InitializeComponent();
            Title = dictionary.Instance["Sorting"];
            MyFields = new ObservableCollection<EnumLogField>(fields.Select(x=>x.Field));
            CurrentUser = LoggedUser.Instance;
            SortSettings = CurrentUser.AlarmBarSortSettings;
            tbInfo.Text = dictionary.Instance["Change Sort mode in Alarm bar"];
            cbAscendingExecutionDate.Content = dictionary.Instance["Sort Ascending by Execution Date"];
            // Fields are copied into a new object, so edits made in this window do not change the
            // entry stored in CurrentUser.AlarmBarSortSettings.
            SelectedSource = new AlarmBarSortSettings();

            SelectedSource.Direction = FirstSource.Direction;
            if (!SelectedSource.Direction.HasValue)
            {
                SelectedSource.Direction = ListSortDirection.Descending;
            }

            SelectedSource.SortType = FirstSource.SortType;
            SelectedSource.AscendingExecutionDate = FirstSource.AscendingExecutionDate;

            // IndexOf gives -1 when the saved field is not among the offered fields. In that case
            // nothing is selected and the controls keep their XAML defaults.
            int temp_index = MyFields.IndexOf(SelectedSource.SortType);
            if (temp_index != -1)
            {
                cbSortFields.SelectedIndex = temp_index;
                // Both buttons are cleared first because SetDirection changes neither of them when
                // Direction is null.
                ClearRadiobuttons();               
                if (SelectedSource.SortType != EnumLogField.None)
                {
                    SetVisibilityForOptions(true);
                    SetDirection();

                    if (SelectedSource.SortType != EnumLogField.ExecutionDate)
                        IsSortByDate = false;                    
                    else
                    {
                        IsSortByDate = true;
                        // When sorting by execution date, the extra ascending-by-execution-date
                        // flag has no meaning, so both the checkbox and the value are nulled.
                        cbAscendingExecutionDate.IsChecked = null;
                        SelectedSource.AscendingExecutionDate = null;
                    }
                }
                else
                {
                    SetVisibilityForOptions(false);
                    IsSortByDate = false;
                    cbAscendingExecutionDate.IsChecked = null;
                    SelectedSource.AscendingExecutionDate = null;
                }
            }

            rbASC.Content = dictionary.Instance["Ascending"];
            rbDESC.Content = dictionary.Instance["Descending"];
            textBlockSortField_Title.Content = dictionary.Instance["SortBy"];
            btnCancel.Content = dictionary.Instance["Cancel"];
            btnSave.Content = dictionary.Instance["Save"];
            // Set last, after all control state is prepared, so bindings such as IsSortByDate read
            // the final values.
            DataContext = this;
        }

        /// <summary>
        /// Mirrors Direction onto the two radio buttons. A null Direction leaves both buttons as
        /// they are.
        /// </summary>
        void SetDirection()
        {
            if (SelectedSource.Direction == ListSortDirection.Ascending)
            {
                rbASC.IsChecked = true;
                rbDESC.IsChecked = false;
            }
            else if (SelectedSource.Direction == ListSortDirection.Descending)
            {
                rbASC.IsChecked = false;
                rbDESC.IsChecked = true;
            }
        }

        void ClearRadiobuttons()
        {
            rbASC.IsChecked = false;
            rbDESC.IsChecked = false;
        }

        /// <summary>
        /// Nulls AscendingExecutionDate on SelectedSource itself when the field is ExecutionDate or
        /// None, then wraps that same object in a one-item list.
        /// </summary>
        List<AlarmBarSortSettings> GetSettings()
        {
            List<AlarmBarSortSettings> res = new List<AlarmBarSortSettings>();

            if (SelectedSource.SortType == EnumLogField.ExecutionDate ||
                SelectedSource.SortType == EnumLogField.None)
            {
                SelectedSource.AscendingExecutionDate = null;
            }


            res.Add(SelectedSource);
            return res;
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In read-only mode the method returns before DoClose, so the window stays open.
                if (ClientMethods.CheckServerReadOnlyMode())
                {
                    MessageWindow.Show(Texts.ReadOnlyMode, "", 0);
                    return;
                }

                if (LoggedUser.Instance.EnableSortAlarmBar)
                {
                    if (!MessagesSender.Instance.SaveAlarmBarSortSettings(GetSettings(), CurrentUser.Login))
                    {
                        MessageWindow.Show(dictionary.Instance["Error"], "", 0);
                    }
                }
                else
                {
                    MessageWindow.Show(dictionary.Instance["No rights to perform action"], "", 0);
                }
                // Reached after a save attempt or a missing-rights message, so the window closes
                // whether or not the save succeeded.
                DoClose();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AlarmBarSortModeWindow Save ", ex);
                MessageWindow.Show(dictionary.Instance["Error"], "", 0);
                DoClose();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void rbASC_Checked(object sender, RoutedEventArgs e)
        {
            // Only a check changes Direction. Unchecking the other button when this one is
            // selected does not fire anything that matters here.
            if (rbASC.IsChecked.HasValue)
            {
                if (rbASC.IsChecked.Value)
                {
                    SelectedSource.Direction = ListSortDirection.Ascending;
                }
            }
        }

        private void rbDESC_Checked(object sender, RoutedEventArgs e)
        {
            if (rbDESC.IsChecked.HasValue)
            {
                if (rbDESC.IsChecked.Value)
                {
                    SelectedSource.Direction = ListSortDirection.Descending;
                }
            }
        }

        private void cbSortModes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected index is looked up directly in MyFields, so the combo box items must be
            // in MyFields order.
            int index = (sender as ComboBox).SelectedIndex;
            if (index >= 0)
            {
                var SortType = MyFields.ElementAt(index);
                if (SortType == EnumLogField.None)
                {
                    IsSortByDate = false;
                    ClearRadiobuttons();
                    // Choosing None clears the direction, so the saved setting carries no
                    // direction at all.
                    SelectedSource.Direction = null;
                    SetVisibilityForOptions(false);
                }
                else
                {
                    SetVisibilityForOptions(true);

                    if (SortType != EnumLogField.ExecutionDate)
                    {
                        IsSortByDate = false;
                        // For a non-date field, the checkbox is restored from the earlier value or
                        // defaults to checked. Checking it fires the Checked handler, which sets
                        // AscendingExecutionDate to true.
                        if (SelectedSource.AscendingExecutionDate != null)
                            cbAscendingExecutionDate.IsChecked = SelectedSource.AscendingExecutionDate.Value;
                        else
                            cbAscendingExecutionDate.IsChecked = true;
                    }
                    else
                    {
                        IsSortByDate = true;

                        // Hidden rather than Collapsed keeps the checkbox's layout space, even
                        // though SetVisibilityForOptions(true) just made it Visible.
                        cbAscendingExecutionDate.Visibility = Visibility.Hidden;
                        cbAscendingExecutionDate.IsChecked = null;
                    }

                    // Coming back from None leaves Direction null. It is reset to Descending here,
                    // and the buttons are updated to match.
                    if (SelectedSource.Direction == null)
                    {
                        SelectedSource.Direction = ListSortDirection.Descending;
                        SetDirection();
                    }

                }
                // The field is stored only after the controls are updated, so the checks above
                // still see the previously selected state.
                SelectedSource.SortType = SortType;
            }
        }
        internal void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name when no argument is passed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void cbAscendingExecutionDate_Checked(object sender, RoutedEventArgs e)
        {
            // Checked maps to true and Unchecked maps to false. A null IsChecked, the checkbox's
            // indeterminate state, keeps the flag null.
            if (cbAscendingExecutionDate.IsChecked != null)
            {
                if (SelectedSource != null)
                    SelectedSource.AscendingExecutionDate = true;
            }
            else
            {
                if (SelectedSource != null)
                    SelectedSource.AscendingExecutionDate = null;
            }
        }

        private void cbAscendingExecutionDate_Unchecked(object sender, RoutedEventArgs e)
        {
            // SelectedSource is tested for null because these handlers can fire while
            // InitializeComponent runs, before the constructor creates SelectedSource.
            if (cbAscendingExecutionDate.IsChecked != null)
            {
                if (SelectedSource != null)
                    SelectedSource.AscendingExecutionDate = false;
            }
            else
            {
                if (SelectedSource != null)
                    SelectedSource.AscendingExecutionDate = null;
            }
        }
    }
}
