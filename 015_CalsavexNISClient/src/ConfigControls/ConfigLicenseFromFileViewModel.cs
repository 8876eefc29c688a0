/*
 * Backs the license dialog: it exposes Cancel, Save and Copy commands that act on text fields of
 * the ConfigLicenseFromFile window passed to the constructor, which is kept both as the private
 * window reference and as Window. Save checks that the license text parses as a Guid. Only when
 * the server is connected and the user confirms does it send the license and hardware values and
 * log out. Copy puts the hardware value on the clipboard.
 */
using Seldelor.Utilities.Bindable;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;

namespace Calsavex.NIS.Client.ConfigControls
{
    class ConfigLicenseFromFileViewModel : ViewModelBase
    {
        private readonly bool ServerIsConnected;
        private ConfigLicenseFromFile configLicenseFromFile;
        private RelayCommand cancelCommand;
        private RelayCommand saveCommand;
        private RelayCommand copyCommand;

        public ConfigLicenseFromFileViewModel(bool serverIsConnected, ConfigLicenseFromFile configLicenseFromFile)
        {
            this.cancelCommand = new RelayCommand(this.Cancel);
            // CanSave returns true, so the save command is always enabled and the checking happens
            // inside Save.
            this.saveCommand = new RelayCommand(this.Save, this.CanSave);
            this.copyCommand = new RelayCommand(this.Copy);

            this.ServerIsConnected = serverIsConnected;
            this.configLicenseFromFile = configLicenseFromFile;
            this.Window = configLicenseFromFile;
        }

        public ConfigLicenseFromFile Window { get; set; }

        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
        }

        public ICommand SaveCommand
        {
            get { return this.saveCommand; }
        }

        public ICommand CopyCommand
        {
            get { return this.copyCommand; }
        }

        private void Cancel(object parameter)
        {
            this.configLicenseFromFile.DoClose();
        }

        private void Save(object parameter)
        {
            Guid license;

            // The text is checked as a Guid here, but the raw text, not the parsed Guid, is what
            // gets sent below.
            if (!Guid.TryParse(this.Window.nTextBoxLicenseNumber.Value.ToString(), out license))
            {
                MessageWindow.Show(dictionary.Instance["WrongLicenseKey"]);
                return;
            }


            // Values go in by position: license text first, hardware text second.
            List<string> list = new List<string>();
            list.Add(Window.nTextBoxLicenseNumber.Value.ToString());
            list.Add(Window.nTextBoxHardwareNumber.Value.ToString());

            // Without a server connection Save ends here without sending anything.
            if (this.ServerIsConnected)
            {
                if (MessageWindow.Show(dictionary.Instance["ChangeLicenseAndLogout"] + "?", string.Empty, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // SaveLicenseNumber runs before Logout, so the send is issued while still
                    // logged in.
                    MessagesSender.Instance.SaveLicenseNumber(list);
                    ClientSide.Instance.Logout();
                }
            }
        }

        private bool CanSave(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Checks that we have hardware key. 
        /// </summary>
        /// <returns>true - we have hardware key, false - we don't</returns>
        public bool HaveHardwareId()
        {
            return (SingletonServerSetting.Instance.HardwareId == "HardwareKey") ? true : false;
        }
        
        /// <summary>
        /// Get Hardware ID value
        /// </summary>
        public string GetHardwareID()
        {
            return Common.ClientSide.MessagesSender.Instance.GetHardwareId();
        }

        private void Copy(object parameter)
        {
            // Copies the field's current string; the confirmation message is shown after the
            // clipboard call returns.
            Clipboard.SetDataObject(this.Window.nTextBoxHardwareNumber.Value);
            MessageWindow.Show(dictionary.Instance["HardwareNumberCopy"]);
        }
    }
}
