/*
 * Talks to a Galaxy panel over TCP on two paths. SetConnection opens an outgoing control
 * connection to IpAddress on a fixed port. If the listener is not already running, it also starts
 * a thread that accepts inbound connections on PortNumber. Inbound connections are kept only when
 * they come from an address of IpAddress, and each one is read on its own thread, which pairs an
 * event with its long description, raises TriggerGalaxyEvent and sends acknowledgements. Requests
 * go through SendAndReadByMainChannel, which holds forLock around each write and its read and
 * keeps a reply only when the protocol matches it to the request.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Utilities;

namespace Calsavex.NIS.Common.Essential.Integrations.Galaxy.Communication
{
    public class GalaxyEthernetModule : GalaxyModuleBase
    {
        /// <summary>
        /// Outgoing control connection created by SetConnection; its stream is kept in
        /// networkStreamToControl.
        /// </summary>
        [NonSerialized]
        private TcpClient tcpClient;
        /// <summary>
        /// Held across each write and the read that follows it on the control stream, so concurrent
        /// callers cannot interleave requests and take each other's replies.
        /// </summary>
        private object forLock = new Object();
        /// <summary>
        /// Selects which messages log writes; a service setting also admits detailed messages.
        /// </summary>
        private GalaxyLogType errorLogType;
        [NonSerialized]
        private NetworkStream networkStreamToControl;
        [NonSerialized]
        private TcpListener tcpListener;
        /// <summary>
        /// Timeout in milliseconds for inbound event streams; 0 makes the TimeOutEvent property use
        /// 60000 instead.
        /// </summary>
        public int _TimeOutEvent;
        /// <summary>
        /// Login packet last built by checkConnection, kept so that WriteByEthm can leave it out of
        /// the logs.
        /// </summary>
        private byte[] passwordPacket;
        public GalaxyEthernetModule(string ipAddress, int portNumber, int _timeOutEvent)
        {
            IpAddress = ipAddress;
            PortNumber = portNumber;
            _TimeOutEvent = _timeOutEvent;
        }
        public string IpAddress { get; set; }

        /// <summary>
        /// Set by the listener thread when it starts and cleared when that thread exits through its
        /// catch. SetConnection checks it so a second listener thread is not started, and
        /// PermanentlyDisconnect checks it before stopping the listener.
        /// </summary>
        private bool isListingAlive { get; set; }


        public override void SetConnection()
        {
            if (!isListingAlive)
            {
                var ListenEventThread = new Thread(ListenForEvents);
                ListenEventThread.Start();
            }

            try
            {
                // The control connection always uses port 10005; PortNumber is used only by the
                // inbound listener.
                tcpClient = new TcpClient(IpAddress, 10005);
                networkStreamToControl = tcpClient.GetStream();
                // Reads on the control stream give up after 5 seconds, and ReadResponseByEthm then
                // catches the timeout and calls Disconnect.
                networkStreamToControl.ReadTimeout = 5000;
            }
            catch (Exception e)
            {
                // A failed connect is only logged, and networkStreamToControl keeps its previous
                // value (null on the first call); WriteByEthm's null-conditional write then sends
                // nothing.
                LogsTools.AddLogToFile("set connection " + e.ToString());
            }
        }

        /// <summary>
        /// Example: _TimeOutEvent 0 gives 60000 ms, and 30000 gives 30000 ms.
        /// </summary>
        private int TimeOutEvent
        {
            get
            {
                if (_TimeOutEvent == 0)
                    return 60000;

                return _TimeOutEvent;
            }

            set
            {
                _TimeOutEvent = value;
            }
        }

        public int PortNumber { get; set; } 
        /// <summary>
        /// Runs on its own thread and accepts inbound connections until isListingAlive goes false.
        /// AcceptTcpClient blocks, so stopping the listener from another method makes it throw, and
        /// the catch then ends the loop and clears the flag.
        /// </summary>
        public void ListenForEvents()
        {
            isListingAlive = true;

            try
            {
                // An existing listener is reused; CloseConnection and PermanentlyDisconnect set it
                // to null so that the next run creates a new one.
                if(tcpListener == null)
                    tcpListener = new TcpListener(IPAddress.Any, PortNumber);
                
                    tcpListener.Start();

                
                while (isListingAlive)
                {
                    
                    TcpClient acceptedTcpClient = tcpListener.AcceptTcpClient();

                    if (!isFromPanel(acceptedTcpClient))
                    {
                        acceptedTcpClient.Close();
                        continue;
                    }
                 
                    var netStream = acceptedTcpClient.GetStream();
                    netStream.ReadTimeout = TimeOutEvent;
                    netStream.WriteTimeout = TimeOutEvent;
                    // Each accepted connection is read on its own thread, and the finally closes
                    // the client whether reading ends normally or by an exception.
                    var t = new Thread(() => { try { readEventSeperate(netStream); } finally { acceptedTcpClient.Close(); } });
                    t.Start();
                }    
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                isListingAlive = false;
            }
        }


        /// <summary>
        /// Accepts a connection only when its remote address equals an address of IpAddress.
        /// IpAddress is parsed as a literal or else resolved through DNS. IPv4-mapped IPv6
        /// addresses on both sides are reduced to IPv4 before comparing, so a client seen through a
        /// dual-stack socket still matches an IPv4 IpAddress.
        /// </summary>
        private bool isFromPanel(TcpClient client)
        {
            var remote = client.Client?.RemoteEndPoint as IPEndPoint;
            if (remote == null)
                return false;

            var remoteAddress = remote.Address.IsIPv4MappedToIPv6 ? remote.Address.MapToIPv4() : remote.Address;
            IPAddress[] panelAddresses;
            try
            {
                IPAddress parsed;
                panelAddresses = IPAddress.TryParse(IpAddress, out parsed) ? new[] { parsed } : Dns.GetHostAddresses(IpAddress);
            }
            catch (Exception)
            {
                // A failed lookup rejects only this connection; it does not end the listener loop.
                return false;
            }

            return panelAddresses.Any(a => (a.IsIPv4MappedToIPv6 ? a.MapToIPv4() : a).Equals(remoteAddress));
        }

        /// <summary>
        /// Returns the bytes from one Read of up to 1024 bytes. It returns null when the peer has
        /// closed (0 bytes read) or the read threw, which includes a timeout. A packet that is
        /// split across reads comes back in pieces.
        /// </summary>
        public byte[] ReadResponse(NetworkStream networkStream)
        {
            try
            {
                var buffer = new Byte[1024];
                int response = networkStream.Read(buffer, 0, buffer.Length);

                if (response > 0)
                {
                    var data = new byte[response];
                    Array.Copy(buffer, 0, data, 0, response);
                    return data;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Reads until ReadResponse returns null. An event message is held in latestEvent, and the
        /// next long description raises the event paired with it. If a description arrives before
        /// any event, the raised Data is null.
        /// </summary>
        private void readEventSeperate(NetworkStream networkStream)
        {
            byte[] latestEvent = null;
            byte[] latestEventDescription = null;
            bool readData = true;
            while (readData)
            {
                var recResultData = ReadResponse(networkStream);
                if (recResultData != null)
                {
                    Console.WriteLine("Separate Event: " + GalaxyTool.ConvertByteArrayToString(recResultData) + " string: " + System.Text.Encoding.UTF8.GetString(recResultData));


                    if (GalaxyProtocol.checkIfDataIsEventMsg(recResultData))
                        latestEvent = recResultData;
                    else if (GalaxyProtocol.checkIfDataIsLongEventDescription(recResultData))
                    {
                        latestEventDescription = recResultData;
                        TriggerGalaxyEvent(new GalaxyEventData() { Data = latestEvent, Description = latestEventDescription });
                    }

                    // This ack check runs separately from the event checks above, so an event
                    // packet can be both stored and acknowledged. The ack goes back on the same
                    // inbound stream.
                    if (GalaxyProtocol.checkIfDataNeedToSendAck(recResultData) || GalaxyProtocol.checkIfDataIsControlCommunicationEvent(recResultData))
                    {
                        byte[] ack = GalaxyProtocol.sendPositiveAck();
                        writeByListenNetwork(networkStream, ack);
                    }
                }
                else
                {
                    readData = false;
                }

                Thread.Sleep(1);
            }

        }
        /// <summary>
        /// Write errors are swallowed so that a broken inbound connection does not end the reading
        /// thread; the read loop then stops on its next failed read.
        /// </summary>
        public bool writeByListenNetwork(NetworkStream networkStream, byte[] data)
        {
            bool result = false;
            try
            {
                networkStream.Write(data, 0, data.Length);
            }
            catch (Exception)
            {
            }


            return result;
        }

        /// <summary>
        /// The write and the read happen under forLock, so this call reads the reply to its own
        /// request. The reply is returned only when checkIfDataIsResponseOnLastMsg matches it to
        /// the request; otherwise null is returned.
        /// </summary>
        public override byte[] SendAndReadByMainChannel(byte[] request, int sequenceDelay = 0)
        {
            byte[] rec;
            lock (forLock)
            {

                WriteByEthm(request);
                rec = ReadResponseByEthm();
            }

            if (GalaxyProtocol.checkIfDataIsResponseOnLastMsg(request, rec))
                return rec;

            return null;
        }
       
        /// <summary>
        /// Logs the packet unless it is the login packet, then writes it to the control stream.
        /// Nothing is sent while the stream is null, and write exceptions are swallowed.
        /// </summary>
        private void WriteByEthm(byte[] data)
        {
            try
            {
                if (!isPasswordPacket(data))
                {
                    log("Packet sent: " + System.Text.Encoding.UTF8.GetString(data, 0, data.Length), GalaxyLogType.detailed);
                    Console.WriteLine("Send: " + GalaxyTool.ConvertByteArrayToString(data) + " string: " + System.Text.Encoding.UTF8.GetString(data));
                }
                networkStreamToControl?.Write(data, 0, data.Length);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Compares the packet byte by byte with the stored login packet; it is false until
        /// checkConnection has run.
        /// </summary>
        private bool isPasswordPacket(byte[] data)
        {
            return data != null && passwordPacket != null && data.SequenceEqual(passwordPacket);
        }
        
        
        /// <summary>
        /// Writes when the level equals errorLogType, or when errorLogType is service and the
        /// message is detailed. A service setting therefore logs both levels, and a detailed
        /// setting logs only detailed messages.
        /// </summary>
        private void log(string message, GalaxyLogType logType)
        {
            if (errorLogType == logType||(errorLogType==GalaxyLogType.service && logType==GalaxyLogType.detailed))
            {
                LogsTools.AddLogToFile(message);
                Console.WriteLine(DateTime.Now.ToLongTimeString() + " " + message);
            }
        }

        /// <summary>
        /// Performs one Read of up to 1024 bytes. Any exception, including the 5-second read
        /// timeout, invokes the Disconnect callback and returns null. A peer close (0 bytes)
        /// returns null without calling Disconnect.
        /// </summary>
        private byte[] ReadResponseByEthm()
        {
            try
            {
                var buffer = new Byte[1024];
                int response = networkStreamToControl.Read(buffer, 0, buffer.Length);

                if (response > 0)
                {
                    var data = new byte[response];
                    Array.Copy(buffer, 0, data, 0, response);
                    Console.WriteLine("Result: " + GalaxyTool.ConvertByteArrayToString(data) + " string: " + System.Text.Encoding.UTF8.GetString(data));
                    return data;
                }
            }
            catch (Exception)
            {
                Disconnect();
            }

            return null;
        }

        /// <summary>
        /// Stops the listener only while the listener thread is flagged alive; the blocked
        /// AcceptTcpClient then throws, which ends that thread. The control stream is closed, but
        /// the field keeps the closed instance.
        /// </summary>
        public override void PermanentlyDisconnect()
        {
            if (isListingAlive && tcpListener != null)
            {
                tcpListener.Stop();
                tcpListener = null;
            }
            if (networkStreamToControl != null)
            {
                networkStreamToControl.Close();
                networkStreamToControl.Dispose();
            }
        }
        
        /// <summary>
        /// Unlike PermanentlyDisconnect, this stops any existing listener whatever the state of
        /// isListingAlive.
        /// </summary>
        public override void CloseConnection()
        {
            if (networkStreamToControl != null)
            {
                networkStreamToControl.Close();
                networkStreamToControl.Dispose();
            }
            if (tcpListener != null)
            {
                tcpListener.Stop();
                tcpListener = null;
            }

        }

        /// <summary>
        /// Sends the login packet built from Password and returns 1 when checkIfResponseIsOk
        /// accepts the reply and its second byte is 0x40; otherwise it returns 0. The packet is
        /// stored before it is sent so that WriteByEthm keeps it out of the logs.
        /// </summary>
        public override short checkConnection(string Password)
        {
            short res = 0;
            var sendCode = GalaxyProtocol.sendCode(Password);
            passwordPacket = sendCode;
            byte[] tcpResult;
            lock (forLock)
            {
                WriteByEthm(sendCode);
                tcpResult = ReadResponseByEthm();
            }
            if (GalaxyProtocol.checkIfResponseIsOk(tcpResult) && tcpResult.Length > 1 && tcpResult[1] == 0x40)
                res = 1;

            return res;
        }

        /// <summary>
        /// Sends the two requests one after the other, each under its own lock, so another caller
        /// can send between them. Example: if the first gets no matching reply, Item1 is null while
        /// Item2 can still hold data.
        /// </summary>
        public override Tuple<byte[], byte[]> SendAndReadByMainChannel(byte[] request1, byte[] request2, int sequenceDelay)
        {
            byte[] rec1 = SendAndReadByMainChannel(request1);
            byte[] rec2 = SendAndReadByMainChannel(request2);
            return new Tuple<byte[], byte[]>(rec1, rec2);
        }
    }
}
