/*
 * Connects to an OAP messaging server, keeps the phone elements beneath it in the object tree
 * informed of the link state, and sends them messages and availability queries. Connecting follows
 * one path: connection parameters are rebuilt from the stored properties, the OAPClient is created
 * or reused with its events rewired, and the client connects only when it reports DISCONNECTED.
 * Incoming data is routed by action type to a UniteStateManager, and client events drive logging,
 * reconnection state and the persisted subscription list. A background thread polls phone
 * availability while the Availability_Query subscription is on; the CanAskForRequest flag, cleared
 * by the disconnect and error handlers, ends it.
 */
using CalreVan;
using CalreVan.Common;
using CalreVan.Encryption;
using CalreVan.OAXMLMessages;
using CalreVan.Request.Client;
using Logs.Enum;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Only the configuration properties and the Subscriptions list take part in serialization; the
    /// client, its parameters, the polling thread and the state manager are NonSerialized, so they
    /// are null after deserialization and are rebuilt by ForceConnect.
    /// </summary>
    [Serializable]
    public class UniteServer : SystemIP
    {
        #region - Params -
        /// <summary>
        /// Builds no client and sets no connection parameters; both are created later, when
        /// ForceConnect runs. Subscriptions starts empty if nothing has assigned it.
        /// </summary>
        public UniteServer()
        {
            if (Subscriptions == null)
                Subscriptions = new List<UniteSubscriptionOrderItem>();

            stateManager = new UniteStateManager(this);
        }
        /// <summary>
        /// The order matters: InitConnectionParams must run before InitOapClient, because the
        /// client is built from connectionParams, and SetSubscriptions reads
        /// Oapclient.Subscriptions, so it needs the client to exist.
        /// </summary>
        public UniteServer(string name, string ip, int port) : base(name, ip, port)
        {
            InitConnectionParams();
            if (Subscriptions == null)
                Subscriptions = new List<UniteSubscriptionOrderItem>();

            stateManager = new UniteStateManager(this);
            InitOapClient();
            SetSubscriptions();
        }
        /// <summary>
        /// The availability polling thread; set to null by StopAskThread so that StartAskThread
        /// creates a fresh one.
        /// </summary>
        [NonSerialized]
        private Thread askForRequest;


        [NonSerialized]
        private OAPClient Oapclient;
        [NonSerialized]
        private OAPConnectionParameters connectionParams;

        [NonSerialized]
        private UniteStateManager stateManager;
        /// <summary>
        /// Loop flag for AskForRequest. It is set true when the loop starts and cleared by
        /// StopAskThread, Disconnect, OnException, OnConnectionLost and OnDisconnect, which ends
        /// polling on the next pass.
        /// </summary>
        private bool CanAskForRequest;
        #endregion

        #region - Properties -
        public string Algorithm { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Used both as ClientPort in the connection parameters and as the port in every request
        /// header this class builds.
        /// </summary>
        public int ClientPort { get; set; }
        /// <summary>
        /// Copied into connectionParams.SupervisionTime, and from there into the client's
        /// SupervisionTime, each time the client is initialised.
        /// </summary>
        public int Supervision { get; set; }
        public string Client { get; set; }
        public string OAPVersion { get; set; }
        /// <summary>
        /// Holds the encrypted form that gets serialized; read and write the plain value through
        /// DecryptedPassword.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Excluded from XML, so the plain text is never written out. Any decrypt or encrypt
        /// failure becomes an empty string, so a corrupt stored value gives an empty key, not an
        /// exception.
        /// </summary>
        [XmlIgnore]
        public string DecryptedPassword
        {
            get
            {
                if (string.IsNullOrEmpty(Password))
                    return "";
                try
                {
                    return Seldelor.Utilities.SimpleEncryptor.DecryptFromString(Password);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Password = "";
                    return;
                }
                try
                {
                    Password = Seldelor.Utilities.SimpleEncryptor.EncryptToString(value);
                }
                catch
                {
                    Password = "";
                }
            }
        }

        public List<UniteSubscriptionOrderItem> Subscriptions { get; set; }

        /// <summary>
        /// Rebuilt from the object tree on every read, so each caller sees current children but
        /// pays for a full recursive walk.
        /// </summary>
        [XmlIgnore]
        internal Dictionary<string, IUniteElement> AllPhoneElements
        {
            get
            {
                return MakeDictionaryUniteElements();
            }
        }
        #endregion

        /// <summary>
        /// When the link is down, any client-side connection still open is dropped first, so the
        /// base reconnect logic starts from a closed client.
        /// </summary>
        internal override bool ConnectIfShoudBe()
        {
            if (!IsConnected)
                if (Oapclient != null)
                    Oapclient.DisconnectClient();
            return base.ConnectIfShoudBe();
        }

        /// <summary>
        /// Keys the map by phone number, and the first element found wins on duplicates. For
        /// example, if two descendants both have number 100, only the one met first in the
        /// depth-first walk is kept. The server itself is appended when it is not already in the
        /// list, and only items castable to IUniteElement are kept.
        /// </summary>
        private Dictionary<string, IUniteElement> MakeDictionaryUniteElements()
        {
            var res = new Dictionary<string, IUniteElement>();
            var list = GetAllPhoneElenets(Id);
            if (!list.Any(x => x.Id == Id))
                list.Add(this);
            foreach (var element in list)
            {
                var tmp = element as IUniteElement;
                if (tmp != null)
                    if (!res.ContainsKey(tmp.PhoneNumber))
                        res.Add(tmp.PhoneNumber, tmp);
            }
            return res;
        }

        /// <summary>
        /// Walks the tree depth first: each child is added and then its whole subtree, so a child
        /// always comes before its descendants in the result.
        /// </summary>
        private List<AppObject> GetAllPhoneElenets(long id)
        {
            var res = new List<AppObject>();

            var children = AppObjects.Instance.GetAppObjectsForParentId(id);
            foreach (var ch in children)
            {
                res.Add(ch);
                res.AddRange(GetAllPhoneElenets(ch.Id));
            }

            return res;
        }



        #region - Overrides -
        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Ascom;
        }
        /// <summary>
        /// Reuses the existing parameter object when there is one and copies every setting in again
        /// from the current properties, so edited IP, port, client name, version or algorithm take
        /// effect on the next connect.
        /// </summary>
        private void InitConnectionParams()
        {
            if (connectionParams == null)
                connectionParams = new OAPConnectionParameters(IP, Port, 10);
            else
            {
                connectionParams.ServerIp = IP;
                connectionParams.ServerPort = Port;
            }
            connectionParams.SupervisionTime = Supervision;
            connectionParams.ClientPort = ClientPort;
            connectionParams.ClientName = Client;

            connectionParams.OAPVersion = SetVersion();

            connectionParams.Algorithm = SetAlgorithm();

        }

        #endregion



        #region - Interactions -
        /// <summary>
        /// Sends one availability query per phone element, skipping groups, with CallID set to that
        /// element's number. When item is null the headers go out with no availability or delivery
        /// status. Otherwise each flag is attached only if the client reports support for that
        /// subscription key.
        /// </summary>
        private void AskForAvailability(UniteSubscriptionOrderItem item)
        {
            if (Oapclient != null)
            {
                foreach (var element in AllPhoneElements)
                {
                    if (!(element.Value is UnitePhoneGroup))
                    {
                        var header = new OAPClientRequestHeader(ClientPort);
                        header.CallID = element.Value.PhoneNumber;
                        if (item != null)
                        {
                            if (Oapclient.CheckSubscriptionAvailability(item.Key))
                                header.Availability = new AvailabilityStatus();
                            if (Oapclient.CheckSubscriptionDelivery(item.Key))
                                header.Delivery = new DeliveryStatus();
                        }
                        Oapclient.AskForAvailabilityQuery(header);
                    }
                }
            }
        }
        /// <summary>
        /// Runs on the background thread. While Availability_Query is active it queries all phones
        /// and then waits one second. The loop keeps spinning, without querying, while the
        /// subscription is inactive, and stops when the flag is cleared. Any exception is logged
        /// and ends the thread.
        /// </summary>
        private void AskForRequest()
        {
            try
            {
                CanAskForRequest = true;
                while (CanAskForRequest)
                {
                    UniteSubscriptionOrderItem item;
                    if (IsSubscriptionActive("Availability_Query", out item))
                    {
                        AskForAvailability(item);
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Unite Server AskForRequest: ", ex);
            }
        }
        /// <summary>
        /// Sends an interactive message to order.PhoneNumber. The availability and delivery flags
        /// come from the Interactive_Message subscription.
        /// </summary>
        internal void SendInteractiveMessage(UniteSendBaseMessageOrder order)
        {
            if (Oapclient != null)
            {
                var header = new OAPClientRequestHeader(ClientPort);
                header.CallID = order.PhoneNumber + "";
                if (Oapclient.CheckSubscriptionAvailability("Interactive_Message"))
                    header.Availability = new AvailabilityStatus();
                if (Oapclient.CheckSubscriptionDelivery("Interactive_Message"))
                    header.Delivery = new DeliveryStatus();

                var mes = new InteractiveMessage();
                mes.Message = MakeMessageBase(order);

                // When the order supplies no options, two defaults are added on layer 1: Accept
                // (ID 1, key A) and Reject (ID 2, key C). Their responses are the localized
                // "Accepted" and "Rejected" texts, and Accept also sets a time-to-live of 600 and
                // shows layer 2.
                if (mes.Options.Count == 0)
                {

                    var opt1 = new CalreVan.OAXMLMessages.Option();
                    opt1.ID = 1;
                    opt1.ListOrder = 1;
                    opt1.DisplayLayer = 1;
                    opt1.Text = "Accept";
                    opt1.FunctionKey = "A";
                    opt1.OnSelection = new System.Collections.Generic.List<CalreVan.OAXMLMessages.OptionOn_selection>();
                    opt1.OnSelection.Add(new CalreVan.OAXMLMessages.OptionOn_selection() { DataResponse = dictionary.Instance["Accepted"], New_time_to_live = 600, Show_next_layer = 2 });

                    var opt2 = new CalreVan.OAXMLMessages.Option();
                    opt2.ID = 2;
                    opt2.ListOrder = 2;
                    opt2.DisplayLayer = 1;
                    opt2.Text = "Reject";
                    opt2.FunctionKey = "C";
                    opt2.OnSelection = new System.Collections.Generic.List<CalreVan.OAXMLMessages.OptionOn_selection>();
                    opt2.OnSelection.Add(new CalreVan.OAXMLMessages.OptionOn_selection() { DataResponse = dictionary.Instance["Rejected"] });

                    mes.Options.Add(opt1);
                    mes.Options.Add(opt2);
                }


                // Zero, negative and one repetition all send once. Above one, the same message is
                // sent RepetitionsCount times with a pause of TimeInterval seconds after each
                // send, including the last, and it blocks the calling thread. For example, a count
                // of 3 with an interval of 5 gives three sends and about 15 seconds blocked.
                if (order.RepetitionsCount <= 1)
                    Oapclient.SendInteractiveMessage(header, mes);
                else
                {
                    for (var i = 0; i < order.RepetitionsCount; i++)
                    {
                        Oapclient.SendInteractiveMessage(header, mes);
                        Thread.Sleep(order.TimeInterval * 1000);
                    }
                }
            }
        }
        /// <summary>
        /// Sends a message that asks for confirmation, using the flags of the
        /// Message_with_Confirmation_Request subscription. The repetition rule is the same as for
        /// interactive messages.
        /// </summary>
        internal void SendMessageWithRequest(UniteSendBaseMessageOrder order)
        {
            if (Oapclient != null)
            {
                var header = new OAPClientRequestHeader(ClientPort);
                header.CallID = order.PhoneNumber + "";
                if (Oapclient.CheckSubscriptionAvailability("Message_with_Confirmation_Request"))
                    header.Availability = new AvailabilityStatus();
                if (Oapclient.CheckSubscriptionDelivery("Message_with_Confirmation_Request"))
                    header.Delivery = new DeliveryStatus();

                var mes = new MessageWithConfirmationRequest();
                mes.Message = MakeMessageBase(order);

                // The reject-removal element is added when CanReject is true and left out
                // otherwise.
                if (order.CanReject)
                    mes.RemoveRejectOption = new MessageWithConfirmationReQuestRemoveReject();
                if (order.RepetitionsCount <= 1)
                    Oapclient.SendMessageWithConfirmationRequest(header, mes);
                else
                {
                    for (var i = 0; i < order.RepetitionsCount; i++)
                    {
                        Oapclient.SendMessageWithConfirmationRequest(header, mes);
                        Thread.Sleep(order.TimeInterval * 1000);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the order onto a protocol message with exactly one indication, which holds one
        /// repetition entry. RepetitionsCount and TimeInterval therefore travel inside the message
        /// as well as driving the resend loops in the senders.
        /// </summary>
        private CalreVan.OAXMLMessages.Message MakeMessageBase(UniteSendBaseMessageOrder order)
        {
            var message = new CalreVan.OAXMLMessages.Message();

            {
                message.Subject = order.Subject;
                message.Body = order.Body;
                message.TTL = order.MessageTime;
                message.Tag = order.MessageCategory;
                message.Indications = new System.Collections.Generic.List<CalreVan.OAXMLMessages.Indication>();

                var ind = new Indication();
                ind.Beep = order.Beep;
                ind.Colour = order.Color;
                ind.Intensity = order.Intensity;
                if (order.Urgent)
                    ind.Urgent = new MessageUrgentOption();
                ind.Repetitions = new System.Collections.Generic.List<CalreVan.OAXMLMessages.IndicationRepetition>();
                ind.Repetitions.Add(new CalreVan.OAXMLMessages.IndicationRepetition()
                {
                    IntervalTime = order.TimeInterval,
                    NumberOfRepetitions = order.RepetitionsCount
                });

                message.Indications.Add(ind);
                message.Priority = order.Priority;
            }
            return message;
        }
        /// <summary>
        /// Unlike the other two senders, this one builds a new Message for every send instead of
        /// reusing a single instance.
        /// </summary>
        internal void SendNormalMessage(UniteSendBaseMessageOrder order)
        {
            if (Oapclient != null)
            {
                var header = new OAPClientRequestHeader(ClientPort);
                header.CallID = order.PhoneNumber + "";
                if (Oapclient.CheckSubscriptionAvailability("Message"))
                    header.Availability = new AvailabilityStatus();
                if (Oapclient.CheckSubscriptionDelivery("Message"))
                    header.Delivery = new DeliveryStatus();

                if (order.RepetitionsCount <= 1)
                    Oapclient.SendNormalMessage(header, MakeMessageBase(order));
                else
                {
                    for (var i = 0; i < order.RepetitionsCount; i++)
                    {
                        Oapclient.SendNormalMessage(header, MakeMessageBase(order));
                        Thread.Sleep(order.TimeInterval * 1000);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the subscription exists and its State is true; a null State
        /// counts as inactive. The subscription is returned through sub even when it is inactive,
        /// or null when it is not found.
        /// </summary>
        private bool IsSubscriptionActive(string key, out UniteSubscriptionOrderItem sub)
        {
            bool res = false;

            sub = GetSubscription(key);

            if (sub != null)
                res = sub.State.HasValue ? sub.State.Value : false;

            return res;
        }
        /// <summary>
        /// A null or empty key, or no match, gives null. When keys repeat, the first entry with the
        /// key is returned.
        /// </summary>
        private UniteSubscriptionOrderItem GetSubscription(string Key)
        {
            UniteSubscriptionOrderItem res = null;
            if (string.IsNullOrEmpty(Key))
                return null;
            if (Subscriptions != null)
            {
                var tmp = Subscriptions.Where(x => x.Key == Key).FirstOrDefault();
                if (tmp != null)
                    res = tmp;
            }
            return res;
        }


        #endregion



        #region - Communications -
        /// <summary>
        /// The client is created once and then reused, with fresh parameters and supervision time
        /// pushed into it. Events are rewired and subscriptions reinitialised on every call.
        /// </summary>
        private void InitOapClient()
        {
            if (Oapclient == null)
                Oapclient = new OAPClient(connectionParams, Utilities.Tools.TorlarenLogger.Instance.API, null);
            else
            {
                Oapclient.Parameters = connectionParams;
                Oapclient.SupervisionTime = connectionParams.SupervisionTime;
            }
            AssignEvents();
            Oapclient.InitSubscriptions();
        }
        /// <summary>
        /// Rebuilds the state manager if deserialization left it null. It also replaces the polling
        /// thread with a new, unstarted one, which StartAskThread later starts. Connecting is
        /// requested only from the DISCONNECTED state, and the result is whatever IsConnected
        /// reports afterwards. Any exception logs ConnectionFailed and returns false.
        /// </summary>
        protected override bool ForceConnect()
        {
            bool res = false;
            try
            {
                if (stateManager == null)
                    stateManager = new UniteStateManager(this);

                InitConnectionParams();
                askForRequest = new Thread(AskForRequest);
                askForRequest.IsBackground = true;

                InitOapClient();


                if (Oapclient.ClientState == OAPClientState.DISCONNECTED)
                    Oapclient.ConnectAndRegisterClient();

                res = IsConnected;
            }
            catch (Exception ex)
            {
                AddLogAndSetDeviceState(LogType.ConnectionFailed);
                LogsTools.AddErrorToFileWithInnerExceptions("UniteServer ForceConnect: ", ex);
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Unsubscribing first means repeated InitOapClient calls leave exactly one handler per
        /// event instead of stacking duplicates.
        /// </summary>
        private void AssignEvents()
        {
            RemoveEvents();

            Oapclient.OnConnectClient += OnConnected;
            Oapclient.OnConnectionLostClient += OnConnectionLost;
            Oapclient.OnDisconnectClient += OnDisconnect;
            Oapclient.OnExceptionHandle += OnException;
            Oapclient.OnDataReceived += OnMessageReceived;
            Oapclient.OnSubscriptionChange += OnSubscriptionChange;


        }
        private void RemoveEvents()
        {
            Oapclient.OnConnectClient -= OnConnected;
            Oapclient.OnConnectionLostClient -= OnConnectionLost;
            Oapclient.OnDisconnectClient -= OnDisconnect;
            Oapclient.OnExceptionHandle -= OnException;
            Oapclient.OnDataReceived -= OnMessageReceived;
            Oapclient.OnSubscriptionChange -= OnSubscriptionChange;

        }
        /// <summary>
        /// Removes local subscriptions whose key the client no longer lists. It iterates over a
        /// copy so that removing items does not break the loop. With no client, nothing is removed.
        /// Returns true when anything was dropped, so the caller knows to save.
        /// </summary>
        private bool FindToRemoveNotExistedSubscription()
        {
            bool res = false;
            foreach (var subOnAppObject in Subscriptions.ToList())
            {
                var tmp = Oapclient?.Subscriptions.Where(x => x.Key == subOnAppObject.Key).FirstOrDefault();
                if (Oapclient != null && tmp == null)
                {
                    Subscriptions.Remove(subOnAppObject);
                    res = true;
                }
            }
            return res;
        }
        /// <summary>
        /// Merges one client subscription into the local list. If the key is new it is added, even
        /// with a null State, and the method reports a change. If it exists and the event has a
        /// State, it is changed only when CompareTo differs. If it exists and the event State is
        /// null, nothing changes. Example: local Message is false and the event says true, so
        /// Change is applied and true is returned.
        /// </summary>
        private bool FindToModifySubscription(OAPSubscriptionItem e)
        {
            UniteSubscriptionOrderItem subNew = new UniteSubscriptionOrderItem();
            subNew.State = e.State;
            subNew.Name = e.Name;
            subNew.Key = e.Key;

            bool isChanged = false;

            var subOnAppObject = Subscriptions.Where(x => x.Key == e.Key).FirstOrDefault();
            if (subOnAppObject != null)
            {
                if (e.State != null)
                {
                    isChanged = subOnAppObject.CompareTo(subNew) != 0;

                    if (isChanged)
                        subOnAppObject.Change(subNew);
                }
            }
            else
            {
                Subscriptions.Add(subNew);
                isChanged = true;
            }
            return isChanged;
        }
        /// <summary>
        /// Saves the whole object store, but only when the merge actually changed something.
        /// </summary>
        private void OnSubscriptionChange(object sender, OAPSubscriptionItem e)
        {
            if (FindToModifySubscription(e))
            {
                AppObjects.Instance.Save();
            }
        }

        /// <summary>
        /// Join waits until the loop sees the cleared flag, which can take up to one query round
        /// plus the one-second sleep. The reference is then set to null so the next start creates a
        /// new thread.
        /// </summary>
        private void StopAskThread()
        {
            CanAskForRequest = false;
            if (askForRequest != null)
                if (askForRequest.IsAlive)
                {
                    askForRequest.Join();
                    Thread.Sleep(1000);
                }
            askForRequest = null;
        }

        /// <summary>
        /// Marks the children and the server disconnected, shuts the client down and drops it, so
        /// the next ForceConnect builds a new client. An alarm is raised only when the connection
        /// is not permanent. When there is no client, this skips straight to the base disconnect.
        /// </summary>
        public override bool Disconnect()
        {
            CanAskForRequest = false;

            if (Oapclient != null)
            {

                if (!ifPermanentConnection)
                {
                    var al = new Alarm(
                                LogType.ConnectionDisconnected,
                                this,
                                Name,
                                dictionary.Instance["Error connection. Device is not connected"],
                                DateTime.Now);
                    Kernel.Instance.AddLog(al);
                }
                SetAllChildren(false);
                SetConnectedState(false);
                Oapclient?.DisconnectClient();
                Oapclient = null;
            }
            return base.Disconnect();
        }


        /// <summary>
        /// Every exception is logged as ErrorInCommunication with the localized description.
        /// Cryptographic errors replace that text with the key-error message. Both cryptographic
        /// and socket errors stop polling and disconnect if the server is connected.
        /// </summary>
        private void OnException(object sender, OAPExceptionEventArgs e)
        {

            string mes = dictionary.Instance[e.Descritption];
            if (e.Exception != null)
            {
                if (e.Exception is CryptographicException)
                {
                    mes = dictionary.Instance["EncryptionKeyError"];
                    CanAskForRequest = false;
                    if (IsConnected)
                        Disconnect();
                }
                else if (e.Exception is SocketException)
                {
                    CanAskForRequest = false;
                    if (IsConnected)
                        Disconnect();
                }
            }

            var log = new DeviceLog(LogType.ErrorInCommunication, this, Name, mes, e.ExceptionDate);
            Kernel.Instance.AddLog(log);
        }




        /// <summary>
        /// Searches every descendant under this server for an IUniteElement with the given number.
        /// Returns the first match, or null when there is none.
        /// </summary>
        public AppObject GetSender(string sender)
        {
            return AppObjects.Instance.GetAllChildrenForParentId(Id).OfType<IUniteElement>().Where(x => x.PhoneNumber == sender).FirstOrDefault() as AppObject;
        }
        public bool IsUserData(OAPMessageAction action)
        {
            if (action == OAPMessageAction.ALARM_RESULT)
                return true;

            return false;
        }
        public bool IsAvailabilityResponse(OAPMessageAction action)
        {
            if (action == OAPMessageAction.AVAILABILITY_QUERY_RESULT)
                return true;

            return false;
        }
        /// <summary>
        /// True for LOG_STATUS, RESPONSE_STATUS, DELIVERY_STATUS and AVAILABILITY_RESULT.
        /// </summary>
        public bool IsStatus(OAPMessageAction action)
        {
            if (IsLogStatus(action) || IsResponseStatus(action) || IsDeliveryStatus(action) || IsAvailabilityStatus(action))
                return true;
            return false;
        }
        public bool IsLogStatus(OAPMessageAction action)
        {
            if (action == OAPMessageAction.LOG_STATUS)
                return true;
            return false;

        }
        public bool IsResponseStatus(OAPMessageAction action)
        {
            if (action == OAPMessageAction.RESPONSE_STATUS)
                return true;
            return false;

        }
        public bool IsAvailabilityStatus(OAPMessageAction action)
        {
            if (action == OAPMessageAction.AVAILABILITY_RESULT)
                return true;
            return false;

        }
        public bool IsDeliveryStatus(OAPMessageAction action)
        {
            if (action == OAPMessageAction.DELIVERY_STATUS)
                return true;
            return false;

        }
        public bool IsConnectionErrorResult(OAPMessageAction ac)
        {
            if (ac == OAPMessageAction.CLIENT_REGISTRATION_ERROR || ac == OAPMessageAction.CLIENT_LOGON_ERROR || ac == OAPMessageAction.CLIENT_POLLING_ERROR)
                return true;
            return false;
        }
        /// <summary>
        /// Returns true for all three availability actions: the query, the query result and the
        /// plain result.
        /// </summary>
        public bool IsAnyAvailabilityErrorResult(OAPMessageAction ac)
        {
            switch (ac)
            {
                case (OAPMessageAction.AVAILABILITY_QUERY):
                case (OAPMessageAction.AVAILABILITY_QUERY_RESULT):
                case (OAPMessageAction.AVAILABILITY_RESULT):
                    return true;
                default:
                    break;
            }
            return false;
        }
        /// <summary>
        /// MESSAGE is listed here, but IsMessageRequest also matches it and is checked earlier in
        /// OnMessageReceived, so a MESSAGE is routed to SetMessageLog rather than SetMessageResult.
        /// </summary>
        public bool IsAnyMessageSendingResult(OAPMessageAction ac)
        {
            switch (ac)
            {
                case (OAPMessageAction.MESSAGE):
                case (OAPMessageAction.INTERACTIVE_MESSAGE_RESULT):
                case (OAPMessageAction.MESSAGE_WITH_CNF_REQ_RESULT):
                    return true;
                default:
                    break;
            }
            return false;
        }
        public bool IsSupervision(OAPMessageAction ac)
        {
            if (ac == OAPMessageAction.CLIENT_POLLING_ERROR)
                return true;
            return false;
        }
        public bool IsAnyAlarm(OAPMessageAction ac)
        {
            if (IsAlarm(ac))
                return true;
            return false;
        }
        public bool IsAlarm(OAPMessageAction ac)
        {
            if (ac == OAPMessageAction.ALARM)
                return true;
            return false;
        }
        public bool IsEraseMessage(OAPMessageAction ac)
        {
            if (ac == OAPMessageAction.ERASE_MESSAGE_RESULT)
                return true;
            return false;
        }
        public bool IsAnySubscriptionAction(OAPMessageAction ac)
        {
            return IsSubscriptionStart(ac) || IsSubscriptionStop(ac);
        }
        public bool IsSubscriptionStart(OAPMessageAction ac)
        {
            if (ac == OAPMessageAction.SUBSCRIPTION_START_RESULT)
                return true;
            return false;
        }
        public bool IsSubscriptionStop(OAPMessageAction ac)
        {
            if (ac == OAPMessageAction.SUBSCRIPTION_STOP_RESULT)
                return true;
            return false;
        }
        public bool IsMessageRequest(OAPMessageAction action)
        {
            if (action == OAPMessageAction.MESSAGE || action == OAPMessageAction.INTERACTIVE_MESSAGE || action == OAPMessageAction.MESSAGE_WITH_CNF_REQ)
                return true;
            return false;
        }

        public bool IsLocationResponse(OAPMessageAction ac)
        {
            return ac == OAPMessageAction.LOCATION_RESULT;
        }
        public bool IsLocationData(OAPMessageAction ac)
        {
            return ac == OAPMessageAction.LOCATION_DATA;
        }
        /// <summary>
        /// Incoming data is ignored while not connected. The first predicate that matches decides
        /// the handler, so the order of the checks matters. For example, AVAILABILITY_RESULT goes
        /// to SetStatus, AVAILABILITY_QUERY_RESULT goes to SetAvailabilityResponse, and anything
        /// unmatched goes to SetOtherLog.
        /// </summary>
        private void OnMessageReceived(object sender, MessageReceiveResult e)
        {
            if (IsConnected)
            {
                if (IsEraseMessage(e.MessageFromServer.Action))
                    stateManager.SetEraseMessage(e);
                else if (IsLocationData(e.MessageFromServer.Action))
                    stateManager.SetLocationData(e);
                else if (IsLocationResponse(e.MessageFromServer.Action))
                    stateManager.SetLocationResponse(e);
                else if (IsMessageRequest(e.MessageFromServer.Action))
                    stateManager.SetMessageLog(e);
                else if (IsAnyMessageSendingResult(e.MessageFromServer.Action))
                    stateManager.SetMessageResult(e);
                else if (IsAnyAlarm(e.MessageFromServer.Action))
                    stateManager.SetAlarm(e);
                else if (IsStatus(e.MessageFromServer.Action))
                    stateManager.SetStatus(e);
                else if (IsUserData(e.MessageFromServer.Action))
                    stateManager.SetUserDataMessage(e);
                else if (IsAvailabilityResponse(e.MessageFromServer.Action))
                    stateManager.SetAvailabilityResponse(e);
                else
                    stateManager.SetOtherLog(e);
            }
        }
        /// <summary>
        /// Logs the localized reason and marks the children disconnected, with an extra alarm when
        /// the connection is not permanent. It does not close the client or change the server's own
        /// connected flag.
        /// </summary>
        public void DisconnectServer(string desc = null)
        {
            AddLogAndSetDeviceState(LogType.ConnectionDisconnected, dictionary.Instance[desc]);

            if (!ifPermanentConnection)
            {
                var al = new Alarm(
                            LogType.ConnectionDisconnected,
                            this,
                            Name,
                            dictionary.Instance["Error connection. Device is not connected"],
                            DateTime.Now);
                Kernel.Instance.AddLog(al);
            }
            SetAllChildren(false);
        }
        private void OnDisconnect(object sender, OAPEventArgs e)
        {
            CanAskForRequest = false;
            DisconnectServer(e.Descritption);
        }
        /// <summary>
        /// A logon error while connected leads to a full Disconnect. A registration error is only
        /// logged as ConnectionFailed. Every other result only stops polling.
        /// </summary>
        private void OnConnectionLost(object sender, OAPConnectionEventArgs args)
        {
            CanAskForRequest = false;
            if (args.ConnResult == OapConnectionResult.LogOnError)
            {
                if (IsConnected)
                {
                    AddLogAndSetDeviceState(LogType.ConnectionDisconnected, dictionary.Instance[args.Descritption]);
                    Disconnect();
                }
            }
            else if (args.ConnResult == OapConnectionResult.RegistrationError)
                AddLogAndSetDeviceState(LogType.ConnectionFailed, dictionary.Instance[args.Descritption]);
        }
        /// <summary>
        /// Merges every subscription the client knows into the local list. The loop does not stop
        /// early, so every item is merged, and true is returned if any of them changed.
        /// </summary>
        private bool SetSubscriptions()
        {
            bool res = false;
            foreach (var sub in Oapclient.Subscriptions)
            {
                if (FindToModifySubscription(sub))
                    res = true;
            }
            return res;
        }
        /// <summary>
        /// Because of the short-circuit, stale local subscriptions are pruned only when the merge
        /// changed nothing; otherwise the removal waits for a later connect. Afterwards, every
        /// subscription marked on is sent again, iterating over a copy because sending can add
        /// entries to Subscriptions.
        /// </summary>
        private void OnConnected(object sender, OAPEventArgs e)
        {
            AddLogAndSetDeviceState(LogType.ConnectionSuccess, dictionary.Instance[e.Descritption]);

            SetAllChildren(true);

            Kernel.Instance.SetState(this, State.damage, false);
            if (SetSubscriptions() || FindToRemoveNotExistedSubscription())
                AppObjects.Instance.Save();

            //підвантаження state-ів після з'єднання
            if (Subscriptions != null)
            {
                foreach (var item in Subscriptions.ToList())
                {
                    if (item != null)
                        if (item.State.HasValue)
                            if (item.State.Value)
                                SendSubscription(item);
                }
            }
        }
        /// <summary>
        /// Creates the thread only when none exists, then starts it if it is not already running.
        /// Calling this while polling is active does nothing.
        /// </summary>
        private void StartAskThread()
        {
            if (askForRequest == null)
            {
                askForRequest = new Thread(AskForRequest);
                askForRequest.IsBackground = true;
            }
            if (askForRequest != null && !askForRequest.IsAlive)
            {
                askForRequest.Start();
            }
        }
        /// <summary>
        /// Resolves each phone element through the object store by Id before setting its connected
        /// state; elements no longer in the store are skipped.
        /// </summary>
        protected override void SetAllChildren(bool condition)
        {
            foreach (var element in AllPhoneElements)
            {
                var appObject = AppObjects.Instance.GetAppObjectById(element.Value.Id);
                if (appObject != null)
                    appObject.SetConnectedState(condition);
            }
        }
        /// <summary>
        /// Compares the setting with the localized name of AES. On a match it uses AES-256 in ECB
        /// mode with PKCS7 padding, keyed with the decrypted password; any other value, including
        /// null, means no encryption.
        /// </summary>
        private IAlgorithmPacket SetAlgorithm()
        {
            if (Algorithm == dictionary.Instance[OAPEncryptionType.AES.ToString()])
            {
                return new OAPAesAlgorithmPacket(DecryptedPassword, 256, CipherMode.ECB, PaddingMode.PKCS7);
            }
            else
                return new OAPAlgorithmPacket(OAPEncryptionType.None, "");
        }
        /// <summary>
        /// Only the exact string "V4" selects V4; null, empty or any other text gives V4_5.
        /// </summary>
        private OAPProtocolVersion SetVersion()
        {
            if (OAPVersion == "V4")
                return OAPProtocolVersion.V4;
            return OAPProtocolVersion.V4_5;
        }
        #endregion

        #region - Commands -
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<LogType>()
                {
                    LogType.AlarmAcknowledged,
                    LogType.BackUpDbError,
                    LogType.MessageSended,
                    LogType.CheckEnabled,
                    LogType.AlarmResult,
                    LogType.ErrorInCommunication,
                    LogType.LostHD,
                    LogType.NisModule_Version,
                    LogType.ServerNotActive,

                    LogType.ClearMemory,
                    LogType.MemoryCleared,


                    LogType.Ascom_LocationData,
                    LogType.Ascom_LocationResponse,
                    LogType.Ascom_MessageRequest,
                    LogType.Ascom_MessageResult,
                    LogType.Ascom_Alarm,
                    LogType.Ascom_Status,
                    LogType.Ascom_UserDataMessage,
                    LogType.Ascom_AvailabilityResponse,
                    LogType.Ascom_OtherMessage,


                    LogType.Ascom_SubscriptionStart,
                    LogType.Ascom_SubscriptionStop,
                    LogType.Ascom_SubscriptionChange,

                    LogType.Ascom_EraseMessage,
                    LogType.Ascom_SupervisionLog,
                    LogType.Ascom_ConnectionError,


                    LogType.Ascom_AskAvailability,
                    LogType.Ascom_ClearAskAvailability,

                    LogType.Ascom_DeliveryStatus,
                    LogType.Ascom_AvailabilityStatus,
                    LogType.Ascom_ResponseStatus,
                    LogType.Ascom_LogStatus,

                };
                // The device-specific types come first, followed by whatever the base class
                // offers.
                res.AddRange(base.PossibleLogTypes);
                return res;
            }
        }
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> res = new List<Order>()
                {
                    new UniteSubscriptionsOrder(OrderKind.ManageUniteSubscriptions, Id)
                };
                return res;
            }
        }
        /// <summary>
        /// Null orders and kinds other than subscription management are ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (order != null)
            {
                if (order.Kind == OrderKind.ManageUniteSubscriptions)
                    //загальне керування потоком subscription запитів
                    SendSubscriptionAction(order as UniteSubscriptionsOrder);
            }
        }

        /// <summary>
        /// Does nothing when there is no client or State is null. Availability_Query never goes to
        /// the server: turning it on or off records the state locally, starts or stops the polling
        /// thread and logs the action. Turning it off also clears the client's pending queries.
        /// Every other key is sent as a start or stop request, with CallID set to the server's own
        /// PhoneNumber.
        /// </summary>
        private void SendSubscription(UniteSubscriptionOrderItem actionItem)
        {
            if (Oapclient != null)
            {
                //відправка запиту start\stop
                if (actionItem.State != null)
                {
                    if (actionItem.State.Value)
                    {
                        if (actionItem.Key == "Availability_Query")
                        {
                            OnSubscriptionChange(null, new OAPSubscriptionItem("Availability_Query", "Availability_Query", OAPMessageAction.AVAILABILITY_QUERY) { State = true });
                            StartAskThread();

                            var log = new DeviceLog(LogType.Ascom_AskAvailability, this, Name, Log.GetTypeDescription(LogType.Ascom_AskAvailability) + " Availability_Query", DateTime.Now);
                            Kernel.Instance.AddLog(log);
                        }
                        else
                        {
                            var header = new OAPClientRequestHeader(ClientPort);
                            if (Oapclient.CheckSubscriptionAvailability(actionItem.Key))
                                header.Availability = new AvailabilityStatus();
                            if (Oapclient.CheckSubscriptionDelivery(actionItem.Key))
                                header.Delivery = new DeliveryStatus();

                            header.CallID = PhoneNumber + "";
                            var body = new OAPClientRequestBody(actionItem.Key, SubscriptionState.Start);
                            Oapclient.StartSimpleService("subscriptionStart", header, body);

                        }
                    }
                    else
                    {

                        if (actionItem.Key == "Availability_Query")
                        {
                            Oapclient.ClearAvailabilityQuery();
                            OnSubscriptionChange(null, new OAPSubscriptionItem("Availability_Query", "Availability_Query", OAPMessageAction.AVAILABILITY_QUERY) { State = false });
                            StopAskThread();

                            var log = new DeviceLog(LogType.Ascom_ClearAskAvailability, this, Name, Log.GetTypeDescription(LogType.Ascom_ClearAskAvailability) + " Availability_Query", DateTime.Now);
                            Kernel.Instance.AddLog(log);
                        }
                        else
                        {

                            var header = new OAPClientRequestHeader(ClientPort);
                            if (Oapclient.CheckSubscriptionAvailability(actionItem.Key))
                                header.Availability = new AvailabilityStatus();
                            if (Oapclient.CheckSubscriptionDelivery(actionItem.Key))
                                header.Delivery = new DeliveryStatus();

                            header.CallID = PhoneNumber + "";
                            var body = new OAPClientRequestBody(actionItem.Key, SubscriptionState.Stop);

                            Oapclient.StopSimpleService("subscriptionStop", header, body);
                        }

                    }
                }
            }

        }
        /// <summary>
        /// Only keys already in the local list are acted on, and only when the requested State
        /// differs from the stored one; unknown keys are ignored. The requested item is what gets
        /// sent, so a requested null State passes this check but SendSubscription then does nothing
        /// with it.
        /// </summary>
        private void SendSubscriptionAction(UniteSubscriptionsOrder o)
        {
            if (o.Subscriptions != null)
            {
                foreach (var a in o.Subscriptions)
                {
                    var sub = GetSubscription(a.Key);
                    if (sub != null)
                    {
                        if (sub.State != a.State)
                        {
                            SendSubscription(a);
                        }
                    }
                }
            }
        }
        #endregion


        #region - PublicProperties -
        /// <summary>
        /// Adds damage to the base states; OnConnected clears it through Kernel.SetState.
        /// </summary>
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> res = new List<State>();
                res.AddRange(base.PossibleStates);
                res.Add(State.damage);
                return res;
            }
        }
        #endregion

        /// <summary>
        /// Only forwards to the base; Disconnect and SetAllChildren rely on it to update the
        /// connected flag.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            return base.SetConnectedState(value);
        }
    }
}
