/*
 * Edits a single zone: its name and a low-zone flag. Assigning a zone fills the name box and sets
 * the check box from IsLowZone. Each click on the check box flips IsLowZone on the zone, and
 * SetProp copies the name back. Reading the zone warns through a message box when the name is
 * blank, but still returns it.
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
    public partial class CaltetoZonePropControl : UserControlWithValidationInfo, ISetProp
    {
        Calsavex.NIS.Common.CaltetoZone caltetoZone;

        public CaltetoZonePropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            lowZoneCB.Content = Translation.dictionary.Instance["LowZone"];
            setBinding(nTextBoxName);
        }

        public CaltetoZonePropControl(List<AppObject> appObjects)
            : this()
        {
            // When a zone is being added, -1 is passed as the id to name validation, and no zone
            // is assigned here.
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoZonePropControl(CaltetoZone caltetoZone, List<AppObject> appObjects)
            : this()
        {
            CaltetoZone = caltetoZone;
            // When a zone is being edited, its own Id is given to the validation.
            nTextBoxName.validation = new AppObjectNameValidation(caltetoZone.Id, appObjects);
        }

        public CaltetoZone CaltetoZone
        {
            get
            {
                // The message does not block the read. Callers that must refuse a blank name have
                // to check AllSet.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                return caltetoZone;
            }
            set
            {
                this.DataContext = value;
                this.caltetoZone = value;
                nTextBoxName.Value = caltetoZone.Name;
                // IsChecked mirrors IsLowZone directly, so a zone with IsLowZone true opens with
                // the box ticked.
                lowZoneCB.IsChecked = caltetoZone.IsLowZone;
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
            caltetoZone.Name = nTextBoxName.Value;
        }

        private void lowZoneCB_Click(object sender, RoutedEventArgs e)
        {
            // Reads through the CaltetoZone getter, so with a blank name each click also shows the
            // message. A zone must be assigned first.
            if (CaltetoZone.IsLowZone)
            {
                CaltetoZone.IsLowZone = false;
            }
            else
            {
                CaltetoZone.IsLowZone = true;
            }
        }
    }
}
