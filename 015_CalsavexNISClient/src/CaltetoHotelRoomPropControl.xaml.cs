/*
 * Edits a single hotel room. Assigning the room loads its name, battery status and audit flag into
 * the controls, and each click on the audit check box writes to the room. SetProp copies back only
 * the name. The getter used by NewDevices warns on a blank name but still returns the room.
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
    public partial class CaltetoHotelRoomPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        Calsavex.NIS.Common.CaltetoHotelRoom caltetoHotelRoom;

        public CaltetoHotelRoomPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            batteryStatus.Title = Translation.dictionary.Instance["Battery"];
            auditOnKeysCB.Content = Translation.dictionary.Instance["AuditOnKeys"];
            setBinding(nTextBoxName);
        }

        /// <summary>
        /// This constructor assigns no room. SetProp, the click handler and NewDevices all use the
        /// field, so a room must be assigned through CaltetoHotelRoom before any of them runs.
        /// </summary>
        public CaltetoHotelRoomPropControl(List<AppObject> appObjects)
            : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoHotelRoomPropControl(CaltetoHotelRoom caltetoDoor, List<AppObject> appObjects)
            : this()
        {
            CaltetoHotelRoom = caltetoDoor;
            nTextBoxName.validation = new AppObjectNameValidation(caltetoDoor.Id, appObjects);
        }

        public CaltetoHotelRoom CaltetoHotelRoom
        {
            get
            {
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                return caltetoHotelRoom;
            }
            set
            {
                this.DataContext = value;
                this.caltetoHotelRoom = value;
                nTextBoxName.Value = caltetoHotelRoom.Name;
                batteryStatus.Value = caltetoHotelRoom.BatteryStatus;
                auditOnKeysCB.IsChecked = caltetoHotelRoom.AuditOnKeys == 0;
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
            caltetoHotelRoom.Name = nTextBoxName.Value;
        }

        /// <summary>
        /// Flips the stored audit flag on each click: 0 becomes 1, and any other value becomes 0. A
        /// room loaded with 5 therefore ends up at 0.
        /// </summary>
        private void auditOnKeysCB_Click(object sender, RoutedEventArgs e)
        {
            if (caltetoHotelRoom.AuditOnKeys == 0)
            {
                caltetoHotelRoom.AuditOnKeys = 1;
            }
            else
            {
                caltetoHotelRoom.AuditOnKeys = 0;
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // This is always a one-element list read through the getter, so a blank name shows
                // the warning here too.
                return new List<AppObject>() { CaltetoHotelRoom };
            }
        }
    }
}
