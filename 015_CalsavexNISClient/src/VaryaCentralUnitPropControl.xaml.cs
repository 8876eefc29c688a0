/*
 * A WPF control for editing a VaryaCentralUnit through a VaryaCentralUnitPropViewModel. The
 * two-argument constructor runs the parameterless one first, then builds the view model, sets
 * field titles and limits, makes the view model the DataContext and listens to its ErrorsChanged.
 * Validation changes update hasError and raise OnValidationPropertyChanged and OnSubDeviceAdded.
 * The SNMP community is copied by hand between the view model and a PasswordBox in both
 * directions.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Calsavex.NIS.Client
{
    public partial class VaryaCentralUnitPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        internal VaryaCentralUnitPropViewModel viewModel;

        public VaryaCentralUnit CentralUnit { get => (VaryaCentralUnit)viewModel.MainObject; set => viewModel.MainObject = value; }

        public List<AppObject> objects;
        /// <summary>
        /// Each read builds a new one-item list from the view model's current values.
        /// </summary>
        public List<AppObject> NewDevices { get => new List<AppObject> { viewModel.GetNewAppObject<VaryaCentralUnit>() }; }



        public EventHandler OnSubDeviceAdded;

        /// <summary>
        /// Chaining to this() runs InitializeComponent, so the named controls exist before they are
        /// set below.
        /// </summary>
        public VaryaCentralUnitPropControl(VaryaCentralUnit varya, List<AppObject> objs) : this()
        {
            objects = objs;
            Loaded += OnLoaded;
            // If DataContext is already set, only objects and the Loaded handler are set up.
            if (DataContext == null)
            {
                if(viewModel == null)
                {
                    viewModel = new VaryaCentralUnitPropViewModel(navigator: new Calsavex.NIS.Client.Helpers.Navigator(),
                        new global::Client.Core.TorlarenClient(), objects, varya);
                }
                    // The setter stores the unit as viewModel.MainObject.
                    CentralUnit = varya;

                nUpDownTimeout.Title = viewModel.LabelSNMPTimeout;
                nUpDownAskTimeout.Title = viewModel.LabelTimeout;
                nUpDownPort.Title = viewModel.LabelPort;
                nUpDownSNMPAgentPort.Title = viewModel.LabelSNMPAgentPort;
                nUpDownSNMPTrapPort.Title = viewModel.LabelSNMPTrapPort;
                textBlockName_Title.Content = viewModel.LabelName;

                // Both timeouts allow 1000 up to int.MaxValue.
                nUpDownAskTimeout.Max = int.MaxValue;
                nUpDownTimeout.Max = int.MaxValue;
                nUpDownTimeout.Min = 1000;
                nUpDownAskTimeout.Min = 1000;
                hasError = true;
                DataContext = viewModel;
                viewModel.ErrorsChanged += Errors;
                viewModel.AppObjects = objs;
                objects = objs;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            hasError = false;
            // hasError ends up as the inverse of the view model's HasErrors.
            hasError = !viewModel.HasErrors;
        }

        public VaryaCentralUnitPropControl()
        {
            InitializeComponent();
            // Caps the port at 65535, the largest ushort.
            nUpDownPort.Max = ushort.MaxValue;
        }

        public void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            
            hasError = !viewModel.HasErrors;
            // OnValidationPropertyChanged is raised only when HasErrors is false, while
            // OnSubDeviceAdded is raised on every change.
            if (hasError)
            {
                OnValidationPropertyChanged?.Invoke();
            }
            OnSubDeviceAdded?.Invoke(sender, e);
        }

        public void SetProp()
        {
            // Replaces MainObject with an object built from the view model's current values.
            CentralUnit = viewModel.GetNewAppObject<VaryaCentralUnit>();
        }

        /// <summary>
        /// A PasswordBox takes no binding: it shows the view model's community, also when the view
        /// model refills it for another SNMP agent, and each change is written back.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is VaryaCentralUnitPropViewModel old) old.PropertyChanged -= ViewModel_PropertyChanged;
            if (e.NewValue is VaryaCentralUnitPropViewModel vm) vm.PropertyChanged += ViewModel_PropertyChanged;
            // Copies the new view model's Community at once, since no change event has reported it
            // yet.
            ViewModel_PropertyChanged(this, new PropertyChangedEventArgs(nameof(VaryaCentralUnitPropViewModel.Community)));
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string community = (DataContext as VaryaCentralUnitPropViewModel)?.Community ?? "";
            // Setting Password raises PasswordChanged, and the equality test there keeps the copy
            // from bouncing back.
            if (e.PropertyName == nameof(VaryaCentralUnitPropViewModel.Community) && community != textBoxPass_Value.Password)
            {
                textBoxPass_Value.Password = community;
            }
        }

        private void textBoxPass_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // A null Community counts as "", so an empty box does not write over a null.
            if (DataContext is VaryaCentralUnitPropViewModel vm && (vm.Community ?? "") != textBoxPass_Value.Password)
            {
                vm.Community = textBoxPass_Value.Password;
            }
        }
    }
}
