/*
 * Shared base for the Kantech REST view models. It routes the validation ErrorsChanged event to an
 * overridable handler, carries a server id and a collection of person view models, and shows
 * errors in a message window with a Kantech prefix.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Calsavex.NIS.Client.Permissions.KantechRestNew
{
    class KantechRestBaseViewModel : ValidatableViewModelBase
    {                        
        #region Constructor
        /// <summary>
        /// This overload sets ServerId but does not create OKantechRestPersons, which stays null
        /// until assigned.
        /// </summary>
        public KantechRestBaseViewModel(INavigator navigator, long server) : base(navigator)
        {            
            ErrorsChanged += OnErrorsChanged;
            ServerId = server;
        }

        /// <summary>
        /// This overload creates an empty OKantechRestPersons collection and leaves ServerId at 0.
        /// </summary>
        public KantechRestBaseViewModel(INavigator n) : base(n)
        {
            OKantechRestPersons = new ObservableCollection<KantechRestPersonViewModel>();
            ErrorsChanged += OnErrorsChanged;
        }
        #endregion

        #region Properities

        // To be overridden
        public virtual void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e) { }
        /// <summary>
        /// Defaults to the base HasErrors; it is virtual, so subclasses can replace the check.
        /// </summary>
        public virtual bool HasAnyError { get { return HasErrors; } }


        private ObservableCollection<KantechRestPersonViewModel> _oKantechRestPersons;
        public ObservableCollection<KantechRestPersonViewModel> OKantechRestPersons
        {
            get { return _oKantechRestPersons; }
            set { SetProperty(ref _oKantechRestPersons, value); }
        }

        private long serverId;
        public long ServerId
        {
            get { return serverId; }
            set
            {
                // Assigned directly, without SetProperty.
                serverId = value;
            }
        }
        #endregion

        #region Methods
        public void ShowError(string result)
        {
            // For example, a result of "timeout" gives the message "Kantech: timeout", shown under
            // the translated "Error" title with only an OK button.
            string strErrorMsg = "Kantech: " + result;
            MessageWindow.Show(strErrorMsg, Translation.dictionary.Instance["Error"], System.Windows.MessageBoxButton.OK);
        }
        #endregion
    }
}
