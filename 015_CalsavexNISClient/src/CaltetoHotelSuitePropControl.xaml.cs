/*
 * Edits a CaltetoHotelSuite: its name through a validated box, its battery status as a display
 * value, and its AuditOnKeys flag through a check box. The setter loads all three from the object
 * and makes it the DataContext. The name reaches the object only through SetProp, while the check
 * box handler writes AuditOnKeys to the object immediately on each click. NewDevices wraps the
 * edited suite in a one-item list by reading it through the property getter.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CaltetoHotelSuitePropControl.xaml
    /// </summary>
    public partial class CaltetoHotelSuitePropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {

        /// <summary>
        /// Suite under edit, read and written by the setter, SetProp, the click handler and
        /// NewDevices.
        /// </summary>
        CaltetoHotelSuite caltetoHotelSuite;

        /// <summary>
        /// Sets the captions and binds the name box. No suite is attached, so the field stays null
        /// until the CaltetoHotelSuite setter runs.
        /// </summary>
        public CaltetoHotelSuitePropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            batteryStatus.Title = Translation.dictionary.Instance["Battery"];
            auditOnKeysCB.Content = Translation.dictionary.Instance["AuditOnKeys"];
          
            setBinding(nTextBoxName);


        }

        public CaltetoHotelSuitePropControl(List<AppObject> appObjects) : this()
        {
            // Uses -1 as the id because no existing suite is attached on this path.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoHotelSuitePropControl(CaltetoHotelSuite caltetoHotelSuite, List<AppObject> appObjects) : this()
        {
            // Loads the suite before the validator is attached to the name box.
            CaltetoHotelSuite = caltetoHotelSuite;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(caltetoHotelSuite.Id, appObjects);
        }

        public CaltetoHotelSuite CaltetoHotelSuite
        {
            get
            {
                // Shows the message without stopping, so the suite is returned even when the name
                // is blank.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);

                   
                }

                return caltetoHotelSuite;
            }
            set
            {
                DataContext = value;

                caltetoHotelSuite = value;
                // A null value throws here, after DataContext was already changed.
                nTextBoxName.Value = caltetoHotelSuite.Name;
                batteryStatus.Value = caltetoHotelSuite.BatteryStatus;
                // The box is checked when AuditOnKeys is 0: a value of 0 shows checked, 1 shows
                // unchecked.
                auditOnKeysCB.IsChecked = caltetoHotelSuite.AuditOnKeys == 0;
            }
        }

        public bool AllSet
        {
            get
            {
                // Whitespace-only text counts as empty.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            // Only the name is copied back; AuditOnKeys is written by the click handler instead.
            caltetoHotelSuite.Name = nTextBoxName.Value;
        }

        private void auditOnKeysCB_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between 0 and 1: 0 becomes 1, and any other value, such as 2, becomes 0.
            if (caltetoHotelSuite.AuditOnKeys == 0)
                caltetoHotelSuite.AuditOnKeys = 1;
            else
                caltetoHotelSuite.AuditOnKeys = 0;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Reads through the property getter, so a blank name makes the error message
                // appear here too.
                return new List<AppObject>() { this.CaltetoHotelSuite};
            }
        }


    }
}
