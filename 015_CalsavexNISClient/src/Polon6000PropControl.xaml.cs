/*
 * Edits an existing Polon6000 through a Polon6000PropViewModel bound as DataContext. The view
 * model is either created by the three-argument constructor or assigned from outside by the owning
 * control. The Loaded handler then calls InitData on it when the control is loaded. _Polon6000
 * reads and writes the model's MainObject, and SetProp replaces it with a new Polon6000 built by
 * GetNewAppObject.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for Polon6000PropControl.xaml
    /// </summary>
    public partial class Polon6000PropControl : UserControlWithValidationInfo, ISetProp
    {
        internal Polon6000PropViewModel viewModel;

        public Polon6000 _Polon6000
        {
            get
            {
                // Casts MainObject, so it fails if viewModel is unset or if MainObject holds
                // another type.
                return (Polon6000)viewModel.MainObject;
            }
            set
            {
                viewModel.MainObject = value;
            }
        }

        public List<AppObject> Objects = new List<AppObject>();
        public ConfigDevices _configSource;
        public Polon6000PropControl()
        {
            InitializeComponent();
            Loaded += Polon6000PropControl_Loaded;
        }

        private void Polon6000PropControl_Loaded(object sender, RoutedEventArgs e)
        {
            hasError = false;
            // Without a view model, as when the parameterless constructor is used and no owner
            // assigns one, InitData is skipped and hasError stays false.
            if (viewModel != null)
            {
                viewModel.InitData();
                hasError = !viewModel.HasErrors;
            }
        }

        public Polon6000PropControl(Polon6000 polon, List<AppObject> appObjects, ConfigDevices config)
             : this()
        {
            Objects = appObjects;
            // Setup is skipped entirely when a DataContext is already present.
            if (DataContext == null)
            {
                if (viewModel == null)
                {
                    viewModel = new Polon6000PropViewModel(new Navigator(), new TorlarenClient(), Objects, polon);
                }
                _Polon6000 = polon;
                nUpDownPort.Title = viewModel.LabelPort;
                hasError = true;
                DataContext = viewModel;

                viewModel.ErrorsChanged += Errors;

                viewModel.AppObjects = appObjects;
                Objects = appObjects;
            }
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;

            if (hasError && OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }
        public void SetProp()
        {
            _Polon6000 = viewModel.GetNewAppObject<Polon6000>();
        }

    }
}
