/*
 * A WPF property editor for an ObvariaDetector whose XAML binds to an
 * ObvariaDetectorPropViewModel. The two-argument constructor first runs the parameterless one,
 * which loads the XAML. It then builds the view model, sets the field titles and DataContext, and
 * subscribes to ErrorsChanged. When the control is loaded, the view model copies the detector's
 * values again. SetProp writes the edits back into the detector. The typing and paste handlers let
 * only digits into the numeric text boxes.
 */
using Common;
using Calsavex.NIS.Client;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Client.Core;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ObvariaDetectorPropControl.xaml
    /// </summary>
    public partial class ObvariaDetectorPropControl : UserControlWithValidationInfo, ISetProp
    {
        /// <summary>
        /// Created only by the two-argument constructor, so on a control built with the
        /// parameterless one the Detector accessors throw NullReferenceException.
        /// </summary>
        private ObvariaDetectorPropViewModel viewModel;
        /// <summary>
        /// Raised from Errors after every validation-error change, with the view model as sender
        /// and the same event arguments.
        /// </summary>
        public EventHandler OnSubDeviceAdded;

        public ObvariaDetector Detector
        {
            get
            {
                // The cast throws InvalidCastException if MainObject holds any other kind of
                // AppObject.
                return (ObvariaDetector)viewModel.MainObject;
            }
            set
            {
                viewModel.MainObject = value;
            }
        }

        private List<AppObject> objects;

        public ObvariaDetectorPropControl(ObvariaDetector obvaria, List<AppObject> objs)
            : this()
        {
            // this() only loads the XAML and sets a maximum, so viewModel has not been assigned
            // yet at this point.
            if (viewModel == null)
            {
                viewModel = new ObvariaDetectorPropViewModel(new Navigator(), new TorlarenClient(), objs, obvaria);
            }
            // Copying again on Loaded makes the fields show the detector's values as they are when
            // the control appears, not only as they were at construction.
            Loaded += OnLoaded;

            // The view model constructor already stored the same detector as MainObject, so this
            // assignment changes no value.
            Detector = obvaria;

            nUpDownDetectorNb.Title = viewModel.LabelDetectorNb;
            textBlockName_Title.Content = viewModel.LabelName;

            hasError = true;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;

            objects = objs;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.InitData();
            }
        }      

        public ObvariaDetectorPropControl()
        {
            InitializeComponent();

            nUpDownDetectorNb.Max = System.Int32.MaxValue;
        }     

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // hasError becomes true when the view model reports no errors, and only in that case
            // is OnValidationPropertyChanged raised.
            hasError = !viewModel.HasErrors;
            if (hasError && OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }

            if(OnSubDeviceAdded != null)
            {
                OnSubDeviceAdded(sender, e);
            }
        }

        public void SetProp()
        {
            // GetNewAppObject returns the same detector instance after writing into it, so
            // Detector keeps pointing at that object.
            Detector = viewModel.GetNewAppObject<ObvariaDetector>();
        }

        /// <summary>
        /// An ignored alarm is never raised whatever its level, so the level is only editable while
        /// alarms are not ignored.
        /// </summary>
        private void cbBlockAlarmsFromDetectors_Value_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both unchecked and indeterminate enable the alarm
            // level box.
            textBoxAlarmLevel_Value.IsEnabled = cbBlockAlarmsFromDetectors_Value.IsChecked != true;
        }
        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digit characters, and Handled rejects the
            // keystroke. "7" is accepted, while "-" or "7a" is blocked.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Non-text data is always cancelled. For text, "123" pastes, "12 3" is cancelled, and
            // an empty string pastes because the pattern needs at least one character.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
                if (regex.IsMatch(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }
    }
}
