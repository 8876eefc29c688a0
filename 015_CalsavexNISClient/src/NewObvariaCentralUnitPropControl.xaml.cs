/*
 * Hosts an ObvariaCentralUnitPropControl for entering a new central unit and turns that input into
 * a new AppObject. The parameterless constructor builds one ObvariaCentralUnitPropViewModel and
 * gives it to the inner control as both viewModel and DataContext. It also sets the inner fields'
 * titles, ranges and defaults. The list constructor runs that first and then supplies the object
 * list. ErrorsChanged from the view model feeds Errors, which updates the base validation flag and
 * raises the shared validation callback. NewDevices yields the central unit only while the view
 * model reports no errors.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewObvariaCentralUnitPropControl.xaml
    /// </summary>
    public partial class NewObvariaCentralUnitPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Shared with the inner ObvariaCentralUnitPropControl, which gets this same instance in the
        /// constructor.
        /// </summary>
        internal ObvariaCentralUnitPropViewModel viewModel{get;set;}

        private List<AppObject> _appObjects;

        public NewObvariaCentralUnitPropControl(List<AppObject> appObjects) : this()
        {
            _appObjects = appObjects;
            // viewModel was built in this() while _appObjects was still null, so this is the point
            // where the object list reaches it.
            viewModel.AppObjects = _appObjects;
            this.Loaded += NewObvariaPropControl_Loaded;
        }

        /// <summary>
        /// WPF raises Loaded after both constructors have finished, so InitData here sees the
        /// object list assigned in the list constructor.
        /// </summary>
        private void NewObvariaPropControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.obvariaPropControl.textBoxName_Value.Text = "Obvaria";
            this.obvariaPropControl.viewModel.InitData();
            viewModel.InitData();

        }

        public NewObvariaCentralUnitPropControl()
        {
            InitializeComponent();
            // hasError starts true. Errors later sets it to the negation of HasErrors, so true
            // stands for no error reported.
            base.hasError = true;
            obvariaPropControl.textBoxName_Value.Text = "Obvaria";
            // The port field tops out at 65535, the largest TCP/UDP port number.
            obvariaPropControl.nUpDownPort.Max = 65535;
            viewModel = new ObvariaCentralUnitPropViewModel(new Client.Helpers.Navigator(), new TorlarenClient(), _appObjects);
            viewModel.ErrorsChanged += Errors;
            obvariaPropControl.viewModel = viewModel;
            this.obvariaPropControl.objects = _appObjects;
            this.obvariaPropControl.viewModel.ErrorsChanged += Errors;

            obvariaPropControl.nUpDownAskTimeout.Title = viewModel.LabelTimeout;
            obvariaPropControl.nUpDownTimeout.Title = viewModel.LabelSNMPTimeout;
            obvariaPropControl.nUpDownPort.Title = viewModel.LabelPort;

            // Both timeout fields accept values from 1000 up to Int32.MaxValue.
            obvariaPropControl.nUpDownTimeout.Max = Int32.MaxValue;
            obvariaPropControl.nUpDownAskTimeout.Max = Int32.MaxValue;
            obvariaPropControl.nUpDownTimeout.Min = 1000;
            obvariaPropControl.nUpDownAskTimeout.Min = 1000;
            obvariaPropControl.nUpDownAskZonesTimeout.Title = viewModel.LabelTimeoutZones;
            obvariaPropControl.nUpDownAskDetectorsTimeout.Title = viewModel.LabelTimeoutDetectors;
            // The zone and detector timeout fields start at 1.
            this.obvariaPropControl.nUpDownAskZonesTimeout.Value = 1;
            this.obvariaPropControl.nUpDownAskDetectorsTimeout.Value = 1;

            obvariaPropControl.DataContext = viewModel;
            obvariaPropControl.viewModel.InitData();

            this.DataContext = viewModel;

        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // With HasErrors false, hasError becomes true, and the reverse. The callback is raised
            // on every change, whether or not errors remain.
            base.hasError = !viewModel.HasErrors;
            if (UserControlWithValidationInfo.OnValidationPropertyChanged != null) { UserControlWithValidationInfo.OnValidationPropertyChanged(); }
        }

        public void SetProp()
        {
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> objects = new List<AppObject>();
                // Only an error-free view model yields a device; otherwise the caller gets an
                // empty list, not null. Each read of this property calls CreateCentral again.
                if (!viewModel.HasErrors)
                {
                    viewModel.CreateCentral();
                    objects.Add(viewModel.GetNewAppObject<ObvariaCentralUnit>());
                }
                return objects;
            }
        }
    }
}
