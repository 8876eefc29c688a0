using Quasaren.Common.Enums;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Quasaren.Common.Base.Devices
{
    /// <summary>
    /// Object interface detecting devices in the network using protocol UDP.
    /// </summary>
    public abstract class DeviceSearchUDP : DeviceSearch
    {
        /// <summary>
        /// Function is called for processing of incoming data.
        /// </summary>
        /// <param name="data">Incoming data</param>
        protected abstract void OnDataReceived(byte[] data);

        /// <summary>
        /// Listen and send ports are separate fields. The three-argument constructor sets both to
        /// the same value.
        /// </summary>
        private int udpPortListen = 4022;
        private int udpPortSend = 4022;
        private string address = "255.255.255.255";
        private bool isRunning = false;

        private byte[] message;

        private Thread thread = null;
        private UdpClient sockListner = null;

        /// <summary>
        /// Create an object search for devices on the network.
        /// </summary>
        /// <param name="address">Address that sends UDP packets when it is detected (? Multicast)</param>
        /// <param name="portListen">Port that receiving UDP</param>
        /// <param name="portSendTo">Port that sends UDP</param>
        /// <param name="msgToInit">Start message for detection devices</param>
        public DeviceSearchUDP(string address, int portListen, int portSendTo, byte[] msgToInit)
        {
            // address is the destination of the discovery message. It must be an IP literal, since
            // SendMessage and ListnerUdp both parse it.
            this.address = address;
            this.udpPortListen = portListen;
            this.udpPortSend = portSendTo;
            this.message = msgToInit;
        }

        /// <summary>
        /// Create an object search for devices on the network.
        /// </summary>
        /// <param name="address">Address that sends UDP packets when it is detected (? Multicast)</param>
        /// <param name="port">Port </param>
        /// <param name="msgToInit">Start message for detection devices</param>
        public DeviceSearchUDP(string address, int port, byte[] msgToInit)
            : this(address, port, port, msgToInit)
        {
        }

        /// <summary>
        /// Дает или задает Udp порт приема.
        /// </summary>
        public int UdpPort
        {
            // UdpPort is the listening port; UdpPortSend is the destination port.
            get { return this.udpPortListen; }
            set { this.udpPortListen = value; }
        }

        /// <summary>
        /// Дает или задает Udp порт передачи.
        /// </summary>
        public int UdpPortSend
        {
            get { return this.udpPortSend; }
            set { this.udpPortSend = value; }
        }

        /// <summary>
        /// Дает или задает адресс для приема.
        /// </summary>
        public string Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        /// <summary>
        /// Дает или задает сообщение для инициализации.
        /// </summary>
        public byte[] Message
        {
            get { return message; }
            set { this.message = value; }
        }

        /// <summary>
        /// Listen UDP data.
        /// </summary>
        private void ListnerUdp()
        {
            // The flag is set here on the listener thread, not by Start.
            isRunning = true;
            // Only a ref target for Receive, which overwrites it with each sender's endpoint.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(Address), udpPortListen);
            try
            {
                // Binds the listen port on all local addresses. Receive blocks, so the loop ends
                // on the next datagram after isRunning turns false, or when Stop closes this
                // client and Receive throws into the empty catch.
                sockListner = new UdpClient(udpPortListen);
                // Входит в бесконечный цикл ожидания приема по edpPort
                while (isRunning) 
                {
                    // Приходящие данные MsgReceived, сокетом EP DownIP
                    byte[] msg = sockListner.Receive(ref endPoint);
                    if (msg != null && msg.Length != 0)
                    {
                        OnDataReceived(msg);
                    }
                    else Thread.Sleep(10);
                }
            }
            catch (Exception)
            {

            }
            if (sockListner != null)
                sockListner.Close();
        }

        /// <summary>
        /// Останавливает поиск устройств.
        /// </summary>
        private void StopTheard()
        {
            // Waits only 100 ms for the thread, then aborts it. Stop closes the socket afterwards.
            isRunning = false;

            if (thread != null)
            {
                try
                {
                    if (!thread.Join(100))
                        thread.Abort();
                }
                catch { }
            }
            // Cleared even when there was no thread, so Start always creates a new one.
            thread = null;
        }

        /// <summary>
        /// Start device searching.
        /// </summary>
        /// <returns>Searching started - <b>true</b>. Otherwise - <b>false</b>.</returns>
        public override bool Start()
        {
            lock (this)
            {
                if (message == null)
                    return false;

                base.Start();

                StopTheard();

                thread = new Thread(ListnerUdp);
                try
                {
                    thread.Start();
                    // Gives the new thread 100 ms to bind the listen port before the message goes
                    // out, so early replies are not missed.
                    Thread.Sleep(100);
                    SendMessage(message);
                }
                catch (Exception)
                {
                    // Reached when the thread cannot start or SendMessage throws outside its own
                    // catches, such as on the DNS lookup or an unparsable Ip_adapter.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stop device searching.
        /// </summary>
        public override void Stop()
        {
            lock (this)
            {
                StopTheard();
                if (sockListner != null)
                    sockListner.Close();
                sockListner = null;
            }
        }

        /// <summary>
        /// Function sends data via UDP to local network.
        /// </summary>
        /// <param name="msg">Data to send</param>
        protected virtual void SendMessage(byte[] msg)
        {
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(Address), UdpPortSend);

            System.Net.IPAddress[] ar = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;


            // With no adapter chosen, one copy goes out from each local IPv4 address with no pause
            // between them. Source port 0 lets the OS pick the port.
            if (DeviceSearch.adapter == -1)
            {
                for (int i = 0; i < ar.Length; i++)
                {
                    if (ar[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {

                        var ip = new IPAddress(ar[i].GetAddressBytes());
                        var localEp = new IPEndPoint(ip, 0);

                        UdpClient udp = null;
                        // A failure on one address is swallowed so the remaining addresses still
                        // get the message. The client is closed either way.
                        try
                        {
                            udp = new UdpClient(localEp);
                            IPEndPoint endPoint2 = new IPEndPoint(IPAddress.Parse(Address), UdpPortSend);
                            udp.Send(msg, msg.Length, endPoint2);
                        }
                        catch (Exception)
                        {
                            // NOP
                        }
                        if (udp != null)
                        {
                            udp.Close();
                        }
                    }
                }
            }
            else
            {
                // Parse is outside the try, so an invalid Ip_adapter reaches Start, which then
                // returns false.
                var ip = IPAddress.Parse(DeviceSearch.Ip_adapter);
                var localEp = new IPEndPoint(ip, 0);

                UdpClient udp = null;
                try
                {
                    udp = new UdpClient(localEp);

                    IPEndPoint endPoint2 = new IPEndPoint(IPAddress.Parse(Address), UdpPortSend);

                    udp.Send(msg, msg.Length, endPoint2);
                }
                catch (Exception)
                {
                    // NOP
                }
                if (udp != null)
                {
                    udp.Close();
                }
            }
        }

        /// <summary>
        /// Refresh device searching.
        /// </summary>
        public override void Refresh()
        {
            // Start also calls StopTheard; Stop here additionally closes and clears the client
            // first.
            Stop();
            Start();
        }

        protected override void Dispose(bool disposing)
        {
            // Because Dispose(bool) is virtual, this also runs from the finalizer.
            Stop();
            base.Dispose(disposing);
        }
    }
}
