/*
 * Property editor for an mCDG-6000 central. The work is handed to a CDGPropControlViewModel, which
 * holds the central, the choice lists and the validation state. The constructor that takes a
 * central builds that view model, subscribes to its ErrorsChanged event and sets it as the
 * DataContext. The combo box bindings made in the parameterless constructor then resolve against
 * it. The control's validity flag follows the view model, and it is refreshed again on Loaded.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using CustomControls;
using Client.Core;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для MCDG6000PropControl.xaml
    /// </summary>
    public partial class MCDG6000PropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        #region Variables
        internal CDGPropControlViewModel viewModel;
        /// <summary>
        /// This forwards to viewModel, so it throws NullReferenceException on a control built only
        /// with the parameterless constructor.
        /// </summary>
        public MCDG6000 Central
        {
            get { return (MCDG6000)viewModel.MainObject; }
            set { viewModel.MainObject = value; }
        }
        public List<AppObject> objects;
        #endregion
        #region Properties
        /// <summary>
        /// Each read asks the view model for a new MCDG6000 built from the current input.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get 
            {
                return new List<AppObject>()
                { 
                    viewModel.GetNewAppObject<MCDG6000>()
                };
            }
        }
        #endregion
        public MCDG6000PropControl()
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
            nUpDownTimeout.Title = Translation.dictionary.Instance["Timeout"];
            Loaded += CDG6000PropControl_Loaded;
        }

        /// <summary>
        /// After the forced reset, the flag is set to true when the view model reports no errors.
        /// It stays false if there is no view model.
        /// </summary>
        private void CDG6000PropControl_Loaded(object sender, RoutedEventArgs e)
        {
            hasError = false;//Без это hasError не может смениться на фолс после настойка противополжреного состояния
            if (viewModel != null)
            {
                hasError = !viewModel.HasErrors;
            }
        }

        /// <summary>
        /// The setup runs only while DataContext is still null, so a context inherited or set
        /// earlier skips it.
        /// </summary>
        public MCDG6000PropControl(MCDG6000 central, List<AppObject> appObjects)
            : this()
        {
            objects = appObjects;
            if (this.DataContext == null)
            {
                if (viewModel == null)
                    viewModel = new CDGPropControlViewModel(new Helpers.Navigator(), new global::Client.Core.TorlarenClient(), objects, central, false);

                cbBaudRate.textBlock_Title.IsEnabled = true;
                cbCommType.textBlock_Title.IsEnabled = true;
                cbParity.textBlock_Title.IsEnabled = true;
                cbType.textBlock_Title.IsEnabled = true;
                cbStop.textBlock_Title.IsEnabled = true;

                // Central is set after the view model exists, because the setter writes into
                // viewModel.MainObject.
                Central = central;
                tbLabel.Text = "mCDG-6000";
                hasError = true; //Обязательно меняем значение для  hasError, потому что при false этом визуальные значения не определяются       
                // The subscription is made before DataContext is set, so validation changes raised
                // by the bindings reach ErrorsChanged.
                viewModel.ErrorsChanged += ViewModel_ErrorsChanged;
                viewModel.AppObjects = objects;
                DataContext = viewModel;
            }
        }

        /// <summary>
        /// The flag is updated first, so OnValidationPropertyChanged subscribers read the new
        /// state. The event is raised only if someone has subscribed.
        /// </summary>
        private void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;

            if (OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }

        #region Extra
        public void SetProp()
        {
            // Replaces the view model's main object with a new MCDG6000 built from the current
            // input.
            Central = viewModel.GetNewAppObject<MCDG6000>();
        }
        #endregion
    }
}
