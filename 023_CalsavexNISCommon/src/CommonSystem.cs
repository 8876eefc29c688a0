/*
 * Base for connectable devices. ConnectIfShoudBe uses IsConnected, IsLicenseExpired and the
 * ifPermanentConnection flag to decide whether to connect through the ForceConnect override or to
 * disconnect and log a permanent disconnection. AddLogAndSetDeviceState writes a connection log,
 * sets the Kernel's connected state and records the log type for subclasses, all in one step.
 * Other helpers mark child objects connected or disconnected, log clock drift once per episode,
 * turn time-set orders into a DateTime for SetTimeOnDevice, and broadcast added or deleted devices
 * to all clients. Configuration changes go through a private event that each instance routes to
 * its own virtual handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Utilities;
using Utilities.Communication;
using Utilities.StaticClasses;

using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

using Logs.Enum;

using QUASARENCommon;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CommonSystem : AppObject
    {
        [XmlIgnore]
        private bool _ifPermanentConnection;
        [NonSerialized]
        private object syncRoot;

        public virtual LicenseOption getLicenseOption() { return LicenseOption.Basic; }

        /// <summary>
        /// While true, Connect does nothing and ConnectIfShoudBe disconnects a connected device.
        /// ResetConnection clears it.
        /// </summary>
        public bool ifPermanentConnection
        {
            get { return _ifPermanentConnection; }
            set { _ifPermanentConnection = value; }
        }

        public virtual bool PermamentDisconnectionAvailable
        {
            get { return true; }
        }

        List<Int64> _userList;

        /// <summary>
        /// Each constructor subscribes the virtual OnConfigurationHasChangedEvent to the private
        /// event, so FireConfigurationHasChangedEvent reaches a subclass override.
        /// </summary>
        public CommonSystem() : base() { configurationHasChanged += (object sender, ConfigurationHasChangedEventArgs e) => OnConfigurationHasChangedEvent(sender, e); }
        public CommonSystem(string name) : base(name) { configurationHasChanged += (object sender, ConfigurationHasChangedEventArgs e) => OnConfigurationHasChangedEvent(sender, e); }

        /// <summary>
        /// Функция для подключения к прибору.
        /// Подключение выполняется, только когда лицензия прибора не истекла, прибор не подключен,
        /// постоянное отключение не включено и ForceConnect() вернула true.
        /// Реализация ForceConnect() может быть разной для разных типов приборов.
        /// </summary>
        /// <returns></returns>
        protected virtual bool Connect()
        {
            if (!IsLicenseExpired && !IsConnected && !ifPermanentConnection && this.ForceConnect())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Функция переподключения.
        /// </summary>
        /// <returns>Всегда возвращает false.</returns>
        public virtual bool Reconnect()
        {
            return false;
        }

        /// <summary>
        /// Функция дисконекта.
        /// </summary>
        /// <returns>По умолчанию возвращает true. В случае, если потомок переопределил функцию,то функция зависит от реализации конкретного прибора.</returns>
        public virtual bool Disconnect()
        {
            return true;
        }

        [NonSerialized]
        protected Logs.Enum.LogType lastConnectionLogType;

        /// <summary>
        /// Default description keys for the three connection log types. Calling
        /// AddLogAndSetDeviceState for any other log type without a description makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<Logs.Enum.LogType, string> logTypeToDescriptionKey;

        static CommonSystem()
        {
            logTypeToDescriptionKey = new Dictionary<Logs.Enum.LogType, string>();
            logTypeToDescriptionKey.Add(LogType._0x03, "Connection has been made");
            logTypeToDescriptionKey.Add(LogType._0x05, "Connection error");
            logTypeToDescriptionKey.Add(LogType._0x0B, "ConnectionLost");
        }

        [System.Xml.Serialization.XmlIgnore]
        private string currentUser = "";
        public string CurrentUser
        {
            get
            {
                return currentUser;
            }
            set
            {
                currentUser = value;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> logTypes = new List<Logs.Enum.LogType>() { LogType._0x05, LogType._0x52, LogType._0x0B, LogType._0x03 };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        internal object SyncRoot
        {
            get
            {
                return GenericStatic.EnsureObject(ref this.syncRoot);
            }
        }

        protected void AddLogAndSetDeviceState(Logs.Enum.LogType logType, string description = null)
        {
            // A description passed in skips both the key lookup and the translation.
            if (description == null)
            {
                string descriptionKey = logTypeToDescriptionKey[logType];
                description = Translation.dictionary.Instance[descriptionKey];
            }
            // Only the connection-made type switches the connected state on. Connection error,
            // connection lost and every other type switch it off, and the type is then stored in
            // lastConnectionLogType.
            bool connect = (logType == LogType._0x03);
            Kernel.Instance.SetState(this, State.connected, connect);
            Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, description, DateTime.Now, true));
            lastConnectionLogType = logType;
        }


        /// <summary>
        /// Функция проверки: нужно ли производить подключение к устройству.
        /// </summary>
        /// <returns>Возвращает: false - если подключения не было произведено; true - если произошел дисконнект устройства.</returns>
        internal virtual bool ConnectIfShoudBe()
        {
            bool result = false;
            // The outcomes are as follows. A disconnected device with an expired license or the
            // flag set returns false without acting. Any other disconnected device returns
            // Connect's result. A connected device with the flag set or an expired license returns
            // Disconnect's result and logs the disconnection, and any other connected device
            // returns false.
            if (!IsConnected)
            {
                if (IsLicenseExpired)
                {
                    result = false;
                }
                else if (!ifPermanentConnection)
                {
                    result = Connect();
                }
            }
            else
            {
                if (ifPermanentConnection || IsLicenseExpired)
                {
                    result = Disconnect();
                    // The user name is appended to the log only when CurrentUser is neither null
                    // nor empty.
                    if (this.CurrentUser!=null && this.CurrentUser != "")
                        Kernel.Instance.AddLog(new DeviceLog(LogType._0x52, this, Name, Translation.dictionary.Instance["Device was permanently disconnected by user:"]+"  "+ this.CurrentUser, DateTime.Now, true));
                    else
                        Kernel.Instance.AddLog(new DeviceLog(LogType._0x52, this, Name, Translation.dictionary.Instance["Device was permanently disconnected"], DateTime.Now, true));
                }
            }
            return result;
        }

        public virtual void ResetConnection()
        {
            // The device is disconnected and the flag cleared, so the next ConnectIfShoudBe call
            // may connect again.
            Disconnect();
            this.ifPermanentConnection = false;
        }

        #region LogicalStructure

        /// <summary>
        /// Функция выбирает элементы, в которых Id равно 0.
        /// </summary>
        /// <param name="elements">список</param>
        /// <returns></returns>
        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            return (from e in elements where e.Id == 0 select e).ToList<AppObject>();
        }
        #endregion

        #region LogicalStructure

        /// <summary>
        /// Функция вытаскивает объекты, в которых Id равно 0.
        /// </summary>
        /// <param name="elements">список объектов</param>
        /// <returns></returns>
        public override IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements)
        {
            return (from e in elements where e.Id == 0 select e).ToList<AppObject>();
        }
        #endregion

        /// <summary>
        /// Функция выставляет все объекты, которые относятся к данному как Disconnected.
        /// То есть те, которые связаны с этим объектом parentID==наше id.
        /// </summary>
        protected void SetAllChildrenDisconnected()
        {
            // Polon and Polon6000 look up their children with GetAllChildrenForParentId; every
            // other device uses GetAppObjectsForParentId.
            if (this is Polon || this is Polon6000)
            {
                foreach (AppObject child in Manager.LoadFromManager<AppObjects>().GetAllChildrenForParentId(this.Id))
                {
                    child.SetConnectedState(false);
                }
            }
            else
            {
                foreach (AppObject child in Manager.LoadFromManager<AppObjects>().GetAppObjectsForParentId(this.Id))
                {
                    child.SetConnectedState(false);
                }
            }
        }

        /// <summary>
        /// Returns false by default, so Connect never succeeds unless a subclass overrides this.
        /// </summary>
        protected virtual bool ForceConnect()
        {
            return false;
        }

        #region Static Members
        public static void SendNewDeviceToClients(AppObject ob)
        {
            Kernel.Instance.Connections.SendToAll(MessageType.NewDevice, ob);
        }

        public static void SendDelDeviceToClients(IEnumerable<AppObject> appObjects)
        {
            // An empty sequence sends nothing; Count() enumerates the sequence once just for this
            // check.
            if (appObjects.Count() > 0)
            {
                Kernel.Instance.Connections.SendToAll(MessageType.DelDevice, appObjects);
            }
        }
        #endregion

        public List<long> userList
        {
            get
            {
                // The list is created on first read, so the getter never returns null, even after
                // null was assigned.
                if (_userList == null)
                {
                    _userList = new List<long>();
                }
                return _userList;
            }
            set { _userList = value; }
        }

        protected virtual void SetAllChildren(bool condition)
        {
            foreach (AppObject child in Manager.LoadFromManager<AppObjects>().GetAppObjectsForParentId(this.Id))
            {
                child.SetConnectedState(condition);
            }
        }

        protected void CheckTimeSynchronization(DateTime deviceTime, int allowedDifferenceInSeconds)
        {
            // Duration makes the difference absolute, so a device clock that runs ahead or behind
            // is treated the same, and the int cast drops fractions. With a limit of 60 and a
            // device 90 seconds off, 90 > 60 logs "00:01:30" once and sets isTimeSync. Later
            // checks stay silent until the difference falls to 60 or less, which resets the flag.
            TimeSpan differenceTimeSpan = (DateTime.Now.Subtract(deviceTime)).Duration();
            int difference = (int)differenceTimeSpan.TotalSeconds;
           
            if (difference > allowedDifferenceInSeconds)
            {
                if (!isTimeSync)
                {

                    Kernel.Instance.AddLog(new DeviceLog(LogType._0x3A, this, Name, Translation.dictionary.Instance["Time difference: "] + TimeSpan.FromSeconds(difference).ToString(), DateTime.Now, true));
                    isTimeSync = true;
                }
            }
            else
            {
                isTimeSync = false;
            }
        }

        /// <summary>
        /// True once a drift above the limit has been logged; it suppresses repeat logs until the
        /// clocks agree again.
        /// </summary>
        bool isTimeSync = false;

        #region Events
        private event EventHandler<ConfigurationHasChangedEventArgs> configurationHasChanged;

        /// <summary>
        /// Функция, генерирующая событие на изменения конфигурации.
        /// </summary>
        /// <param name="changeTypeFlag">Параметр, конкрентизирующий, что именно изменилось в конфигурации. Изменения перечислены в ConfigurationChangeTypeFlag.</param>
        public void FireConfigurationHasChangedEvent(ConfigurationChangeTypeFlag changeTypeFlag)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe on
            // another thread between the check and the call cannot lead to a null invocation.
            EventHandler<ConfigurationHasChangedEventArgs> handler = configurationHasChanged;
            if (handler != null)
            {
                handler(this, new ConfigurationHasChangedEventArgs(changeTypeFlag));
            }
        }

        /// <summary>
        /// Функция-обработчик, в которой происходит processing события.
        /// </summary>
        /// <param name="sender">Класс - отправитель.</param>
        /// <param name="e">Параметр, конкрентизирующий, что именно изменилось.</param>
        protected virtual void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Функция для установки времени на контроллере.
        /// </summary>
        /// <param name="order">заказ.</param>
        /// <param name="showSeconds">Запрашиваем мы секунды или нет.</param>
        protected void SetTime(Order order, bool showSeconds = false)
        {
            if (order is TimeSetOrder)
            {
                TimeSetOrder tso = order as TimeSetOrder;
                DateTime time;

                // With TimeFromServer, the server's current local time is sent and the order's
                // date fields are ignored.
                if (tso.TimeFromServer)
                {
                    time = DateTime.Now;
                }
                else
                {
                    // Without showSeconds, the seconds are zeroed, so 14:05 with Seconds 37
                    // becomes 14:05:00. Fields that do not form a valid date make the DateTime
                    // constructor throw ArgumentOutOfRangeException.
                    if (!showSeconds)
                    {
                        time = new DateTime(tso.Year, tso.Month, tso.Day, tso.Hours, tso.Minute, 0);
                    }
                    else
                    {
                        time = new DateTime(tso.Year, tso.Month, tso.Day, tso.Hours, tso.Minute, tso.Seconds);
                    }
                }
                SetTimeOnDevice(time);
            }
            else
            {
                // An order of any other type is only written to the file log, and no time is sent.
                LogsTools.AddLogToFile(string.Format("{0} | SetTime: order is not TimeSetOrder", Name));
            }
        }


        /// <summary>
        /// Does nothing by default; devices that can set their clock override it.
        /// </summary>
        protected virtual void SetTimeOnDevice(DateTime time)
        {
        }
    }
}
