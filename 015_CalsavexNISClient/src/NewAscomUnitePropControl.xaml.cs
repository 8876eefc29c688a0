/*
 * Hosts an AscomUnite property control used to create a new device. The parameterless constructor
 * builds one AscomUnitePropViewModel, shares it with the inner control, sets the field titles and
 * subscribes to its error changes. NewDevices builds and returns the UniteServer only while the
 * view model reports no errors.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Translation;
namespace Calsavex.NIS.Client
{
    public partial class NewAscomUnitePropControl : UserControlWithValidationInfo, INewDevice
    {
        internal AscomUnitePropViewModel viewModel { get; set; }

        private List<AppObject> _appObjects;
        /// <summary>
        /// this() runs first while _appObjects is still null, so the view model initially loads
        /// every object from torlaren; the given list then replaces it.
        /// </summary>
        public NewAscomUnitePropControl(List<AppObject> appObjects)
            : this()
        {
            _appObjects = appObjects;
            viewModel.AppObjects = _appObjects;
            Loaded += NewAscomNismPropControl_Loaded;
        }

        private void NewAscomNismPropControl_Loaded(object sender, RoutedEventArgs e)
        {
            AscomUnitePropControl.textBoxName_Value.Text = "AscomUnite";
            // Both calls go to the same view model instance, so InitData runs twice here.
            AscomUnitePropControl.viewModel.InitData();
            viewModel.InitData();
        }


        public NewAscomUnitePropControl()
        {
            InitializeComponent();
            // hasError starts true and is recomputed from viewModel.HasErrors on every
            // ErrorsChanged.
            hasError = true;
            AscomUnitePropControl.textBoxName_Value.Text = "AscomUnite";
            viewModel = new AscomUnitePropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), _appObjects);
            viewModel.ErrorsChanged += Errors;
            AscomUnitePropControl.viewModel = viewModel;
            AscomUnitePropControl.objects = _appObjects;
            // This handler is attached to the same view model as the one above, so Errors fires
            // twice per change.
            AscomUnitePropControl.viewModel.ErrorsChanged += Errors;
            AscomUnitePropControl.DataContext = viewModel;
            AscomUnitePropControl.viewModel.InitData();
            AscomUnitePropControl.comboboxVersion.Title = viewModel.LabelOAPVersion;
            AscomUnitePropControl.nUpDownPort.Title = viewModel.LabelPort;
            AscomUnitePropControl.nUpDownSubscriptionPort.Title = viewModel.LabelSubscriptionPort;
            AscomUnitePropControl.nUpDownPhoneNumber.Title = viewModel.LabelPhoneNumber;
            AscomUnitePropControl.nUpDownSupervision.Title = viewModel.LabelSupervision;
            AscomUnitePropControl.cbEncryption.Title = viewModel.LabelEncryption;
            DataContext = viewModel;
        }

        void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;
            OnValidationPropertyChanged?.Invoke();
        }
        public List<AppObject> NewDevices
        {
            get
            {
                var newDevices = new List<AppObject>();


                // Each read calls CreateCentral again. The entry added is MainObject cast with as,
                // so it is null when MainObject isn't a UniteServer.
                if (!viewModel.HasErrors)
                {
                    viewModel.CreateCentral();

                    newDevices.Add(viewModel.GetNewAppObject<UniteServer>());
                }
                return newDevices;
            }
        }
    }
}
