using System;
using System.IO.Ports;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Parametry połączenia ze sterownikiem
    /// </summary>
    [Serializable]
    public class ListecConnectionParams
    {
        /// <summary>
        /// Timout odczytu [pole ukryte]
        /// </summary>
        private int read;
        /// <summary>
        /// Timout zapisu [pole ukryte]
        /// </summary>
        private int write;

        /// <summary>
        /// Tworzy parametry połączenia dla sterownikow <see cref="ListecModbusModule"/>
        /// </summary>
        public ListecConnectionParams()
        {
            // The defaults are 9600 baud, 8 data bits, no parity and one stop bit.
            IP = "";
            Port = 0;
            Com = 0;
            BaudRate = 9600;
            ParityRS = Parity.None;
            DataBits = 8;
            StopBitsRS = StopBits.One;
            TemperaturePeriod = 1;
            // Timeouts are stored in seconds, so a value of 1 is read back as 1000 ms.
            ReadTimeout = 1;
            WriteTimeout = 1;
            ConnectionType = ListecModbusConnectionType.IP;
        }

        /// <summary>
        /// Typ połączenia [IP/RS232]
        /// </summary>
        public ListecModbusConnectionType ConnectionType { get; set; }
        
        /// <summary>
        /// Szybkosc transmisji [300,600,...,38400, ...]
        /// </summary>
        public int BaudRate { get; set; }
        /// <summary>
        /// Parzystosc
        /// </summary>
        public Parity ParityRS { get; set; }
        /// <summary>
        /// Liczba bitow danych
        /// </summary>
        public int DataBits { get; set; }
        
        /// <summary>
        /// Bity Stop
        /// </summary>
        public StopBits StopBitsRS { get; set; }

        /// <summary>
        /// Adres IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Port TCP 
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Okres pomiedzy sprawdzanmiem termometrow
        /// </summary>
        public int TemperaturePeriod { get; set; }

        /// <summary>
        /// Numer COM
        /// </summary>
        public int Com { get; set; }

        /// <summary>
        /// Nazwa COM
        /// </summary>
        public string PortName
        {
            get
            {
                   // Com 0 gives the name "COM0"; a usable port needs Com set beforehand.
                   return "COM" + Com.ToString ( );
            }
        }

        /// <summary>
        /// Timeout odczytu MODBUS RS232 w ms
        /// </summary>
        public int ReadTimeout
        {
            // The setter takes seconds and the getter returns milliseconds, so reading a value and
            // writing it back multiplies it by 1000 (1, then 1000, then 1000000).
            get { return read*1000; }
            set { read = value; }
        }

        /// <summary>
        /// Timeout zapisu MODBUS RS232 w ms
        /// </summary>
        public int WriteTimeout
        {
            get { return write*1000; }
            set { write = value; }
        }

        /// <summary>
        /// DTR na COM RS232 [zabronione: false]
        /// </summary>
        public bool DtrEnable
        {
            // This is fixed at false and has no setter, so it cannot be configured.
            get { return false; }
        }

        /// <summary>
        /// RTS na COM RS232 [zabronione: false]
        /// </summary>
        public bool RtsEnable
        {
            get { return false; }
        }

        /// <summary>
        /// Tworzy parametry polaczenia dla konretyk typu polaczenia
        /// </summary>
        /// <param name="connType">Typ polaczenia</param>
        public ListecConnectionParams(ListecModbusConnectionType connType)
        {
            // Unlike the parameterless constructor, this one leaves the read and write timeouts at
            // 0, so both report 0 ms.
            ConnectionType = connType;
            IP = "";
            Port = 0;
            Com = 0;
            BaudRate = 9600;
            ParityRS = Parity.None;
            DataBits = 8;
            StopBitsRS = StopBits.One;
            TemperaturePeriod = 1;
        }
    }
}
