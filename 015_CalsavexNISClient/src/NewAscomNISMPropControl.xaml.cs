/*
 * A WPF control for adding a new Ascom NISM server. It hosts an inner property control and gives
 * it the same AscomNISMPropViewModel, with errors from that view model feeding this control's
 * validation state. NewDevices hands back the configured server object only while the view model
 * reports no errors. The list constructor chains to the parameterless one, so the view model is
 * first built with a null list and only gets the real list afterwards.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;

namespace Calsavex.NIS.Client
{
    public partial class NewAscomNISMPropControl : UserControlWithValidationInfo, INewDevice
    {
        private List<AppObject> _appObjects = null;

        internal AscomNISMPropViewModel viewModel { get; set; }

        public NewAscomNISMPropControl(List<AppObject> appObjects) : this()
        {
            _appObjects = appObjects;
            viewModel.AppObjects = _appObjects;
            this.Loaded += NewAscomNismPropControl_Loaded;
        }

        /// <summary>
        /// Once loaded, the default name is put back and the view model is re-initialised, now with
        /// the object list in place.
        /// </summary>
        private void NewAscomNismPropControl_Loaded(object sender, RoutedEventArgs e)
        {
            AscomNismPropControl.textBoxName_Value.Text = "AscomNISM";
            AscomNismPropControl.viewModel.InitData();
            this.viewModel.InitData();
        }

        public NewAscomNISMPropControl()
        {
            InitializeComponent();

            hasError = true;

            AscomNismPropControl.textBoxName_Value.Text = "AscomNISM";

            viewModel = new AscomNISMPropViewModel(new Navigator(), new TorlarenClient(), _appObjects);
            viewModel.ErrorsChanged += this.Errors;
            // The inner control receives this same view model instance, so both controls share one
            // set of values and errors.
            AscomNismPropControl.viewModel = this.viewModel;
            AscomNismPropControl.objects = _appObjects;
            AscomNismPropControl.viewModel.ErrorsChanged += this.Errors;

            AscomNismPropControl.DataContext = viewModel;
            AscomNismPropControl.viewModel.InitData();
            AscomNismPropControl.nUpDownKeepAlive.Title = viewModel.LabelSSHAliveInterval;
            AscomNismPropControl.nUpDownTimeout.Title = viewModel.LabelSSHTimeout;

            DataContext = viewModel;
        }

        /// <summary>
        /// Recomputes hasError from the view model's HasErrors and notifies listeners, if any are
        /// attached.
        /// </summary>
        private void Errors(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            hasError = viewModel.HasErrors ? false : true;
            OnValidationPropertyChanged?.Invoke();
        }

        /// <summary>
        /// Each read calls CreateCentral and returns a one-item list holding the server; while
        /// errors remain, the list is empty.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> result = new List<AppObject>();

                if (!viewModel.HasErrors)
                {
                    viewModel.CreateCentral();

                    result.Add(viewModel.GetNewAppObject<AscomNismServer>());
                }

                return result;
            }
        }
    }
}
