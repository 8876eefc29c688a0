/*
 * Edits the name of a CaltetoLocation through one name box with a validator. With an existing
 * location passed in, the setter loads its name and binds it as the DataContext, and then the
 * validator is attached. With only the app object list, the location stays unset until the
 * CaltetoLocation setter runs. SetProp copies the edited name back to it, and AllSet reports
 * whether the name holds any non-blank text.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CaltetoLocationPropControl.xaml
    /// </summary>
    public partial class CaltetoLocationPropControl : UserControlWithValidationInfo, ISetProp
    {

        /// <summary>
        /// Location under edit, shared by the setter, the getter and SetProp.
        /// </summary>
        CaltetoLocation caltetoLocation;

        /// <summary>
        /// Sets the caption and binds the name box. The field stays null until the CaltetoLocation
        /// setter runs.
        /// </summary>
        public CaltetoLocationPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        public CaltetoLocationPropControl(List<AppObject> appObjects) : this()
        {
            // -1 stands in as the id because no location is attached on this path.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoLocationPropControl(CaltetoLocation caltetoLocation, List<AppObject> appObjects) : this()
        {
            // The name is loaded through the setter before the validator exists.
            CaltetoLocation = caltetoLocation;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(caltetoLocation.Id, appObjects);
        }

        public CaltetoLocation CaltetoLocation
        {
            get
            {
                // Only a message is shown; the getter still returns the location.
                if(!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);

                   
                }

                return caltetoLocation;
            }
            set
            {
                // Null throws at the Name read below, after DataContext has changed.
                this.DataContext = value;

                caltetoLocation = value;
                nTextBoxName.Value = caltetoLocation.Name;
            }
        }

        public bool AllSet
        {
            get
            {
                // Whitespace alone, such as two spaces, counts as no name.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            // Blank text is copied too, because AllSet is not consulted here.
            caltetoLocation.Name = nTextBoxName.Value;
        }

       
    }
}
