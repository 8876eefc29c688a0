/*
 * Property editor for a monitoring unit. The object constructor first runs the parameterless one,
 * which loads the XAML and sets the numeric limits. It then builds the view model, copies
 * translated titles onto the controls, binds DataContext and listens for validation changes.
 * SetProp takes the updated object from the view model.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calsavex.NIS.Client
{
    public partial class ObvariaMonitoringUnitPropControl : UserControlWithValidationInfo, ISetProp
    {
        private ObvariaMonitoringUnitViewModel viewModel;

        public ObvariaMonitoringUnit MonitoringUnit;

        private List<AppObject> objects;

        public ObvariaMonitoringUnitPropControl(ObvariaMonitoringUnit obvaria, List<AppObject> objs)
  : this()
        {
            MonitoringUnit = obvaria;

            // Only the parameterless constructor runs before this, and it never assigns viewModel,
            // so the model is built here.
            if (viewModel == null)
            {
                viewModel = new ObvariaMonitoringUnitViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objs, MonitoringUnit);
            }

            nUpDownMonitoringUnitNb.Title = viewModel.LabelCentralNumber;
            nUpDownPort.Title = viewModel.LabelPort;
            textBlockName_Title.Content = viewModel.LabelName;
            // hasError is true when the view model reports no errors (see Errors), and it starts
            // true.
            hasError = true;
            base.DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;
        }

        public ObvariaMonitoringUnitPropControl()
        {
            InitializeComponent();
            nUpDownMonitoringUnitNb.Max = int.MaxValue;
            // 65535 is the largest TCP/UDP port number.
            nUpDownPort.Max = 65535.0;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // The validation callback fires only when the model has no errors and a handler is
            // attached.
            hasError = !viewModel.HasErrors;
            if (hasError && OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }

        public void SetProp()
        {
            // Replaces the public MonitoringUnit field with the object the view model returns.
            MonitoringUnit = viewModel.GetNewAppObject<ObvariaMonitoringUnit>();
        }
    }
}
