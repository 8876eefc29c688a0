using System;
using System.Net;
using System.Net.Sockets;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// The TCP connection of an RTSP session: connects (client) or wraps an accepted socket
    /// (server), sends whole buffers and reads with a blocking Receive.
    /// </summary>
    public class TCPSocket
    {
        private const int ConnectTimeout = 5000;

        private readonly IPEndPoint localEndpoint;
        private Socket socket;
        private readonly object sendLock = new object();

        public TCPSocket(IPEndPoint localEndpoint)
        {
            this.localEndpoint = localEndpoint;
        }

        public TCPSocket(Socket connected)
        {
            socket = connected;
            socket.NoDelay = true;
        }

        public bool IsConnected { get { Socket s = socket; return s != null && s.Connected; } }

        public IPEndPoint RemoteEndPoint { get { return socket?.RemoteEndPoint as IPEndPoint; } }

        public bool Connect(IPEndPoint remoteEndpoint)
        {
            if (remoteEndpoint == null)
                return false;
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                if (localEndpoint != null && (!localEndpoint.Address.Equals(IPAddress.Any) || localEndpoint.Port != 0))
                    s.Bind(localEndpoint);
                IAsyncResult ar = s.BeginConnect(remoteEndpoint, null, null);
                if (!ar.AsyncWaitHandle.WaitOne(ConnectTimeout) || !s.Connected)
                {
                    s.Close();
                    return false;
                }
                s.EndConnect(ar);
                s.NoDelay = true;
                socket = s;
                return true;
            }
            catch (Exception)
            {
                s.Close();
                return false;
            }
        }

        public bool Send(byte[] data)
        {
            Socket s = socket;
            if (s == null)
                return false;
            try
            {
                lock (sendLock)
                {
                    int sent = 0;
                    while (sent < data.Length)
                        sent += s.Send(data, sent, data.Length - sent, SocketFlags.None);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Blocks until data arrives; 0 when the peer closed, -1 on error or after Close.
        /// </summary>
        public int Receive(byte[] buffer)
        {
            Socket s = socket;
            if (s == null)
                return -1;
            try
            {
                return s.Receive(buffer);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public void Close()
        {
            Socket s = socket;
            socket = null;
            if (s == null)
                return;
            try { s.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            s.Close();
        }
    }
}
