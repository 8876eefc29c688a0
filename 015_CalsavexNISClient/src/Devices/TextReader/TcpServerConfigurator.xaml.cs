/*
 * Edits the port of a TcpServerCommunication through the IPPort control and hands the object back
 * through IConfigurator.
 */
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Devices.TextReader
{
    /// <summary>
    /// Interaction logic for TcpServerConfigurator.xaml
    /// </summary>
    public partial class TcpServerConfiguratorCtrl : UserControl, IConfigurator
    {
        private TcpServerCommunication _communicationObject = new TcpServerCommunication() { Port = 667 };

        #region Initializing
        public TcpServerConfiguratorCtrl()
        {
            InitializeComponent();
            IPPort.Value = _communicationObject.Port;
        }

        /// <summary>
        /// An object of any other communication type is ignored, and the control keeps the default
        /// object with port 667.
        /// </summary>
        public TcpServerConfiguratorCtrl(DataReaderCommunicationBase obj) : this()
        {
            if (obj is TcpServerCommunication)
            {
                _communicationObject = obj as TcpServerCommunication;
                IPPort.Value = _communicationObject.Port;
            }
        }
        #endregion

        public DataReaderCommunicationBase GetCommunicationObject()
        {
            // The control's value is written into the stored object itself, so an object passed to
            // the constructor is changed in place rather than copied.
            _communicationObject.Port = (int)IPPort.Value;
            return _communicationObject;
        }
    }
}
