/*
 * Edits a UniteServer central unit through an AscomUnitePropViewModel, in either an add form (list
 * only) or an edit form (existing server and list). Both constructors first run the parameterless
 * one to bind the version and encryption combo boxes. They then create the view model, copy its
 * labels into control titles, set it as DataContext and subscribe to ErrorsChanged. CentralUnit
 * reads and writes the view model's MainObject, while SetProp and NewDevices each ask the view
 * model for a newly built UniteServer. The password box is kept in step by hand through
 * DataContextChanged and PasswordChanged.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Client.Core;

namespace Calsavex.NIS.Client
{
    public partial class AscomUnitePropControl : UserControlWithValidationInfo, INewDevice, ISetProp
    {
        internal AscomUnitePropViewModel viewModel;
        UniteServer serv;
        /// <summary>
        /// Holds the list passed to either constructor; it goes to the view model's constructor and
        /// is assigned again through AppObjects.
        /// </summary>
        public List<AppObject> objects;

        public UniteServer CentralUnit
        {
            get
            {
                return (UniteServer)viewModel.MainObject;
            }
            set
            {
                viewModel.MainObject = value;
            }
        }
        public AscomUnitePropControl()
        {
            InitializeComponent();
            // NComboBox takes no binding in XAML, so its inner combo boxes are bound to the view
            // model's lists and choices here, for both the edit and the add path.
            comboboxVersion.comboBox.SetBinding(ComboBox.ItemsSourceProperty, nameof(AscomUnitePropViewModel.OAPVersions));
            comboboxVersion.comboBox.SetBinding(ComboBox.SelectedItemProperty, nameof(AscomUnitePropViewModel.OAPVersion));
            cbEncryption.comboBox.SetBinding(ComboBox.ItemsSourceProperty, nameof(AscomUnitePropViewModel.OAPAlgorithms));
            cbEncryption.comboBox.SetBinding(ComboBox.SelectedItemProperty, nameof(AscomUnitePropViewModel.OAPAlgorithm));
        }
        public List<AppObject> NewDevices
        {
            get
            {
                // Calls GetNewAppObject on every read and does not store the result in
                // CentralUnit; SetProp is the member that stores it.
                return new List<AppObject>() { viewModel.GetNewAppObject<UniteServer>() };
            }
        }
        /// <summary>
        /// Add path: the view model is created without a server, so MainObject comes only from the
        /// view model itself.
        /// </summary>
        public AscomUnitePropControl(List<AppObject> objs) : this()
        {
            objects = objs;
            Loaded += OnLoaded;
            if (viewModel == null)
            {
                viewModel = viewModel = new AscomUnitePropViewModel(new Navigator(), new TorlarenClient(), objects);
            }
            // Stays true until OnLoaded or an ErrorsChanged event recomputes it from the view
            // model.
            hasError = true;
            nUpDownPort.Title = viewModel.LabelPort;
            nUpDownSubscriptionPort.Title = viewModel.LabelSubscriptionPort;
            nUpDownPhoneNumber.Title = viewModel.LabelPhoneNumber;
            nUpDownSupervision.Title = viewModel.LabelSupervision;
            cbEncryption.Title = viewModel.LabelEncryption;
            comboboxVersion.Title = viewModel.LabelOAPVersion;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
        }
        public AscomUnitePropControl(UniteServer unite, List<AppObject> objs) : this()
        {
            objects = objs;
            Loaded += OnLoaded;
            if (viewModel == null)
            {
                viewModel = new AscomUnitePropViewModel(new Navigator(), new TorlarenClient(), objects, unite);
            }
            // Edit path: the server is passed to the view model's constructor and then assigned
            // again as MainObject.
            CentralUnit = unite;
            hasError = true;
            comboboxVersion.Title = viewModel.LabelOAPVersion;
            nUpDownPort.Title = viewModel.LabelPort;
            nUpDownSubscriptionPort.Title = viewModel.LabelSubscriptionPort;
            nUpDownPhoneNumber.Title = viewModel.LabelPhoneNumber;
            nUpDownSupervision.Title = viewModel.LabelSupervision;
            cbEncryption.Title = viewModel.LabelEncryption;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
        }
        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // Unlike the phone control, this raises OnValidationPropertyChanged on every change,
            // whether or not errors remain.
            hasError = !viewModel.HasErrors;
            if (OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            hasError = false;
            if(viewModel != null)
            {
                hasError = !viewModel.HasErrors;
            }
        }

        public void SetProp()
        {
            CentralUnit = viewModel.GetNewAppObject<UniteServer>();
        }

        /// <summary>
        /// A PasswordBox takes no binding: it shows the view model's password when the DataContext is set,
        /// and each change is written back, so the password rule runs.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            textBoxPass_Value.Password = (e.NewValue as AscomUnitePropViewModel)?.Password ?? "";
        }

        private void textBoxPass_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Skips the write-back when the box already matches the view model, for example right
            // after OnDataContextChanged has filled it, so a value loaded from the view model is
            // not assigned back to it. A null view-model password is compared as empty, so a null
            // password and an empty box count as equal.
            if (DataContext is AscomUnitePropViewModel vm && (vm.Password ?? "") != textBoxPass_Value.Password)
            {
                vm.Password = textBoxPass_Value.Password;
            }
        }
    }
}
