/*
 * Keeps one TCP connection, optionally wrapped in TLS, to a NetAPI endpoint and turns its byte
 * stream into frame objects. ConnectTo opens the socket, loads the client certificate when TLS is
 * on, and then starts three parts in order: a MessagesWorker, the receive thread and the loopback
 * thread. The receive thread reads raw frames, has Builder parse them and hands them to the
 * worker, whose MessageReceived callback finishes the connect handshake, records device lists,
 * queues actualise frames in ActualiseFrames and forwards other frames to subscribers. Outgoing
 * frames pass through AddMessageToSend and Send. GetDescription sends a request and then polls
 * ActualiseFrames for the matching reply. Disconnect sets isClosing, which is the flag both thread
 * loops check.
 */
using Bellarel.Comunication.TCPFrame;
using Bellarel.Common;
using Bellarel.Interfaces;
using Bellarel.Utilities;
using Bellarel.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Bellarel.Comunication.Encryption;
using System.Security.Policy;

namespace Bellarel.Comunication
{
    /// <summary>
    /// Basic class to operate Bellarel NetAPI
    /// </summary>
    public class BellarelTcpBase
    {
        /// <summary>
        /// connection to bellarel 
        /// </summary>
        public BellarelConnectionParams Params { get; set; }
        
        /// <summary>
        /// is connection to bellarel secured with TLS
        /// </summary>
        public bool UseSSL { get { if (Params == null) return false; else return Params.UseTls; } }
        protected IBellarelLogger Logger { get; set; }
        protected X509Certificate2 SelectedCertificate { get; private set; }
        /// <summary>
        /// Holds the most recent DeviceTypeFrame seen by MessagesWorker_MessageReceived; it is
        /// replaced on every such frame.
        /// </summary>
        protected DeviceTypeFrame ActualisationDeviceTypeFrame;
        /// <summary>
        /// A new worker is created on each successful ConnectTo, so handlers attached to an earlier
        /// instance do not carry over.
        /// </summary>
        protected BellarelCollectionResponseWorkerBase MessagesWorker { get; private set; }
        /// <summary>
        /// Parses incoming bytes in ReceiveData and builds outgoing frames, and it is handed the
        /// shared AvailableDevices collection after each device type frame.
        /// </summary>
        internal FrameBuilder Builder;

        /// <summary>
        /// Define if is a first connection
        /// </summary>
        private bool firstConnection;

        /// <summary>
        /// Sunctrones variable with acctual state of frames from NetAPI
        /// </summary>
        protected BlockingCollection<TCPFrameBase> ActualiseFrames = new BlockingCollection<TCPFrameBase>();
        /// <summary>
        /// List of device in NetAPI
        /// </summary>
        protected BlockingCollection<DeviceTypeSimpleElem> AvailableDevices = new BlockingCollection<DeviceTypeSimpleElem>();

        /// <summary>
        /// collection of certificates for TLS Socket connection
        /// </summary>
        private X509Certificate2Collection CertCollection = new X509Certificate2Collection();

        /// <summary>
        /// Threadfor receive incoming messages
        /// </summary>
        private Thread GetMessageThread;
        /// <summary>
        /// date and time of last received message
        /// </summary>
        private DateTime receivedMessageDate = DateTime.Now;
        /// <summary>
        /// thread for sending loopback messages
        /// </summary>
        private Thread LoopBackThread;

        /// <summary>
        /// Serialises sslStream.Write calls from the loopback thread and from other callers of
        /// Send; the plain socket path does not take this lock.
        /// </summary>
        private object write = new object();
        
        /// <summary>
        /// indication of connection termination 
        /// </summary>
        protected bool isClosing;
        /// <summary>
        /// loopback frame
        /// </summary>
        private LoopbackFrame loopback;

        /// <summary>
        /// TCP connection
        /// </summary>
        private TcpClient client;
        
        /// <summary>
        /// Used in ConnectTo only when the certificate file has no private key, to load one from
        /// Params.PrivateKeyFile.
        /// </summary>
        PrivateKeyCryptoProvider privateKeyProvider;
        
        /// <summary>
        /// stream for secured connection
        /// </summary>
        private SslStream sslStream;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="l">Logger</param>
        public BellarelTcpBase(IBellarelLogger l)
        {
            Logger = l;
            // The builder and the key provider share the caller's logger; no socket is opened
            // until ConnectTo.
            Builder = new FrameBuilder(l);
            privateKeyProvider = new PrivateKeyCryptoProvider(l);
        }

