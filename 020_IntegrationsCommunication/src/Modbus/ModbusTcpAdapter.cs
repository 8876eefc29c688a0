/*
 * Wraps a TcpClient's NetworkStream for Modbus TCP. Building it with a client calls
 * OpenCommunicationPort, which only sets a 2-second read timeout, and only if the client is
 * already connected. ReadResponse reads the 6-byte MBAP prefix, takes the count in its last two
 * bytes, reads exactly that many more, and returns header and body as one array. Write sends a
 * frame while holding a lock on the client. ClearStream discards pending bytes, and
 * CloseCommunicationPort releases the client, after which IsConnected is false.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Utilities.Tools.Logs;

namespace IntegrationsCommunication.Modbus
{
    [Serializable()]
    public class ModbusTcpAdapter
    {
        // Constants
        public const int MBAPLENGTH = 6; //Modbus Application Protocol Header Length

        //Attributes
        [NonSerialized]
        private TcpClient _tcpClient;

        /// <summary>
        /// Neither constructor sets this, so the logging inside the constructor's
        /// OpenCommunicationPort call does nothing.
        /// </summary>
        public IModbusLogger Logger { get; set; }

        //Events
        public Action<Exception> OnReportLogException;

        //Contractor
        public ModbusTcpAdapter(Action<Exception> rep)
        {
            // The client stays null here, so IsConnected reports false and Write throws
            // IOException.
            OnReportLogException = rep;

        }

        //Contractor
        public ModbusTcpAdapter(TcpClient tcpClient, Action<Exception> rep)
        {
            OnReportLogException = rep;
            _tcpClient = tcpClient;
            OpenCommunicationPort();
        }

        /// <summary>
        ///     Opens the communication port.
        /// </summary>
        public bool OpenCommunicationPort()
        {
            bool status = false;
            try
            {
                // A client that is not connected returns false with no error; GetStream would
                // throw on it.
                if (_tcpClient?.Connected == true)
                {
                    ReadTimeout = 2000;
                    Logger?.Information("connection   is open");
                    status = true;
                }

            }
            catch (Exception ex)
            {

                Logger?.Error("Error in opening connection ", ex);

                if (null != OnReportLogException)
                    OnReportLogException(new Exception(string.Format("ModbusTcpAdapter.OpenCommunicationPort: {0}", ex)));
            }

            return status;
        }

        /// <summary>
        ///     Closes the communication port.
        /// </summary>
        public bool CloseCommunicationPort()
        {
            bool status = false;

            try
            {
                if (_tcpClient != null)
                {
                    // The stream is closed before the client. The field is then nulled, so
                    // IsConnected and ClearStream treat the adapter as closed. Status is true even
                    // when there was no client.
                    _tcpClient.GetStream()?.Close();
                    _tcpClient.Close();

                    Logger?.Information("connection   is close");

                    _tcpClient = null;
                }

                status = true;
            }
            catch (Exception ex)
            {

                Logger?.Error("Error in closing connection ", ex);

                if (null != OnReportLogException)
                    OnReportLogException(new Exception(string.Format("ModbusTcpAdapter.CloseCommunicationPort: {0}", ex)));
            }

            return status;
        }

        /// <summary>
        /// Both timeouts go through GetStream, which needs a connected client.
        /// </summary>
        public int ReadTimeout
        {
            get { return _tcpClient.GetStream().ReadTimeout; }
            set { _tcpClient.GetStream().ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return _tcpClient.GetStream().WriteTimeout; }
            set { _tcpClient.GetStream().WriteTimeout = value; }
        }


        public bool IsConnected
        {
            get
            {
                if (_tcpClient == null) return false;
                return _tcpClient.Connected;
            }
        }

        public byte[] ReadResponse()
        {
           return ReadResponse(_tcpClient.GetStream());
        }
        
        private static byte[] ReadResponse(NetworkStream streamResource)
        {
            byte[] mbapHeader = new byte[6];
            int numBytesRead = 0;

            // Read the Head of Message
            while (numBytesRead != 6)
            {
                // Read may return fewer bytes than asked for, so the loop fills the rest of the
                // buffer. A result of 0 means the peer closed the connection, and the read timeout
                // makes a silent peer throw IOException.
                int bytesReceived = streamResource.Read(mbapHeader, numBytesRead, 6 - numBytesRead);
                if (bytesReceived == 0) throw new IOException("Head - Read resulted in 0 bytes returned.");
                numBytesRead += bytesReceived;
            }

            // Read the Content of Message
            ushort length = (ushort)IPAddress.HostToNetworkOrder(BitConverter.ToInt16(mbapHeader, 4));


            // The swap turns the wire-order bytes into a host value, so bytes 00 06 give 6. That
            // reads six more bytes: the unit id and a 5-byte PDU.
            byte[] messageFrame = new byte[length];
            numBytesRead = 0;
            while (numBytesRead != length)
            {
                int bytesReceived = streamResource.Read(messageFrame, numBytesRead, length - numBytesRead);
                if (bytesReceived == 0) throw new IOException("Message - Read resulted in 0 bytes returned.");
                numBytesRead += bytesReceived;
            }


            // The returned array keeps the header so callers can read the transaction id from
            // bytes 0 and 1.
            return mbapHeader.Concat(messageFrame).ToArray();
        }


        private void Clean(NetworkStream ns) 
        {
            if (ns.DataAvailable)
            {
                while (ns.DataAvailable) {
                    ns.ReadByte();
                }

            }
        
        }
        public void Write(byte[] buffer, int offset, int size)
        {
            if (_tcpClient?.GetStream()?.CanWrite == true)
            {

                try
                {
                    // Locking on the client stops frames from concurrent writers from
                    // interleaving.
                    lock (_tcpClient) {
                        _tcpClient.GetStream().Write(buffer, 0, buffer.Length);
                        _tcpClient.GetStream().Flush();
                        Logger?.Information("Write frame [" + string.Join(",", buffer) + "]");
                    }
                }
                catch (IOException)
                {
                    // The underlying IOException detail is replaced with a generic message.
                    throw new IOException("Write Error ");
                }
            }
            else
                throw new IOException("Write Error - modbusNetworkStream error");
        }



        public void ClearStream()
        {
            if (_tcpClient == null)
                return;

            if (!_tcpClient.Connected)
                return;


            NetworkStream _stream =_tcpClient.GetStream();

            int i = 0;

            // At most 1000 bytes are drained per call, and only bytes already buffered; the
            // dropped count is logged as an error.
            while (null != _stream && _stream.CanRead && _stream.DataAvailable && i<1000 )
            {
                i++;
                _stream.ReadByte();
            }

            if (i >0)            
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.ModbusCommunication, Utilities.Enums.LogsType.Error, string.Format("ClearStream: {0}", i));

            


        }
    }
}
