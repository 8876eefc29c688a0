using CustomControls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.Cache;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Helpers;
using Client.Core;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Control para mostrar los datos de un sensor de Bellarel, o se lo habilita para
    /// que sea cargada la información y se agregue un nuevo sensor bajo
    /// el dispositivo de Bellarel.
    /// </summary>
    public partial class BellarelSensorPropControl : UserControlWithValidationInfo, ISetProp
    {
        private BellarelSensorPropViewModel viewModel;
        public BellarelSensor BellarelDev;
        private List<AppObject> objects;

        /// <summary>
        /// Para grillas o no se usa.
        /// </summary>
        public BellarelSensorPropControl()
        {
            InitializeComponent();
        }

        public BellarelSensorPropControl(BellarelSensor sen, List<AppObject> objs)
            : this()
        {
            BellarelDev = sen;
            if (viewModel == null)
            {
                viewModel = new BellarelSensorPropViewModel(new Navigator(), new TorlarenClient(), objs, BellarelDev);
            }

            // The labels come from the view model, so these lines must follow its creation.
            nUpDownDeviceNb.Title = viewModel.LabelNumber;
            nUpDownSensorNb.Title = viewModel.LabelSensor;
            textBlockName_Title.Content = viewModel.LabelName;
            // Stays true until the first ErrorsChanged event recomputes it.
            hasError = true;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            DataContext = viewModel;
            objects = objs;
        }

        void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;
            // Listeners hear only changes that leave hasError true. A change that leaves it false
            // raises nothing.
            if (hasError)
            {
                OnValidationPropertyChanged?.Invoke();
            }
        }

        /// <summary>
        /// Replaces BellarelDev with a fresh object from the view model without checking its errors.
        /// </summary>
        public void SetProp() => BellarelDev = viewModel.GetNewAppObject<BellarelSensor>();

        void UserControlWithValidationInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped when the parameterless constructor was used, since no view model exists
            // then.
            viewModel?.InitData();
        }
    }
}
