/*
 * Edits the name of a CaltetoFunctions object through one validated name box. An existing object
 * passed to the constructor is loaded into the box and bound as the DataContext. The list-only
 * constructor leaves the object unset, so the CaltetoFunctions setter must run before SetProp.
 * SetProp is the only place the edited name reaches the object, and AllSet tells whether the box
 * holds any non-blank text.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CaltetoFunctionsPropControl.xaml
    /// </summary>
    public partial class CaltetoFunctionsPropControl : UserControlWithValidationInfo, ISetProp
    {

        /// <summary>
        /// The edited object; SetProp writes to it and the getter returns it.
        /// </summary>
        CaltetoFunctions caltetoFunctions;

        /// <summary>
        /// Sets the caption and binds the name box. The field stays null until the CaltetoFunctions
        /// setter runs.
        /// </summary>
        public CaltetoFunctionsPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        public CaltetoFunctionsPropControl(List<AppObject> appObjects) : this()
        {
            // -1 is given as the id because no existing object is attached on this path.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoFunctionsPropControl(CaltetoFunctions caltetoFunctions, List<AppObject> appObjects) : this()
        {
            // The setter runs before the validator is created, so the stored name is loaded first.
            CaltetoFunctions = caltetoFunctions;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(caltetoFunctions.Id, appObjects);
        }

        public CaltetoFunctions CaltetoFunctions
        {
            get
            {
                // The error is shown but the getter does not stop, so callers still receive the
                // object.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);

                   
                }

                return caltetoFunctions;
            }
            set
            {
                // Passing null throws when Name is read below, after DataContext has been
                // assigned.
                this.DataContext = value;

                caltetoFunctions = value;
                nTextBoxName.Value = caltetoFunctions.Name;
            }
        }

        public bool AllSet
        {
            get
            {
                // A whitespace-only name such as a single tab is treated as missing.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            // The name is copied without checking AllSet, so blank text is written as is.
            caltetoFunctions.Name = nTextBoxName.Value;
        }

       
    }
}
