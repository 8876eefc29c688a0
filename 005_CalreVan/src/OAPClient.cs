/*
 * OAP protocol client built on OAPBaseClient. It connects and registers with the server, starts
 * and stops services, sends messages, and answers server requests. Every sender follows the same
 * path: check ClientState, build the request through SendingMessageBuilder, hand it to SendData,
 * and report failures through RaiseExceptionHandler instead of throwing. ConnectAndRegisterClient
 * must run first, because it is what moves ClientState to Connected; senders called before that
 * return without sending. Service commands and responses then sleep CommandIntervalTime, so calls
 * are spaced apart. Incoming requests get acceptance, availability and delivery replies on
 * background tasks, depending on the matching subscription's flags.
 */
using CalreVan.Request;
using CalreVan.Request.Client;
using CalreVan.Response;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CalreVan.Common;
using CalreVan.OAXMLMessages;

namespace CalreVan
{
    /// <summary>
    /// Adds connection lifecycle and message sending on top of the socket handling, state and
    /// message list held in OAPBaseClient.
    /// </summary>
    public class OAPClient : OAPBaseClient
    {
        /// <summary>
        /// Ustawia czas odczekania dla komend wysłanych do serwera
        /// </summary>
        public int CommandIntervalTime { get; set; }
        /// <summary>
        /// Read once from Parameters in the constructor; this class does not re-read
        /// Parameters.OAPVersion later.
        /// </summary>
        public OAPProtocolVersion OAPVersion { get; set; }
        /// <summary>
        /// The encoding is optional and passed to the base unchanged. CommandIntervalTime starts at
        /// 1000 ms, so each service command or response that sleeps blocks its caller for about one
        /// second.
        /// </summary>
        public OAPClient(OAPConnectionParameters parameters, Seldelor.Utilities.Logger.IItemsLogger l, System.Text.Encoding en = null) : base(parameters, l, en)
        {
            OAPVersion = Parameters.OAPVersion;
            CommandIntervalTime = 1000;
        }
        /// <summary>
        /// Macierz opisów kodów statusu odpowiedzi
        /// </summary>
        /// <param name="s"></param>
        public void AddStatusDescription(StatusTypeDescriptionBase s)
        {
            // The description is registered through the static Instance, not through this client,
            // so it is not tied to this connection.
            ResponseStatusCodeDescription.Instance.AddStatusDescription(s);
        }
        /// <summary>
        /// Check if subscription use availability
        /// </summary>
        /// <param name="key">Subscription key</param>
        /// <returns></returns>
        public bool CheckSubscriptionAvailability(string key)
        {
            // Starts as false, so an unknown key returns false instead of an error.
            bool b = false;
            // A null result means no subscription exists for this key.
            var sub = GetSubscriptionItem(key);
            if (sub != null)
            {
                b = sub.UseAvailability;
            }
            return b;
        }
        /// <summary>
        /// Check if subscription use delivery
        /// </summary>
        /// <param name="key">Subscription key</param>
        /// <returns></returns>
        public bool CheckSubscriptionDelivery(string key)
        {
            // Same rule as the availability check: a missing subscription yields false.
            bool b = false;
            var sub = GetSubscriptionItem(key);
            if (sub != null)
            {
                b = sub.UseDelivery;
            }
            return b;
        }

