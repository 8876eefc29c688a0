/*
 * Finds devices by sending a UDP probe and collecting the replies. Start resets the base counters,
 * starts a background listener thread on ListenerPort, and then runs a task that waits briefly
 * before sending Message. The listener either binds a plain UDP socket or also joins the multicast
 * group at Address. Every non-empty datagram it receives goes to the subclass through
 * OnDataReceived. The probe is sent from each local IPv4 address, or only from
 * DeviceSearch.Ip_adapter when the static DeviceSearch.adapter is not -1. Stop closes the shared
 * socket to unblock Receive, then joins or aborts the thread; isRunning, thread and sockListner
 * are the state the thread, the send task and Start/Stop share.
 */
using Seldelor.Utilities.Date;
using Quasaren.Common.Enums;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Quasaren.Common.Base.Devices
{
    /// <summary>
    /// Object interface detecting devices in the network using protocol UDP.
    /// </summary>
    public abstract class DeviceSearchUDP2 : DeviceSearch
    {
        /// <summary>
        /// Function is called for processing of incoming data.
        /// </summary>
        /// <param name="data">Incoming data</param>
        protected abstract void OnDataReceived(byte[] data);


        /// <summary>
        /// Port the probe is sent to; replies are received on listenerPort (default 6667), which is
        /// a separate port.
        /// </summary>
        private int udpPort = 6666;
        /// <summary>
        /// Destination of the probe unless searchAddress is non-empty; in multicast mode it is also
        /// the group the listener joins.
        /// </summary>
        private string address = "255.255.255.255";
        /// <summary>
        /// Set true by StartThread and false by StopTheard; both the listener loop and the send
        /// task's wait loop read it.
        /// </summary>
        private bool isRunning = false;

        private byte[] message;
        /// <summary>
        /// Milliseconds StopTheard waits for the listener thread to finish in multicast mode before
        /// aborting it (default 15000).
        /// </summary>
        private int abort;
        /// <summary>
        /// Delay in milliseconds before the probe is sent when longSearch is set; otherwise the
        /// delay is 100 ms.
        /// </summary>
        private int sleep;
        private int adapter = -1;
        private int listenerPort = 6667;

        private Thread thread = null;
        private UdpClient sockListner = null;
        private bool multicast = false;
        private bool longSearch = false;
        /// <summary>
        /// When non-empty, this address replaces Address as the probe's destination; the port is
        /// still udpPort.
        /// </summary>
        private string searchAddress = "";

        /// <summary>
        /// Create an object search for devices on the network.
        /// </summary>
        /// <param name="address">Address that sends UDP packets when it is detected (? Multicast)</param>
        /// <param name="port">Port that sends UDP</param>
        /// <param name="msgToInit">Start message for detection devices</param>
        public DeviceSearchUDP2(string address, int port, byte[] msgToInit, bool _multicast = false, bool _longSearch = false, int _abort = 15000, int _sleep = 15000, string _searchAddress = "")
        {
            this.address = address;
            this.udpPort = port;
            this.message = msgToInit;
            multicast = _multicast;
            longSearch = _longSearch;

            abort = _abort;
            sleep = _sleep;
            searchAddress = _searchAddress;
        }

        /// <summary>
        /// Get or set lister port.
        /// </summary>
        public int ListenerPort
        {
            get { return listenerPort; }
            set { listenerPort = value; }
        }

        /// <summary>
        /// Дает или задает Udp порт передачи.
        /// </summary>
        public int UdpPort
        {
            get { return this.udpPort; }
            set { this.udpPort = value; }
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
        protected virtual void ListnerUdp()
        {
            // Receive overwrites this endpoint with the sender of each datagram, so its initial
            // value only seeds the ref argument.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(Address), ListenerPort);

            // Обычный UDP
            if (!multicast)
            {
                try
                {
                    // Binds ListenerPort on all local addresses. Receive blocks until data
                    // arrives; once StopTheard closes the socket, Receive throws and the empty
                    // catch ends the thread.
                    sockListner = new UdpClient(ListenerPort);
                    // Входит в бесконечный цикл ожидания приема поedpPort
                    while (isRunning)
                    {
                        // Приходящие данные MsgReceived, сокетом EP DownIP
                        byte[] msg = sockListner.Receive(ref endPoint);
                        if (msg != null && msg.Length != 0)
                        {
                            // Runs on the listener thread, so the next Receive waits until the
                            // subclass handler returns.
                            OnDataReceived(msg);
                        }
                    }
                }
                catch (Exception) { }
            }
            // Multicast
            else
            {
                try
                {
                    sockListner = new UdpClient(listenerPort);
                    IPAddress localAddr = IPAddress.Parse(Address);

                    // With the default adapter of -1, the group is joined once on each Ethernet or
                    // Wi-Fi interface; otherwise it is joined only on Ip_adapter.
                    if (DeviceSearch.adapter == -1)
                    {
                        var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                        foreach (var iface in interfaces)
                        {
                            try
                            {
                                // Other interface types, such as loopback or tunnels, are skipped.
                                // A failure on one interface is written to the console, and the
                                // loop moves to the next interface.
                                if ((iface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                            || iface.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                                {
                                    foreach (var ip in iface.GetIPProperties().UnicastAddresses)
                                    {
                                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                        {
                                            System.Console.WriteLine(iface.Name + " " + iface.Description + iface.OperationalStatus.ToString());
                                            sockListner.Ttl = 5;

                                            sockListner.JoinMulticastGroup(localAddr, ip.Address);
                                            // Stops after the first IPv4 address, so each
                                            // interface joins the group at most once.
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine(ex.ToString());
                            }
                        }
                    }
                    else
                    {
                        sockListner.Ttl = 5;

                        sockListner.JoinMulticastGroup(localAddr, IPAddress.Parse(DeviceSearch.Ip_adapter));
                    }

                    // Входит в бесконечный цикл ожидания приема по edpPort
                    while (isRunning)
                    {
                        byte[] msg = sockListner.Receive(ref endPoint);
                        if (msg != null && msg.Length != 0)
                        {
                            OnDataReceived(msg);
                        }
                    }
                }
                catch (Exception) { }
            }
            // StopTheard normally closes the socket and sets the field to null first; in that case
            // this check finds null.
            if (sockListner != null)
                sockListner.Close();
        }

        /// <summary>
        /// Начинает поиск устройств.
        /// </summary>
        /// <returns></returns>
        private bool StartThread()
        {
            // Start always calls StopTheard first, which clears thread, so every Start gets a
            // fresh listener thread.
            if (thread == null)
            {
                thread = new Thread(ListnerUdp);
                // A background thread does not keep the process alive if Stop is never called.
                thread.IsBackground = true;
                // Set before the thread starts so that the while loop in ListnerUdp does not exit
                // immediately.
                isRunning = true;
                thread.Start();
            }
            return isRunning;
        }

        /// <summary>
        /// Останавливает поиск устройств.
        /// </summary>
        private void StopTheard()
        {
            isRunning = false;

            if (thread != null)
            {
                try
                {
                    // Closing the socket before Join unblocks a pending Receive; without it, Join
                    // would usually wait the full timeout.
                    if (sockListner != null)
                        sockListner.Close();

                    sockListner = null;

                    // Multicast waits abort ms (default 15 s), unicast waits 1 s, and then the
                    // thread is aborted. On runtimes that do not support Thread.Abort, the
                    // exception it throws is swallowed by the empty catch.
                    if (multicast)
                    {
                        if (!thread.Join(abort))
                            thread.Abort();
                    }
                    else
                    {
                        if (!thread.Join(1000))
                            thread.Abort();
                    }
                }
                catch { }
                thread = null;
            }
        }

        /// <summary>
        /// Start device searching.
        /// </summary>
        /// <returns>Searching started - <b>true</b>. Otherwise - <b>false</b>.</returns>
        public override bool Start()
        {
            // Serializes Start and Stop on this instance; the send task below runs outside the
            // lock.
            lock (this)
            {
                // With no probe message, nothing is started and false is returned.
                if (message == null)
                    return false;

                // Resets the found and scanned counters and the update time that IsReady uses to
                // decide when the search is complete.
                base.Start();

                StopTheard();
                StartThread();

                // Start returns at once, and the send happens on a pool thread. With longSearch
                // false, the 100 ms pause gives the listener time to bind before replies can come
                // back; with longSearch true and the default sleep, the pause is 15 s. Stop ends
                // the wait early, but the probe is still sent.
                System.Threading.Tasks.Task.Run(() =>
                {
                    DateTime eaa = DateTime.Now;
                    int sleepTimeout = longSearch ? sleep : 100;
                    // Polls every 10 ms until either isRunning turns false or IsTimeout reports
                    // that sleepTimeout has passed since eaa.
                    while (isRunning && !DateTimeExtension.IsTimeout(eaa, sleepTimeout))
                        Thread.Sleep(10);

                    SendMessage(message);
                });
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
            IPEndPoint endPoint;
            if (searchAddress == "") endPoint = new IPEndPoint(IPAddress.Parse(Address), udpPort);
            else endPoint = new IPEndPoint(IPAddress.Parse(searchAddress), udpPort);

            // Lists the host's addresses; only the IPv4 ones are used below.
            System.Net.IPAddress[] ar = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;


            // Each send binds a new UdpClient to one local IPv4 address with port 0, so the OS
            // picks the source port. A failure on one address is swallowed, and the loop moves to
            // the next.
            if (DeviceSearch.adapter == -1)
            {
                for (int i = 0; i < ar.Length; i++)
                {
                    if (ar[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {


                        var ip = new IPAddress(ar[i].GetAddressBytes());
                        var localEp = new IPEndPoint(ip, 0);

                        UdpClient udp = null;
                        try
                        {
                            udp = new UdpClient(localEp);
                            IPEndPoint endPoint2;
                            if (searchAddress == "") endPoint2 = new IPEndPoint(IPAddress.Parse(Address), udpPort);
                            else endPoint2 = new IPEndPoint(IPAddress.Parse(searchAddress), udpPort);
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

                        // A 300 ms pause after each IPv4 address; with three addresses, the loop
                        // takes about 900 ms.
                        Thread.Sleep(300);
                    }
                }
            }
            else
            {
                // Only the chosen adapter sends. Ip_adapter is parsed outside the try block, so an
                // invalid value throws to the caller.
                var ip = IPAddress.Parse(DeviceSearch.Ip_adapter);
                var localEp = new IPEndPoint(ip, 0);

                UdpClient udp = null;
                try
                {
                    udp = new UdpClient(localEp);

                    IPEndPoint endPoint2;
                    if (searchAddress == "") endPoint2 = new IPEndPoint(IPAddress.Parse(Address), udpPort);
                    else endPoint2 = new IPEndPoint(IPAddress.Parse(searchAddress), udpPort);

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
        /// Sends from every local IPv4 address whatever DeviceSearch.adapter is set to, and with no
        /// pause between addresses.
        /// </summary>
        protected virtual void SendMessage(byte[] msg, int param)
        {
            IPEndPoint endPoint;
            if (searchAddress == "") endPoint = new IPEndPoint(IPAddress.Parse(Address), udpPort);
            else endPoint = new IPEndPoint(IPAddress.Parse(searchAddress), udpPort);

            System.Net.IPAddress[] ar = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;


            for (int i = 0; i < ar.Length; i++)
            {
                if (ar[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {


                    var ip = new IPAddress(ar[i].GetAddressBytes());
                    var localEp = new IPEndPoint(ip, 0);

                    UdpClient udp = null;
                    try
                    {
                        udp = new UdpClient(localEp);
                        IPEndPoint endPoint2;
                        if (searchAddress == "") endPoint2 = new IPEndPoint(IPAddress.Parse(Address), udpPort);
                        else endPoint2 = new IPEndPoint(IPAddress.Parse(searchAddress), udpPort);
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

        /// <summary>
        /// The parameters shadow the Address and udpPort members, so the destination is fully set
        /// by the caller, and searchAddress plays no part. The message is sent once from each local
        /// IPv4 address.
        /// </summary>
        public void SendToNetwork(string Address, int udpPort, byte[] msg)
        {
            IPEndPoint endPoint2;
            endPoint2 = new IPEndPoint(IPAddress.Parse(Address), udpPort);

            System.Net.IPAddress[] ar = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;


            for (int i = 0; i < ar.Length; i++)
            {
                if (ar[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    var ip = new IPAddress(ar[i].GetAddressBytes());
                    var localEp = new IPEndPoint(ip, 0);

                    UdpClient udp = null;
                    try
                    {
                        udp = new UdpClient(localEp);
                        IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(Address), udpPort);
                        udp.Send(msg, msg.Length, endPoint);
                    }
                    catch (Exception)
                    {
                        // NOP
                    }
                    if (udp != null)
                        udp.Close();
                }
            }
        }

        /// <summary>
        /// Refresh device searching.
        /// </summary>
        public override void Refresh()
        {
            // Stops the listener, then starts it again, which resets the counters and sends the
            // probe once more.
            Stop();
            Start();
        }

        protected override void Dispose(bool disposing)
        {
            // Calls StopTheard directly instead of Stop, so this runs without taking the lock.
            StopTheard();
            base.Dispose(disposing);
        }
    }
}
