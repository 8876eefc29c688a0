/*
 * Edits a CaltetoLocker: its name, a battery status display, an opening mode picked from a combo
 * box, and an AuditOnKeys check box. The setter loads all of these from the locker and binds it as
 * the DataContext. The name reaches the locker only through SetProp, while each click on the check
 * box flips AuditOnKeys on the locker right away. NewDevices returns the locker in a one-item
 * list, read through the property getter.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CaltetoLockerPropControl.xaml
    /// </summary>
    public partial class CaltetoLockerPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {

        /// <summary>
        /// Locker under edit, used by the setter, SetProp, the click handler and NewDevices.
        /// </summary>
        CaltetoLocker caltetoLocker;

        /// <summary>
        /// Sets the captions and binds the name box. No locker is attached, so the field stays null
        /// until the CaltetoLocker setter runs.
        /// </summary>
        public CaltetoLockerPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            batteryStatus.Title = Translation.dictionary.Instance["Battery"];
            auditOnKeysCB.Content = Translation.dictionary.Instance["AuditOnKeys"];
          
            setBinding(nTextBoxName);
        }

        public CaltetoLockerPropControl(List<AppObject> appObjects) : this()
        {
            // -1 is passed as the id because no locker is attached on this path.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoLockerPropControl(CaltetoLocker caltetoLocker, List<AppObject> appObjects) : this()
        {
            // Loads the locker before the validator is attached to the name box.
            CaltetoLocker = caltetoLocker;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(caltetoLocker.Id, appObjects);
        }

        public CaltetoLocker CaltetoLocker
        {
            get
            {
                // Warns without blocking, so the locker is returned even when the name is blank.
                if(!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);

                   
                }

                return caltetoLocker;
            }
            set
            {
                DataContext = value;

                caltetoLocker = value;
                // A null value throws here, after DataContext has already been changed.
                nTextBoxName.Value = caltetoLocker.Name;

                batteryStatus.Value = caltetoLocker.BatteryStatus;
                // The list has to be in place before SelectedIndex is set, or the index has no
                // items to select.
                openingModeCB.ItemsSource = caltetoLocker.GetOpeningModeList();
                // OpeningMode is used as a position in that list: a value of 2 selects the third
                // entry.
                openingModeCB.SelectedIndex = caltetoLocker.OpeningMode;

                // Checked when AuditOnKeys is 0, so 0 shows checked and 1 shows unchecked.
                auditOnKeysCB.IsChecked = caltetoLocker.AuditOnKeys == 0;
             
            }
        }

        public bool AllSet
        {
            get
            {
                // Whitespace-only text counts as not set.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            // Only the name is copied; the opening mode choice is not written back here.
            caltetoLocker.Name = nTextBoxName.Value;
        }

        private void auditOnKeysCB_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between 0 and 1: 0 becomes 1, and any other value becomes 0.
            if (caltetoLocker.AuditOnKeys == 0)
                caltetoLocker.AuditOnKeys = 1;
            else
                caltetoLocker.AuditOnKeys = 0;
        }
        public List<AppObject> NewDevices
        {
            get
            {
                // Reads through the getter, so a blank name shows the error message here as well.
                return new List<AppObject>() { this.CaltetoLocker };
            }
        }
    }
}
