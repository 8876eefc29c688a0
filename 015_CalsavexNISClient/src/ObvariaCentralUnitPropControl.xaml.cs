/*
 * Edits an Obvaria central unit through a view model that holds the unit as its main object and is
 * set as the DataContext. Validation changes reach Errors, which sets hasError to the inverse of
 * HasErrors, so true means no errors, and then raises the two callbacks. The SNMP community is
 * copied by hand in both directions between the view model and a PasswordBox. Equality checks on
 * each side stop the two updates from echoing each other.
 */
using CustomControls;
using Calsavex.NIS.Client;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ObvariaCentralUnitPropControl.xaml
    /// </summary>
    public partial class ObvariaCentralUnitPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        public ObvariaCentralUnit CentralUnit
        {
            // Both accessors go through viewModel, so they need the constructor with arguments to
            // have created it first.
            get { return (ObvariaCentralUnit)viewModel.MainObject; }
            set { viewModel.MainObject = value; }
        }

        internal ObvariaCentralUnitPropViewModel viewModel;
        public List<AppObject> objects;
        public List<AppObject> NewDevices
        {
            get
            {
                // Each read builds a new one-element list holding whatever GetNewAppObject returns
                // at that moment.
                List<AppObject> tReturn = new List<AppObject>();
                tReturn.Add(this.viewModel.GetNewAppObject<ObvariaCentralUnit>());
                return tReturn;
            }
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the named controls exist before
        /// their titles and limits are set below. The setup runs only while no DataContext is set.
        /// </summary>
        public ObvariaCentralUnitPropControl(ObvariaCentralUnit obvaria, List<AppObject> objs) : this()
        {
            objects = objs;
            this.Loaded += OnLoaded;
            if (this.DataContext == null)
            {
                if (viewModel==null)
                    viewModel = new ObvariaCentralUnitPropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objects, obvaria);

                CentralUnit = obvaria;
                nUpDownTimeout.Title = viewModel.LabelSNMPTimeout;
                nUpDownAskTimeout.Title = viewModel.LabelTimeout;
                nUpDownAskZonesTimeout.Title = viewModel.LabelTimeoutZones;
                nUpDownAskDetectorsTimeout.Title = viewModel.LabelTimeoutDetectors;
                nUpDownPort.Title = viewModel.LabelPort;
                nUpDownSNMPAgentPort.Title = viewModel.LabelSNMPAgentPort;
                nUpDownSNMPTrapPort.Title = viewModel.LabelSNMPTrapPort;
                textBlockName_Title.Content = viewModel.LabelName;
                nUpDownAskTimeout.Max = int.MaxValue;
                nUpDownTimeout.Min = 3;
                // Starts as true, and OnLoaded recomputes it from the view model's errors once the
                // control is loaded.
                hasError = true;
                this.DataContext = viewModel;
                viewModel.ErrorsChanged += Errors;
                viewModel.AppObjects = objs;
                objects = objs;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            hasError = false;
            hasError = !this.viewModel.HasErrors;
        }


        public ObvariaCentralUnitPropControl() 
        {
            InitializeComponent();
            nUpDownPort.Max = 65535;
        }

        /// <summary>
        /// When HasErrors is false, hasError becomes true and OnValidationPropertyChanged fires.
        /// OnSubDeviceAdded fires on every errors change, with the original sender and arguments.
        /// </summary>
        public void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            this.hasError = !viewModel.HasErrors;
            if (hasError && OnValidationPropertyChanged != null)
                OnValidationPropertyChanged();
            if (OnSubDeviceAdded != null)
                this.OnSubDeviceAdded(sender, e);
        }
        public EventHandler OnSubDeviceAdded;
        public void SetProp()
        {
            // Replaces the main object with a new one from the view model, through the CentralUnit
            // setter.
            CentralUnit = viewModel.GetNewAppObject<ObvariaCentralUnit>();
        }

        /// <summary>
        /// A PasswordBox takes no binding: it shows the view model's community, also when the view
        /// model refills it for another SNMP agent, and each change is written back.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing stops a replaced view model from still writing into this box.
            if (e.OldValue is ObvariaCentralUnitPropViewModel old) old.PropertyChanged -= ViewModel_PropertyChanged;
            if (e.NewValue is ObvariaCentralUnitPropViewModel vm) vm.PropertyChanged += ViewModel_PropertyChanged;
            // Called directly so the box shows the new view model's community at once, without
            // waiting for a change.
            ViewModel_PropertyChanged(this, new PropertyChangedEventArgs(nameof(ObvariaCentralUnitPropViewModel.Community)));
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no view model or a null community, an empty string is used, so null and empty
            // compare as equal.
            string community = (DataContext as ObvariaCentralUnitPropViewModel)?.Community ?? "";
            // Setting Password raises PasswordChanged. The inequality check keeps that from
            // writing the same value back and starting a loop.
            if (e.PropertyName == nameof(ObvariaCentralUnitPropViewModel.Community) && community != textBoxPass_Value.Password)
            {
                textBoxPass_Value.Password = community;
            }
        }

        private void textBoxPass_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Writes back only real edits, so a value just copied in from the view model is not
            // sent back.
            if (DataContext is ObvariaCentralUnitPropViewModel vm && (vm.Community ?? "") != textBoxPass_Value.Password)
            {
                vm.Community = textBoxPass_Value.Password;
            }
        }
    }
}
