/*
 * Edits the name of a CaltetoLockers object through one validated name box. Passing an existing
 * object loads its name through the setter and binds it as the DataContext before the validator is
 * built from its id. With only the app object list, the object stays unset until the
 * CaltetoLockers setter runs. SetProp copies the box text back to the object, and AllSet reports
 * whether that text is non-blank.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CaltetoLockersPropControl.xaml
    /// </summary>
    public partial class CaltetoLockersPropControl : UserControlWithValidationInfo, ISetProp
    {

        /// <summary>
        /// Holds the CaltetoLockers object under edit, despite the field's name.
        /// </summary>
        CaltetoLockers caltetoFunctions;

        /// <summary>
        /// Sets the caption and binds the name box. The field stays null until the CaltetoLockers
        /// setter runs.
        /// </summary>
        public CaltetoLockersPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        public CaltetoLockersPropControl(List<AppObject> appObjects) : this()
        {
            // Uses -1 as the id because no object is attached on this path.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoLockersPropControl(CaltetoLockers caltetoLockers, List<AppObject> appObjects) : this()
        {
            // The setter fills the name box before the validator is assigned.
            CaltetoLockers = caltetoLockers;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(caltetoLockers.Id, appObjects);
        }

        public CaltetoLockers CaltetoLockers
        {
            get
            {
                // Only a prompt; the object is returned even with a blank name.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);

                   
                }

                return caltetoFunctions;
            }
            set
            {
                // Null throws at the Name read below, after DataContext was already set.
                this.DataContext = value;

                caltetoFunctions = value;
                nTextBoxName.Value = caltetoFunctions.Name;
            }
        }

        public bool AllSet
        {
            get
            {
                // A name of spaces only counts as blank.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            // Copies the name without consulting AllSet.
            caltetoFunctions.Name = nTextBoxName.Value;
        }

       
    }
}