        /// <summary>
        /// Łączy klienta z serwerem i rejestruje go na serwerze Unite
        /// </summary>
        public void ConnectAndRegisterClient()
        {
            try
            {
                // A SocketException thrown here goes to the first catch below and becomes a
                // connection-lost event.
                Connect();
                if (IsConnected)//Rejestracja klienta na serwerze
                {
                    // Registration must come before supervision. This call reports its own
                    // exceptions and, when SendData fails, calls Disconnect, so the IsConnected
                    // checks below decide what happens next.
                    AddClientToUniteServer();
                    //po dodaniu klienta wysyłamy supervision
                    Thread.Sleep(1);//czekamy na poprawne przesłanie danych
                    // Checked again because a failed addClient send has already closed the socket.
                    if (IsConnected)
                        SendSupervision();
                    // ClientState becomes Connected only once both the addClient and supervision
                    // sends leave the socket open. Any earlier loss raises the connection-lost
                    // event with ConnectionError instead.
                    if (IsConnected)
                        this.ClientState = OAPClientState.Connected;
                    else
                        RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionError, "Not connected"));
                }
                else
                    RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionError, "Not connected"));
            }
            catch (SocketException)
            {
                // Socket failures from Connect go to the connection-lost event, not to the
                // exception handler.
                RaiseOnConnectionLostClient(new OAPConnectionEventArgs(OapConnectionResult.ConnectionError, "Cannot connect to the Unite server"));
            }
            catch (Exception ex)//nie udało się nawiąząć połączenia
            {
                // If the client had already reached Connected, it is torn down first, so a later
                // send does not run on a half-broken connection. SendSupervision lets exceptions
                // through, so they arrive here.
                if (this.ClientState == OAPClientState.Connected)
                {
                    DisconnectClient();
                    //uniemożliwia zerwanie połączenia przy próbie nadania poprawniej wiadomości
                }
                // The exception handler receives an empty description here.
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, ""));
            }

        }
        /// <summary>
        /// Wysyłanie supervision
        /// </summary>
        protected override void SendSupervision()
        {
            // Unlike the other senders, this method does not report errors itself; exceptions
            // reach the caller, such as ConnectAndRegisterClient.
            try
            {
                // A null request means nothing is sent and nothing is reported.
                OAPRequest request = SendingMessageBuilder.AddSupervisionRequest();

                if (request != null)
                {
                    // A failed send closes the socket through Disconnect but leaves ClientState
                    // unchanged. Callers detect the loss through IsConnected.
                    if (!SendData(request))
                            Disconnect();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Rejestracja klienta na serwerze
        /// </summary>
        private void AddClientToUniteServer()
        {
            try
            {
                // The addClient request carries Parameters.SupervisionTime, which the
                // OAPConnectionParameters constructors default to 10.
                OAPRequest request = SendingMessageBuilder.AddClientRequest(Parameters.SupervisionTime);

                if (request != null)
                {
                        if (!SendData(request))
                            Disconnect();
                }
            }
            catch (Exception ex)
            {
                // The error is reported with the addClient action instead of being thrown, so
                // ConnectAndRegisterClient carries on and rechecks IsConnected.
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.addClient, "Not connected"));
            }
        }
        /// <summary>
        /// Rozłaczanie klienta
        /// </summary>
        public override void DisconnectClient()
        {
            try
            {
                // Makes repeated or overlapping calls harmless: once disconnection has started,
                // later calls return at once.
                if (ClientState == OAPClientState.Disconnected || ClientState == OAPClientState.Disconnecting)
                    return;

                // Set before any network work, so StartSimpleService stops waiting and the other
                // senders refuse to send while teardown runs.
                this.ClientState = OAPClientState.Disconnecting;
                if (IsConnected)
                {
                    // Order matters: removeClient must go out before Disconnect closes the socket.
                    // Only this branch raises the disconnect event.
                    RemoveClientFromUniteServer();
                    Disconnect();
                    this.ClientState = OAPClientState.Disconnected;
                    RaiseOnDisconnectClient(new OAPEventArgs("Client disconnected"));
                }
                else
                {
                    // With no live connection there is nothing to unregister. The socket is closed
                    // and pending messages are cleared, and no disconnect event is raised.
                    Disconnect();
                    ClientState = OAPClientState.Disconnected;
                    MessageList.Clear();
                }
            }
            catch (Exception ex)
            {
                // Any failure still ends in Disconnected, so the guard above and the senders'
                // state checks see a settled state.
                this.ClientState = OAPClientState.Disconnected;
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, ""));
            }
        }
        /// <summary>
        /// Usuwanie klienta z serwera
        /// </summary>
        private void RemoveClientFromUniteServer()
        {
            try
            {
                // A null request skips the removeClient send, and DisconnectClient still closes
                // the socket afterwards.
                OAPRequest request = SendingMessageBuilder.RemoveClientRequest();

                if (request != null)
                {
                        if (!SendData(request))
                            Disconnect();
                }
            }
            catch (Exception ex)
            {
                // Failure is reported and marks Disconnected. DisconnectClient then continues with
                // Disconnect, sets Disconnected again and raises its event.
                this.ClientState = OAPClientState.Disconnected;
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.removeClient, "Error on remove client"));
            }
        }

        #region Services
        /// <summary>
        /// Metoda prześlania prostego żądania uruchomienia usługi
        /// </summary>
        /// <param name="service">Typ wiadomości</param>
        /// <param name="header">Nagłówek żądania</param>
        /// <param name="body">Ciało w postaci xml</param>
        public void StartSimpleService(string service, OAPClientRequestHeader header = null, OAPClientRequestBody body = null)
        {
            try
            {
                //poczekanie na połączenie
                if (ClientState != OAPClientState.Connected)
                {
                    // Busy-waits in 1 ms steps for as long as the state stays Connecting, blocking
                    // the caller meanwhile.
                    while (ClientState == OAPClientState.Connecting)
                    {
                        //czekamy
                        Thread.Sleep(1);
                    }
                    // After the wait, a client that is disconnecting or disconnected drops the
                    // request silently. Any other state falls through and sends.
                    if (ClientState == OAPClientState.Disconnecting || ClientState == OAPClientState.Disconnected)
                        return;
                }

                // Header and body may be null; the builder receives them as given.
                OAPRequest request = SendingMessageBuilder.AddStartSimpleServiceRequest(service, header, body);

                if (request != null)
                {
                        // A failed send is reported with the request's action; nothing is thrown
                        // to the caller.
                        if (!SendData(request))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(request.Action, "Subscription error"));
                }
                // Runs after every attempt that got past the state checks, including a null
                // request or a failed send. With the default 1000 ms, two back-to-back starts are
                // at least one second apart.
                Thread.Sleep(CommandIntervalTime);//aby uniemożliwić zmyłki
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.subscriptionStart, "Subscription error"));
            }
        }
        /// <summary>
        /// Metoda prześlania prostego żądania zatrzymania usługi
        /// </summary>
        /// <param name="serv">Identyfikator usługi</param>
        /// <param name="header">Nagłówek żądania</param>
        /// <param name="body">Body żądania w formacie xml</param>
        public void StopSimpleService(string serv, OAPClientRequestHeader header = null, OAPClientRequestBody body = null)
        {
            // Unlike StartSimpleService, this does not wait out Connecting; any state other than
            // Connected returns at once without sending.
            try
            {
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                OAPRequest request = SendingMessageBuilder.AddStopSimpleServiceRequest(serv, header, body);

                if (request != null)
                {
                        if (!SendData(request))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(request.Action, "Subscription error"));
                }
                // Same spacing as StartSimpleService: the caller is held for CommandIntervalTime.
                Thread.Sleep(CommandIntervalTime);//aby uniemożliwić zmyłki
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.subscriptionStop, "Subscription error"));
            }
        }
        /// <summary>
        /// Metoda prześlania zapytania o stan dostępności usługi
        /// </summary>
        /// <param name="header">Nagłówek żądania</param>
        public void AskForAvailabilityQuery(OAPClientRequestHeader header)
        {
            try
            {
                // Queries are dropped silently unless the client is Connected.
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                OAPRequest request = SendingMessageBuilder.AskForAvailabilityQuery(header);

                if (request != null)
                {
                        if (!SendData(request))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(request.Action, "Availability Query error"));
                }
                // Spaces this query from the next command by CommandIntervalTime.
                Thread.Sleep(CommandIntervalTime);//aby uniemożliwić zmyłki
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.OAXMLAvailabilityQuery, "Availability Query error"));
            }
        }
        /// <summary>
        /// Metoda wysłania zwykłej wiadomości do serwera
        /// </summary>
        /// <param name="header"></param>
        /// <param name="message"></param>
        public void SendNormalMessage(OAPHeaderBase header, Message message)
        {
            // Plain messages are sent without the CommandIntervalTime pause used for service
            // commands and responses.
            try
            {
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                OAPRequest request = SendingMessageBuilder.SendNormalMessage(header, message);

                if (request != null)
                {
                        if (!SendData(request))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(request.Action, "MessageSendError"));
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.Message, "MessageSendError"));
            }
        }
        /// <summary>
        /// Metoda wysłania wiadomości z potwierdzeniem
        /// </summary>
        /// <param name="header">Header wiadomości</param>
        /// <param name="messageWithConfirmRequest">Wiadomość</param>
        public void SendMessageWithConfirmationRequest(OAPHeaderBase header, MessageWithConfirmationRequest messageWithConfirmRequest)
        {
            try
            {
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                // Like SendNormalMessage, this sends without a pause after the request.
                OAPRequest request = SendingMessageBuilder.SendMessageWithConfirmationRequest(header, messageWithConfirmRequest);

                if (request != null)
                {
                        if (!SendData(request))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(request.Action, "MessageSendError"));
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.Message_With_Confirmation_Request, "MessageSendError"));
            }
        }
        /// <summary>
        /// Metoda wysłania odpowiedzi Client Accept Message Response
        /// </summary>
        /// <param name="request">Wiadomość od której mamy wysłać odpowiedź</param>
        /// <param name="num">Numer raportu</param>
        public void SendAcceptanceResponse(OAPRequest request, int num = 200)
        {
            // num is the status code placed in the response; it defaults to 200.
            try
            {
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                // The builder derives the acceptance response from the incoming request.
                OAPResponse response = SendingMessageBuilder.SendAcceptanceResponse(request, num);

                if (response != null)
                {
                        if (!SendData(response))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(response.Action, "Error of acceptance"));
                }
                // When called from ReactOnRequestFromServer, this sleep runs on a pool task, not
                // on the thread that handled the request.
                Thread.Sleep(CommandIntervalTime);//aby uniemożliwić zmyłki
            }
            catch (Exception ex)
            {
                // Errors here are reported with no action and an empty description.
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, ""));
            }
        }
        /// <summary>
        /// Metoda wysłania odpowiedzi na dostępność usługi
        /// </summary>
        /// <param name="request">Wiadomość od której mamy wysłać odpowiedź</param>
        /// <param name="num">Numer raportu</param>
        public void SendAvailabilityResponse(OAPRequest request, int num = 200)
        {
            try
            {
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                // The availability response is built from the original request and the status code
                // num.
                OAPResponse response = SendingMessageBuilder.SendAvailabilityResponse(request, num);

                if (response != null)
                {
                        if (!SendData(response))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(response.Action, "Error of availability"));
                }
                Thread.Sleep(CommandIntervalTime);//aby uniemożliwić zmyłki
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, ""));
            }
        }
        /// <summary>
        /// Metoda wysłania odpowiedzi w kwestii dostarczenia wiadomości
        /// </summary>
        /// <param name="request">Wiadomość od której mamy wysłać odpowiedź</param>
        /// <param name="num">Numer raportu</param>
        public void SendDeliveryResponse(OAPRequest request, int num = 200)
        {
            try
            {
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                // The delivery response is built from the original request and the status code
                // num.
                OAPResponse response = SendingMessageBuilder.SendDeliveryResponse(request, num);

                if (response != null)
                {
                        if (!SendData(response))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(response.Action, "Error of delivery"));
                }
                // Each delivery reply is followed by a CommandIntervalTime pause on its own task.
                Thread.Sleep(CommandIntervalTime);//aby uniemożliwić zmyłki
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, ""));
            }
        }
        /// <summary>
        /// Metoda wysłania odpowiedzi na wiadomość interaktywną
        /// </summary>
        /// <param name="request">Wiadomość od której mamy wysłać odpowiedź</param>
        /// <param name="im">Wiadomość</param>
        public void SendInteractiveMessageResponse(OAPRequest request, InteractiveMessageResponse im)
        {
            try
            {
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                // The response pairs the original request with the caller's
                // InteractiveMessageResponse; unlike the other responses, it is sent without a
                // pause.
                OAPResponse response = SendingMessageBuilder.SendInteractiveMessageResponse(request, im);

                if (response != null)
                {
                        if (!SendData(response))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(response.Action, "Error of sending response"));
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.InteractiveMessageResponse, "Error of sending response"));
            }
        }
        /// <summary>
        /// Metoda wysłania Interactive Message
        /// </summary>
        /// <param name="header">Header wiadomości</param>
        /// <param name="im">Interaktywna wiadomość</param>
        public void SendInteractiveMessage(OAPHeaderBase header, InteractiveMessage im)
        {
            try
            {
                if (ClientState != OAPClientState.Connected)
                {
                    return;
                }
                // Interactive messages are sent without a pause, like plain messages.
                OAPRequest request = SendingMessageBuilder.SendInteractiveMessage(header, im);

                if (request != null)
                {
                        if (!SendData(request))
                            RaiseExceptionHandler(new OAPExceptionEventArgs(request.Action, "MessageSendError"));
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, OAPMessageAction.Interactive_Message, "MessageSendError"));
            }
        }

        /// <summary>
        /// Czyszczenie kolejki oczekujących wiadomości
        /// </summary>
        public void ClearAvailabilityQuery()
        {
            // Removes queued availability-query messages from MessageList through the base list's
            // removal routine.
            this.MessageList.RemoveMessagesAfterSubscriptionStop(OAPMessageAction.OAXMLAvailabilityQuery);
        }
        /// <summary>
        /// Reakcja na wiadomość od server
        /// </summary>
        /// <param name="req"></param>
        protected override void ReactOnRequestFromServer(OAPRequest req)
        {
            try
            {
                // The subscription is chosen by the incoming request's action.
                var sub = GetSubscriptionForMessage(req.Action);

                if (sub != null)
                {
                    // State is a nullable bool. Null sends only an acceptance; true sends an
                    // acceptance plus any availability and delivery replies; false sends nothing.
                    // For example, with State true, Availability true and a header
                    // AvailabilityStatus present, two responses go out.
                    if (sub.State != null)
                    {
                        if ((bool)sub.State)//true
                        {
                            // Task.Run lets this handler return at once. The replies run
                            // concurrently in no set order, and each sleeps CommandIntervalTime on
                            // its own task.
                            Task.Run(() => { SendAcceptanceResponse(req); });
                            if (sub.Availability != null)
                            {
                                // Needs both the subscription's Availability flag and an
                                // AvailabilityStatus in the request header.
                                if ((bool)sub.Availability && req.Header.Availability != null)
                                {
                                    Task.Run(() => { SendAvailabilityResponse(req); });
                                }
                            }
                            if (sub.Delivery != null)
                            {
                                // Needs both the subscription's Delivery flag and a DeliveryStatus
                                // in the request header.
                                if ((bool)sub.Delivery && req.Header.Delivery != null)
                                {
                                    Task.Run(() => { SendDeliveryResponse(req); });
                                }
                            }

                        }
                    }
                    else
                        Task.Run(() => { SendAcceptanceResponse(req); });
                }
                else
                {
                    // Requests with no matching subscription are still acknowledged.
                    Task.Run(() => { SendAcceptanceResponse(req); });
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionHandler(new OAPExceptionEventArgs(ex, req.Action, "Error of sending response"));
            }
        }
        #endregion
    }
}
