/*
 * Keeps a TCP session with a server that exchanges XML packages, plus an inbound listener on
 * ClientPort for subscription traffic, and leaves protocol actions to derived classes. Connect
 * opens the socket, then starts a receive thread, a subscription-accept thread, MessageList, a
 * keep-alive thread and MessagesWorker. Both receive threads push raw strings into MessagesWorker,
 * which returns parsed packages through OnMessageReceivedFormQueue. That handler pairs requests
 * with responses in MessageList, updates Subscriptions and raises the public events. The threads
 * share ClientState, isClosing and timeRenew, and Disconnect stops the list, listener and worker
 * before joining threads and closing the socket.
 */
using Seldelor.Utilities.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CalreVan.Interfaces;
using CalreVan.Response;
using CalreVan.Request;
using CalreVan.Logger;
using CalreVan.Serialization;
using System.Xml.Serialization;
using System.IO;
using CalreVan.Common;
using System.Xml;
using CalreVan.Encryption.Algorithms;
using CalreVan.Encryption;
using System.Collections.Specialized;

namespace CalreVan
{
	
	/// <summary>
	/// Base OAP Client class
	/// <para>Client sends and receives OAP messages </para>
	/// <para>
	/// Client is connected to Server via IP address and port of server.
	/// </para>
	/// </summary>
	public abstract class OAPBaseClient : IDisposable
	{
		#region protected abstract methods
		/// <summary>
		/// Must be implemented in child class
		/// <para>Disconnects client and clear daa</para>
		/// </summary>
		public abstract void DisconnectClient();

		/// <summary>
		/// Must be implemented in child class
		/// <para>Reacts on request sent from server</para>
		/// </summary>
		/// <param name="req">Request from server</param>
		protected abstract void ReactOnRequestFromServer(OAPRequest req);

		/// <summary>
		/// Must be implemented in child class
		/// <para>Sends supervision message to server</para>
		/// </summary>
		protected abstract void SendSupervision();

        #endregion protected abstract methods

        #region threads

        /// <summary>
        /// Receive method
        /// </summary>
		private Thread receiveThread;

        /// <summary>
        /// Receive subscription method
        /// </summary>
		private Thread receiveSubscriptionThread;

        /// <summary>
        /// Method for supervision and check connection
        /// </summary>
		private Thread KeepAliveThread;
        #endregion threads

        /// <summary>
        /// Clint socket
        /// </summary>
		private TcpClient client;

        /// <summary>
        /// Client for subscription
        /// </summary>
        private TcpClient listenerClient;

        /// <summary>
        /// Listener for subscription
        /// </summary>
        private TcpListener listenerSubscription;

        /// <summary>
        /// DateTime for keep alive send
        /// </summary>
		private DateTime timeRenew;
		/// <summary>
		/// Is client closing
		/// </summary>
		private bool isClosing;

		#region outer properties
		/// <summary>
		/// Message builder for send,rep, sendStats, sated
		/// </summary>
		public IOAPSendingMessageBuilder SendingMessageBuilder { get; set; }
		/// <summary>
		/// Encoding for string
		/// </summary>
		protected Encoding Encoding { get; set; }
    


		/// <summary>
		/// Events to connect client to server
		/// </summary>
		public EventHandler<OAPEventArgs> OnConnectClient { get; set; }

		/// <summary>
		/// Connection lost event
		/// </summary>
		public EventHandler<OAPConnectionEventArgs> OnConnectionLostClient { get; set; }

		/// <summary>
		/// On change subscription event
		/// </summary>
		public EventHandler<OAPSubscriptionItem> OnSubscriptionChange { get; set; }

		/// <summary>
		/// On data received event
		/// </summary>
		public EventHandler<MessageReceiveResult> OnDataReceived { get; set; }

		/// <summary>
		/// On disconnect event
		/// </summary>
		public EventHandler<OAPEventArgs> OnDisconnectClient { get; set; }

		/// <summary>
		/// On exception error event
		/// </summary>
		public EventHandler<OAPExceptionEventArgs> OnExceptionHandle { get; set; }

		/// <summary>
		/// OAP parameters of client
		/// </summary>
		public OAPConnectionParameters Parameters { get; set; }
		/// <summary>
		/// Port of client for subscriptions
		/// </summary>
		public int ClientPort { get; set; }

		/// <summary>
		/// Encryption for OAP message
		/// </summary>
		public ICipherAlgorithm Encryption { get; set; }

        /// <summary>
        /// Property - is encryption used
        /// </summary>
        public bool UseEncryption
        {
            get
            {
                // A null cipher and an OAPNullAlgorithm instance both count as no encryption, so
                // only a real algorithm such as the AES one built by SetEncryption makes this
                // true.
                if (Encryption == null)
                    return false;
                return !(Encryption is OAPNullAlgorithm);
            }
        }
        #endregion outer properties

