/*
 * Integration of a Texecom alarm panel reached over a COM port. ForceConnect creates one
 * TexecomConnection on first use and subscribes to its error and lost-connection events. It then
 * opens the connection with the port name and decrypted UDL password. On success it logs the
 * connection, marks child elements connected, checks the panel clock and restarts a
 * TexecomStatesUpdater. Disconnect closes the connection, stops the updater and marks everything
 * disconnected. Arm, disarm, bypass and output methods pass straight to the TexecomCommands taken
 * from the connection, so they throw until ForceConnect has created it. Partitions, zones and
 * outputs are looked up in the AppObjects singleton by this system's Id on every access.
 */
using Seldelor.Utilities;
using IntegrationsCommunication.Texecom;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Texecom : CommonSystem, IUpdateConfiguration, IAlarmSystem
    {
        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Texecom;
        }

        // имя порта - COM номер
        public int COMPortNumber { get; set; }

        /// <summary>
        /// The runtime connection objects are NonSerialized and stay null after construction or
        /// deserialization until ForceConnect creates them.
        /// </summary>
        [NonSerialized]
        private TexecomConnection texecomConnection;

        [NonSerialized]
        private TexecomCommands texecomCommands;

        /// <summary>
        /// Parol zashifrovan
        /// </summary>
        public string PasswordEncrypted { get; set; }		

		/// <summary>
		/// Parol
		/// </summary>
		public string UdlPassword { get; set; }

        /// <summary>
        /// Password decrypted
        /// </summary>
        [XmlIgnore]		
        public string DecryptedUdlPassword
        {
            get
            {
                // A plain UdlPassword takes precedence over the encrypted one. It stays only until
                // the setter or ForceConnect moves it into PasswordEncrypted.
                if (!String.IsNullOrEmpty(UdlPassword))
                    return UdlPassword;
                
                if (String.IsNullOrEmpty(PasswordEncrypted))
                    return "";
                
                // A stored value that cannot be decrypted reads as an empty password instead of
                // throwing.
                try
                {
                    return SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                }
                catch 
                {
                    return "";
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    PasswordEncrypted = "";
                else
                {
                    try
                    {
                        // An encryption failure stores an empty password instead of throwing.
                        PasswordEncrypted = SimpleEncryptor.EncryptToString(value);					
                    }
                    catch 
                    {
                        PasswordEncrypted = "";
                    }
                }
                // Clearing UdlPassword after every set leaves the password only in encrypted form.
                UdlPassword = "";
            }
        }

        /// <summary>
        /// Created on the first successful connection and then reused. Restart runs on every later
        /// connect and whenever elements are added to the configuration.
        /// </summary>
        [NonSerialized]
        private TexecomStatesUpdater texecomStatesUpdater;

        /// <summary>
        /// Название комбинации из панели и протокола приборов
        /// </summary>
        [IgnorePropertyOnComparasion]
        public string PanelTypeFullName
        {
            get
            {
                return panelTypeFullName;
            }
        }

        /// <summary>
        /// As a field initializer this runs for every constructor, starting from the translated
        /// Unknown text. ForceConnect overwrites it after each open attempt, whether it succeeded
        /// or not.
        /// </summary>
        private string panelTypeFullName = dictionary.Instance["Unknown"];
        private string COMPortName
        {
            get
            {
                // Example: a COMPortNumber of 3 gives COM3.
                return string.Format("COM{0}", COMPortNumber);
            }
        }

        public Texecom() { }

        public Texecom(string name, int comNumber, string udlPassword) : base(name)
        {
            COMPortNumber = comNumber;

            // Assigning through the property encrypts the password and clears UdlPassword.
            DecryptedUdlPassword = udlPassword;
        }

        public override bool Disconnect()
        {
            // The steps run in this order: close the port if a connection exists, stop the
            // updater, clear the connected state through the Kernel, mark all children
            // disconnected, then let the base class finish.
            if (texecomConnection != null)
                texecomConnection.CloseConnection();

            stopTexacomStatesUpdater();

            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);

            SetAllChildren(false);

            return base.Disconnect();
        }

        private void stopTexacomStatesUpdater()
        {
            if (texecomStatesUpdater != null)
                texecomStatesUpdater.Stop();
        }

        protected override bool ForceConnect()
        {
            try
            {
                // A plain password left in UdlPassword is moved into the encrypted form before
                // connecting.
                if (!string.IsNullOrEmpty(UdlPassword))
                    DecryptedUdlPassword = UdlPassword;                

                // The connection is created once and kept, so each event handler is attached only
                // once even across reconnects.
                if (texecomConnection == null)
                {                    
                    texecomConnection = new TexecomConnection();
                    texecomCommands = texecomConnection.Commands;
                    texecomConnection.ErrorOrNotReadyReplyStatus += OnErrorOrNotReadyReplyStatus;
                    texecomConnection.LostConnection += OnLostConnection;
                }

                TexecomOpenConnectionStatus status = texecomConnection.OpenConnection(COMPortName, DecryptedUdlPassword);
                // The panel type is copied whatever the status, so a failed attempt can change it
                // too.
                panelTypeFullName = texecomConnection.PanelTypeFullName;
                
                if (status == TexecomOpenConnectionStatus.succeed)
                {                    
                    AddLogAndSetDeviceState(LogType.mConnected);                    
                    SetAllChildren(true);
                    // The clock check runs after the children are marked connected and before
                    // state polling restarts.
                    CheckTimeSynchronization(texecomCommands.ReadPanelTimeAndDate(false, null),60);
                    if (texecomStatesUpdater == null)
                        texecomStatesUpdater = new TexecomStatesUpdater(this, texecomCommands, texecomConnection.ControlPanel);
                    texecomStatesUpdater.Restart();
                    return true;
                }
                else if (lastConnectionLogType != LogType.mConnectError)
                {
                    AddLogAndSetDeviceState(LogType.mConnectError, status.ToString());
                    SetAllChildren(false);
                }
            }
            catch(Exception ex)
            {
                // Any exception is written to the connection's error log file, and the attempt
                // reports false.
                LogsTools.AddLogToFile(ex.ToString(), TexecomConnection.ErrorLogFileName);
            }
            return false;
        }

        /// <summary>
        /// When the connection reports a lost link, this logs mDisconnected and marks the children
        /// disconnected. The connection object is kept for the next ForceConnect.
        /// </summary>
        private void OnLostConnection(object sender, EventArgs e)
        {
            AddLogAndSetDeviceState(LogType.mDisconnected);
            SetAllChildren(false);
        }

        private void OnErrorOrNotReadyReplyStatus(object sender, string description)
        {
            // Each error or not-ready reply becomes an EmptyLog device log carrying the panel's
            // description and the local time.
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.EmptyLog, this, Name, description, DateTime.Now, true));
        }

        public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            // A new updater is built for each call from the current commands and control panel.
            // texecomConnection must already exist, or this throws. isActive and message are
            // passed by reference straight to Update.
            TexecomConfigurationUpdater updater = new TexecomConfigurationUpdater(newElements, progressReporter, Id, texecomCommands, texecomConnection.ControlPanel);
            return updater.Update(ref isActive, ref message);
        }

        protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
        {
            // Acts only when elements were added, an updater exists and the last connection log is
            // mConnected. All children, the new ones included, are then marked connected and
            // polling restarts.
            if (e.ChangesType.HasFlag(ConfigurationChangeTypeFlag.Added)
                && texecomStatesUpdater != null && lastConnectionLogType == LogType.mConnected)
            {
                SetAllChildren(true);
                texecomStatesUpdater.Restart();
            }
        }

        /// <summary>
        /// Сброс даже если авария
        /// </summary>
        public void ResetAllPartitions()
        {
            // With no partitions, no command is sent. Partitions is queried twice here: once for
            // Count and once for the numbers.
            if (Partitions.Count > 0)
                texecomCommands.ResetPartitions(Partitions.Select(x => x.PartitionNb).ToList());
        }

        /// <summary>
        /// Постановка под охрану всех разделов
        /// </summary>
        public void ArmAllPartitions()
        {
            if (Partitions.Count > 0)
                texecomCommands.ArmPartitions(Partitions.Select(x => x.PartitionNb).ToList());
        }

        public void PartArmAllPartitions()
        {
            if (Partitions.Count > 0)
                texecomCommands.PartArmPartitions(Partitions.Select(x => x.PartitionNb).ToList());
        }

        public void DisarmAllPartitions()
        {
            if (Partitions.Count > 0)
                texecomCommands.DisarmPartitions(Partitions.Select(x => x.PartitionNb).ToList());
        }

        /// <summary>
        /// Смотреть TexecomCommands.ArmPartitions!
        /// </summary>
        /// <param name="partitionNb"></param>
        public void ArmPartition(int partitionNb)
        {
            // Single-partition calls pass true as the extra argument, unlike the all-partition
            // methods.
            texecomCommands.ArmPartitions(new List<int>() { partitionNb }, true);
        }

        /// <summary>
        /// Смотреть TexecomCommands.PartArmPartitions!
        /// </summary>
        /// <param name="partitionNb"></param>
        public void PartArmPartition(int partitionNb)
        {
            texecomCommands.PartArmPartitions(new List<int>() { partitionNb }, true);
        }

        /// <summary>
        /// Смотреть TexecomCommands.DisarmPartitions!
        /// </summary>
        /// <param name="partitionNb"></param>
        public void DisarmPartition(int partitionNb)
        {
            texecomCommands.DisarmPartitions(new List<int>() { partitionNb }, true);
        }

        public void BypassZone(int detectorNb)
        {
            texecomCommands.BypassZone(detectorNb);
        }

        public void UnbypassZone(int detectorNb)
        {
            texecomCommands.UnbypassZone(detectorNb);
        }

        public void TurnOnPCControlledOutput(int outputNb)
        {
            // The one output number is wrapped in a list; true switches it on and false switches
            // it off.
            texecomCommands.SetPCControlledOutputs(new List<int>() { outputNb }, true);
        }

        public void TurnOffPCControlledOutput(int outputNb)
        {
            texecomCommands.SetPCControlledOutputs(new List<int>() { outputNb }, false);
        }

        protected override void SetTimeOnDevice(DateTime time)
        {
            // Writes the given time to the panel through the commands object.
            texecomCommands.SetPanelTimeAndDate(time);
        }

        internal override void DoCommand(Order order)
        {
            // Unlike IPPowerSocket and LANController, this checks no connection state first. Order
            // kinds not listed are ignored.
            switch (order.Kind)
            {
                case OrderKind.armAll:
                    ArmAllPartitions();
                    break;
                case OrderKind.partArmAll:
                    PartArmAllPartitions();
                    break;
                case OrderKind.disarmAll:
                    DisarmAllPartitions();
                    break;
                case OrderKind.clearAlarm:
                    ResetAllPartitions();
                    break;
                case OrderKind.setTime:
                    SetTime(order, false);
                    break;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The panel's own log types come first, then the base ones, in a new list on each
                // read.
                var logTypes = new List<LogType>() { LogType.mSetArm, LogType.mSetPartArm, LogType.mSetDisarm, LogType.mActivated, LogType.mReset };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // damage is prepended to the base states.
                var states = new List<State>() { State.damage };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // setTime is the only entry built as a TimeSetOrder.
                return new List<Order>() {
                    new Order(OrderKind.armAll),
                    new Order(OrderKind.partArmAll),
                    new Order(OrderKind.disarmAll),
                    new Order(OrderKind.clearAlarm),
                    new TimeSetOrder(OrderKind.setTime)
                };
            }
        }

        [XmlIgnore]
        public List<TexecomPartition> Partitions
        {
            get
            {
                // A fresh lookup filtered by this system's Id on every read, so callers that read
                // it twice query twice.
                return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<TexecomPartition>(Id);
            }
        }

        [XmlIgnore]
        public List<TexecomZone> Zones
        {
            get
            {
                return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<TexecomZone>(Id);
            }
        }

        [XmlIgnore]
        public List<TexecomOutput> Outputs
        {
            get
            {
                return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<TexecomOutput>(Id);
            }
        }
    }
}
