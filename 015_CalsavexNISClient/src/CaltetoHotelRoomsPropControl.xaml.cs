/*
 * Edits a group of hotel rooms by name only. Assigning the group sets the data context and fills
 * the name box, and SetProp copies the box back. AllSet reports whether the name holds more than
 * white space.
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
    public partial class CaltetoHotelRoomsPropControl : UserControlWithValidationInfo, ISetProp
    {
        Calsavex.NIS.Common.CaltetoHotelRooms caltetoHotelRooms;

        public CaltetoHotelRoomsPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        public CaltetoHotelRoomsPropControl(List<AppObject> appObjects)
            : this()
        {
            // When a group is being added, name validation gets -1 as the id and no group is
            // assigned. CaltetoHotelRooms must be set before SetProp is called.
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoHotelRoomsPropControl(CaltetoHotelRooms caltetoHotelRooms, List<AppObject> appObjects)
            : this()
        {
            CaltetoHotelRooms = caltetoHotelRooms;
            // The group's own Id goes to the validation together with the other objects.
            nTextBoxName.validation = new AppObjectNameValidation(caltetoHotelRooms.Id, appObjects);
        }

        public CaltetoHotelRooms CaltetoHotelRooms
        {
            get
            {
                // A blank or white-space name only triggers the message; the stored group is still
                // returned.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                return caltetoHotelRooms;
            }
            set
            {
                this.DataContext = value;
                this.caltetoHotelRooms = value;
                nTextBoxName.Value = caltetoHotelRooms.Name;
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
            caltetoHotelRooms.Name = nTextBoxName.Value;
        }
    }
}
