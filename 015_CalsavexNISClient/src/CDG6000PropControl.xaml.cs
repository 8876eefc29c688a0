/*
 * Hosts the property editor for a CDG6000 central. The two-argument constructor builds a
 * CDGPropControlViewModel over the given object list and central and makes it the DataContext, so
 * the five combo boxes bound in the parameterless constructor resolve against it. The Central
 * property reads and writes the view model's MainObject, casting to CDG6000 on read. Validation
 * state flows from the view model's ErrorsChanged event into hasError and then to
 * OnValidationPropertyChanged subscribers. SetProp and NewDevices both ask the view model for an
 * object through GetNewAppObject<CDG6000>.
 */
using System.Collections.Generic;
using System.Windows;
using Translation;
using System.Windows.Controls;
using System.ComponentModel;
using Calsavex.NIS.Common;
using Client.Core;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CDG6000PropControl.xaml
    /// </summary>
    public partial class CDG6000PropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Only the two-argument constructor creates this; after the parameterless constructor
        /// alone it stays null, and Central, NewDevices and SetProp all dereference it.
        /// </summary>
        internal CDGPropControlViewModel viewModel;

        public List<AppObject> objects;
        public CDG6000 Central
        {
            get
            {
                return (CDG6000)viewModel.MainObject;
            }
            set
            {
                viewModel.MainObject = value;
            }
        }
        /// <summary>
        /// Each read makes another GetNewAppObject&lt;CDG6000&gt; call and wraps the result in a
        /// new one-item list, rather than returning the stored Central.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                return new List<AppObject>() { viewModel.GetNewAppObject<CDG6000>() };
            }
        }

        public CDG6000PropControl()
        {
            InitializeComponent();
            // NComboBox takes no binding, so its inner combo box is bound to the view model's lists and choices.
            cbType.comboBox.SetBinding(ComboBox.ItemsSourceProperty, nameof(CDGPropControlViewModel.CentralTypes));
            cbType.comboBox.SetBinding(ComboBox.SelectedItemProperty, nameof(CDGPropControlViewModel.SelectedType));
            cbCommType.comboBox.SetBinding(ComboBox.ItemsSourceProperty, nameof(CDGPropControlViewModel.CommunicationTypes));
            cbCommType.comboBox.SetBinding(ComboBox.SelectedItemProperty, nameof(CDGPropControlViewModel.SelectedCommunication));
            cbBaudRate.comboBox.SetBinding(ComboBox.ItemsSourceProperty, nameof(CDGPropControlViewModel.BaudRates));
            cbBaudRate.comboBox.SetBinding(ComboBox.SelectedItemProperty, nameof(CDGPropControlViewModel.SelectedBaudRate));
            cbStop.comboBox.SetBinding(ComboBox.ItemsSourceProperty, nameof(CDGPropControlViewModel.StopBits));
            cbStop.comboBox.SetBinding(ComboBox.SelectedItemProperty, nameof(CDGPropControlViewModel.SelectedStopBit));
            cbParity.comboBox.SetBinding(ComboBox.ItemsSourceProperty, nameof(CDGPropControlViewModel.Parities));
            cbParity.comboBox.SetBinding(ComboBox.SelectedItemProperty, nameof(CDGPropControlViewModel.SelectedParity));
            // The timeout title is looked up by key in the translation dictionary at construction
            // time.
            nUpDownTimeout.Title = dictionary.Instance["Timeout"];
            // The handler runs when the control is loaded, after either constructor has finished,
            // so it can see a view model the two-argument constructor created.
            Loaded += CDG6000PropControl_Loaded;
        }

        private void CDG6000PropControl_Loaded(object sender, RoutedEventArgs e)
        {
            // hasError starts false and is recomputed from HasErrors only when a view model
            // exists; a control built with the parameterless constructor keeps false.
            hasError = false;

            if (viewModel != null)
            {
                hasError = !viewModel.HasErrors;
            }
        }

        public CDG6000PropControl(CDG6000 central, List<AppObject> appObjects) : this()
        {
            objects = appObjects;
            // All setup is skipped when a DataContext is already present at this point, and
            // viewModel then stays null.
            if (DataContext == null)
            {
                if (viewModel == null)
                    viewModel = new CDGPropControlViewModel(new Helpers.Navigator(), new TorlarenClient(), objects, central, true);

                cbBaudRate.textBlock_Title.IsEnabled = true;
                cbCommType.textBlock_Title.IsEnabled = true;
                cbParity.textBlock_Title.IsEnabled = true;
                cbType.textBlock_Title.IsEnabled = true;
                cbStop.textBlock_Title.IsEnabled = true;

                // Central is assigned only after the view model exists, because its setter writes
                // viewModel.MainObject.
                Central = central;

                tbLabel.Text = "CDG-6000";

                // hasError is set before subscribing, so it holds true until the Loaded handler or
                // the first ErrorsChanged recomputes it.
                hasError = true;

                viewModel.ErrorsChanged += ViewModel_ErrorsChanged;
                // AppObjects receives the same list that was passed to the view model constructor.
                viewModel.AppObjects = objects;

                // Setting DataContext last lets the name-only bindings from the parameterless
                // constructor resolve against the fully prepared view model.
                DataContext = viewModel;
            }
        }

        private void ViewModel_ErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            // Subscribers are notified on every ErrorsChanged, whether or not hasError changed.
            hasError = !viewModel.HasErrors;
            if (OnValidationPropertyChanged != null) { OnValidationPropertyChanged(); }
        }


        public void SetProp()
        {
            // The new object is written back into viewModel.MainObject through the Central setter.
            Central = viewModel.GetNewAppObject<CDG6000>();
        }
    }
}
