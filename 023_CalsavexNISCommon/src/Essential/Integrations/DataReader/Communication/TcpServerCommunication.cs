namespace Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication
{
    using System;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// Represents communication with TCP server.
    /// </summary>
    [Serializable]
    public class TcpServerCommunication : DataReaderCommunicationBase
    {
        /// <summary>
        /// TCP listener.
        /// </summary>
        [NonSerialized]
        private TcpListener tcpListener = default;

        /// <summary>
        /// Stream of the client.
        /// </summary>
        [NonSerialized]
        private NetworkStream clientStream = null;

        /// <summary>
        /// Worker thread.
        /// </summary>
        [NonSerialized]
        private Thread worker = null;

        /// <summary>
        /// Data reader is working.
        /// </summary>
        [NonSerialized]
        private bool isWorking = false;

        /// <summary>
        /// The connected to the server client.
        /// </summary>
        [NonSerialized]
        private TcpClient client = null;

        /// <summary>
        /// Event handler for the data received.
        /// </summary>
        private event Action<byte[]> DataReceived;

        /// <summary>
        /// Event handler for errors.
        /// </summary>
        private event Action<Exception> ErrorReceived;

        /// <summary>
        /// The port.
        /// </summary>
        private int port = 8000;

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        public int Port
        {
            get
            {
                return this.port;
            }

            set
            {
                this.port = value;
            }
        }

        /// <summary>
        /// Connect to TCP server.
        /// </summary>
        /// <param name="dataReceived">Handler for when data is received.</param>
        /// <param name="errorReceived">Handler for when error is received.</param>
        /// <returns>Returns true when method executes successfully, otherwise false.</returns>
        public override bool Connect(System.Action<byte[]> dataReceived, System.Action<Exception> errorReceived)
        {
            this.DataReceived = dataReceived;
            this.ErrorReceived = errorReceived;
            try
            {
                // A listener is created here even when already working, so a listener object
                // always exists after the first call.
                if (this.tcpListener == null)
                {
                    this.tcpListener = TcpListener.Create(this.port);
                }

                // A second call while working only replaces the handlers above and keeps the
                // existing listener and worker thread.
                if (this.isWorking)
                {
                    return true;
                }

                // A fresh listener is created on every start, so one stopped by Disconnect is
                // never reused.
                this.tcpListener = TcpListener.Create(this.port);
                this.tcpListener.Start();

                this.isWorking = true;
                this.worker = new Thread(new ThreadStart(this.Receiver));
                this.worker.Start();
                return true;
            }
            catch
            {
                // Any failure, such as the port already in use, is reported as false instead of
                // thrown.
                return false;
            }
        }

        /// <summary>
        /// Receive data.
        /// </summary>
        private void Receiver()
        {
            // Accepts one client at a time; a second client waits until the current one
            // disconnects.
            while (this.isWorking)
            {
                try
                {
                    this.client = this.tcpListener.AcceptTcpClient();
                }
                catch
                {
                    // A failed accept, including the one caused by stopping the listener, ends the
                    // worker thread quietly.
                    return;
                }

                if (this.client != null)
                {
                    // Reads arrive in chunks of at most 256 bytes, so one message may be split
                    // across several DataReceived calls.
                    byte[] bytes = new byte[256];

                    this.clientStream = this.client.GetStream();
                    while (this.isWorking)
                    {
                        int i;
                        try
                        {
                            i = this.clientStream.Read(bytes, 0, bytes.Length);
                        }
                        catch (Exception ex)
                        {
                            // A reset by the client goes to the error handler and the loop goes
                            // back to accepting; a read ended by Disconnect is not reported.
                            if (this.isWorking && this.ErrorReceived != null)
                            {
                                this.ErrorReceived(ex);
                            }

                            break;
                        }

                        // Zero bytes read means the client closed the connection; the loop then
                        // goes back to accepting.
                        if (i == 0)
                        {
                            break;
                        }

                        // Each call gets its own copy of exactly the bytes read, so handlers may
                        // keep the array while the buffer is reused.
                        byte[] data = new byte[i];
                        Buffer.BlockCopy(bytes, 0, data, 0, i);
                        if (this.DataReceived != null)
                        {
                            this.DataReceived(data);
                        }
                    }

                    this.client.Close();
                }

                // Short pause before accepting the next client.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Disconnect from TCP server.
        /// </summary>
        /// <returns>Returns true.</returns>
        public override bool Disconnect()
        {
            // Returns false when Connect was never called, since the listener is created only
            // there.
            if (this.tcpListener == null)
            {
                return false;
            }

            try
            {
                // Cleared first so both receive loops exit on their next check.
                this.isWorking = false;
                try
                {
                    if (this.worker.IsAlive)
                    {
                        // Stopping the listener unblocks AcceptTcpClient before the thread is
                        // aborted.
                        this.tcpListener.Stop();
                        this.worker.Abort();
                    }
                }
                catch
                {
                }

                if (this.client != null && this.client.Connected)
                {
                    this.client.Close();
                }

                this.tcpListener.Stop();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Overrided ToString - for better comboBox displayment.
        /// </summary>
        /// <returns>String parameter - name of the whole element.</returns>
        public override string ToString()
        {
            return "TCP Server";
        }
    }
}
