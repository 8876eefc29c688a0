/*
 * Holds connection settings for a network endpoint and a serial port as XML-serializable
 * configuration objects. The parameterless constructors, which XmlSerializer needs, leave every
 * field at its type default. The bool overloads ignore their argument and fill fixed starting
 * values instead.
 */
using Quasaren.Common.Interfaces;
using System.IO.Ports;
using System.Xml.Serialization;

namespace Quasaren.Pos {
    [XmlType("LanPort")]
    [System.Serializable()]
    public class LanPort : IConfigurationSave {
        private string ipAddress;
        public string _IpAddress { get { return ipAddress; } set { ipAddress = value; } }
        private int port;
        public int _Port { get { return port; } set { port = value; } }

        public LanPort() {

        }
        public LanPort(bool x) {
            ipAddress = "127.0.0.1";
            port = 666;
        }
    }


    [XmlType("ComPort")]
    [System.Serializable()]
    public class ComPort : IConfigurationSave {
        private string port_name;
        public string _PortName { get { return port_name; } set { port_name = value; } }
        private int baudrate;
        public int _BaudRate { get { return baudrate; } set { baudrate = value; } }
        private int data_bits;
        public int _DataBits { get { return data_bits; } set { data_bits = value; } }
        private Parity parity;
        public Parity _Parity { get { return parity; } set { parity = value; } }
        private StopBits stop_bits;
        public StopBits _StopBits { get { return stop_bits; } set { stop_bits = value; } }

        public ComPort() {
        }

        /// <summary>
        /// Starts as COM1 at 9600 baud with 8 data bits, no parity and one stop bit.
        /// </summary>
        public ComPort(bool x) {
            port_name = "COM1";
            baudrate = 9600;
            parity = Parity.None;
            stop_bits = StopBits.One;
            data_bits = 8;
        }
    }
}
