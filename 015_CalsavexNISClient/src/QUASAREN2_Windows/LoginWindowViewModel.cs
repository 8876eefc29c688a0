using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Calsavex.NIS.Common;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.QUASAREN2_Windows
{
    /// <summary>
    /// The login window's state: the servers of Config\LocalServerList.xml, the chosen one, the
    /// last error, and whether the window shows. Login goes through LoginWindowModel, which keeps
    /// the user's login and password; a failed login shows the window again with the error, and the
    /// server's request to log in again (LoginActive) shows it too.
    /// </summary>
    public class LoginWindowViewModel : BindableBase
    {
        private ServerElement selectedServer;
        private string errorText = "";
        private Visibility windowVisibility = Visibility.Visible;

        public LoginWindowViewModel()
        {
            Servers = Loader.Load<ObservableCollection<ServerElement>>(@"Config\LocalServerList.xml") ?? new ObservableCollection<ServerElement>();
            selectedServer = Servers.FirstOrDefault();
            // The model logs in at once when the first server is set for automatic login.
            LoginModel = new LoginWindowModel();
            LoginModel.LoginErrorEvent += OnLoginError;
            LoginModel.LoginActive += OnLoginActive;
            if (LoginModel.IsAutoLoginCorrect)
            {
                windowVisibility = Visibility.Hidden;
            }
            LoginCommand = new RelayCommand(parameter => Login(), parameter => SelectedServer != null);
        }

        public LoginWindowModel LoginModel { get; }

        public ObservableCollection<ServerElement> Servers { get; }

        public ServerElement SelectedServer
        {
            get => selectedServer;
            set
            {
                SetProperty(ref selectedServer, value);
                ((RelayCommand)LoginCommand).RaiseCanExecuteChanged();
            }
        }

        public string Title => Kernel.AppName + " " + Kernel.Version;

        public string LoginText => Translation.dictionary.Instance["Login"];

        public string ErrorText
        {
            get => errorText;
            private set => SetProperty(ref errorText, value);
        }

        public Visibility WindowVisibility
        {
            get => windowVisibility;
            set => SetProperty(ref windowVisibility, value);
        }

        public ICommand LoginCommand { get; }

        private void Login()
        {
            if (!LoginModel.Try_Login(SelectedServer))
            {
                WindowVisibility = Visibility.Visible;
            }
        }

        private void OnLoginError()
        {
            ErrorText = string.IsNullOrEmpty(LoginModel.LastError) ? "" : Translation.dictionary.Instance[LoginModel.LastError];
        }

        private void OnLoginActive()
        {
            ErrorText = "";
            WindowVisibility = Visibility.Visible;
        }
    }
}