        /// <summary>
        /// run thread for receive NetAPI messages
        /// </summary>
        private void InitGetMessageThread()
        {
            // Marked as a background thread so an open connection does not keep the process alive;
            // it stops by seeing isClosing or by a disconnect.
            GetMessageThread = new Thread(ReceiveData);
            GetMessageThread.IsBackground = true;
            GetMessageThread.Name = "Message receive";
            GetMessageThread.Start();
            Logger?.Information(new BellarelEventArgs("Receive is on"));
        }
        private void InitLoopBackThread()
        {
            // Also a background thread; it runs LoopBackSend until Disconnect sets isClosing.
            LoopBackThread = new Thread(LoopBackSend);
            LoopBackThread.IsBackground = true;
            LoopBackThread.Name = "LoopBack";
            LoopBackThread.Start();
            Logger?.Information(new BellarelEventArgs("Loopback is on"));
        }


        /// <summary>
        /// check state of connection
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // This is false before the first ConnectTo and after Disconnect sets client to
                // null. Otherwise TcpClient.Connected reports the state as of the last socket
                // operation.
                if (client != null)
                    return client.Connected;
                else
                    return false;
            }
        }

        /// <summary>
        /// Blocks the caller by running the exchange on a task and waiting for it. It returns the
        /// matching DescriptionFrame, or null if the request cannot be built or sent, the
        /// connection drops, the wait times out or an exception is logged.
        /// </summary>
        public DescriptionFrame GetDescription(int device, int point, BellarelDescriptionEnum type)
        {
            DescriptionFrame frame = null;
            DescriptionFrame result = null;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The wait starts here and is bounded by client.ReceiveTimeout, which
                    // ConnectTo sets to 5000 ms.
                    var start = DateTime.Now;
                    frame = Builder.GetDescription(device, point, type);
                    if (frame != null)
                    {
                        if (AddMessageToSend(frame))
                        {
                            TCPFrameBase tcpFrame = null;
                            while (tcpFrame == null)
                            {
                                if (!IsConnected || start.IsTimeout(client.ReceiveTimeout, DateTime.Now))
                                    break;
                                // TryTake waits at most 100 ms, so the connection and timeout
                                // checks run again about every 100 ms.
                                if (ActualiseFrames.TryTake(out tcpFrame, 100))
                                {
                                    if (tcpFrame is DescriptionFrame cf)
                                    {
                                        // A frame is a reply only if it matches message type,
                                        // description type, point and device all at once.
                                        if (cf.MessageType == MessageType.NM_MT_DESC)
                                            if (cf.DescriptionType == type)
                                                if (cf.PointNumber == point)
                                                    if(cf.DeviceAddress == device)
                                                    {
                                                        // The continue returns to the while test with
                                                        // tcpFrame non-null, so the loop ends and the
                                                        // matched frame stays out of the collection.
                                                        result = cf;
                                                        continue;
                                                    }

                                    }
                                    // A frame that does not match goes back into the queue for
                                    // other readers. The same frame can be taken and put back many
                                    // times during one wait.
                                    ActualiseFrames.TryAdd(tcpFrame, 100);
                                    tcpFrame = null;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (frame != null)
                        Logger?.Error("GetDescription error", new BellarelExceptionFrameEventArgs(frame, ex));
                    else
                        Logger?.Error("GetDescription error", new BellarelExceptionDeviceEventArgs(device, ex));
                }
            }).Wait();
            return result;
        }
        /// <summary>
        /// Send message to keep connection as live
        /// </summary>
        private void LoopBackSend()
        {
            try
            {
                // While connected, it sends one loopback frame and then sleeps about one second.
                // Setting isClosing ends the loop after the current sleep.
                while (!isClosing)
                {
                    if (IsConnected)
                    {
                        SendLoopback();
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception x)
            {
                // Any exception ends the thread; it is logged and passed to OnExceptionHandle
                // without disconnecting.
                RaiseOnException(new BellarelExceptionEventArgs(x));
            }
            Logger?.Information(new BellarelEventArgs("loopback is off"));
        }

        /// <summary>
        /// triger function for incoming messages
        /// </summary>
        public event EventHandler<BellarelFrameEventArgs> MessageReceived;

        /// <summary>
        /// funkction for defining loopback event
        /// </summary>
        /// <param name="e"></param>
        public void CheckLoopbackState(BellarelFrameEventArgs e)
        {
        }

        /// <summary>
        /// Called after the first message of a new connection was received
        /// </summary>
        protected virtual void AfterConnect()
        {
        }

        /// <summary>
        /// Initializing worker for checking and decoding NetAPI messages 
        /// </summary>
        private void InitWorker()
        {
            MessagesWorker = new BellarelCollectionResponseWorkerBase(Logger);
        }
        /// <summary>
        /// workers trigger event functions for incoming message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MessagesWorker_MessageReceived(object sender, BellarelFrameEventArgs e)
        {
            try
            {
                // Every processed frame refreshes this time, and ReceiveData leaves its read loop
                // after 10000 ms with no refresh.
                receivedMessageDate = DateTime.Now;
                if (IsConnected)
                {
                    // ConnectTo sets firstConnection, and the first None or loopback frame after
                    // that completes the connect. AfterConnect runs first, then a one-second pause
                    // blocks the worker thread, then the Connected result is raised. That frame is
                    // consumed by the return and is not forwarded.
                    if (firstConnection)
                    {
                        if ((e.Frame.MessageType == MessageType.None) || (e.Frame.MessageType == MessageType.NM_MT_LOOPBACK))
                        {
                            firstConnection = false;
                            AfterConnect();
                            Thread.Sleep(1000);
                            RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.Connected, ""));
                            Logger?.Information(new BellarelConnectionEventArgs(BellarelConnectionResult.Connected));
                            return;
                        }
                    }
                }

                // On a live connection, loopback frames go to CheckLoopbackState, whose body is
                // empty. Because of that they reach neither subscribers nor ActualiseFrames.
                if ((IsConnected) && (e.Frame.MessageType == MessageType.NM_MT_LOOPBACK))
                    CheckLoopbackState(e);
                else if (e.Frame is IActualiseFrame)
                {
                    // A device type frame adds its entries to AvailableDevices; entries are never
                    // removed here.
                    if (e.Frame is DeviceTypeFrame devTypFr)
                    {
                        ActualisationDeviceTypeFrame = devTypFr;
                        if (AvailableDevices == null)
                            AvailableDevices = new BlockingCollection<DeviceTypeSimpleElem>();
                        foreach (var elem in devTypFr.Elements)
                        {
                            if (elem.Type.HasValue) // If the device is connected into actual RS485 bus
                            {
                                // Entries with type 0xFFFF are skipped, and so are numbers already
                                // in the list. For example, a second frame that lists device 3
                                // again adds nothing.
                                if (elem.Type.Value != 0xFFFF && !AvailableDevices.Any(x => x.Number.Value == elem.Number.Value))
                                {
                                    AvailableDevices.Add(elem);
                                }
                            }
                        }
                        // Builder gets the same collection instance rather than a copy, so later
                        // additions are visible to it.
                        if (Builder != null)
                            Builder.AvailableDevices = AvailableDevices;
                    }

                    // Every actualise frame is queued for GetDescription-style polling. The
                    // collection is created without a bound, so the add does not wait.
                    ActualiseFrames.TryAdd(e.Frame, 100);
                    // Among actualise frames, only device type frames are also raised to
                    // MessageReceived subscribers; the rest are only queued.
                    if (e.Frame is DeviceTypeFrame)
                    {
                        // Copying the handler to a local keeps the null check and the call on the
                        // same delegate even if subscribers change meanwhile.
                        var handler = MessageReceived;
                        if (handler != null)
                        {
                            handler.Invoke(this, e);
                            Logger?.Information(new BellarelFrameEventArgs("Actualise receive message", e.Frame));
                        }
                    }
                }
                else
                {
                    // All remaining frames go to subscribers and are logged only when at least one
                    // subscriber exists.
                    var handler = MessageReceived;
                    if (handler != null)
                    {
                        handler.Invoke(this, e);
                        Logger?.Information(new BellarelFrameEventArgs("Receive message", e.Frame));
                    }
                }

            }
            catch (Exception x)
            {
                if (e.Frame != null)
                    Logger?.Error("MessageReceivved ", new BellarelExceptionFrameEventArgs(e.Frame, x));
                else
                    Logger?.Error("MessageReceivved ", new BellarelExceptionEventArgs(x));
            }
        }
        /// <summary>
        /// brekenow all threads 
        /// </summary>
        private void StopThreads()
        {
            // Only the loopback thread is joined; the receive thread ends by itself through
            // isClosing. The join can wait up to the loopback thread's one-second sleep.
            if ((LoopBackThread != null) && (LoopBackThread.IsAlive))
            {
                LoopBackThread.Join();
                Thread.Sleep(100);
                LoopBackThread = null;
            }
        }
        /// <summary>
        /// stop all connection
        /// </summary>
        public void Disconnect(BellarelConnectionResult res = BellarelConnectionResult.Disconnected)
        {
            try
            {
                // isClosing is set before anything else so both thread loops stop at their next
                // check.
                isClosing = true;
                StopThreads();
                if (MessagesWorker != null)
                    MessagesWorker.Stop();
                // The socket is closed and cleared only when it reports as connected. sslStream is
                // closed only in that branch too.
                if (IsConnected)
                {
                    client.Close();
                    client.Dispose();
                    client = null;
                    if (sslStream != null)
                    {
                        sslStream.Close();
                    }
                }
                // The Disconnected result is raised only for a plain disconnect. Callers that pass
                // ConnectionError or ConnectionLost raise their own result afterwards.
                if (res == BellarelConnectionResult.Disconnected)
                {
                    Logger.Information(new BellarelEventArgs("Client disconnected"));
                    RaiseOnConnectionResult(new BellarelConnectionEventArgs(res));
                }
            }
            catch (Exception x)
            {
                RaiseOnException(new BellarelExceptionEventArgs(x));
            }
        }


        /// <summary>
        /// Connection status event handler 
        /// </summary>
        public EventHandler<BellarelConnectionEventArgs> OnConnectionResult { get; set; }
        /// <summary>
        /// Receives errors from send, loopback, connect and receive paths through RaiseOnException,
        /// which also logs them.
        /// </summary>
        public EventHandler<BellarelExceptionEventArgs> OnExceptionHandle { get; set; }
        
        protected void RaiseOnConnectionResult(BellarelConnectionEventArgs ex)
        {
            // These handlers are settable delegate properties rather than events, so assigning one
            // replaces any handler set earlier.
            OnConnectionResult?.Invoke(this, ex);
        }
        protected void RaiseOnException(BellarelExceptionEventArgs ex)
        {
            Logger?.Error("Bellarel exception", ex);
            OnExceptionHandle?.Invoke(this, ex);
        }

        /// <summary>
        /// disconect socket connection and free connection resources
        /// </summary>
        public void Dispose()
        {
            // Same as Disconnect with the default result, so it raises the Disconnected result.
            Disconnect();
        }
        /// <summary>
        /// connect to device by connection parameters
        /// </summary>
        /// <param name="p">Connection parametrs</param>
        public void ConnectTo(BellarelConnectionParams p)
        {
            try
            {
                // Resetting firstConnection makes the next None or loopback frame trigger
                // AfterConnect and the Connected result.
                firstConnection = true;
                Params = p;
                // The general catch below handles this throw: it disconnects the existing
                // connection and reports through OnExceptionHandle.
                if (IsConnected)
                    throw new Exception("Client is already connected");

                // IPAddress.Parse accepts only a literal address, and a host name makes it throw a
                // FormatException that lands in the general catch.
                var endPoint = new IPEndPoint(IPAddress.Parse(Params.IpAddress), Params.Port);
                client = new TcpClient();
                // These 5000 ms timeouts also bound how long GetDescription waits for a reply.
                client.ReceiveTimeout = 5000;
                client.SendTimeout = 5000;
                if(UseSSL)
                {
                    SelectedCertificate = new X509Certificate2(Params.CertificateFile);
                    if (SelectedCertificate != null)
                    {
                        if (SelectedCertificate.PublicKey != null)
                        {
                            // The private key comes from a separate file, chosen by the algorithm
                            // OID of the certificate's public key.
                            if(!SelectedCertificate.HasPrivateKey)
                            {
                                SelectedCertificate.PrivateKey = privateKeyProvider.GetAlgorithmProvider(SelectedCertificate.PublicKey.Oid.Value, Params.PrivateKeyFile);
                            }
                            CertCollection.Add(SelectedCertificate);
                        }
                        else
                            throw new Exception("Public key is empty");
                    }
                }
                // Connect only opens the TCP socket. The TLS handshake runs later on the receive
                // thread, so authentication errors show up there.
                client.Connect(endPoint);

                if (IsConnected)
                {
                    // The worker is created and subscribed before it starts and before the receive
                    // thread runs, so no frame reaches it without the handler attached.
                    isClosing = false;
                    receivedMessageDate = DateTime.Now;
                    InitWorker();
                    MessagesWorker.MessageReceived += MessagesWorker_MessageReceived;

                    MessagesWorker.Start();
                    InitGetMessageThread();
                    InitLoopBackThread();
                }
                else
                {
                    if (MessagesWorker != null)
                        MessagesWorker.Stop();
                    isClosing = true;
                    Disconnect(BellarelConnectionResult.ConnectionError);
                    Logger.Information(new BellarelEventArgs("Cannot connect client"));
                    RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionError, "Error"));
                }
            }
            catch (SocketException sex)
            {
                // Socket, invalid-operation and authentication errors each disconnect with
                // ConnectionError, which raises no Disconnected result. Each then raises
                // ConnectionError carrying the exception message.
                var msg = sex.Message;
                Logger?.Error(new BellarelEventArgs(sex.GetErrorMessage()));
                Disconnect(BellarelConnectionResult.ConnectionError);
                RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionError, msg));
            }
            catch (InvalidOperationException iox)
            {
                var msg = iox.Message;
                Logger?.Error(new BellarelEventArgs(iox.GetErrorMessage()));
                Disconnect(BellarelConnectionResult.ConnectionError);
                RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionError, msg));
            }
            catch (AuthenticationException ax)
            {
                var msg = ax.Message;
                Logger?.Error(new BellarelEventArgs(ax.GetErrorMessage()));
                Disconnect(BellarelConnectionResult.ConnectionError);
                RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionError, msg));
            }
            catch (Exception x)
            {
                // Other exceptions are reported only through OnExceptionHandle, not through
                // OnConnectionResult.
                Disconnect(BellarelConnectionResult.ConnectionError);
                RaiseOnException(new BellarelExceptionEventArgs(x));
            }
        }
        
        /// <summary>
        /// create and send loopback message and set as lastsend loopback
        /// </summary>
        protected void SendLoopback()
        {
            if (!IsConnected)
                return;
            // The loopback field keeps the most recently built loopback frame.
            loopback = Builder.GetLoopback();
            AddMessageToSend(loopback);
        }
        /// <summary>
        /// Send array of bytes to Bellarel NetAPI 
        /// </summary>
        /// <param name="data">array of bytes </param>
        /// <returns></returns>
        private bool Send(byte[] data)
        {
            bool res = false;
            try
            {
                // It returns false instead of throwing when the client is disconnected. A null
                // array throws and is caught below, so it is reported and false is returned.
                if (!IsConnected)
                    return false;
                if (data == null)
                    throw new ArgumentNullException();
                if (client? .Client?.Connected == false)
                    return false;
                // With TLS, writes go through sslStream, which exists only after the receive
                // thread has done the handshake; before that Send returns false. Without TLS,
                // success means the socket reported more than zero bytes sent.
                if(UseSSL)
                {
                    if((sslStream != null) && (sslStream.CanWrite))
                    {
                        lock(write)
                        {
                            sslStream.Write(data);                            
                            res = true;
                        }
                    }
                }
                else
                    res = client?.Client?.Send(data) > 0;
            }
            catch (SocketException sx)
            {
                RaiseOnException(new BellarelExceptionEventArgs(sx));
                res = false;
            }
            catch (Exception x)
            {
                RaiseOnException(new BellarelExceptionEventArgs(x));
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Bellarel NetAPI incomin message receiver
        /// </summary>
        protected void ReceiveData()
        {
            try
            {
                while (!isClosing)
                {
                    // Each pass of the outer loop takes the client stream and wraps it. It then
                    // reads until the inner loop ends, and the using block disposes the stream.
                    using (Stream stream = client?.GetStream())
                    {
                        BellarelNetworkStream networkStream;
                        if (UseSSL)
                        {
                            // leaveInnerStreamOpen is true. Server certificate checks go to
                            // CertValid and client certificate choice to CertSelect, and
                            // encryption is required.
                            sslStream = new SslStream(stream, true, CertValid, CertSelect, EncryptionPolicy.RequireEncryption);
                            // The target host is the simple name of the selected certificate's
                            // issuer, because forIssuer is true; it is an empty string when no
                            // certificate is loaded. Revocation checking is on.
                            sslStream.AuthenticateAsClient(SelectedCertificate != null ? SelectedCertificate.GetNameInfo(X509NameType.SimpleName, true) : "", CertCollection, Params.SslProtocol, true);
                            networkStream = new BellarelNetworkStream(sslStream, Logger);
                        }
                        else
                        {
                            networkStream = new BellarelNetworkStream(stream, Logger);
                        }
                        // Reading continues only while the client reports connected, a frame was
                        // processed within the last 10000 ms, the stream is readable and no close
                        // has started.
                        while (((IsConnected) && (!receivedMessageDate.IsTimeout(10000, DateTime.Now)) ) && ((stream.CanRead) && (!isClosing)))
                        {
                            byte[] data;
                            // A failed read counts as a lost connection. Disconnect sets
                            // isClosing, which ends both loops, and the ConnectionLost result is
                            // raised here because Disconnect does not raise it.
                            if (networkStream.readUntilEndFrame(out data))
                            {
                                // Data that Builder cannot parse is dropped. The 10 ms pause comes
                                // after each successful read.
                                TCPFrameBase frame = Builder.MakeFrame(data);
                                if (frame != null)
                                    MessagesWorker.Add(frame);
                                Thread.Sleep(10);
                            }
                            else
                            {
                                Disconnect(BellarelConnectionResult.ConnectionLost);
                                RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionLost, "connection lost"));
                                Logger?.Information(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionLost));
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException iox)
            {
                // Each caught error ends the thread after a disconnect with ConnectionError; the
                // last catch reports through OnExceptionHandle instead.
                var msg = iox.Message;
                Logger?.Error(new BellarelEventArgs(iox.GetErrorMessage()));
                Disconnect(BellarelConnectionResult.ConnectionError);
                RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionError, msg));
            }
            catch (SocketException sex)
            {
                var msg = sex.Message;
                Logger?.Error(new BellarelEventArgs(sex.GetErrorMessage()));
                Disconnect(BellarelConnectionResult.ConnectionError);
                RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionError, msg));
            }
            catch (AuthenticationException ax)
            {
                var msg = ax.Message;
                Logger?.Error(new BellarelEventArgs(ax.GetErrorMessage()));
                Disconnect(BellarelConnectionResult.ConnectionError);
                RaiseOnConnectionResult(new BellarelConnectionEventArgs(BellarelConnectionResult.ConnectionError, msg));
            }
            catch (Exception x)
            {
                Disconnect(BellarelConnectionResult.ConnectionError);
                RaiseOnException(new BellarelExceptionEventArgs(x, "Error"));
            }
            Logger?.Information(new BellarelEventArgs("Receive is off"));
        }

        /// <summary>
        /// Select specific certificate from remotecertificates for set in localcertificates
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="targetHost">target host</param>
        /// <param name="localCertificates">Collection of local certificates</param>
        /// <param name="remoteCertificate">Collection of remote certificates</param>
        /// <param name="acceptableIssuers"></param>
        /// <returns></returns>
        private X509Certificate CertSelect(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
        {
            // The first choice is a local certificate whose issuer is in the server's acceptable
            // issuer list.
            if ((acceptableIssuers != null) && (acceptableIssuers.Length > 0) && (localCertificates != null) && (localCertificates.Count > 0))
            {
                foreach (X509Certificate lc in localCertificates)
                {
                    string issuer = lc.Issuer;
                    if (Array.IndexOf(acceptableIssuers, issuer) != -1)
                    {
                        return lc;
                    }
                }
            }

            // Next comes the first certificate whose subject contains the target host, then the
            // first certificate of all; with none available it returns null.
            if ((localCertificates != null) && (localCertificates.Count > 0))
            {
                foreach (X509Certificate lc in localCertificates)
                {
                    if (lc.Subject.IndexOf(targetHost) != -1)
                    {
                        return lc;
                    }
                }

                return localCertificates[0];
            }

            return null;
        }
        /// <summary>
        /// Validation local certificate with bellarels remote certificate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private bool CertValid(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // It accepts no errors or chain errors only. A missing certificate, a name mismatch,
            // or chain errors combined with any other flag fail the equality checks and are logged
            // and rejected.
            if (sslPolicyErrors == SslPolicyErrors.None || sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
                return true;

            Logger?.Error(new BellarelEventArgs("Bellarel certificate validation " + sslPolicyErrors.ToString()));
            return false;
        }
        /// <summary>
        /// Sends message with definet frame 
        /// </summary>
        /// <param name="f">TCP Frame for sending</param>
        /// <returns></returns>
        protected bool AddMessageToSend(TCPFrameBase f)
        {
            // Encode fills f.Frame, and a failed encode returns false without sending. The send is
            // logged whenever the client is still connected, even if Send returned false.
            if (f.Encode())
            {
                var res = Send(f.Frame);
                if (IsConnected)
                    Logger?.Information(new BellarelFrameEventArgs("Send message", f));
                return res;
            }
            else
                return false;
        }
    }
}
