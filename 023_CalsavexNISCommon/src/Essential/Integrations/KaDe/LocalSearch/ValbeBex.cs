/*
 * Finds controllers on the local network over UDP and checks them against configured ones.
 * KaDeControllerSearchEngine sends one search packet through the socket built by
 * KaDeLocalSearchBase, polls for up to askIndex rounds, parses each 26-byte reply and keeps four
 * IP controller types. ValbeBexElementComparer wraps each entry of such a collection in a bindable
 * ValbeBexIPControllerDetected, flagged when a configured ValbeBexControllerIP has the same IP.
 * The engine's counter, flags and result collection persist between calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Seldelor.Utilities.Bindable;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common.Essential.Integrations.KaDe.LocalSearch
{
    /// <summary>
    /// Holds a reference to the caller's collection, so entries added before Compare runs are
    /// included.
    /// </summary>
    public class ValbeBexElementComparer
    {
        ObservableCollection<KaDeControllerDetails> _valbeBexContsDetails;
        
        public ValbeBexElementComparer(ObservableCollection<KaDeControllerDetails> myControllersDetails)
        {
            _valbeBexContsDetails = myControllersDetails;
        }

        List<ValbeBexIPControllerDetected> _detectedControllers;
        /// <summary>
        /// Created lazily so Compare can always Add; assigning null makes the next read start a new
        /// empty list.
        /// </summary>
        public List<ValbeBexIPControllerDetected> DetectedControllers
        {
            get
            {
                if (_detectedControllers == null)
                {
                    _detectedControllers = new List<ValbeBexIPControllerDetected>();
                }

                return _detectedControllers;
            }
            set
            {
                _detectedControllers = value;
            }
        }

        /// <summary>
        /// Each found controller is marked as existing when its IP matches a configured
        /// ValbeBexControllerIP; DetectedControllers grows on every call and is never cleared
        /// here.
        /// </summary>
        internal void Compare()
        {
            bool isExistInConfig = false;

            foreach (var p in _valbeBexContsDetails)
            {
                var valbeBexContsList = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<ValbeBexControllerIP>();

                if (valbeBexContsList.Where(c => c.IP == p.IPAddress).ToList().Count > 0)
                {
                    isExistInConfig = true;
                }
                else
                {
                    isExistInConfig = false;
                }

                // The name is the MAC, formatted by BitAndBytes.GetHexString with "-", in
                // brackets, then the enum name; port 50000 is fixed, not read from the reply.
                DetectedControllers.Add(new ValbeBexIPControllerDetected(new ValbeBexControllerIP("[" + BitAndBytes.GetHexString(p.MACAddr, "-") + "] " + p.ContType.ToString(), p.IPAddress, 50000, p.Mask, p.Gateway, p.MACAddr, ValbeBexStaticTools.GetValbeBexControllerType(p.ContType)), isExistInConfig));
            }
        }
    }

    /// <summary>
    /// Bindable wrapper for one discovered controller; setters go through BindableBase.SetProperty
    /// with the property name, while the constructor fills backing fields directly.
    /// </summary>
    [Serializable]
    public class ValbeBexIPControllerDetected: BindableBase
    {
        private ValbeBexControllerIP _controllerIP;
        public ValbeBexControllerIP ControllerIP
        {
            get
            {
                return _controllerIP;
            }
            set
            {
                SetProperty(ref _controllerIP, value, "ControllerIP");
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                SetProperty(ref _isChecked, value, "IsChecked");
            }
        }

        private bool _isExist;
        public bool IsExistInConfig
        {
            get
            {
                return _isExist;
            }
            set
            {
                SetProperty(ref _isExist, value, "IsExistInConfig");
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                // Reads through ControllerIP, so ControllerIP must be set; after the parameterless
                // constructor it stays null until assigned.
                return ControllerIP.Name;
            }
            set
            {
                SetProperty(ref _name, value, "Name");
            }
        }

        public ValbeBexIPControllerDetected(ValbeBexControllerIP contIP, bool isexist = false)
        {
            _controllerIP = contIP;
            _isExist = isexist;
        }

        public ValbeBexIPControllerDetected()
        {

        }
    }


    /// <summary>
    /// Network settings of one controller, either parsed from a search reply or filled property by
    /// property and finished with SetStringAdressesFromArrays.
    /// </summary>
    [Serializable]
    public class KaDeControllerDetails
    {
        public StaticToolsProtocol.KaDeContTypePacket ContType { get; set; }
        public string IPAddress { get; set; }
        public string Gateway { get; set; }
        public string Mask { get; set; }
        public byte[] MACAddr { get; set; }
        public byte[] IPAddrArray { get; set; }
        public byte[] GatewayArray { get; set; }
        public byte[] MaskArray { get; set; }

        public KaDeControllerDetails() { }
        /// <summary>
        /// Layout: bytes 3–8 MAC, 9–12 IP, 13–16 gateway, 17–20 mask, 21 type, 24–25 the 0x45 0x0D
        /// trailer. Anything else leaves every property at its default; a null packet throws.
        /// </summary>
        public KaDeControllerDetails(byte[] packet)
        {
            if (packet.Length == 26 &&
                packet[24] == 0x45 &&
                packet[25] == 0x0D)
            {
                ContType = (StaticToolsProtocol.KaDeContTypePacket)(packet[21]);
                IPAddress = GetIPAddressToString(packet, 9, 12);
                Gateway = GetIPAddressToString(packet, 13, 16);
                Mask = GetIPAddressToString(packet, 17, 20);
                MACAddr = GetMACAddr(packet);

                IPAddrArray = GetIPAddrToArray(packet, 9, 12);
                GatewayArray = GetIPAddrToArray(packet, 13, 16);
                MaskArray = GetIPAddrToArray(packet, 17, 20);
            }
        }

        private string GetIPAddressToString(byte[] packet, int startIndex, int endIndex)
        {
            System.Text.StringBuilder strbldr = new System.Text.StringBuilder();
            for (int i = startIndex; i <= endIndex; i++)
            {
                if (i != endIndex)
                {
                    strbldr.Append(packet[i].ToString() + ".");
                }
                else
                {
                    strbldr.Append(packet[i].ToString());
                }
            }
            return strbldr.ToString();
        }

        /// <summary>
        /// Copies an inclusive range into a fixed 4-byte array, so the range must span at most four
        /// bytes or an IndexOutOfRangeException is thrown.
        /// </summary>
        private byte[] GetIPAddrToArray(byte[] packet, int startIndex, int endIndex)
        {
            byte[] bytepacket = new byte[4];
            int i2 = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                bytepacket[i2] = packet[i];
                i2++;
            }
            return bytepacket;
        }

        private byte[] GetMACAddr(byte[] packet)
        {
            int i2 = 0;
            byte[] bytepacket = new byte[6];
            for (int i = 3; i <= 8; i++)
            {
                if (i2 <= 6 && i2 >= 0)
                {
                    bytepacket[i2] = packet[i];
                    i2++;
                }
            }
            return bytepacket;
        }

        /// <summary>
        /// Rebuilds the dotted strings from the byte arrays; all three arrays must be non-null with
        /// at least four bytes.
        /// </summary>
        public void SetStringAdressesFromArrays()
        {
            IPAddress = GetIPAddressToString(IPAddrArray, 0, 3);
            Mask = GetIPAddressToString(MaskArray, 0, 3);
            Gateway = GetIPAddressToString(GatewayArray, 0, 3);
        }
    }

    public class KaDeControllerSearchEngine : KaDeLocalSearchBase
    {
        /// <summary>
        /// Round counter shared by Search and ChangeLANControllerIP and never reset here, so once
        /// it reaches askIndex a later Search on the same instance skips its receive loop.
        /// </summary>
        public int i = 0;
        /// <summary>
        /// Each round polls up to 10 ms and then sleeps 10 ms, so 100 rounds bound a wait at
        /// roughly one to two seconds.
        /// </summary>
        public int askIndex = 100;
        /// <summary>
        /// Cleared after a failed send to skip the receive loop; Search never sets it back to true,
        /// only ChangeLANControllerIP does.
        /// </summary>
        bool condition = true;

        /// <summary>
        /// Search adds to and returns this same collection, so results accumulate across searches
        /// on one instance.
        /// </summary>
        ObservableCollection<KaDeControllerDetails> _gotenControllers = new ObservableCollection<KaDeControllerDetails>();
        /// <summary>
        /// IPs of accepted controllers in arrival order; duplicate replies are not filtered here or
        /// in _gotenControllers.
        /// </summary>
        List<string> gotenIps = new List<string>();

        /// <summary>
        /// Static, so Search calls on all instances run one at a time.
        /// </summary>
        static object _sync = new object();
        public bool isStop = false;

        public KaDeControllerSearchEngine(string endIPAsString, int port, int  timeout)
           : base(endIPAsString, port, timeout)
        {
        }

        /// <summary>
        /// Runs SearchForControler on a background thread and marks isWorking; it does not call
        /// Search.
        /// </summary>
        public void Start()
        {
            StartSearchingThread();
        }

        internal ObservableCollection<KaDeControllerDetails> Search()
        {
            try
            {
                lock (_sync)
                {
                    // The send must report exactly 8 bytes; any other count closes the socket and
                    // skips listening.
                    int bytesSent = _udpSocketFactor.UdpSocket.SendTo(KaDeProtocol.GetSearchControllerPacket(), _udpSocketFactor.IpEndPoint);

                    if (bytesSent == -1 || bytesSent != 8)
                    {
                        condition = false;
                        _udpSocketFactor.UdpSocket.Close();
                    }
                    System.Net.EndPoint endPoint = _udpSocketFactor.IpEndPoint;
                    while (i < askIndex && condition)
                    {
                        // Poll takes microseconds, so 10000 waits up to 10 ms for a datagram.
                        if (_udpSocketFactor.UdpSocket.Poll(10000, System.Net.Sockets.SelectMode.SelectRead))
                        {
                            int received = _udpSocketFactor.UdpSocket.ReceiveFrom(recivedBytes, ref endPoint);

                            // The copy keeps bytes left from an earlier datagram; only full
                            // 26-byte replies, which overwrite every byte, are parsed.
                            recivedBytes = GetDataFromFrame(recivedBytes);
                            if (received == 26)
                            {
                                KaDeControllerDetails o = new KaDeControllerDetails(recivedBytes);
                                // Returns null for controller types outside the accepted four,
                                // which are then dropped.
                                o = GetNewControllerLAN(o);
                                if (o != null) { _gotenControllers.Add(o); };
                            }
                        }
                        System.Threading.Thread.Sleep(10);
                        i++;
                        isStop = false;
                    }

                    isStop = true;
                    _udpSocketFactor.UdpSocket.Close();
                    return _gotenControllers;
                }
            }
            catch
            {
                _udpSocketFactor.UdpSocket.Close();
                // Any exception yields null rather than the partial collection, so callers must
                // handle null.
                return null;
            }
        }

        /// <summary>
        /// Sends a caller-built packet that must go out as 28 bytes, then waits up to askIndex
        /// rounds for a 7-byte reply whose bytes 4–6 are 00 45 0D; true on that reply, false on
        /// timeout, short send or exception.
        /// </summary>
        public bool ChangeLANControllerIP(byte[] packet)
        {
            try
            {
                condition = true;
                int rounds = 0;
                int bytesSent = _udpSocketFactor.UdpSocket.SendTo(packet, _udpSocketFactor.IpEndPoint);

                if (bytesSent == -1 || bytesSent != 28)
                {
                    condition = false;
                    _udpSocketFactor.UdpSocket.Close();
                }
                System.Net.EndPoint endPoint = _udpSocketFactor.IpEndPoint;
                while (condition && rounds < askIndex)
                {
                    if (_udpSocketFactor.UdpSocket.Poll(10000, System.Net.Sockets.SelectMode.SelectRead))
                    {
                        int received = _udpSocketFactor.UdpSocket.ReceiveFrom(recivedBytes, ref endPoint);

                        recivedBytes = GetDataFromFrame(recivedBytes);
                        if (received == 7 && recivedBytes[6] == 0x0D && 
                            recivedBytes[5] == 0x45 && recivedBytes[4] == 0x00)
                        {
                            condition = false;
                            return true;
                        }
                    }
                    System.Threading.Thread.Sleep(10);
                    i++;
                    rounds++;
                    isStop = false;
                }

                isStop = true;
                _udpSocketFactor.UdpSocket.Close();
                return false;
            }
            catch
            {
                _udpSocketFactor.UdpSocket.Close();
                return false;
            }
        }

        public ObservableCollection<KaDeControllerDetails> GotenControllers
        {
            get;
            set;
        }

        /// <summary>
        /// Accepts KS2012IP, KS2024IP, KZ2000UIP and KZ2000MIP only, recording the IP; a type byte
        /// of 131 (KS1012IP) returns null.
        /// </summary>
        private KaDeControllerDetails GetNewControllerLAN(KaDeControllerDetails contDet)
        {
            if (contDet != null)
            {
                if (contDet.ContType == StaticToolsProtocol.KaDeContTypePacket.KS2012IP ||
                    contDet.ContType == StaticToolsProtocol.KaDeContTypePacket.KS2024IP ||
                    contDet.ContType == StaticToolsProtocol.KaDeContTypePacket.KZ2000UIP ||
                    contDet.ContType == StaticToolsProtocol.KaDeContTypePacket.KZ2000MIP)
                {
                    gotenIps.Add(contDet.IPAddress);
                    return contDet;
                }
            }
            
                return null;
            
        }

        internal override void StartSearchingThread()
        {
            base.StartSearchingThread();
        }
    }

    /// <summary>
    /// Owns the UDP socket wrapper, created in the constructor, and the receive buffer used by the
    /// derived search engine.
    /// </summary>
    public abstract class KaDeLocalSearchBase
    {
        internal IntegrationsCommunication.UDP.UdpSocketFactory _udpSocketFactor;
        public bool isWorking;
        public KaDeLocalSearchBase(string endIPAsString, int port, int timeout)
        { _udpSocketFactor = new IntegrationsCommunication.UDP.UdpSocketFactory(endIPAsString, port, timeout); }

        public byte[] recivedBytes = new byte[26];
        internal virtual void StartSearchingThread()
        {
            System.Threading.Thread thread = new System.Threading.Thread(SearchForControler)
            {
                Name = "KaDeSearchingThread",
                IsBackground = true,
            };
            thread.Start();
            this.isWorking = true;
        }
        internal virtual void SearchForControler() { }

        /// <summary>
        /// Returns a full copy of the frame; it does not trim to the number of bytes actually
        /// received.
        /// </summary>
        internal static byte[] GetDataFromFrame(byte[] frame)
        {
            byte[] data = new byte[frame.Length];
            for (int i = 0; i < frame.Length; i++)
            { data[i] = frame[i]; }
            return data;
        }
    }
}
