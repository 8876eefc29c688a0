/*
 * Edits a single door in a property form. Assigning the door loads its name, battery status,
 * opening mode and audit flag into the controls. Each click on the audit check box writes straight
 * to the door, and SetProp copies the edited name back. Reading the door, directly or through
 * NewDevices, warns when the name is blank but still hands the door out.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calsavex.NIS.Client
{
    public partial class CaltetoDoorPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        Calsavex.NIS.Common.CaltetoDoor caltetoDoor;

        public CaltetoDoorPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            batteryStatus.Title = Translation.dictionary.Instance["Battery"];
            auditOnKeysCB.Content = Translation.dictionary.Instance["AuditOnKeys"];
            setBinding(nTextBoxName);
        }

        /// <summary>
        /// When a door is being added, a fresh CaltetoDoor is assigned, and -1 is passed as the id
        /// to the name validation together with the existing objects.
        /// </summary>
        public CaltetoDoorPropControl(List<AppObject> appObjects)
            : this()
        {
            CaltetoDoor = new CaltetoDoor();
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        /// <summary>
        /// When a door is being edited, its own Id is passed to the name validation together with
        /// the other objects.
        /// </summary>
        public CaltetoDoorPropControl(CaltetoDoor caltetoDoor, List<AppObject> appObjects)
            : this()
        {
            CaltetoDoor = caltetoDoor;
            nTextBoxName.validation = new AppObjectNameValidation(caltetoDoor.Id, appObjects);
        }

        public CaltetoDoor CaltetoDoor
        {
            get
            {
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                return caltetoDoor;
            }
            set
            {
                this.DataContext = value;
                this.caltetoDoor = value;
                nTextBoxName.Value = caltetoDoor.Name;
                batteryStatus.Value = caltetoDoor.BatteryStatus;
                // The list has to be in place before the index is set. OpeningMode is used as a
                // position in that list, so a mode of 2 selects the third entry.
                openingModeCB.ItemsSource = caltetoDoor.GetOpeningModeList();
                openingModeCB.SelectedIndex = caltetoDoor.OpeningMode;
                auditOnKeysCB.IsChecked = caltetoDoor.AuditOnKeys == 0;
            }
        }

        public bool AllSet
        {
            get
            {
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }


        public void SetProp()
        {
            caltetoDoor.Name = nTextBoxName.Value;
        }

        /// <summary>
        /// Toggles the stored flag: 0 becomes 1, and any other value becomes 0.
        /// </summary>
        private void auditOnKeysCB_Click(object sender, RoutedEventArgs e)
        {
            if(caltetoDoor.AuditOnKeys == 0)
            {
                caltetoDoor.AuditOnKeys = 1;
            }
            else
            {
                caltetoDoor.AuditOnKeys = 0;                
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // This is always a one-element list built through the getter, so a blank name
                // shows the warning here as well.
                return new List<AppObject>() { CaltetoDoor };
            }
        }
    }
}
