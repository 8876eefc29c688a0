/*
 * Creates a new Polon6000 device. The constructor that takes the existing objects builds one
 * Polon6000PropViewModel and shares it with the embedded polon6000PropControl, so both controls
 * edit and validate one model and both receive its ErrorsChanged events. NewDevices asks the model
 * to build the central and returns it as a one-item list.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewPolon6000PropControl.xaml
    /// </summary>
    public partial class NewPolon6000PropControl : UserControlWithValidationInfo, INewDevice
    {
        internal Polon6000PropViewModel viewModel;

        public List<AppObject> Objects = new List<AppObject>();

        public NewPolon6000PropControl()
        {
            InitializeComponent();
        }

        public NewPolon6000PropControl(List<AppObject> appObjects)
            : this()
        {

            // The view model is built from Objects, which is still the field's empty initial list
            // here. It receives appObjects through AppObjects below.
            polon6000PropControl.Objects = appObjects;
            if (viewModel == null)
            {
                viewModel = new Polon6000PropViewModel(new Navigator(), new TorlarenClient(), Objects);
            }
            hasError = true;
            DataContext = viewModel;

            viewModel.ErrorsChanged += Errors;

            viewModel.AppObjects = appObjects;
            Objects = appObjects;

            polon6000PropControl.viewModel = viewModel;

            polon6000PropControl.viewModel.AppObjects = appObjects;
            polon6000PropControl.viewModel.ErrorsChanged += Errors;
            polon6000PropControl.nUpDownPort.Title = polon6000PropControl.viewModel.LabelPort;


            polon6000PropControl.DataContext = viewModel;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // The flag becomes true only when the view model reports no errors, and
            // OnValidationPropertyChanged is raised only then.
            hasError = !viewModel.HasErrors;

            if (hasError && OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }
        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> list = new List<AppObject>();

                if (viewModel != null)
                {
                    // CreateCentral runs on every read. Without a view model, as after the
                    // parameterless constructor, the list is empty.
                    viewModel.CreateCentral();
                    if (viewModel.MainObject != null)
                    {
                        list.Add(viewModel.GetNewAppObject<Polon6000>());
                    }
                }
                return list;
            }
        }
    }
}
