/*
 * Edits a group of zones by name only. Assigning the group sets the data context and fills the
 * name box, and SetProp copies the box back. Reading the group shows a message box on a blank name
 * while still returning it.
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
    public partial class CaltetoZonesPropControl : UserControlWithValidationInfo, ISetProp
    {
        Calsavex.NIS.Common.CaltetoZones caltetoZones;

        public CaltetoZonesPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        public CaltetoZonesPropControl(List<AppObject> appObjects)
            : this()
        {
            // When a group is being added, -1 goes to name validation as the id and no group is
            // assigned. CaltetoZones must be set before SetProp runs.
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoZonesPropControl(CaltetoZones caltetoZones, List<AppObject> appObjects)
            : this()
        {
            // The group is assigned before its Id is read for validation. The setter also makes
            // the group the data context.
            CaltetoZones = caltetoZones;
            nTextBoxName.validation = new AppObjectNameValidation(caltetoZones.Id, appObjects);
        }

        public CaltetoZones CaltetoZones
        {
            get
            {
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                return caltetoZones;
            }
            set
            {
                this.DataContext = value;
                this.caltetoZones = value;
                nTextBoxName.Value = caltetoZones.Name;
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
            caltetoZones.Name = nTextBoxName.Value;
        }
    }
}