        /// <summary>
        /// Init subscriptions
        /// </summary>
		public void InitSubscriptions()
		{
			// The change handler is detached first so the Clear and the Adds below raise no
			// OnSubscriptionChange events; Connect reattaches it.
			Subscriptions.CollectionChanged -= OnSubChange;
			// Clear raises a Reset change, and OnSubChange ignores Reset anyway because it carries
			// no NewItems.
			Subscriptions.Clear();
			// Each entry uses the same text for key and name, and these keys must match the
			// strings GetSubscriptionForMessage looks up, including the exact casing of
			// "User_data".
			Subscriptions.Add(new OAPSubscriptionItem("Alarm", "Alarm", OAPMessageAction.OAXMLAlarm));
			Subscriptions.Add(new OAPSubscriptionItem("Availability_Status", "Availability_Status", OAPMessageAction.OAXMLAvailabilityStatus));
			Subscriptions.Add(new OAPSubscriptionItem("Availability_Response", "Availability_Response", OAPMessageAction.OAXMLAvailabilityResponse));
			Subscriptions.Add(new OAPSubscriptionItem("Availability_Query", "Availability_Query", OAPMessageAction.OAXMLAvailabilityQuery));
			Subscriptions.Add(new OAPSubscriptionItem("Erase_Message", "Erase_Message", OAPMessageAction.OAXMLEraseMessage));
			Subscriptions.Add(new OAPSubscriptionItem("Interactive_Message", "Interactive_Message", OAPMessageAction.Interactive_Message));
			Subscriptions.Add(new OAPSubscriptionItem("Interactive_Message_Response", "Interactive_Message_Response", OAPMessageAction.InteractiveMessageResponse));
			Subscriptions.Add(new OAPSubscriptionItem("Location_Data", "Location_Data", OAPMessageAction.OAXMLLocationData));
			Subscriptions.Add(new OAPSubscriptionItem("Location_Request", "Location_Request", OAPMessageAction.OAXMLLocationRequest));
			Subscriptions.Add(new OAPSubscriptionItem("Message", "Message", OAPMessageAction.Message));
			Subscriptions.Add(new OAPSubscriptionItem("Message_with_Confirmation_Request", "Message_with_Confirmation_Request", OAPMessageAction.Message_With_Confirmation_Request));
			Subscriptions.Add(new OAPSubscriptionItem("Message_Confirmation_Response", "Message_Confirmation_Response", OAPMessageAction.MessageConfirmationResponse));
			Subscriptions.Add(new OAPSubscriptionItem("Status_Log", "Status_Log", OAPMessageAction.OAXMLStatusLog));
			Subscriptions.Add(new OAPSubscriptionItem("User_data", "User_data", OAPMessageAction.OAXMLUserData));
		}

        /// <summary>
        /// State of client
        /// </summary>
		public OAPClientState ClientState { get; set; }

        /// <summary>
        /// Check state connection between client and UNITE
        /// </summary>
        /// <returns>True - client can connect</returns>
        private bool CanConnect()
        {
            // Only the Disconnected and Disconnecting states allow a new Connect; Connecting and
            // Connected make Connect return without doing anything.
            return (ClientState == OAPClientState.Disconnected || ClientState == OAPClientState.Disconnecting);
        }

        /// <summary>
        /// Worker for parsing messages and separating from stream
        /// </summary>
        public OAPQueueWorker MessagesWorker = new OAPQueueWorker();
        /// <summary>
        /// Add messages and remove messages/requests
        /// <para>Remove when response has been sent from Unite/Client</para>
        /// </summary>
		public SendingRequestsList MessageList = new SendingRequestsList();


        #region http

        private object syncHttp = new object();
        #endregion http

        /// <summary>
        /// Observable collection subscription items
        /// </summary>
        public ObservableCollection<OAPSubscriptionItem> Subscriptions { get; set; }

        /// <summary>
        /// Supervision time default 900
        /// </summary>
		public int SupervisionTime = 900;


        /// <summary>
        /// Constructor OAPBaseClient
        /// </summary>
        /// <param name="parameters">Connection parameters</param>
        /// <param name="l">Logger for application</param>
        /// <param name="en">Choose encoding</param>
        public OAPBaseClient(OAPConnectionParameters parameters,IItemsLogger l,Encoding en=null)
		{
            // Subscriptions is created before SetBuilder runs below, because the builder receives
            // this collection.
            ClientState = OAPClientState.Disconnected;
            Subscriptions = new ObservableCollection<OAPSubscriptionItem>();

            // Errors from both MessageList and MessagesWorker are routed to the same
            // OnExceptionHandle event.
            MessageList.OnError += OnMessageQueueError;
			RequestIdGenerator.CreateMostSignificant(16);
			OAPLogger.Instance.SetLoger(l);

			Parameters = parameters;
			// The field default of 900 is replaced by the configured value here and again on every
			// Connect.
			SupervisionTime = parameters.SupervisionTime;
			// The default is UTF-8 without a byte order mark; the same Encoding is shared by the
			// worker and the builder for reading and writing.
			Encoding = en != null ? en : new UTF8Encoding(false);
			SendingMessageBuilder = SetBuilder();
			// Encryption, builder and worker settings are rebuilt from Parameters on each Connect,
			// so changes made to Parameters after construction take effect on the next connection.
			Encryption = SetEncryption(Parameters.Algorithm);

			if (MessagesWorker == null)
				MessagesWorker = new OAPQueueWorker();
			MessagesWorker.Parameters = Parameters;
			MessagesWorker.Encoding = Encoding;
			MessagesWorker.Encryption = Encryption;
			// Parsed packages come back on the worker's side through this handler, which is where
			// request/response pairing and event dispatch happen.
			MessagesWorker.OnMessageReceived += OnMessageReceivedFormQueue;
			MessagesWorker.OnError += OnMessageQueueError;
		}

