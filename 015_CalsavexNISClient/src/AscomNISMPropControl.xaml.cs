/*
 * A WPF property editor for an AscomNismServer. The constructor builds an AscomNISMPropViewModel
 * from the server and object list, configures the keep-alive and timeout spinners from SSHBase
 * limits and view-model labels, then makes the view model the DataContext. The view model's
 * ErrorsChanged events feed hasError and OnValidationPropertyChanged. SetProp and NewDevices both
 * take a fresh AscomNismServer from the view model. The password box is synced by hand in both
 * directions.
 */
using Ascom.Communication;
using Client.Core;
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for AscomNISMPropControl.xaml
    /// </summary>
    public partial class AscomNISMPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        internal AscomNISMPropViewModel viewModel;
        public List<AppObject> objects;
        public AscomNismServer CentralUnit
        {
            get
            {
                // The cast throws InvalidCastException if MainObject holds another type.
                return (AscomNismServer)viewModel.MainObject;
            }
            set { viewModel.MainObject = value; }
        }
        /// <summary>
        /// Each read builds a new list and asks the view model for a new object.
        /// </summary>
        public List<AppObject> NewDevices => new List<AppObject>() { viewModel.GetNewAppObject<AscomNismServer>() };
        public EventHandler OnSubDeviceAdded;

        public AscomNISMPropControl() => InitializeComponent();

        private static ToolTip GetToolTip(string text) => new ToolTip()
        {
            Placement = PlacementMode.Mouse,
            HorizontalOffset = 10,
            VerticalOffset = 20,
            Content = new TextBlock()
            {
                Text = text
            }
        };

        public AscomNISMPropControl(AscomNismServer nism, List<AppObject> objs) : this()
        {
            objects = objs;
            Loaded += OnLoaded;
            if (DataContext is null)
            {
                // A view model is only built here if none exists yet.
                if (viewModel is null)
                {
                    viewModel = new AscomNISMPropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objects, nism) { };
                }

                CentralUnit = nism;

                nUpDownKeepAlive.Title = viewModel.LabelSSHAliveInterval;
                nUpDownKeepAlive.ToolTip = GetToolTip(viewModel.LabelSSHAliveInterval);
                // Both spinner floors come from SSHBase, so the controls cannot go below those
                // values.
                nUpDownKeepAlive.Min = SSHBase.DefaultKeepAliveSeconds;

                nUpDownTimeout.Min = Convert.ToDouble(SSHBase.MinimalMinuteTimeSpanSSHConnection);
                nUpDownTimeout.ToolTip = GetToolTip(viewModel.LabelSSHTimeout);
                nUpDownTimeout.Title = viewModel.LabelSSHTimeout;

                hasError = true;
                // The DataContext is assigned before ErrorsChanged is subscribed, so errors raised
                // during binding setup reach Errors only after this point.
                DataContext = viewModel;
                viewModel.ErrorsChanged += Errors;
                viewModel.AppObjects = objs;

                objects = objs;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            hasError = false;
            // hasError is recomputed from the view model's HasErrors once the control is in the
            // visual tree.
            hasError = !viewModel.HasErrors;
        }

        public void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;
            // The event is invoked only when it has subscribers, so an unobserved control does not
            // throw.
            if (OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged.Invoke();
            }
        }

        public void SetProp()
        {
            // CentralUnit is replaced by a new object rather than edited in place.
            CentralUnit = viewModel.GetNewAppObject<AscomNismServer>();
            return;
        }

        /// <summary>
        /// A PasswordBox takes no binding: it shows the view model's password when the DataContext is set,
        /// and each change is written back, so the password rule runs.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            textBoxPass_Value.Password = (e.NewValue as AscomNISMPropViewModel)?.Password ?? "";
        }

        private void textBoxPass_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // A null password counts as empty. A null view-model password with an empty box gives
            // no write-back, and neither does the echo from OnDataContextChanged.
            if (DataContext is AscomNISMPropViewModel vm && (vm.Password ?? "") != textBoxPass_Value.Password)
            {
                vm.Password = textBoxPass_Value.Password;
            }
        }
    }
}
