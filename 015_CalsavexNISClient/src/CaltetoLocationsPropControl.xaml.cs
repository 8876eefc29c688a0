/*
 * Edits the name of a CaltetoLocations object in a property panel. The constructor that takes an
 * existing object loads its name through the setter, binds it as the DataContext, and then builds
 * the name validator from its id. The list-only constructor leaves the object unset, so the
 * CaltetoLocations setter must run before SetProp. SetProp copies the box text to the object, and
 * AllSet checks for a non-blank name.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CaltetoLocationsPropControl.xaml
    /// </summary>
    public partial class CaltetoLocationsPropControl : UserControlWithValidationInfo, ISetProp
    {

        /// <summary>
        /// The edited object, written by SetProp and returned by the getter.
        /// </summary>
        CaltetoLocations caltetoLocations;

        /// <summary>
        /// Sets the caption and binds the name box. The field stays null until the CaltetoLocations
        /// setter runs.
        /// </summary>
        public CaltetoLocationsPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        public CaltetoLocationsPropControl(List<AppObject> appObjects) : this()
        {
            // No object is attached on this path, so the validator gets -1 as the id.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoLocationsPropControl(CaltetoLocations caltetoLocations, List<AppObject> appObjects) : this()
        {
            // The setter runs first, so the stored name is in the box before validation is
            // attached.
            CaltetoLocations = caltetoLocations;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(caltetoLocations.Id, appObjects);
        }

        public CaltetoLocations CaltetoLocations
        {
            get
            {
                // The message does not prevent the return; callers get the object regardless.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);

                   
                }

                return caltetoLocations;
            }
            set
            {
                // Assigning null throws at the Name read below, after DataContext was updated.
                this.DataContext = value;

                caltetoLocations = value;
                nTextBoxName.Value = caltetoLocations.Name;
            }
        }

        public bool AllSet
        {
            get
            {
                // A name that is only whitespace is treated as missing.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            // Writes the text back without checking AllSet.
            caltetoLocations.Name = nTextBoxName.Value;
        }

       
    }
}
