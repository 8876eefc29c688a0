/*
 * Edits the name of a CaltetoFunction in a property panel. A caller either passes an existing
 * object, which is loaded into the name box and becomes the DataContext, or passes only the app
 * object list, in which case the CaltetoFunction setter has to run before SetProp. SetProp copies
 * the box text back to the object, and AllSet reports whether that text is non-blank.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CaltetoFunctionPropControl.xaml
    /// </summary>
    public partial class CaltetoFunctionPropControl : UserControlWithValidationInfo, ISetProp
    {

        /// <summary>
        /// Object under edit, shared by the setter, the getter and SetProp.
        /// </summary>
        CaltetoFunction caltetoFunction;

        /// <summary>
        /// Sets the caption and binds the name box. The field stays null until the CaltetoFunction
        /// setter runs.
        /// </summary>
        public CaltetoFunctionPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        public CaltetoFunctionPropControl(List<AppObject> appObjects) : this()
        {
            // Passes -1 as the id because no existing object is attached on this path.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoFunctionPropControl(CaltetoFunction caltetoFunction, List<AppObject> appObjects) : this()
        {
            // Runs the setter first, so the name box is filled before its validator is attached.
            CaltetoFunction = caltetoFunction;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(caltetoFunction.Id, appObjects);
        }

        public CaltetoFunction CaltetoFunction
        {
            get
            {
                // The message is only a prompt: the same object is returned whether or not the
                // name is set.
                if(!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);

                   
                }

                return caltetoFunction;
            }
            set
            {
                // A null value throws at the Name read below, after DataContext has already been
                // changed.
                this.DataContext = value;

                caltetoFunction = value;
                nTextBoxName.Value = caltetoFunction.Name;
            }
        }

        public bool AllSet
        {
            get
            {
                // Empty or whitespace-only text counts as not set, so a name of three spaces
                // fails.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            // There is no AllSet check here, so a blank name is copied as it stands.
            caltetoFunction.Name = nTextBoxName.Value;
        }

       
    }
}