        /// <summary>
        /// Set message builder
        /// </summary>
        /// <returns></returns>
        private IOAPSendingMessageBuilder SetBuilder()
		{
			IOAPSendingMessageBuilder sb = null;
			// Both branches create an OAPv4SendingMessageBuilder, so every protocol version gets
			// the same builder type with the current Encryption, Encoding, Parameters and
			// Subscriptions.
			if (Parameters.OAPVersion == OAPProtocolVersion.V4)
			{
				sb = new OAPv4SendingMessageBuilder(Encryption, Encoding, Parameters, Subscriptions);

			}
			else
			{
				sb = new OAPv4SendingMessageBuilder(Encryption, Encoding, Parameters, Subscriptions);

			}
			return sb;
		}

        /// <summary>
        /// Error on read queue
        /// </summary>
        /// <param name="sender">Sender of exception</param>
        /// <param name="e">Exception</param>
        private void OnMessageQueueError(object sender, OAPExceptionEventArgs e)
		{
            RaiseExceptionHandler(e);
        }


		/// <summary>
		/// Event on change subscription items
		/// </summary>
		/// <param name="sender">Sender SubscriptionItem</param>
		/// <param name="e">Notify event</param>
		private void OnSubChange(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Add and Replace changes carry NewItems and are forwarded one by one; Remove is
			// skipped, and Reset has no NewItems, so clearing the collection raises nothing.
			if(e.Action != NotifyCollectionChangedAction.Remove && e.NewItems != null)
				foreach (OAPSubscriptionItem item in e.NewItems)
					RaiseOnSubscriptionChange(item);
		}

        /// <summary>
        /// On Message received from Queue
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

