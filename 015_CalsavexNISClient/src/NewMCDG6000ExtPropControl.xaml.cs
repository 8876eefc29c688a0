/*
 * Code-behind of an add-device panel that builds an mCDG-6000 central. The parameterless
 * constructor creates a CDGPropControlViewModel with false and seeds its slave address, data bits,
 * COM and USB port from the embedded cdg6000Prop spinner minimums. It then shares that view model
 * with the embedded control as DataContext. The two-argument constructor runs it first, then
 * applies the COM number and object list. NewDevices returns one MCDG6000 only when validation
 * reports no errors.
 */
using Client.Core;

using Calsavex.NIS.Common;

using System;
using System.Collections.Generic;
using System.Windows;
using Calsavex.NIS.Client.Helpers;
using System.Linq;
using System.ComponentModel;

namespace Calsavex.NIS.Client
{
    public partial class NewMCDG6000PropControl : UserControlWithValidationInfo, INewDevice
    {
        List<AppObject> _appObjects;
        private int COMPort;

        internal CDGPropControlViewModel viewModel { get; set; }
        /// <summary>
        /// this() runs first with _appObjects still null, so the object list reaches the view model
        /// only through the assignment here.
        /// </summary>
        public NewMCDG6000PropControl(int com, List<AppObject> appObjects) : this()
        {
            _appObjects = appObjects;
            COMPort = com;
            // The embedded control holds the same view model instance, so this overrides the
            // minimum COM seeded at construction.
            cdg6000Prop.viewModel.ComNb = com;
            viewModel.AppObjects = _appObjects;
            Loaded += NewCDG6000PropControl_Loaded;
        }

        void NewCDG6000PropControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The default name and label are reapplied at load, then InitData re-runs validation
            // with the final COM number and object list.
            cdg6000Prop.textBoxName_Value.Text = "mCDG-6000";
            cdg6000Prop.tbLabel.Text = "mCDG-6000";
            cdg6000Prop.viewModel.InitData();
            viewModel.InitData();
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> objects = new List<AppObject>();
                // Errors produce an empty list, not null. CreateCentral(false) must precede
                // GetNewAppObject.
                if (!viewModel.HasErrors)
                {
                    viewModel.CreateCentral(false);
                    objects.Add(viewModel.GetNewAppObject<MCDG6000>());
                }
                return objects;
            }
        }

        public NewMCDG6000PropControl()
        {
            InitializeComponent();
            hasError = true;
            cdg6000Prop.textBoxName_Value.Text = "mCDG-6000";
            cdg6000Prop.tbLabel.Text = "mCDG-6000";
            viewModel = new CDGPropControlViewModel(new Navigator(), new TorlarenClient(), false, _appObjects);
            // Each value starts at its spinner's Min so it lies within that control's range.
            viewModel.SlaveAddress = Convert.ToByte(cdg6000Prop.nUpDownSlave.Min);
            viewModel.DataBits = Convert.ToInt32(cdg6000Prop.nUpDownDataBits.Min);
            viewModel.ComNb = Convert.ToInt32(cdg6000Prop.nUpDownCom.Min);
            viewModel.UsbPort = Convert.ToInt32(cdg6000Prop.nUpDownUsbPort.Min);
            viewModel.ErrorsChanged += Errors;
            cdg6000Prop.viewModel = viewModel;

            cdg6000Prop.objects = _appObjects;
            cdg6000Prop.viewModel.ErrorsChanged += Errors;
            cdg6000Prop.DataContext = viewModel;
            cdg6000Prop.viewModel.InitData();
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Updates hasError from the view model's HasErrors, then invokes
        /// OnValidationPropertyChanged if anything subscribed.
        /// </summary>
        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;
            OnValidationPropertyChanged?.Invoke();
        }
    }
}
