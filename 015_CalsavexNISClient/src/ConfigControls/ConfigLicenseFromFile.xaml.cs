/*
 * Hosts a license tool window whose view model is built from the server-connection flag and this
 * window, is bound as the data context, and supplies the hardware ID placed in the number text
 * box.
 */
using Calsavex.NIS.Common;
using System.Windows;

namespace Calsavex.NIS.Client.ConfigControls
{
    /// <summary>
    /// Interaction logic for ConfigLicenseFromFile.xaml
    /// </summary>
    public partial class ConfigLicenseFromFile : ToolWindowBase
    {
        #region Private constants and fields
        private string hardwareID;

        #endregion

        #region Constructors
        public ConfigLicenseFromFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has created
        /// nTextBoxHardwareNumber before its Value is set from the view model.
        /// </summary>
        public ConfigLicenseFromFile( bool ServerIsConnected) : this()
        {
            ViewModel = new ConfigLicenseFromFileViewModel(ServerIsConnected, this);
            DataContext = ViewModel;
            nTextBoxHardwareNumber.Value = ViewModel.GetHardwareID();
        }
        #endregion

        private ConfigLicenseFromFileViewModel ViewModel { get; set; }

        #region Private methods
        private void CopyCommand(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion

    }
}
