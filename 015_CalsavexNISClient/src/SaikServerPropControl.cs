/*
 * Edits a Saik server's properties, or collects the data for a new one, through a
 * SaikServerPropControlViewModel that serves as DataContext. One constructor starts the add path
 * with only the surrounding objects. The other starts the edit path with an existing server, which
 * it also sets as Central. On Loaded the view model loads its data, and each ErrorsChanged event
 * updates hasError and raises OnValidationPropertyChanged. NewDevices or SetProp then read the
 * result from the view model, and the password box is kept in step with it by hand in both
 * directions.
 */
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using static System.Net.Mime.MediaTypeNames;
using Binding = System.Windows.Data.Binding;
using System.Windows.Data;
using Calsavex.NIS.Common.Saik;
using Client.Core;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client
{
    public partial class SaikServerPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Forwards to the view model's MainObject, so it needs a view model created by one of the
        /// constructors that take objects.
        /// </summary>
        public AppObject Central
        {
            get
            {
                return viewModel.MainObject;
            }
            set
            {
                viewModel.MainObject = value;
            }
        }
        internal SaikServerPropControlViewModel viewModel { get; set; }
        /// <summary>
        /// Dispositivos que no necesariamente deben ser Bellarel.
        /// </summary>
        public List<AppObject> objects = new List<AppObject>();

        public SaikServerPropControl()
        {
            InitializeComponent();
            // The trailing [s] marks the timeout as given in seconds.
            nUpDownTimeout.Title = Translation.Texts.Timeout + "[s]";
            Loaded += OnLoaded;
            nComboBoxPort.Title = Translation.dictionary.Instance["Protocol"];
            // NComboBox takes no binding in XAML, so its inner combo box is bound to the view model's
            // protocols here, for both the edit and the add path, the list before the selection.
            nComboBoxPort.comboBox.SetBinding(System.Windows.Controls.ComboBox.ItemsSourceProperty, nameof(SaikServerPropControlViewModel.AvaliableProtocols));
            nComboBoxPort.comboBox.SetBinding(System.Windows.Controls.ComboBox.SelectedItemProperty, nameof(SaikServerPropControlViewModel.Protocol));
        }

        /// <summary>
        /// Add path: the view model gets no server, and hasError starts true until OnLoaded or an
        /// ErrorsChanged event recomputes it.
        /// </summary>
        public SaikServerPropControl(List<AppObject> appObjs) : this()
        {
            objects = appObjs;

            if (viewModel == null)
            {
                viewModel = new SaikServerPropControlViewModel(new Navigator(), new TorlarenClient(), objects);
                viewModel.ErrorsChanged += Errors;
                viewModel.AppObjects = objects;
                hasError = true;
                viewModel.AppObjects = appObjs;
                DataContext = viewModel;
            }
        }


        /// <summary>
        /// Edit path: the given server is passed to the view model and also set as Central, which
        /// writes it to the view model's MainObject.
        /// </summary>
        public SaikServerPropControl(SaikServer saik, List<AppObject> objs) : this()
        {
            objects = objs;
            Loaded += OnLoaded;

            if (DataContext == null)
            {
                if (viewModel == null)
                {
                    viewModel = new SaikServerPropControlViewModel(new Navigator(), new TorlarenClient(), objects, saik);
                }

                Central = saik;
                hasError = true;
                DataContext = viewModel;
                viewModel.ErrorsChanged += Errors;
                viewModel.AppObjects = objs;
                objects = objs;
            }
        }
        void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // hasError ends true only when a view model exists and reports no errors after
            // InitData; with no view model it stays false.
            hasError = false; viewModel?.InitData(); hasError = viewModel != null && !viewModel.HasErrors;
        }
        /// <summary>
        /// The validation event is raised on every error change, whether the state became valid or
        /// not.
        /// </summary>
        void Errors(object sender, DataErrorsChangedEventArgs e) { hasError = !viewModel.HasErrors; OnValidationPropertyChanged?.Invoke(); }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> list = new List<AppObject>();
                // With errors the list stays empty; otherwise CreateCentral runs before exactly
                // one SaikServer is read from the view model.
                if (!viewModel.HasErrors)
                {
                    viewModel.CreateCentral();
                    list.Add(viewModel.GetNewAppObject<SaikServer>());
                }
                return list;
            }
        }

        /// <summary>
        /// Replaces Central with a fresh server from the view model without checking its errors.
        /// </summary>
        public void SetProp() => Central = viewModel.GetNewAppObject<SaikServer>();

        /// <summary>
        /// A PasswordBox takes no binding: it shows the view model's password when the DataContext is set,
        /// and each change is written back, so the password rule runs.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext, or one of another type, clears the box.
            textBoxPass_Value.Password = (e.NewValue as SaikServerPropControlViewModel)?.Password ?? "";
        }

        private void textBoxPass_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The comparison skips the write when the box was only filled from the view model, so
            // a DataContext change does not set the same password again; a null password counts as
            // empty.
            if (DataContext is SaikServerPropControlViewModel vm && (vm.Password ?? "") != textBoxPass_Value.Password)
            {
                vm.Password = textBoxPass_Value.Password;
            }
        }
    }
}
