/*
 * Hosts the form for adding a new Varya central unit. A shared VaryaCentralUnitPropViewModel
 * drives both this control and the nested varyaPropControl: it is the DataContext of each, and
 * each raises ErrorsChanged into the same Errors handler. The handler updates hasError and
 * notifies OnValidationPropertyChanged listeners. Once validation passes, reading NewDevices
 * builds the central unit through the view model.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewVaryaCentralUnitPropControl.xaml
    /// </summary>
    public partial class NewVaryaCentralUnitPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        internal VaryaCentralUnitPropViewModel viewModel { get; set; }
        private List<AppObject> _appObjects = null;

        /// <summary>
        /// The chained parameterless constructor runs first, while _appObjects is still null. The
        /// view model therefore only receives the real list here, through AppObjects.
        /// </summary>
        public NewVaryaCentralUnitPropControl(List<AppObject> appObjects) : this()
        {
            _appObjects = appObjects;
            viewModel.AppObjects = _appObjects;
            this.Loaded += NewVaryaPropControl_Loaded;
        }
        /// <summary>
        /// Runs after both constructors have finished and the list has been assigned. It resets the
        /// default name and re-runs InitData on both view models against the list now in place.
        /// </summary>
        private void NewVaryaPropControl_Loaded(object sender, RoutedEventArgs e)
        {
            varyaPropControl.textBoxName_Value.Text = "Varya";
            varyaPropControl.viewModel.InitData();
            viewModel.InitData();
        }
        public NewVaryaCentralUnitPropControl()
        {
            InitializeComponent();

            hasError = true;

            varyaPropControl.textBoxName_Value.Text = "Varya";

            // A port field tops out at UInt16.MaxValue, which is 65535.
            varyaPropControl.nUpDownPort.Max = UInt16.MaxValue;            

            viewModel = new VaryaCentralUnitPropViewModel(new Helpers.Navigator(), new TorlarenClient(), _appObjects);
            viewModel.ErrorsChanged += Errors;

            varyaPropControl.viewModel = viewModel;
            varyaPropControl.objects = _appObjects;
            varyaPropControl.viewModel.ErrorsChanged += Errors;

            varyaPropControl.nUpDownAskTimeout.Title = viewModel.LabelTimeout;
            varyaPropControl.nUpDownTimeout.Title = viewModel.LabelSNMPTimeout;
            varyaPropControl.nUpDownPort.Title = viewModel.LabelPort;
            varyaPropControl.nUpDownTimeout.Max = Int32.MaxValue;
            varyaPropControl.nUpDownAskTimeout.Max = Int32.MaxValue;
            // Both timeout fields reject values below 1000, with no practical upper limit.
            varyaPropControl.nUpDownTimeout.Min = 1000;
            varyaPropControl.nUpDownAskTimeout.Min = 1000;

            varyaPropControl.DataContext = viewModel;
            varyaPropControl.viewModel.InitData();

            this.DataContext = viewModel;
        }
        private void Errors(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {

            // hasError is set to the negation of the view model's HasErrors, and listeners are
            // then notified without further checks.
            hasError = !viewModel.HasErrors;

            if (OnValidationPropertyChanged != null)
                OnValidationPropertyChanged();
        
        }

        public void SetProp()
        {
        }

        /// <summary>
        /// A new list is built on every read. It is empty while the view model reports errors;
        /// otherwise it holds one VaryaCentralUnit. CreateCentral is called again on each such
        /// read.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> objs = new List<AppObject>();
                if (!viewModel.HasErrors)
                {
                    viewModel.CreateCentral();
                    objs.Add(viewModel.GetNewAppObject<VaryaCentralUnit>());
                }
                return objs;
            }
        }
    }
}
