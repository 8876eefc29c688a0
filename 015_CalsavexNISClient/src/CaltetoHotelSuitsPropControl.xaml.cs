/*
 * Edits the name of a CaltetoHotelSuits object in a property panel. When an existing object is
 * passed in, the setter loads its name and makes it the DataContext before the name validator is
 * built. With only the app object list supplied, the object stays unset until the
 * CaltetoHotelSuits setter runs. SetProp writes the box text back to the object, and AllSet checks
 * that the text is not blank.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CaltetoHotelSuitsPropControl.xaml
    /// </summary>
    public partial class CaltetoHotelSuitsPropControl : UserControlWithValidationInfo, ISetProp
    {

        /// <summary>
        /// Object being edited; SetProp writes its name.
        /// </summary>
        CaltetoHotelSuits caltetoHotelSuits;

        /// <summary>
        /// Sets the caption and binds the name box. The field stays null until the CaltetoHotelSuits
        /// setter runs.
        /// </summary>
        public CaltetoHotelSuitsPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
          
            setBinding(nTextBoxName);
        }

        public CaltetoHotelSuitsPropControl(List<AppObject> appObjects) : this()
        {
            // The id -1 is used because no existing object is attached on this path.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoHotelSuitsPropControl(CaltetoHotelSuits caltetoHotelSuits, List<AppObject> appObjects) : this()
        {
            // The setter fills the name box before the validator is assigned.
            CaltetoHotelSuits = caltetoHotelSuits;
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(caltetoHotelSuits.Id, appObjects);
        }

        public CaltetoHotelSuits CaltetoHotelSuits
        {
            get
            {
                // The warning does not block the return; the object comes back either way.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);

                   
                }

                return caltetoHotelSuits;
            }
            set
            {
                // A null value throws at the Name read that follows, after DataContext was set.
                DataContext = value;

                caltetoHotelSuits = value;
                nTextBoxName.Value = caltetoHotelSuits.Name;
                
            }
        }

        public bool AllSet
        {
            get
            {
                // Text made only of spaces or tabs counts as not set.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            // Copies the text even when AllSet is false.
            caltetoHotelSuits.Name = nTextBoxName.Value;
        }

     


    }
}
