/*
 * Creates an IPv4 UDP socket with broadcast enabled and a receive timeout, paired with a
 * destination endpoint parsed from an address string.
 */
using System.Net;
using System.Net.Sockets;

namespace IntegrationsCommunication.UDP
{
    public class UdpSocketFactory
    {
        private Socket _udpSocket;
        private IPEndPoint _ipEndPoint;

        public Socket UdpSocket { 
            get { return _udpSocket; }
            set { _udpSocket = value; }
            }
        public IPEndPoint IpEndPoint {
            get { return _ipEndPoint; }
            set { _ipEndPoint = value; }
            }

        /// <summary>
        /// timeout is in milliseconds, as Socket.ReceiveTimeout defines it; the socket is neither
        /// bound nor connected here.
        /// </summary>
        public UdpSocketFactory(string endPointAddress, int port, int timeout)
        {
            UdpSocket = UdpSocketFactor();
            UdpSocket.EnableBroadcast = true;
            UdpSocket.ReceiveTimeout = timeout;
            IpEndPoint = EndPointFactor(endPointAddress, port);
        }

        public static Socket UdpSocketFactor()
        {
            return new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        }
        public static IPEndPoint EndPointFactor(string ipendaddr, int port)
        {
            // IPAddress.Parse throws FormatException for text that is not a valid IP address.
            return new IPEndPoint(IPAddress.Parse(ipendaddr), port);
        }
    }
}
