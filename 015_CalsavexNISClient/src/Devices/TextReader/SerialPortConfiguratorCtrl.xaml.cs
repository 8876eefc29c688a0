/*
 * Edits serial port settings for a data reader, using combo boxes for baud rate, parity and stop
 * bits plus a numeric port box. The boxes get default choices first. When an existing
 * SerialPortCommunication is passed in, its values replace those defaults, and
 * GetCommunicationObject writes the current choices back onto that same object and returns it. Any
 * other communication type is ignored, and a fresh object is used instead.
 */
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Devices.TextReader
{
    /// <summary>
    /// Interaction logic for SerialPortConfiguratorCtrl.xaml
    /// </summary>
    public partial class SerialPortConfiguratorCtrl : UserControl, IConfigurator
    {
        /// <summary>
        /// Starts as a new object, so GetCommunicationObject has something to fill even when no
        /// serial configuration was passed in.
        /// </summary>
        SerialPortCommunication _communicationObject = new SerialPortCommunication();
        public SerialPortConfiguratorCtrl()
        {
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            nComboBoxBoundRate.ItemsSource = GetPortValues();
            // Index 6 is the last entry of GetPortValues, so 115200 is the default rate.
            nComboBoxBoundRate.SelectedIndex = 6;
            nComboBoxParity.ItemsSource = GetParityEnum();
            nComboBoxParity.SelectedIndex = 0;
            nComboBoxStopBit.ItemsSource = GetStopBitEnum();
            nComboBoxStopBit.SelectedItem = System.IO.Ports.StopBits.One;
        }
        private void SetParameters()
        {
            // The baud list holds strings, so the int rate is turned into text to match, e.g. 9600
            // selects "9600".
            nComboBoxBoundRate.SelectedValue = _communicationObject.Baudrate.ToString();
            nComboBoxParity.SelectedValue = _communicationObject.Parity;
            nComboBoxStopBit.SelectedValue = _communicationObject.StopBit;
            // The port number is the name with "COM" removed, e.g. "COM3" gives 3. int.Parse
            // throws if anything non-numeric is left.
            nUpDownSerialPort.Value = int.Parse(_communicationObject.PortName.Replace("COM", ""));
        }

        public SerialPortConfiguratorCtrl(DataReaderCommunicationBase obj)
           : this()
        {
            if (obj is SerialPortCommunication)
            {
                _communicationObject = obj as SerialPortCommunication;
                SetParameters();
            }
        }
        public DataReaderCommunicationBase GetCommunicationObject()
        {
            // Reverses SetParameters: the selected rate string is parsed back to int, and the port
            // number gets the "COM" prefix again, e.g. 5 becomes "COM5".
            _communicationObject.Baudrate = int.Parse(nComboBoxBoundRate.SelectedValue.ToString());           
            _communicationObject.Parity = (System.IO.Ports.Parity)nComboBoxParity.SelectedValue;
            _communicationObject.StopBit = (System.IO.Ports.StopBits)nComboBoxStopBit.SelectedValue;
            _communicationObject.PortName = "COM" + nUpDownSerialPort.Value.ToString();
            return _communicationObject;
        }

        private IEnumerable GetParityEnum()
        {
           // Cast yields typed enum values, so SelectedValue can be cast straight back to Parity
           // in GetCommunicationObject.
           return System.Enum.GetValues(typeof(System.IO.Ports.Parity)).Cast<System.IO.Ports.Parity>();
        }
        private IEnumerable GetStopBitEnum()
        {
            return System.Enum.GetValues(typeof(System.IO.Ports.StopBits)).Cast<System.IO.Ports.StopBits>();
        }
        private IEnumerable GetPortValues()
        {
            return new List<string>() {
                "1200","2400","4800","9600","19200","38400","115200"
            };
        }
    }
}
