/*
 * Hosts the property editor for a BellarelCentral, either blank for creating a new central or
 * filled from an existing one. Each parameterized constructor builds a BellarelPropViewModel,
 * binds it as DataContext and subscribes to ErrorsChanged, which maps validation state onto
 * hasError and OnValidationPropertyChanged. On Loaded, InitData runs and hasError is recomputed.
 * NewDevices or SetProp then read the edited central back out of the view model, and the two file
 * pickers feed certificate and key paths into it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using UserControl = System.Windows.Controls.UserControl;

namespace Calsavex.NIS.Client
{
    public partial class BellarelPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        internal BellarelPropViewModel viewModel { get; set; }
        public List<AppObject> objects;

        public BellarelCentral CentralUnit
        {
            // Throws InvalidCastException if MainObject is not a BellarelCentral.
            get => (BellarelCentral)viewModel.MainObject;
            set => viewModel.MainObject = value;
        }

        public BellarelPropControl()
        {
            InitializeComponent();
            // Both pickers accept only .pem files, and their descriptions come from the
            // translation dictionary.
            fileSelectCertificate.Filter = string.Format("{0} (*.pem)|*.pem", Translation.dictionary.Instance["Certificate"]);
            fileSelectKey.Filter = string.Format("{0} (*.pem)|*.pem", Translation.dictionary.Instance["PrivateKey"]);
        }

        public BellarelPropControl(List<AppObject> appObjs) : this()
        {
            objects = appObjs;
            if (viewModel == null)
            {
                viewModel = new BellarelPropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(),
                    objects);
                // A new central starts with the smallest network id the numeric control allows.
                viewModel.NetworkId = Convert.ToInt32(nUpDownNetWorkId.Min);

                viewModel.ErrorsChanged += Errors;
                viewModel.AppObjects = objects;
                hasError = true;

                nUpDownNetWorkId.Title = viewModel.LabelNetworkId;

                viewModel.AppObjects = appObjs;
                DataContext = viewModel;
            }

            // Only the parameterized constructors hook OnLoaded, so a control built with the
            // parameterless one never runs InitData.
            Loaded += OnLoaded;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                var devList = new List<AppObject>();
                // With validation errors the list is returned empty; otherwise CreateCentral runs
                // before GetNewAppObject reads the central, and exactly one object is returned.
                if (!viewModel.HasErrors)
                {
                    viewModel.CreateCentral();
                    devList.Add(viewModel.GetNewAppObject<BellarelCentral>());
                }

                return devList;
            }
        }
        
        public BellarelPropControl(BellarelCentral sen, List<AppObject> objs) : this()
        {
            objects = objs;
            Loaded += OnLoaded;

            // The view model is built and bound only while no DataContext is set; otherwise this
            // constructor only stores the list and hooks OnLoaded.
            if (DataContext == null)
            {
                if (viewModel == null)
                {
                    viewModel = new BellarelPropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(),
                        objects, sen);
                }

                CentralUnit = sen;

                nUpDownNetWorkId.Title = viewModel.LabelNetworkId;

                hasError = true;

                DataContext = viewModel;
                // The pickers show the names of the stored certificate and key files.
                fileSelectCertificate.Text = Path.GetFileName(viewModel.CertificatePath);
                fileSelectKey.Text = Path.GetFileName(viewModel.KeyPath);
                viewModel.ErrorsChanged += Errors;
                viewModel.AppObjects = objs;
                objects = objs;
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
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // hasError is cleared while InitData runs and then set to the inverse of HasErrors,
            // matching the convention in Errors.
            hasError = false;
        
            if (viewModel != null)
            {
                viewModel.InitData();
            }

            hasError = !viewModel.HasErrors;
        }
        

        public void SetProp()
        {
            // Unlike NewDevices, this does not check HasErrors or call CreateCentral before
            // reading the object.
            CentralUnit = viewModel.GetNewAppObject<BellarelCentral>();
        }

        private void fileSelectCertificate_OnFileLoaded(object sender, EventArgs e)
        {
            // The view model keeps the full path, while the picker for an existing central shows
            // only the file name.
            viewModel.CertificatePath = fileSelectCertificate.SelectedFullFileName;
        }

        private void fileSelectKey_OnFileLoaded(object sender, EventArgs e)
        {
            viewModel.KeyPath = fileSelectKey.SelectedFullFileName;
        }
    }
}
