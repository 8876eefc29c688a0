/*
 * A property editor for a VaryaInput, VaryaOutput or VaryaRelay. Each typed constructor stores its
 * object in the matching field, builds a view model from the object and the object list, binds the
 * view model as DataContext and subscribes to its error changes. Validation changes go from the
 * view model's ErrorsChanged event through Errors to OnValidationPropertyChanged. SetProp is
 * called later to copy the edited object back out of the view model into the field of the same
 * type.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.ComponentModel;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class VaryaInputOutputRelayPropControl : UserControlWithValidationInfo, ISetProp
    {
        VaryaInputOutputRelayViewModel viewModel;

        /// <summary>
        /// `: this()` runs InitializeComponent first, so textBlockName_Title exists before its
        /// Content is set below.
        /// </summary>
        public VaryaInputOutputRelayPropControl(VaryaInput varya, System.Collections.Generic.List<AppObject> objs) : this()
        {
            Input = varya;

            if (viewModel == null)
            {
                viewModel = new VaryaInputOutputRelayViewModel(new Navigator(), new TorlarenClient(), objs, Input);
            }

            textBlockName_Title.Content = viewModel.LabelName;

            // hasError starts as true before any ErrorsChanged event arrives, and Errors
            // overwrites it on each later change.
            hasError = true;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;
        }

        public VaryaInputOutputRelayPropControl(VaryaOutput varya, System.Collections.Generic.List<AppObject> objs) : this()
        {
            Output = varya;
           
            if (viewModel == null)
            {
                viewModel = new VaryaInputOutputRelayViewModel(new Navigator(), new TorlarenClient(), objs, Output);
            }

            textBlockName_Title.Content = viewModel.LabelName;

            hasError = true;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;
        }

        public VaryaInputOutputRelayPropControl(VaryaRelay varya, System.Collections.Generic.List<AppObject> objs) : this()
        {
            Relay = varya;

            if (viewModel == null)
            {
                viewModel = new VaryaInputOutputRelayViewModel(new Navigator(), new TorlarenClient(), objs, Relay);
            }

            textBlockName_Title.Content = viewModel.LabelName;

            hasError = true;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;
        }

        /// <summary>
        /// hasError is set to the negation of the view model's HasErrors, so it is true only when
        /// the view model reports no errors. Only in that case is OnValidationPropertyChanged
        /// raised, and only if a handler is attached.
        /// </summary>
        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;
            if (hasError && OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }

        /// <summary>
        /// Only loads the XAML. SetProp reads viewModel, so one of the typed constructors must have
        /// created the view model first.
        /// </summary>
        public VaryaInputOutputRelayPropControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tests the runtime type of MainObject and asks the view model for a new object of that
        /// type. A relay editor, for example, replaces only Relay and leaves Input and Output
        /// unchanged.
        /// </summary>
        public void SetProp()
        {            
            if (viewModel.MainObject is VaryaInput)
                Input = viewModel.GetNewAppObject<VaryaInput>();
            if (viewModel.MainObject is VaryaOutput)
                Output = viewModel.GetNewAppObject<VaryaOutput>();
            if (viewModel.MainObject is VaryaRelay)
                Relay = viewModel.GetNewAppObject<VaryaRelay>();
        }

        public VaryaInput Input;
        public VaryaOutput Output;
        public VaryaRelay Relay;

        /// <summary>
        /// Holds the same list that was handed to the view model.
        /// </summary>
        System.Collections.Generic.List<AppObject> objects;
    }
}
