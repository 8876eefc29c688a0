/*
 * Checks that a new password was entered and retyped the same, encodes it with N_MD5, and asks the
 * logged user whether it may be used. The save command is enabled only when that check passed and
 * the server is not read-only. ValidatePassword must run before Save, since it fills
 * _encodedPassword and clears Error. Each change to Error re-evaluates whether the command can
 * run.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Windows.Input;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client
{
    class ChangePasswordViewModel : ViewModelBase
    {
        public static bool InUse = false;

        private LoggedUser _user;
        private string _encodedPassword;
        private string _error;

        private RelayCommand<ToolWindowBase> _saveCommand;

        public ChangePasswordViewModel(LoggedUser user)
        {
            _user = user;

            _saveCommand = new RelayCommand<ToolWindowBase>(Save, CanSave);
        }

        public void ValidatePassword(string password0, string password1)
        {
            if (string.IsNullOrEmpty(password0))
            {
                Error = Translation.dictionary.Instance["Password required"];
                return;
            }

            if (password0 != password1)
            {
                Error = Translation.dictionary.Instance["Retyped password does not match"];
                return;
            }

            // The encoded value is kept even when the reuse check rejects it. CanSave still blocks
            // saving in that case, because Error is then set.
            _encodedPassword = N_MD5.EncodePassword(password0);
            if (_user.CanChangePassword(_encodedPassword))
            {
                Error = null;
            }
            else
            {
                Error = Translation.dictionary.Instance["Password was used"];
            }
        }

        public string Error
        {
            get
            {
                return _error;
            }
            private set
            {
                // The save command is requeried only when SetProperty reports that Error actually
                // changed.
                if (SetProperty(ref _error, value, nameof(Error)))
                {
                    _saveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand;
            }
        }

        private void Save(ToolWindowBase window)
        {
            MessagesSender.Instance.ChangePassword(_encodedPassword);

            window.DoClose();
        }

        private bool CanSave(ToolWindowBase window)
        {
            // Before any validation, Error is null but _encodedPassword is empty, so saving starts
            // disabled.
            return Error == null
                && !string.IsNullOrEmpty(_encodedPassword)
                && !ClientMethods.CheckServerReadOnlyMode();
        }
    }
}
