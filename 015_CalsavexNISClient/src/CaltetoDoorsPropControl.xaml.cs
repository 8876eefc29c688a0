/*
 * Edits a group of doors, where the name is the only field. Assigning the group fills the name
 * box, and SetProp writes the box back to the group. Reading the group warns through a message box
 * when the name is blank, while still returning it.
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
    public partial class CaltetoDoorsPropControl : UserControlWithValidationInfo, ISetProp
    {
        Calsavex.NIS.Common.CaltetoDoors caltetoDoors;

        public CaltetoDoorsPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        /// <summary>
        /// When a group is being added, -1 is passed as the id for name validation and no group is
        /// assigned. CaltetoDoors must therefore be set before SetProp runs.
        /// </summary>
        public CaltetoDoorsPropControl(List<AppObject> appObjects)
            : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoDoorsPropControl(CaltetoDoors caltetoDoors, List<AppObject> appObjects)
            : this()
        {
            CaltetoDoors = caltetoDoors;
            nTextBoxName.validation = new AppObjectNameValidation(caltetoDoors.Id, appObjects);
        }

        public CaltetoDoors CaltetoDoors
        {
            get
            {
                // The warning does not stop the getter, and the group is returned either way.
                // Callers that must block a blank name have to check AllSet themselves.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                return caltetoDoors;
            }
            set
            {
                this.DataContext = value;
                this.caltetoDoors = value;
                nTextBoxName.Value = caltetoDoors.Name;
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
            caltetoDoors.Name = nTextBoxName.Value;
        }
    }
}
