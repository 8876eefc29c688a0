using System;
using System.Net;
using System.Net.Sockets;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// A UDP socket bound to the local end, for RTSP messages sent as datagrams.
    /// </summary>
    public class UDPSocket
    {
        private UdpClient client;

        public UDPSocket(IPEndPoint localEndpoint)
        {
            client = new UdpClient(localEndpoint);
        }

        public bool Send(byte[] data, IPEndPoint remoteEndpoint)
        {
            if (client == null || remoteEndpoint == null)
                return false;
            try
            {
                return client.Send(data, data.Length, remoteEndpoint) == data.Length;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Close()
        {
            client?.Close();
            client = null;
        }
    }
}