		private void OnMessageReceivedFormQueue(object sender, IOAPXMLPackage e)
        {
            try
            {
                // Set when MessageList reports that this package closes a tracked exchange; the
                // matching entries are removed after both branches below.
                bool removeFromQuery = false;
                MessageReceiveResult result = new MessageReceiveResult();
                if (e != null)
                {
                    result.MessageFromServer = e;
                    if (e is OAPRequest r)
                    {
                        // The incoming request is wrapped now but added to MessageList only after
                        // the lookups, so the lookups by service id cannot find this new entry.
                        SendingRequestItem tmpItem = new SendingRequestItem(r);
                        if (r.Header != null)
                            result.SenderNumber = r.Header.SenderNumber;


                        // The derived class reacts before pairing, so its own replies go out
                        // before this request is recorded.
                        ReactOnRequestFromServer(r);

                        removeFromQuery = MessageList.VerifyRequest(r);
                        // Finds the earlier item with the same service id, which the subscription
                        // branch below reads for its header flags.
                        result.SendingItem = MessageList.GetItemMessageRequest(r.Body.ServiceId);

                        // For a status log the result reports the incoming request itself rather
                        // than any earlier item with the same service id.
                        if (e.Action == OAPMessageAction.OAXMLStatusLog)
                        {
                            result.SendingItem = tmpItem;
                        }

                        MessageList.Add(tmpItem);
                    }

                    if (e is OAPResponse rp)
                    {
                        if (rp != null)
                        {
                            // A response without a header takes its sender number from the
                            // original request found by request id.
                            if (rp.Header != null)
                                result.SenderNumber = rp.Header.SenderNumber;
                            else
                            {
                                result.SendingItem = MessageList.GetItem(e.RequestId);
                                if (result.SendingItem != null)
                                {
                                    result.SenderNumber = result.SendingItem.Data.Header.SenderNumber;
                                }
                            }
                            removeFromQuery = MessageList.VerifyResponseToRemove(rp);
                        }
                    }
                }

				// Removal works in two steps: the entry with this package's request id, then, if
				// an earlier item was matched, the entries for that item's request id and service
				// id.
				if (removeFromQuery)
				{
					MessageList.Remove(e.RequestId);

					if (result.SendingItem != null)
						MessageList.RemoveByServiceId(result.SendingItem.Data.RequestId, result.SendingItem.ServiceId);
				}

				if (!result.HasError)
                {
                    // A successful addClient counts as connected and restarts the supervision
                    // timer, so KeepAlive measures the next renewal from this moment.
                    if (result.ActionToServer == OAPMessageAction.addClient)
                    {
                        timeRenew = DateTime.Now;
                        RaiseOnConnectClient(new OAPEventArgs(result.ActionToServer, "Connected"));
                    }
                    else if (result.ActionToServer == OAPMessageAction.removeClient)
                    {
                        RaiseOnDisconnectClient(new OAPEventArgs(result.ActionToServer, "Client disconnected"));
                    }
                    else if (result.IsSubscriptionAction)
                    {

                        // The subscription is found by key; an unknown name turns the result into
                        // an error before it is raised.
                        OAPSubscriptionItem val = Subscriptions.Where((OAPSubscriptionItem x) => x.Key == result.SubscriptionName).FirstOrDefault();

                        if (val != null)
                        {
                            if (result.ActionToServer == OAPMessageAction.subscriptionStart)
                            {
                                val.State = true;
                            }
                            else if (result.ActionToServer == OAPMessageAction.subscriptionStop)
                            {
                                // Stopping a subscription also drops queued messages of that
                                // subscription's action from MessageList.
                                val.State = false;
                                MessageList.RemoveMessagesAfterSubscriptionStop(val.Action);
                            }

                            // Availability and Delivery become true when the matched sending
                            // item's header has those elements present, whatever their contents.
                            val.Availability = result.SendingItem.Data.Header.Availability != null;
                            val.Delivery = result.SendingItem.Data.Header.Delivery != null;
                            RaiseOnSubscriptionChange(val);
                            RaiseOnData(result);
                        }
                        else
                        {
                            result.HasError = true;
                            RaiseOnData(result);
                        }
                    }
                    else
                    {
                        RaiseOnData(result);
                    }
                }
                else
                {
                    // A failed addClient or supervision means the session is unusable, so it is
                    // reported as a lost connection, which also calls DisconnectClient.
                    if (result.ActionToServer == OAPMessageAction.addClient || result.ActionToServer == OAPMessageAction.supervision)
                    {
                        RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionLost, result.ActionToServer, result.ErrorText));
                    }
                    else if (result.IsSubscriptionAction)
                    {
                        OAPSubscriptionItem val = Subscriptions.Where((OAPSubscriptionItem x) => x.Key == result.SubscriptionName).FirstOrDefault();

                        if (val != null)
                        {
                            RaiseOnSubscriptionChange(val);
                            RaiseOnData(result);
                        }
                        else
                        {
                            result.HasError = true;
                            RaiseOnData(result);
                        }
                    }
                    else
                    {
                        RaiseOnData(result);
                    }
                }
            }
            catch (Exception e2)
            {
                // Any failure while dispatching is logged and treated as a lost connection, using
                // the action of the package being handled.
                OAPLogger.Instance.Error("Unknown error", e2);
                RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionLost, e.Action, "Unknown error"));
            }
        }

        /// <summary>
        /// Set encryption
        /// </summary>
        /// <param name="algPacket">Encryption algorithm</param>
        /// <returns></returns>
        private ICipherAlgorithm SetEncryption(IAlgorithmPacket algPacket)
		{
			ICipherAlgorithm cipher = null;
			// Only AES gets a real cipher, and the packet must then be an ISymetricAlgorithmPacket
			// or the cast throws; every other type gets OAPNullAlgorithm.
			if (algPacket.EncryptionType == OAPEncryptionType.AES)
			{
				cipher = new OAPAESAlgorithm((ISymetricAlgorithmPacket)algPacket);
			}
			else
			{
				cipher = new OAPNullAlgorithm();
			}
			return cipher;
		}
		/// <summary>
		/// Raise OnConnectClient event
		/// </summary>
		/// <param name="ex"></param>
		protected void RaiseOnConnectClient(OAPEventArgs ex)
		{
			OAPLogger.Instance.Information("Client Cconnected");
			// Each Raise method copies the handler to a local first, so another thread setting the
			// property to null between the check and the call cannot cause a null reference.
			EventHandler<OAPEventArgs> onConnectClient = OnConnectClient;
			if (onConnectClient != null)
				onConnectClient(this, ex);
		}
		/// <summary>
		/// Raise RaiseOnSubscriptionChange event
		/// </summary>
		/// <param name="ex">Event args</param>
		protected void RaiseOnSubscriptionChange(OAPSubscriptionItem ex)
		{
			EventHandler<OAPSubscriptionItem> onSubscriptionChange = OnSubscriptionChange;
			if (onSubscriptionChange != null)
				onSubscriptionChange(this, ex);
		}


        /// <summary>
        /// Raise RaiseOnConnectionLostClient event
        /// </summary>
        /// <param name="ex">Event args</param>
        protected void RaiseOnConnectionLostClient(OAPConnectionEventArgs ex)
		{
			// DisconnectClient runs before the handlers, so subscribers to OnConnectionLostClient
			// see a client that has already been shut down.
			DisconnectClient();
			EventHandler<OAPConnectionEventArgs> onConnectionLostClient = OnConnectionLostClient;
			if (onConnectionLostClient != null)
				onConnectionLostClient(this, ex);
		}

        /// <summary>
        /// Raise RaiseOnData event
        /// </summary>
        /// <param name="ex">Event args</param>
		protected void RaiseOnData(MessageReceiveResult ex)
		{
			EventHandler<MessageReceiveResult> onDataReceived = OnDataReceived;
			if (onDataReceived != null)
				onDataReceived(this, ex);
		}

        /// <summary>
        /// Raise OnDisconnectClient event
        /// </summary>
        /// <param name="ex">Event args</param>
        protected void RaiseOnDisconnectClient(OAPEventArgs ex)
		{
			EventHandler<OAPEventArgs> onDisconnectClient = OnDisconnectClient;
			if (onDisconnectClient != null)
				onDisconnectClient(this, ex);
		}
		/// <summary>
		/// Raise RaiseExceptionHandler event
		/// </summary>
		/// <param name="ex">Event args</param>
		protected void RaiseExceptionHandler(OAPExceptionEventArgs ex)
		{
			EventHandler<OAPExceptionEventArgs> onExceptionHandle = OnExceptionHandle;
			if (onExceptionHandle != null)
				onExceptionHandle(this, ex);
		}

		/// <summary>
		/// Init KeepAlive thread
		/// </summary>
		private void InitKeepAliveThread()
		{
			KeepAliveThread = new Thread(KeepAlive);
			// Background threads do not keep the process alive if the owner never disconnects.
			KeepAliveThread.IsBackground = true;
			KeepAliveThread.Name = "KeepAliveOAP";
			KeepAliveThread.Start();
			OAPLogger.Instance.Information("keep alive is on");

		}

		private void InitReceive()
		{

			receiveThread = new Thread(Receive);
			receiveThread.IsBackground = true;
			receiveThread.Name = "OAP receive";
			receiveThread.Start();
			OAPLogger.Instance.Information("Receive is on");

		}

		private void InitReceiveSubscription()
		{

			// Stop before Start lets this run on a listener whether or not it is already
			// listening.
			listenerSubscription.Stop();
			listenerSubscription.Start();

			receiveSubscriptionThread = new Thread(ReceiveForSubscription);
			receiveSubscriptionThread.IsBackground = true;
			receiveSubscriptionThread.Name = "OAP Subscription receive";
			receiveSubscriptionThread.Start();
			OAPLogger.Instance.Information("Receive subscription is on");
		}

		private void ReceiveForSubscription()
		{
			try
			{
				receiveSubscriptionThread = Thread.CurrentThread;

				while (!isClosing)
				{
					// AcceptTcpClient blocks until the server connects; when Disconnect stops the
					// listener the call throws, the outer catch logs it and the thread ends.
					listenerClient = listenerSubscription.AcceptTcpClient();

					if (listenerClient != null)
					{
						// Failures on one accepted connection are caught here, so the outer loop
						// goes back to accepting the next connection.
						try
						{
							listenerClient.ReceiveTimeout = Parameters.ReceiveTimeout;
							listenerClient.SendTimeout = Parameters.SendTimeout;
							using (NetworkStream stream = listenerClient.GetStream())
							{

								while (stream.CanRead)
								{
									if (isClosing)
										break;

									// A disconnect in progress ends the inner loop after a short
									// pause; the outer loop then checks isClosing.
									if (ClientState == OAPClientState.Disconnecting)
									{
										Thread.Sleep(5);
										break;
									}

									if (stream.DataAvailable)
									{
										// This passes false as the third argument to FromStream,
										// while the main Receive loop passes true.
										string messageFromServer = OAPHelperMethods.FromStream(stream, Encoding, false);
										if (messageFromServer != null)
											MessagesWorker.AddMessage(messageFromServer);
                                        System.Console.WriteLine("ReceiveSubscription: " + messageFromServer);
                                    }
									else if (listenerClient.Client.Poll(0, SelectMode.SelectRead) && listenerClient.Client.Available == 0)
									{
										// The peer closed the connection, so go back to wait on Accept.
										break;
									}

								}
							}
						}
						catch (SocketException ex)
						{
							OAPLogger.Instance.Error($"Socket error code: {ex.SocketErrorCode.ToString()} error code: {ex.ErrorCode.ToString()}", ex);
						}
						catch (Exception ex)
						{
							this.RaiseExceptionHandler(new OAPExceptionEventArgs(ex,
															OAPMessageAction.Unknown, "Communication with Unite server is lost"));
						}
					}
				}
			}
			catch (SocketException ex)
			{
				OAPLogger.Instance.Error($"Socket error code: {ex.SocketErrorCode.ToString()} error code: {ex.ErrorCode.ToString()}", ex);
			}
			catch (Exception ex)
			{
				this.RaiseExceptionHandler(new OAPExceptionEventArgs(ex,
												OAPMessageAction.Unknown, "Communication with Unite server is lost"));
			}
			OAPLogger.Instance.Information("Receive subscription is off");

		}

        /// <summary>
        /// Receive message from Unite server thread method
        /// </summary>
        private void Receive()
		{

			try
			{
				receiveThread = Thread.CurrentThread;

				// The stream belongs to client, and disposing it at the end of the using block
				// also closes the underlying socket.
				using (NetworkStream stream = client?.GetStream())
				{
					while (stream.CanRead)
					{
						// The loop ends on a lost socket, on Disconnect setting isClosing, or on
						// the Disconnecting state.
						if(!IsConnected)
							break;
						if (isClosing)
							break;
						if (ClientState == OAPClientState.Disconnecting)
						{
							Thread.Sleep(5);
							break;
						}
						if (stream.DataAvailable)
						{
							string messageFromServer = OAPHelperMethods.FromStream(stream, Encoding, true);
							if (messageFromServer != null)
								MessagesWorker.AddMessage(messageFromServer);

                            System.Console.WriteLine("Receive: " + messageFromServer);
						}
						else {
							// Sleeping 10 ms when idle keeps this poll loop from spinning at full
							// CPU.
							Thread.Sleep(10);
						}

					}
				}
				// A connection loss is raised only for an unexpected end; a deliberate close or a
				// disconnect in progress ends quietly.
				if (!IsConnected && !isClosing && ClientState != OAPClientState.Disconnecting)
					RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionLost,
								"Communication with Unite server is lost"));

			}
			catch (SocketException ex)
			{
				// Any exception while reading is reported as a lost connection first, then logged
				// or forwarded to OnExceptionHandle.
				RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionLost,
								"Communication with Unite server is lost"));
				OAPLogger.Instance.Error($"Socket error code: {ex.SocketErrorCode.ToString()} error code: {ex.ErrorCode.ToString()}", ex);
			}
			catch (Exception ex)
			{
				RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionLost,
								"Communication with Unite server is lost"));
				this.RaiseExceptionHandler(new OAPExceptionEventArgs(ex,
												OAPMessageAction.Unknown, "Communication with Unite server is lost"));
			}
			OAPLogger.Instance.Information("Receive is off");
		}

		/// <summary>
		/// Renew supervision send
		/// </summary>
		/// <returns>If supervision is send</returns>
		private bool RenewSupervision()
		{
			try
			{
				// Supervision is sent only in the Connected state; in other states the method does
				// nothing and reports true.
				if (ClientState == OAPClientState.Connected)
				{
					SendSupervision();
				}
			}
			catch (SocketException ex)
			{
				// A socket error is only logged and the method still returns true; only other
				// exceptions return false, and KeepAlive ignores the result either way.
				OAPLogger.Instance.Error($"Socket error code: {ex.SocketErrorCode.ToString()} error code: {ex.ErrorCode.ToString()}", ex);
			}
			catch (Exception)
			{
				return false;
			}
			return true;

		}

        /// <summary>
        /// Keep alive connection thread
        /// </summary>
		private void KeepAlive()
		{
			try
			{
				KeepAliveThread = Thread.CurrentThread;

				while (!isClosing)
				{
					// No renewal is attempted while connecting or disconnecting, and the short
					// sleep stops those waits from spinning.
					if (ClientState == OAPClientState.Connecting)
					{
						Thread.Sleep(5);
					}
					else if (ClientState == OAPClientState.Disconnecting)
					{
						Thread.Sleep(5);
					}
					else if (OAPHelperMethods.IsTimeout(timeRenew, (SupervisionTime - 2) * 1000, DateTime.Now))
					{
						// The timer is reset before the send is queued, so the loop does not queue
						// a second supervision while the first is still running.
						timeRenew = DateTime.Now;
						// The send runs on the thread pool so a slow socket write cannot hold up
						// this loop or its check of isClosing.
						Task.Run(() => RenewSupervision());
					}
				}
			}
			catch (SocketException ex)
			{
				OAPLogger.Instance.Error($"Socket error code: {ex.SocketErrorCode.ToString()} error code: {ex.ErrorCode.ToString()}", ex);
			}
			catch (Exception ex)
			{
				OAPLogger.Instance.Error(ex);
			}
			OAPLogger.Instance.Information("Keep alive is off");
		}

        /// <summary>
        /// Is client connected
        /// </summary>
		protected bool IsConnected
		{
			get
			{
				if (client == null)
					return false;
				// TcpClient.Connected reflects the last socket operation, so a silently dropped
				// link may still read as connected until a read or write fails.
				return client.Connected;
			}
		}

        /// <summary>
        /// Connect client
        /// </summary>
        protected void Connect()
		{
			try
			{
                if(!CanConnect())
                    return;
				// ClientState is moved to Connecting here and nothing in this method sets
				// Connected; KeepAlive and RenewSupervision wait until it is changed to Connected
				// elsewhere.
				ClientState = OAPClientState.Connecting;
				// A client that is already connected is rejected by throwing; the catch below then
				// disconnects it and rethrows.
				if (IsConnected)
					throw new Exception("Connected");

				// Removing before adding keeps exactly one OnSubChange handler attached across
				// repeated connects.
				Subscriptions.CollectionChanged -= OnSubChange;
				Subscriptions.CollectionChanged += OnSubChange;

				// IPAddress.Parse accepts only a literal address; a host name in ServerIp throws
				// FormatException, which the general catch cleans up and rethrows.
				IPEndPoint end = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Parameters.ServerIp), Parameters.ServerPort);
				client = new TcpClient();

				// Encryption is rebuilt before the builder so the new builder and the worker get
				// the current cipher.
				Encryption = SetEncryption(Parameters.Algorithm);
				SendingMessageBuilder = SetBuilder();
				MessagesWorker.Encryption = Encryption;
				ClientPort = Parameters.ClientPort;

                client.ReceiveTimeout = Parameters.ReceiveTimeout;
                SupervisionTime = Parameters.SupervisionTime;
                client.SendTimeout = Parameters.SendTimeout;
                // A blocking connect; a refusal or timeout throws SocketException, which resets
                // the state and rethrows to the caller.
                client.Connect(end);

                // The subscription listener accepts on every local interface at ClientPort; it
                // starts listening only in InitReceiveSubscription.
                listenerSubscription = new TcpListener(IPAddress.Any, ClientPort);

				if (IsConnected)
				{
					// isClosing must be cleared before any thread starts, because each thread loop
					// exits as soon as it reads true.
					isClosing = false;
					timeRenew = DateTime.Now;
					InitReceive();
					if (listenerSubscription != null)
					{
						InitReceiveSubscription();
					}
					// MessageList is started before the keep-alive and the worker so that pairing
					// is ready when the first parsed packages arrive.
					MessageList.Start();
					InitKeepAliveThread();
					MessagesWorker.Parameters = Parameters;
					MessagesWorker.Start();
				}
				else
				{
					isClosing = true;
					RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionError, "Not connected"));
				}
			}
			catch (SocketException ex)
			{
				// Both failure paths set Disconnected so CanConnect allows a retry, free the
				// partial resources and pass the exception on.
				ClientState = OAPClientState.Disconnected;
				Disconnect();
				client = null;
				OAPLogger.Instance.Error($"Socket error code: {ex.SocketErrorCode.ToString()} error code: {ex.ErrorCode.ToString()}", ex);
				throw ex;
			}
			catch (Exception e)
			{
				ClientState = OAPClientState.Disconnected;
				Disconnect();
				client = null;
				OAPLogger.Instance.Error(e);
				throw e;
			}

		}

        /// <summary>
        /// Terminate threads
        /// </summary>
		private void UninitializeThreads()
		{
			// Threads are joined only when isClosing is set; Disconnect sets it before calling
			// here so their loops can finish.
			if (isClosing)
			{
				// The subscription thread can finish because Disconnect has already stopped the
				// listener, which unblocks AcceptTcpClient.
				if (receiveSubscriptionThread != null)
				{
					receiveSubscriptionThread.Join();
					Thread.Sleep(100);
					receiveSubscriptionThread = null;

				}
				// receiveThread is not joined; its loop checks isClosing and IsConnected and ends
				// on its own.
				if (KeepAliveThread != null)
				{
					KeepAliveThread.Join();
					Thread.Sleep(100);
					KeepAliveThread = null;
				}


			}

		}

        /// <summary>
        /// Send data to Unite
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="r">Xml package</param>
        /// <returns></returns>
		protected bool SendData<T>(T r) where T : IOAPXMLPackage
		{
			bool toReturn = false;
			try
			{
				// A null package throws and is caught below, so the caller simply gets false; this
				// method never lets an exception escape.
				if (r == null)
				{
					throw new ArgumentNullException();
				}

				byte[] send = new byte[1];

				// The XmlSerializer uses the static type T, so T must be the concrete package type
				// for every element to serialize.
				XmlSerializer xmlser = new XmlSerializer(typeof(T));
				using (MemoryStream ms = new MemoryStream())
				{
					xmlser.Serialize(new OAPXmlWriter(ms, Encoding), r);

					send = ms.ToArray();
				}

                // Nothing is sent in the Disconnected state, but the package has already been
                // serialized at this point.
                if (ClientState == OAPClientState.Disconnected)
                {
                    toReturn = false;
                }
                else if (client?.Client?.Send(send) > 0)
				{
					// Sent requests are recorded so responses can be paired with them later; a
					// sent response removes the entry it completes.
					if (r is OAPRequest)
						MessageList.Add(new SendingRequestItem(r as OAPRequest));
					else if (MessageList.VerifyResponseToRemove(r as OAPResponse))
						MessageList.Remove(r.RequestId);


					toReturn = true;
				}
				else
				{
					toReturn = false;
				}
			}
			catch (SocketException ex)
			{
				OAPLogger.Instance.Error($"Socket error code: {ex.SocketErrorCode.ToString()} error code: {ex.ErrorCode.ToString()}", ex);
				toReturn = false;
			}
			catch (Exception ex)
			{
				OAPLogger.Instance.Error(ex);
				toReturn = false;
			}
			return toReturn;
		}

		/// <summary>
		/// Disconnect client
		/// </summary>
		/// <returns></returns>
		protected bool Disconnect()
		{
			try
			{
				// Order matters: the list is stopped and the listener closed before isClosing is
				// set, so the subscription thread is already unblocked when UninitializeThreads
				// joins it.
				MessageList.Stop();
				if (listenerClient != null)
					listenerClient.Close();
				if (listenerSubscription != null)
					listenerSubscription.Stop();
				if (MessageList != null)
					MessageList.Clear();
				isClosing = true;

				if (MessagesWorker != null)
					MessagesWorker.Stop();

				// Threads are joined and the socket closed only while the client is still
				// connected; after a dropped link these steps are skipped and Subscriptions keeps
				// its items.
				if (IsConnected)
				{
					UninitializeThreads();
					client.Close();
					client.Dispose();
					client = null;

					OAPLogger.Instance.Information("Client disconnected");

					if (Subscriptions != null)
					{
						Subscriptions.CollectionChanged -= OnSubChange;
						Subscriptions.Clear();
					}
				}
				// After a full close client is null, so the result is false; true means the socket
				// was still connected at this point.
				return IsConnected;
			}
			catch (Exception ex)
			{
                // On failure the state is forced to Disconnected, the error is reported both as an
                // event and in the log, and it is thrown again, so Dispose can throw too.
                ClientState = OAPClientState.Disconnected;
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, string.Empty));

                OAPLogger.Instance.Error(ex);
				throw ex;
			}
		}


        /// <summary>
        /// Get subscription item by key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns><see cref="OAPSubscriptionItem"/> </returns>
        protected OAPSubscriptionItem GetSubscriptionItem(string key)
		{
			if (Subscriptions == null)
				return null;
			// Returns the first item whose key matches exactly, or null if none matches.
			return Subscriptions.Where(x => x.Key == key).FirstOrDefault();

		}
		/// <summary>
		/// Maps a message action to its subscription key; actions without a subscription, or a
		/// collection that InitSubscriptions has not filled or that Disconnect has cleared, give
		/// null.
		/// </summary>
		protected OAPSubscriptionItem GetSubscriptionForMessage(OAPMessageAction ac)
		{
			if (ac == OAPMessageAction.Message)
				return GetSubscriptionItem("Message");
			if (ac == OAPMessageAction.MessageConfirmationResponse)
				return GetSubscriptionItem("Message_Confirmation_Response");
			if (ac == OAPMessageAction.Message_With_Confirmation_Request)
				return GetSubscriptionItem("Message_with_Confirmation_Request");
			if (ac == OAPMessageAction.Interactive_Message)
				return GetSubscriptionItem("Interactive_Message");
			if (ac == OAPMessageAction.InteractiveMessageResponse)
				return GetSubscriptionItem("Interactive_Message_Response");
			if (ac == OAPMessageAction.OAXMLAlarm)
				return GetSubscriptionItem("Alarm");
			if (ac == OAPMessageAction.OAXMLAvailabilityQuery)
				return GetSubscriptionItem("Availability_Query");
			if (ac == OAPMessageAction.OAXMLAvailabilityStatus)
				return GetSubscriptionItem("Availability_Status");
			if (ac == OAPMessageAction.OAXMLAvailabilityResponse)
				return GetSubscriptionItem("Availability_Response");
			if (ac == OAPMessageAction.OAXMLUserData)
				return GetSubscriptionItem("User_data");
			if (ac == OAPMessageAction.OAXMLStatusLog)
				return GetSubscriptionItem("Status_Log");
			if (ac == OAPMessageAction.OAXMLEraseMessage)
				return GetSubscriptionItem("Erase_Message");
			if (ac == OAPMessageAction.OAXMLLocationData)
				return GetSubscriptionItem("Location_Data");
			if (ac == OAPMessageAction.OAXMLLocationRequest)
				return GetSubscriptionItem("Location_Request");
			return null;
		}

        /// <summary>
        /// Dispose client
        /// </summary>
		public void Dispose()
        {
            // Dispose delegates to Disconnect and does not call DisconnectClient or raise
            // OnDisconnectClient.
            Disconnect();
		}


    }


}
