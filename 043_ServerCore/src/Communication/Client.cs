/*
 * Runs the server side of one connected workstation. It accepts or refuses a login on a TCP
 * stream; on acceptance it loads the user, fills in missing stored settings and sends an
 * unencrypted login answer before activating the connection. Once the client reports it is ready,
 * it receives the grouped object tree and every alarm in memory at high priority. After that, logs
 * are sent with alarms at high priority and the rest at low. Lock changes, connects and
 * disconnects are written through the kernel. A received object config can start a background
 * Kantech element refresh, whose result is broadcast to all connections.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Essential;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using Translation;
using Utilities;
using Utilities.Communication;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;
using Client = Server.Core.Communication.Client;

namespace Server.Core.Communication
{
    class Client : ClientCommunicationBase
    {
        public DateTime LoginDate { get; set; }
        /// <summary>
        /// Backing field for IsLocked; the setter writes a log only when this value actually
        /// changes.
        /// </summary>
        private bool isLocked;
        public ClientType IntegrationType;

        /// <summary>
        /// Типа энивента о том, что контроль этого рабочего места перешел в состояние "заблокирован"(true) или "разблокировано"(false)
        /// </summary>
        internal event EventHandler<bool> IdleChanged;

        /// <summary>
        /// Типа энивента о том, что клиент выполнил Logout
        /// </summary>
        internal event EventHandler Logouted;


        /// <summary>
        /// Клиент готов получать сообщения.
        /// </summary>
        internal bool ReadyToReceive { get; private set; }
        /// <summary>
        /// Holds the object from the last ActualiseAppObjectConfig call. It is overwritten on every
        /// call, with null when the message value is not an AppObject.
        /// </summary>
        private AppObject myAppObject;

        /// <summary>
        /// Null while no Kantech refresh runs on this client; the thread method resets it to null
        /// when done, so a later config message can start another refresh.
        /// </summary>
        internal Thread actualiseKantechThread;

        /// <summary>
        /// Same role as actualiseKantechThread, but for the REST variant of the Kantech server.
        /// </summary>
        internal Thread actualiseKantechRestThread;

        /// <summary>
        /// Заблокировано ли рабочее место?
        /// </summary>
        internal bool IsLocked
        {
            get { return isLocked; }
            set
            {
                // Assigning the current value writes no log. For example, the constructor's
                // IsLocked = false on a fresh client leaves isLocked false and never reads
                // CurrentLoggedUser.
                if (value != isLocked)
                {
                    LogType type = value ? LogType.WorkplaceLocked : LogType.WorkplaceUnlocked;

                    // The message is the log type's description followed by the translated
                    // operator label and the login, e.g. "<description> <operator>: jdoe".
                    var message = Log.GetTypeDescription(type) + " " + dictionary.Instance["operator"] + ": " + CurrentLoggedUser.Login;
                    Kernel.Instance.AddLog(new UserLog(type, message, CurrentLoggedUser.Id, CurrentLoggedUser.Name));
                }
                isLocked = value;
            }
        }

        /// <summary>
        /// Инициализировать тип энивента о том, что контроль этого рабочего места перешел в состояние "заблокирован"(true) или "разблокировано"(false)
        /// </summary>
        internal void RaiseIdleEvent(bool locked)
        {
            // The client passes itself as sender, so a handler can tell which workplace changed
            // lock state.
            IdleChanged(this, locked);
        }

        /// <summary>
        /// Инициализировать тип энивента о том, что клиент выполнил Logout
        /// </summary>
        internal void RaiseLogoutedEvent()
        {
            Logouted(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return String.Format("ServerSide {0}", Name);
        }

        internal Client() : base()
        {
        }

        internal Client(string name)
        {
            this.name = name;
            IsLocked = false;
        }

        /// <summary>
        /// подготовить клиента, полученного с сервера, к отправке на клиент
        /// </summary>
        internal ConnectedUser ObtainConnectedUser()
        {
            // The snapshot combines the logged user's name, the kernel version, the IP address
            // text, the current lock state and the login time.
            return new ConnectedUser(CurrentLoggedUser.Name, Kernel.Version, IPAddress.ToString(), IsLocked, LoginDate);
        }

        internal bool PasswordChangePending { get; set; }

        internal void SendLog(Log log)
        {
            // Alarms go to the high-priority queue and every other log to the low one, so alarms
            // are not held back behind ordinary logs.
            Message msg = new Message(MessageType.SingleMessage, log);
            if (log is Alarm) Send(msg, PriorityQueue.High);
            else Send(msg, PriorityQueue.Low);
        }

        protected override void Disconnect()
        {
            // IsLocked is reset first so that a locked workplace logs its unlock while
            // CurrentLoggedUser is still set. ReadyToReceive is cleared before the connection is
            // deactivated and the stream closed.
            IsLocked = false;
            ReadyToReceive = false;
            Deactivate();
            CloseTcpStream();

            // A pending password change is cleared on both this client and the user, so it does
            // not carry over to the next session.
            if (PasswordChangePending)
            {
                PasswordChangePending = false;
                CurrentLoggedUser.PasswordChangePending = false;
            }

            AddConnectionLog(false);
        }

        private void CopyAlarmsToQueue()
        {
            // Called from ClientSideReadyToReceive; each alarm in memory becomes its own
            // high-priority message.
            foreach (Alarm item in AlarmMemory.AsEnumarable())
            {
                Message msg = new Message(MessageType.SingleMessage, item);
                Send(msg, PriorityQueue.High);
            }
        }

        /// <summary>
        /// Выполнить вход клиента и активировать его.
        /// </summary>
        /// <param name="tcpStream">TcpStream приконнектившегося клиента</param>
        internal void LogInAndActivate(TcpStream tcpStream, UserWithHisGroup userWithHisGroup)
        {
            // The stream must exist before DoLogin, because DoLogin sends the login answer over
            // it. LoginDate is taken only after activation, and the connect log is written last.
            InitStream(tcpStream);
            User user = userWithHisGroup.User;
            DoLogin(userWithHisGroup);
            Activate();
            LoginDate = DateTime.Now;
            AddLogs(user);
        }

        /// <summary>
        /// Answers a refused login unencrypted and closes the connection.
        /// </summary>
        internal void RefuseLogin(TcpStream tcpStream, string login, LoginResult result)
        {
            // A refusal opens the stream only to send the result unencrypted, then closes it.
            // Because Disconnect is not called, no disconnect log is written.
            InitStream(tcpStream);
            SendMessageUnencrypted(new Message(MessageType.loginAnswer, new LoginAnswerPacket(result)));
            Utilities.LogsTools.AddLog("Refused client (IP: " + this.DisplayIPAddress + ", User: " + login + "): " + result, Utilities.Enums.LogSectionType.Communications, Utilities.Enums.LogsType.FileLog);
            CloseTcpStream();
        }

        /// <summary>
        /// Closes the connection from the server side.
        /// </summary>
        internal void Close()
        {
            // A server-initiated close runs the same Disconnect path as any other disconnect, so
            // it also resets state and logs the disconnection.
            Disconnect();
        }

        private void AddLogs(User user)
        {
            AddConnectionLog(true);
        }

        private void AddConnectionLog(bool isConnected)
        {
            // Produces text such as "<translated Connected with client> (Name - IP)". It is
            // written both to the diagnostic file log and to the kernel as an AppLog.
            LogType LogType = isConnected ? LogType.Connected : LogType.Disconnected;
            string text = isConnected ? "Connected with client" : "Client disconnected";
            string message = string.Format("{0} ({1} - {2})", dictionary.Instance[text], this.Name, this.IPAddress);
            Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Communications, Utilities.Enums.LogsType.FileLog, message);

            Kernel.Instance.AddLog(new AppLog(LogType, message));
        }

        protected override IHandleMessage ObtainMessagesHandling()
        {
            // The handler answers on this client at high priority.
            return new HandlingMessages(e => Send(e, PriorityQueue.High), this);
        }

        /// <summary>
        /// Turns on the Type, Date and Object alarm-bar fields, and Cmd unless the group disables
        /// confirming from the alarm bar. It never removes a flag. For example, Type|Date with
        /// confirming allowed gains Object and Cmd and returns true. The caller saves only when
        /// this returns true.
        /// </summary>
        private bool SetAlarmBarFields(UserWithHisGroup userWithGroup)
        {
            var modified = false;
            if (!userWithGroup.User.AlarmBarFieldsVisibility.HasFlag(EnumLogField.Type))
            {
                userWithGroup.User.AlarmBarFieldsVisibility |= EnumLogField.Type;
                modified = true;
            }
            if (!userWithGroup.User.AlarmBarFieldsVisibility.HasFlag(EnumLogField.Date))
            {
                userWithGroup.User.AlarmBarFieldsVisibility |= EnumLogField.Date;
                modified = true;
            }
            if (!userWithGroup.User.AlarmBarFieldsVisibility.HasFlag(EnumLogField.Object))
            {
                userWithGroup.User.AlarmBarFieldsVisibility |= EnumLogField.Object;
                modified = true;
            }
            if (!userWithGroup.Group.DisableConfirmingFromAlarmBar && !userWithGroup.User.AlarmBarFieldsVisibility.HasFlag(EnumLogField.Cmd))
            {
                userWithGroup.User.AlarmBarFieldsVisibility |= EnumLogField.Cmd;
                modified = true;
            }
            return modified;
        }

        private void DoLogin(UserWithHisGroup userWithHisGroup)
        {
            CurrentLoggedUser.Load(userWithHisGroup);
            User user = userWithHisGroup.User;
            // The first login date is stamped and saved once; later logins find HasFirstLoginDate
            // true and skip this.
            if (!user.HasFirstLoginDate)
            {
                user.FirstLoginDate = DateTime.Now;
                GroupsWithUsers.Instance.Save();
            }
            if (SetAlarmBarFields(userWithHisGroup))
            {
                GroupsWithUsers.Instance.Save();
            }

            // A null list is only replaced here without saving. The empty-list check below then
            // adds one default entry and saves, so both null and empty end with one saved entry.
            if (user.AlarmBarSortSettings == null)
                user.AlarmBarSortSettings = new List<AlarmBarSortSettings>();
            if (user.AlarmBarSortSettings.Count == 0)
            {
                user.AlarmBarSortSettings.Add(new AlarmBarSortSettings());
                GroupsWithUsers.Instance.Save();
            }

            // The answer carries the key policy, the user with their group, and Ok. The log text
            // is the same either way; a failed send is also written to the console.
            if (SendMessageUnencrypted(new Message(MessageType.loginAnswer, new LoginAnswerPacket(TorlarenLicense.keyPolicy, userWithHisGroup, LoginResult.Ok))))
            {
                Utilities.LogsTools.AddLog("Accepted client (IP: " + this.DisplayIPAddress + ", User: " + userWithHisGroup.User.Login + ")", Utilities.Enums.LogSectionType.Communications, Utilities.Enums.LogsType.FileLog);
            }
            else
            {
                Utilities.LogsTools.AddLog("Accepted client (IP: " + this.DisplayIPAddress + ", User: " + userWithHisGroup.User.Login + ")", Utilities.Enums.LogSectionType.Communications, Utilities.Enums.LogsType.FileAndConsoleLog);
            }
        }

        /// <summary>
        /// Обновляем информацию об объекте в конфиге
        /// </summary>
        internal bool ActualiseAppObjectConfig(Message message)
        {
            // The "as" cast gives null for non-AppObject values, so the method returns false and
            // nothing starts.
            myAppObject = message.Value as AppObject;
            bool actualized = false;
            
            if (myAppObject != null)
            {
                // Each type check is independent; actualized is true if any of them matched.
                if (myAppObject is KantechServer)
                {
                    StartActualiseKantech();
                    actualized = true;
                }

                if (myAppObject is KantechRestServer)
                {
                    StartActualiseKantechRest();
                    actualized = true;
                }

                // A KaDe object reconnects, and the object collection is saved right away.
                if (myAppObject is KaDe)
                {
                    ((KaDe)myAppObject).ReConnect();
                    actualized = true;
                    AppObjects.Instance.Save();
                }
            }

            return actualized;
        }

        /// <summary>
        /// A new thread starts only while the field is null, so repeated config messages during a
        /// running refresh do not start extra fetches.
        /// </summary>
        void StartActualiseKantech()
        {
            if (actualiseKantechThread == null)
            {
                actualiseKantechThread = new Thread(ActualiseKantechThread);
                actualiseKantechThread.IsBackground = true;
                actualiseKantechThread.Start();
            }
        }

        void StartActualiseKantechRest()
        {
            if (actualiseKantechRestThread == null)
            {
                actualiseKantechRestThread = new Thread(ActualiseKantechRestThread);
                actualiseKantechRestThread.IsBackground = true;
                actualiseKantechRestThread.Start();
            }
        }

        void ActualiseKantechThread()
        {
            // Only the first KantechServer in the collection is refreshed. If none exists, the
            // fetch is skipped, but the whole collection is still broadcast to every connection.
            var kantechServer = AppObjects.Instance.Collection.Where(ao => ao is KantechServer).FirstOrDefault() as KantechServer;

            if (kantechServer != null)
            {
                kantechServer.GetAllKantechElements(true);
            }

            Connections.Instance.SendToAll(MessageType.KantechElementsUpdate, AppObjects.Instance.Collection);

            // Clearing the field here re-enables StartActualiseKantech for the next config
            // message.
            actualiseKantechThread = null;
        }

        void ActualiseKantechRestThread()
        {
            // Mirrors ActualiseKantechThread for the first KantechRestServer and sends the same
            // update message type.
            var kantechRestServer = AppObjects.Instance.Collection.Where(ao => ao is KantechRestServer).FirstOrDefault() as KantechRestServer;

            if (kantechRestServer != null)
            {
                kantechRestServer.GetAllKantechElements(true);
            }

            Connections.Instance.SendToAll(MessageType.KantechElementsUpdate, AppObjects.Instance.Collection);

            actualiseKantechRestThread = null;
        }

        internal void LogoutDueToLicenseLimitExceeded()
        {
            // This only asks the client to log out; the connection itself is not closed here. The
            // log uses the LicenseLimitDisconnection type with the name and IP in square brackets.
            Send(MessageType.ClientSideLogout, null, PriorityQueue.High);

            string message = String.Format("{0} [{1} - {2}]", dictionary.Instance["Client disconnected"], Name, IPAddress);
            AppLog log = new AppLog(LogType.LicenseLimitDisconnection, message);
            Kernel.Instance.AddLog(log);
        }

        internal void ClientSideReadyToReceive()
        {
            Utilities.LogsTools.AddLog("Client send message: ready to receive", Utilities.Enums.LogSectionType.Communications, Utilities.Enums.LogsType.FileLog);
            // The object tree is queued before the alarms. ReadyToReceive turns true only after
            // both are queued.
            Send(MessageType.GroupedObjectsListUpdate, AppObjects.Instance.SortedCollectionByTree, PriorityQueue.High);
            CopyAlarmsToQueue();
            ReadyToReceive = true;
            Utilities.LogsTools.AddLog("alarms are send to client", Utilities.Enums.LogSectionType.Communications, Utilities.Enums.LogsType.FileLog);
            // Records the operator's login on the client station as a UserLog with the user's id
            // and login.
            var ID = dictionary.Instance["Operator"] + ": " + CurrentLoggedUser.Login + " " + dictionary.Instance["log in on client station"];
            Kernel.Instance.AddLog(new UserLog(LogType.User, ID, CurrentLoggedUser.Id, CurrentLoggedUser.Login));
        }
    }
}
