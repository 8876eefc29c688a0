/*
 * Hosts the monitoring unit editor. The parameterized constructor first runs the parameterless
 * one, which builds the XAML controls and sets the numeric limits, then creates the view model,
 * uses its labels as field titles and binds to it. Error changes in the view model feed hasError
 * and the validation callback, and SetProp copies the edited values back into MonitoringUnit.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;
using Client.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calsavex.NIS.Client
{
    public partial class VaryaMonitoringUnitPropControl : UserControlWithValidationInfo, ISetProp
    {
        VaryaMonitoringUnitViewModel viewModel;
        public VaryaMonitoringUnit MonitoringUnit;
        List<AppObject> objects;
        public VaryaMonitoringUnitPropControl(VaryaMonitoringUnit varya, List<AppObject> objs) : this()
        {
            MonitoringUnit = varya;

            if (viewModel == null)
                viewModel = new VaryaMonitoringUnitViewModel(new Navigator(), new TorlarenClient(), objs, MonitoringUnit);

            nUpDownMonitoringUnitNb.Title = viewModel.LabelCentralNumber;
            nUpDownPort.Title = viewModel.LabelPort;
            textBlockName_Title.Content = viewModel.LabelName;
            hasError = true;

            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;
        }

        public VaryaMonitoringUnitPropControl()
        {
            InitializeComponent();
            nUpDownMonitoringUnitNb.Max = Int32.MaxValue;
            // UInt16.MaxValue is 65535, the largest port number.
            nUpDownPort.Max = UInt16.MaxValue;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // hasError becomes true when the view model reports no errors, and only then is the
            // callback raised. Clearing the last error invokes it, while adding one leaves it
            // silent.
            hasError = !viewModel.HasErrors;
            if (hasError && OnValidationPropertyChanged != null)
                OnValidationPropertyChanged();
        }

        public void SetProp()
        {
            MonitoringUnit = viewModel.GetNewAppObject<VaryaMonitoringUnit>();
        }
    }
}
