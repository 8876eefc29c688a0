/*
 * Hosts the property editor for one BellarelDevice. The constructor taking the device and the
 * app-object list builds the view model, copies its labels into the controls and binds it as
 * DataContext. ErrorsChanged events update hasError and OnValidationPropertyChanged, Loaded runs
 * InitData, and SetProp replaces BellarelDev with the object the view model builds.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Calsavex.NIS.Common;
using UserControl = System.Windows.Controls.UserControl;

namespace Calsavex.NIS.Client
{
    public partial class BellarelDevicePropControl : UserControlWithValidationInfo, ISetProp
    {
        private BellarelDevicePropViewModel viewModel;
        public BellarelDevice BellarelDev;
        private List<AppObject> objects;

        public BellarelDevicePropControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor runs first, so the named controls exist before their
        /// titles are set here.
        /// </summary>
        public BellarelDevicePropControl(BellarelDevice sen, List<AppObject> objs) : this()
        {
            BellarelDev = sen;
            if (viewModel == null)
            {
                viewModel = new BellarelDevicePropViewModel(new Helpers.Navigator(), new global::Client.Core.TorlarenClient(), objs, BellarelDev);
            }

            nUpDownDeviceNb.Title = viewModel.LabelNumber;
            textBlockDeviceType_Title.Content = viewModel.LabelType;
            textBlockName_Title.Content = viewModel.LabelName;
            // hasError starts true until the first ErrorsChanged event recomputes it.
            hasError = true;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;
            DataContext = viewModel;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // hasError becomes the inverse of HasErrors, so it is true when the view model is
            // valid, and the callback is raised only in that case.
            hasError = !viewModel.HasErrors;
            if (hasError && OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }
        /// <summary>
        /// Reassigns BellarelDev; the device passed to the constructor is not updated here.
        /// </summary>
        public void SetProp()
        {
            BellarelDev = viewModel.GetNewAppObject<BellarelDevice>();
        }

        private void UserControlWithValidationInfo_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.InitData();
            }
        }
    }
}
