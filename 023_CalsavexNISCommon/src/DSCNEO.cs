/*
 * Drives one DSC NEO alarm panel as a system device. It picks a TCP, serial, UDP or combined
 * TCP/UDP transport. It turns application orders such as arming, disarming, setting time,
 * bypassing zones and driving outputs into protocol frames sent through that transport. It also
 * turns incoming events, state packages and trouble reports into object states, alarms and logs.
 * Control commands run on a background task and report failures only by adding logs, while
 * configuration and user reads run on the caller's thread and return success flags. The transport
 * field is set by ForceConnect and cleared when its communication call returns, and the sending
 * methods treat a null transport as no connection.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Xml.Serialization;
using Seldelor.Utilities;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Calsavex.NIS.Common.DeviceTrouble;
using Translation;
using Utilities;
using Utilities.ExtensionMethods;
using Utilities.StaticClasses;


namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Marked serializable. Members holding runtime objects carry XmlIgnore or NonSerialized, so
    /// the stored form keeps settings such as ports, communication type and user code fields. These
    /// include the transport, both trouble caches and the derived state, order and log-type lists.
    /// </summary>
    [Serializable()]
    public class DSCNEO : CommonSystem, IAlarmSystem, IDSCNEO, IUpdateConfiguration, IPermission, IDeviceTrouble
    {
        /// <summary>
        /// Puts damage ahead of the base states. Damage is the state that
        /// TroubleCache_TroubleChanged switches on and off as panel troubles come and go.
        /// </summary>
        public override IEnumerable<State> PossibleStates
		{
			get
			{
				List<State> ss = new List<State> { State.damage} ;
                ss.AddRange(base.PossibleStates);
                return ss;
			}
		}
        /// <summary>
        /// A fresh list on each read with arm all, disarm all and a time-set order. DoCommand
        /// handles exactly these three kinds.
        /// </summary>
        [XmlIgnore]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				return new List<Order>()
				{
					new Order(OrderKind.armAll),
					new Order(OrderKind.disarmAll),
					new TimeSetOrder(OrderKind.setTime)
				};
			}
		}

        /// <summary>
        /// Dispatches the orders listed in PossibleOrders; any other kind falls through the switch
        /// and is ignored. The arm and disarm branches return at once, because those methods queue
        /// their work on a background task.
        /// </summary>
        internal override void DoCommand(Order order)
		{
            switch (order.Kind)
			{
                case OrderKind.armAll:
                    {
                        ArmAllPartitions();
                        break;
                    }
				case OrderKind.disarmAll:
					{
						DisarmAllPartitions();
						break;
					}
                case OrderKind.setTime:
                    {
                        SetTime(order, false);
                        break;
                    }
            }
		}

        /// <summary>
        /// Queues one output command built from partition number, output number, action and the
        /// current user code. The result starts as errorConnection, so a null transport or a null
        /// reply is logged with that value's description. Otherwise checkIfResponseHasOneOkResult
        /// decides, with OutputResultError as the error type. A successful reply writes nothing to
        /// the log.
        /// </summary>
        public void SetOutput(int outputNr, int partitionNr, OutputActivationType action)
        {
            System.Threading.Tasks.Task.Run(() =>
          {
              DscResult error = DscResult.errorConnection;
              if (dscCom != null)
              {
                  CheckMethod checkIfResponse = new CheckMethod();
                  // Arm, disarm, output and most read requests pass checkOnce as the reply check.
                  // The time write and bypass commands pass checkThreeTimes and then require three
                  // OK results from the helper.
                  BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.CommandOutput(partitionNr, outputNr, action, DecryptedUserCode));
                  if (result != null && result.Result != null)
                  {
                      error = DSCTools.checkIfResponseHasOneOkResult<OutputResultError>(result.Result);
                  }
              }

              if (error.result != ResponseResult.Ok)
              {
                  Kernel.Instance.AddLog(new DeviceLog(LogType.commandExecutionError, this, this.Name, dictionary.Instance[error.description], DateTime.Now));
              }
          });
        }

        /// <summary>
        /// Disarms through a single all-partition command using the decrypted user code. Only a
        /// reply list of exactly one frame counts as an answer. Zero or several frames, a null
        /// result or no transport all end in the generic no-response log against the panel. With
        /// one frame, a non-success DisarmResult is logged under its enum name, looked up in the
        /// translation dictionary.
        /// </summary>
        private void DisarmAllPartitions()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                bool responseFromDevice = false;
                if (dscCom != null)
                {
                    CheckMethod checker = new CheckMethod();
                    BlockResult result = dscCom.SendCmdSetUserBlockBefore(checker.checkOnce, DSCTools.AllDisarmControl(DecryptedUserCode));
                    if (result != null && result.Result != null && result.Result.Count == 1)
                    {
                        DisarmResult disarmResult = DSCTools.checkDisarmingResult(result.Result[0]);
                        responseFromDevice = true;
                        if (disarmResult != DisarmResult.success)
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.disarmProgramError, this, this.Name, dictionary.Instance[disarmResult.ToString()], DateTime.Now));
                        }
                    }
                }

                if (!responseFromDevice)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.disarmProgramError, this, this.Name, dictionary.Instance["Error connection. Device doesn't response"], DateTime.Now));
                }
            });
        }

        /// <summary>
        /// Writes the given time to the panel on a background task. Inside the task it takes
        /// logOnLock, the lock getUserConfiguration holds for a whole programming session, so the
        /// time write waits until such a session ends. Success needs checkIfResponseHas3OkResult to
        /// report Ok with TimeResultError as the error type; anything else is logged against the
        /// panel.
        /// </summary>
        protected override void SetTimeOnDevice(DateTime time)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                lock (logOnLock)
                {
                    DscResult error = DscResult.errorConnection;
                    if (dscCom != null)
                    {
                        CheckMethod checkIfResponse = new CheckMethod();
                        BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkThreeTimes, DSCTools.sendSingleTimeEncapsulatedWrite(DecryptedUserCode, time));
                        if (result != null && result.Result != null)
                        {
                            error = DSCTools.checkIfResponseHas3OkResult<TimeResultError>(result.Result);
                        }
                    }

                    if (error.result != ResponseResult.Ok)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.commandExecutionError, this, this.Name, dictionary.Instance[error.description], DateTime.Now));
                    }
                }
            });
        }

        /// <summary>
        /// Arming counterpart of DisarmAllPartitions: one reply frame is expected and ArmResult is
        /// checked. Every other outcome is logged as an arm program error against the panel itself.
        /// Unlike the time and bypass commands, it does not take logOnLock.
        /// </summary>
        private void ArmAllPartitions()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                bool responseFromDevice = false;
                if (dscCom != null)
                {
                    CheckMethod checker = new CheckMethod();
                    BlockResult result = dscCom.SendCmdSetUserBlockBefore(checker.checkOnce, DSCTools.AllArmControl(DecryptedUserCode));
                    if (result != null && result.Result != null && result.Result.Count == 1)
                    {
                        ArmResult armResult = DSCTools.checkArmingResult(result.Result[0]);
                        responseFromDevice = true;
                        if (armResult != ArmResult.success)
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.armProgramError, this, this.Name, dictionary.Instance[armResult.ToString()], DateTime.Now));
                        }
                    }
                }

                if (!responseFromDevice)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.armProgramError, this, this.Name, dictionary.Instance["Error connection. Device doesn't response"], DateTime.Now));
                }
            });
        }

        /// <summary>
        /// Adds foundAlarmInZone and six members written by numeric value ahead of the base log
        /// types, building a new list on every read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> lg = new List<LogType>(){
                LogType.foundAlarmInZone,
                (LogType)58,
                (LogType)25,
                (LogType)33,
                (LogType)29,
                (LogType)30,
                (LogType)0
                };
                lg.AddRange(base.PossibleLogTypes);
                return lg;
            }
        }

        /// <summary>
        /// Held by getUserConfiguration for its whole log-on, read and log-off sequence.
        /// SetTimeOnDevice, BypassZone and UnbypassZone hold it around their single exchange.
        /// Holding it keeps these exchanges from running at the same time.
        /// </summary>
        object logOnLock = new object();


        /// <summary>
        /// While false, updateUser ignores incoming frames. getUserConfiguration clears it right
        /// after logging on and sets it back after logging off.
        /// </summary>
        private bool autoUpdateUser = true;

        /// <summary>
        /// Set by ForceConnect and cleared by Disconnect. checkIfActive combines it with
        /// ifPermanentConnection.
        /// </summary>
        bool IsActive = true;

        public bool needToSendDetailInfo { get; set; }
        #region Constructors

        /// <summary>
        /// The parameterless constructor is the one XmlSerializer needs. The public setters below
        /// then restore the stored settings.
        /// </summary>
        public DSCNEO() : base() { }
        public string IntegrationIdentificationNumber { get; set; }
        public string IntegrationAccessCode { get; set; }
        public int TcpPort { get; set; }
        public string Ip { get; set; }
        public int PollingPort { get; set; }
        public int OutgoingPort { get; set; }
        public int RsPort { get; set; }
        public Parity ParityRs { get; set; }
        public StopBits StopBitsRS { get; set; }
        public int BaudRate { get; set; }
        public DscNeoCommunicationType CommunicationType { get; set; }

        /// <summary>
        /// incomingPort is stored as PollingPort. ForceConnect passes it with OutgoingPort to the
        /// UDP and TCP/UDP transports, adding TcpPort for the combined one. Settings for every
        /// transport are kept, but ForceConnect reads only those for the type chosen by
        /// communicationType.
        /// </summary>
        public DSCNEO(string name, int tcpPort, int rsPort, Parity parity, StopBits stopBit, int baudRate, string integrationIdentificationNumber,
            string integrationAccessCode, DscNeoCommunicationType communicationType, string ipAddress, int incomingPort, int outgoingPort)
            : base(name)
        {
            TcpPort = tcpPort;
            RsPort = rsPort;
            ParityRs = parity;
            StopBitsRS = stopBit;
            BaudRate = baudRate;
            IntegrationIdentificationNumber = integrationIdentificationNumber;
            IntegrationAccessCode = integrationAccessCode;
            CommunicationType = communicationType;
            Ip = ipAddress;
            PollingPort = incomingPort;
            OutgoingPort = outgoingPort;
        }

        /// <summary>
        /// Plain-text user code. When it is non-empty it wins over EncryptedUserCode in
        /// DecryptedUserCode, and assigning DecryptedUserCode empties it.
        /// </summary>
        public string UserCode { get; set; }
        public string EncryptedUserCode { get; set; }
        /// <summary>
        /// The getter checks sources in order. A non-empty UserCode is returned as is. Otherwise
        /// EncryptedUserCode is decrypted, and an empty encrypted value or any exception during
        /// decryption gives an empty string. Every command and request builder in this class takes
        /// its code from here.
        /// </summary>
        [XmlIgnore]
        public string DecryptedUserCode
        {
            get
            {
                if (!String.IsNullOrEmpty(UserCode))
                {
                    return UserCode;
                }

                if (String.IsNullOrEmpty(EncryptedUserCode))
                {
                    return "";
                }
                else
                {
                    try
                    {
                        return SimpleEncryptor.DecryptFromString(EncryptedUserCode);
                    }
                    catch
                    {
                        return "";
                    }
                }
            }
            // Stores only the encrypted form: an empty value, or a failure while encrypting,
            // leaves EncryptedUserCode empty. UserCode is always cleared, so later reads of the
            // getter fall through to decryption.
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    EncryptedUserCode = "";
                }
                else
                {
                    try
                    {
                        EncryptedUserCode = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        EncryptedUserCode = "";
                    }
                }

                UserCode = "";
            }
        }

        #endregion
        #region Communication

        BaseTroubleCache _troubleCahe = null;
        /// <summary>
        /// Built on first read from this device's Id and the generated NEO trouble types.
        /// TroubleCache_TroubleChanged sets and unsets troubles on it, and SetLostConnection clears
        /// it on the server. Being XmlIgnore, it is rebuilt after deserialisation.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion()]
        public BaseTroubleCache troubleCahe
        {
            get
            {
                if (_troubleCahe == null)
                {
                    _troubleCahe = new DeclaredTroubleCache(this.Id, DscNeoPossibleTroubleTypes.generateTroubleTypes());
                }
                return _troubleCahe;
            }
        }

        /// <summary>
        /// The live transport, assigned only in ForceConnect and set back to null when its
        /// HandleCommunication call returns. Methods that send frames check it for null first,
        /// since it is null both before connecting and after that call ends.
        /// </summary>
        [NonSerialized()]
        [System.Runtime.Serialization.IgnoreDataMember]
        DscNeoBaseCom1 dscCom = null;
        /// <summary>
        /// Keeps SetLostConnection from logging a connection error more than once while the panel
        /// stays unreachable. SetConnected clears it again.
        /// </summary>
        bool setFirstTimeofConnectionError = false;

		/// <summary>
		/// Marks the device active and moves any plain-text UserCode into encrypted storage through
		/// the DecryptedUserCode setter. It then builds the transport matching CommunicationType
		/// and passes this device to it. HandleCommunication is called directly; when it returns,
		/// the transport is dropped and false is returned in every case.
		/// </summary>
		protected override bool ForceConnect()
		{
            IsActive = true;
            if (!String.IsNullOrEmpty(UserCode))
            {
                // Going through the setter encrypts the code and clears UserCode, so from here on
                // the code exists only in EncryptedUserCode.
                DecryptedUserCode = UserCode;
            }
            switch (CommunicationType)
			{
                case DscNeoCommunicationType.tcp:
                    {
                        this.dscCom = new DscNeoTcpCom(this, TcpPort);
                        break;
                    }
                case DscNeoCommunicationType.rs:
                    {
                        this.dscCom = new DscNeoRsCom(this, RsPort, BaudRate, ParityRs, StopBitsRS);
                        break;
                    }
                case DscNeoCommunicationType.udp:
                    {
                        this.dscCom = new DscNeoUdpCom(this, Ip, PollingPort, OutgoingPort);
                        break;
                    }
                case DscNeoCommunicationType.tcpUdp:
                    {
                        this.dscCom = new DscNeoTcpUdpCom(this, Ip, PollingPort, OutgoingPort, TcpPort);
                        break;
                    }
            }
            dscCom.HandleCommunication();
            dscCom = null;
            return false;
		}

        /// <summary>
        /// Acts only when Kernel.SetState returns true for the connected state. It then logs the
        /// new connection, sets all child objects with true and clears the one-shot
        /// connection-error flag, so a later failure is logged again.
        /// </summary>
        public void SetConnected()
        {
            if (Kernel.Instance.SetState(this, State.connected, true))
            {
                Kernel.Instance.AddLog(new DeviceLog(LogType.connectionEstablished, this, this.Name, dictionary.Instance["Connection has been made"], DateTime.Now));
                SetAllChildren(true);
                setFirstTimeofConnectionError = false;
            }
        }

        /// <summary>
        /// Disconnects the transport and clears both trouble caches before deciding what to log. A
        /// device that was connected is marked disconnected and logs ConnectionLost unless
        /// ifPermanentConnection is set. A device that was not connected logs a connection error
        /// only on the first failure since the last successful connection. Child objects are set
        /// with false in every case.
        /// </summary>
        public void SetLostConnection()
        {
            dscCom.SetDisconnect();
            troubleCahe.clearOnServer();
            // Reading DscTroubleStatusCache here creates it first if needed, so the clear always
            // has a cache to act on.
            DscTroubleStatusCache.clear();
            if (IsConnected)
            {
                Kernel.Instance.SetState(this, State.connected, false);
                if (!ifPermanentConnection)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.connectionLost, this, this.Name, dictionary.Instance["ConnectionLost"], DateTime.Now));
                }
            }
            else if (!setFirstTimeofConnectionError)
            {
                Kernel.Instance.AddLog(new DeviceLog(LogType.connectionError, this, this.Name, dictionary.Instance["Connection error"], DateTime.Now));
                setFirstTimeofConnectionError = true;
            }
            SetAllChildren(false);
        }

        #endregion
        #region Change state


        /// <summary>
        /// Every incoming state package first sets all children with true, then is matched by type.
        /// A zone package updates the detector with its number, and a partition package updates the
        /// partition with its number. A package of another type has only the first effect, and
        /// unknown zone or partition numbers are ignored.
        /// </summary>
        public void changeState(ChangeStatePackage package)
        {
            SetAllChildren(true);
            Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol.ZoneChangeStatePackage zonePackage = package as ZoneChangeStatePackage;

            if (zonePackage != null)
            {
                changeStateZone(zonePackage.Number, zonePackage.State, zonePackage.Val);
            }
            Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol.PartitionChangeStatePackage partitionPackage = package as PartitionChangeStatePackage;
            if (partitionPackage != null)
            {
                changeStatePartition(partitionPackage);
            }
        }

        private void changeStatePartition(PartitionChangeStatePackage partitionPackage)
        {
                DscNeoPartition partition = getPartition(partitionPackage.Number);
                if (partition != null)
                {
                    partition.chachangeState(this, partitionPackage.DetailStatus);
                }
        }

        private void changeStateZone(int number, ZoneStatus state, bool isActive)
        {
            DscNeoDetector detector = getZone(number);
                if (detector != null)
                {
                    detector.changeState(state, isActive);
                }
        }

        /// <summary>
        /// Pushes a partition's armed flag to every detector of this device whose Partitions list
        /// contains that partition number. A detector listed under partitions 1 and 2 therefore
        /// gets one call from each partition's update.
        /// </summary>
        public void SetPartitionArmState(DscNeoPartition partition, bool val)
        {
            var la = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<DscNeoDetector>(Id).Where(ob => ob.Partitions.Any(x => x == partition.PartitionNb)).ToList();
            foreach (var detector in la)
            {
                detector.UpdateArmState(partition.PartitionNb, val);
            }
        }


        #endregion
        #region Outputs

        /// <summary>
        /// Arms one partition by number. Like ArmAllPartitions, it needs exactly one reply frame.
        /// Failures are logged against the partition found by getPartitionLog, so if no partition
        /// with that number exists nothing is logged at all.
        /// </summary>
        public void ArmPartition(int idx)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                bool responseFromDevice = false;
                if (dscCom != null)
                {
                    CheckMethod checker = new CheckMethod();
                    BlockResult result = dscCom.SendCmdSetUserBlockBefore(checker.checkOnce, DSCTools.PartitionArmControl(DecryptedUserCode, idx));
                    if (result != null && result.Result != null && result.Result.Count == 1)
                    {
                        ArmResult error = DSCTools.checkArmingResult(result.Result[0]);
                        responseFromDevice = true;
                        if (error != ArmResult.success)
                        {
                            getPartitionLog(idx, LogType.armProgramError, dictionary.Instance[error.ToString()]);
                        }
                    }
                }

                if (!responseFromDevice)
                {
                    getPartitionLog(idx, LogType.armProgramError, dictionary.Instance["Error connection. Device doesn't response"]);   
                }
            });
        }

        /// <summary>
        /// Bypasses one detector within one partition on a background task under logOnLock. It
        /// passes checkThreeTimes and accepts only when checkIfResponseHas3OkResult reports Ok with
        /// BypassResultError. Otherwise it logs that error's description against the panel, or
        /// errorConnection's when there was no transport or reply.
        /// </summary>
        internal void BypassZone(int detectorNb, int partitionNb)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                lock (logOnLock)
                {
                    DscResult error = DscResult.errorConnection;
                    if (dscCom != null)
                    {
                        CheckMethod checkIfResponse = new CheckMethod();
                        BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkThreeTimes, DSCTools.sendSingleBypassZonesEncapsulatedWrite(partitionNb, detectorNb, DecryptedUserCode));
                        if (result != null && result.Result != null)
                        {
                            error = DSCTools.checkIfResponseHas3OkResult<BypassResultError>(result.Result);
                        }
                    }

                    if (error.result != ResponseResult.Ok)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.commandExecutionError, this, this.Name, dictionary.Instance[error.description], DateTime.Now));
                    }
                }
            });
        }

        /// <summary>
        /// Same exchange as BypassZone with the unbypass frame. Both read their replies with
        /// BypassResultError.
        /// </summary>
        internal void UnbypassZone(int detectorNb, int partitionNb)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                lock (logOnLock)
                {
                    DscResult error = DscResult.errorConnection;
                    if (dscCom != null)
                    {
                        CheckMethod checkIfResponse = new CheckMethod();
                        BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkThreeTimes, DSCTools.sendSingleUnbypassZonesEncapsulatedWrite(partitionNb, detectorNb, DecryptedUserCode));
                        if (result != null && result.Result != null)
                        {
                            error = DSCTools.checkIfResponseHas3OkResult<BypassResultError>(result.Result);
                        }
                    }

                    if (error.result != ResponseResult.Ok)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.commandExecutionError, this, this.Name, dictionary.Instance[error.description], DateTime.Now));
                    }
                }
            });
        }
        #endregion

        #region SystemConfiguration
        /// <summary>
        /// Reads every user slot from the panel inside a programming session. It logs on, reads
        /// capabilities, then splits MaxUsers into intervals with 50 as the second argument. For
        /// each interval it reads labels, codes, attributes, partition assignments and code/tag
        /// flags in that order. The || chain stops at the first failing read and abandons the
        /// remaining intervals. Only a complete read replaces the stored users through updateUsers,
        /// and log-off and re-enabling autoUpdateUser run whether the reads succeeded or not.
        /// </summary>
        public bool getUserConfiguration()
        {
            bool rV = true;
            lock (logOnLock)
            {
                LogOnUser();
                // While the bulk read runs, updateUser ignores incoming frames, so user data is
                // taken from this read alone.
                autoUpdateUser = false;
                SystemCapabilities systemCapabilies = GetSystemCapabilies();
                if (systemCapabilies != null)
                {
                    List<Interval> intervals = Interval.getIntervals(systemCapabilies.MaxUsers, 50);

                    SystemConfiguration systemConfiguration = new SystemConfiguration();
                    foreach (Interval interval in intervals)
                    {
                        if (!getUserLabel(interval, systemConfiguration) || !getUserAcccessCode(interval, systemConfiguration) || !getUserAccessCodesAttributes(interval, systemConfiguration) || !getUserAccessCodePartitionAssignments(interval, systemConfiguration) || !getIfUserHasCodeOrProximityTagAssigned(interval, systemConfiguration))
                        {
                            rV = false;
                            break;
                        }
                    }
                    if (rV)
                    {
                        updateUsers(systemConfiguration);
                    }

                }
                LogOffUser();
                autoUpdateUser = true;
            }
            return rV;

        }

        /// <summary>
        /// Runs the full user read and returns its success flag.
        /// </summary>
        public bool UpdateAllUser(progressReportDel progressReporter)
        {
            return getUserConfiguration();
        }

        /// <summary>
        /// Finds this device's person with the given panel user number, or null. fireEvent uses it
        /// to attribute user events and editPerson uses it to find the cached copy.
        /// </summary>
        private DscNeoPersonel GetPerson(int number)
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons
                 .Where(xx => xx is DscNeoPersonel && xx != null && (xx as DscNeoPersonel).deviceId == this.Id && (xx as DscNeoPersonel).number == number)
                 .Select(xx => (xx as DscNeoPersonel)).FirstOrDefault();
        }

        /// <summary>
        /// Renames only people already stored for this device. Numbers in the configuration with no
        /// matching person are skipped, and the Persons list is saved once after the loop.
        /// </summary>
        private void updateUsersName(SystemConfiguration configuration)
        {
            foreach (UserConfiguration item in configuration.Users)
            {
                DscNeoPersonel user = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons
                        .Where(xx => xx is DscNeoPersonel && xx != null && (xx as DscNeoPersonel).deviceId == this.Id && (xx as DscNeoPersonel).number == item.Number)
                        .Select(xx => (xx as DscNeoPersonel)).FirstOrDefault();
                if (user != null)
                {
                    user.Name = item.Name;
                }
            }
            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
        }

        /// <summary>
        /// Makes the stored people match a complete panel read. Each configured user is found or
        /// created and overwritten, then every other person of this device, compared by reference,
        /// is removed. For example, if the panel reports users 1 and 3 while 1, 2 and 3 are stored,
        /// user 2 is removed. The list is saved once at the end.
        /// </summary>
        private void updateUsers(SystemConfiguration configuration)
        {
            List<DscNeoPersonel> userLisgtToUpdate = new List<DscNeoPersonel>();
            foreach (UserConfiguration item in configuration.Users)
            {
                DscNeoPersonel user = GetOrCreatePerson(item.Number);
                updatePerson(user, item);
                userLisgtToUpdate.Add(user);
            }

            // ToList takes a snapshot before the loop, so RemoveAll inside it does not change the
            // sequence being iterated.
            foreach (var item in SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(xx => xx is DscNeoPersonel && xx != null && (xx as DscNeoPersonel).deviceId == this.Id).Select(xx => (xx as DscNeoPersonel)).ToList())
            {
                if (!userLisgtToUpdate.Any(x => x == item))
                {
                    SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(xx => xx is DscNeoPersonel && xx != null && (xx as DscNeoPersonel) == item);
                }
            }
            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
        }

        /// <summary>
        /// Returns the existing person for this device and number, or adds a new DscNeoPersonel to
        /// the shared list. A new person is not saved here; the callers save Persons afterwards.
        /// </summary>
        public DscNeoPersonel GetOrCreatePerson(int number)
        {
            DscNeoPersonel user = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons
                        .Where(xx => xx is DscNeoPersonel && xx != null && (xx as DscNeoPersonel).deviceId == this.Id && (xx as DscNeoPersonel).number == number)
                        .Select(xx => (xx as DscNeoPersonel)).FirstOrDefault();
            if (user == null || user == null)
            {
                user = new DscNeoPersonel(Id, number);
                SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Add(user);

            }
            return user;
        }

        /// <summary>
        /// Copies every field from the read configuration. Flags come from the first attributes
        /// byte: bit 0 Supervisory, 1 Duress, 2 Bypass, 3 RemoteAccess, 6 BellSquawk and 7
        /// OneTimeUse; bits 4 and 5 are not read. For example, a first byte of 0x05 sets
        /// Supervisory and Bypass and clears the other four. The PIN string is derived only when
        /// AccessCode has at least two bytes; otherwise code keeps its earlier value.
        /// </summary>
        private void updatePerson(DscNeoPersonel user, UserConfiguration setting)
        {
            user.Name = setting.Name;
            user.AccessCode = setting.AccessCode;
            user.AccessCodeAttributes = setting.AccessCodeAttributes;
            user.PartitionAssignments = setting.PartitionAssignments;
            user.IsCodeAssigned = setting.IsCodeAssigned;
            user.IsProximityTag = setting.IsProximityTag;
            if (setting.AccessCodeAttributes != null && setting.AccessCodeAttributes.Length >= 1)
            {
                user.Supervisory = setting.AccessCodeAttributes[0].IsBitSet(0);
                user.Duress = setting.AccessCodeAttributes[0].IsBitSet(1);
                user.Bypass = setting.AccessCodeAttributes[0].IsBitSet(2);
                user.RemoteAccess = setting.AccessCodeAttributes[0].IsBitSet(3);
                user.BellSquawk = setting.AccessCodeAttributes[0].IsBitSet(6);
                user.OneTimeUse = setting.AccessCodeAttributes[0].IsBitSet(7);
            }

            if (setting.AccessCode != null && setting.AccessCode.Length >= 2)
            {
                user.code = DSCTools.convertByteArrayToStringPin(setting.AccessCode);
            }
        }

        /// <summary>
        /// Sends the access-code read for the interval. It returns true at the first reply frame
        /// with command pair 0x47/0x36, after handing that frame to ProcessUserCodeConfiguration.
        /// Other frames are skipped, and no match or no transport gives false.
        /// </summary>
        private bool getUserAcccessCode(Interval interval, SystemConfiguration configuration)
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.sendReadAccessCodes(interval.From, interval.Length));

                if (blockResult.Result != null)
                {
                    foreach(FrameDSCPanel frame in blockResult.Result) 
                    {
                        if (DSCTools.CheckCmd(frame, 0x47, 0x36))
                        {
                            DSCTools.ProcessUserCodeConfiguration(frame, configuration);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same pattern as getUserAcccessCode for the attributes read, matching 0x47/0x37. Only the
        /// first matching frame is processed.
        /// </summary>
        private bool getUserAccessCodesAttributes(Interval interval, SystemConfiguration configuration)
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.sendReadAccessCodeAttributes(interval.From, interval.Length));
                if (blockResult != null && blockResult.Result != null)
                {
                    foreach (FrameDSCPanel frame in blockResult.Result)
                    {
                        if (DSCTools.CheckCmd(frame, 0x47, 0x37))
                        {
                            DSCTools.ProcessUserCodeAttributesConfiguration(frame, configuration);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same pattern for partition assignments, matching 0x47/0x38.
        /// </summary>
        private bool getUserAccessCodePartitionAssignments(Interval interval, SystemConfiguration configuration)
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.sendReadAccessCodePartitionAssignments(interval.From, interval.Length));
                if (blockResult != null && blockResult.Result != null)
                {
                    foreach (FrameDSCPanel frame in blockResult.Result)
                    {
                        if (DSCTools.CheckCmd(frame, 0x47, 0x38))
                        {
                            DSCTools.ProcessUserCodePartitionAssignments(frame, configuration);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same pattern for the code and proximity-tag flags, matching 0x47/0x3C.
        /// </summary>
        private bool getIfUserHasCodeOrProximityTagAssigned(Interval interval, SystemConfiguration configuration)
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.sendReadIfUserHasCodeOrProximityTagAssigned(interval.From, interval.Length));
                if (blockResult != null && blockResult.Result != null)
                {
                    foreach (FrameDSCPanel frame in blockResult.Result)
                    {
                        if (DSCTools.CheckCmd(frame, 0x47, 0x3C))
                        {
                            DSCTools.ProcessIfUserHasCodeAndProximityTag(frame, configuration);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the other four reads, every reply frame must be 0x07/0x71, and all of them are
        /// processed, so labels spread over several frames are all collected. A single other frame
        /// fails the whole interval, while an empty reply list counts as success. interval.To is
        /// given to the progress check with no reporter.
        /// </summary>
        private bool getUserLabel(Interval interval, SystemConfiguration configuration)
        {
            CheckConfigurationWithProgressMethod checkMeth = new CheckConfigurationWithProgressMethod(interval.To, null);
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkMeth.checkConfiguration, DSCTools.sendConfigurationBroadcastUserLabels(interval.From, interval.To));
                if (blockResult.Result != null)
                {
                    foreach (FrameDSCPanel frame in blockResult.Result)
                    {
                        if (DSCTools.CheckCmd(frame, 0x07, 0x71))
                        {
                            DSCTools.ProcessUserLabelNamesConfiguration(frame, configuration);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the panel layout: capabilities first, then partition assignment, zone assignment,
        /// zone definitions, zone labels and partition labels. The order matters because
        /// GetZoneAssigment builds its requests from the partitions that GetPartitionAssigment
        /// fills in. Any failed step returns null. A missing capabilities reply also returns null
        /// and adds a line to the file log. Progress is reported only by the last three steps,
        /// mapped onto 6–10, 11–90 and 91–100.
        /// </summary>
        public SystemConfiguration readConfiguration(progressReportDel ProgressReporter)
        {
            SystemCapabilities systemCapabilies = GetSystemCapabilies();
            if (systemCapabilies != null)
            {
                SystemConfiguration systemConfiguration = new SystemConfiguration();
                if (
                GetPartitionAssigment(systemConfiguration) &&
                GetZoneAssigment(systemConfiguration) &&
                GetZoneDefinition(systemConfiguration, systemCapabilies, ProgressReporter) &&
                GetZoneLabelNames(systemConfiguration, systemCapabilies, ProgressReporter) &&
                GetPartitionLabelNames(systemConfiguration, systemCapabilies, ProgressReporter)
                )
                {
                    return systemConfiguration;
                }
            }
            else
            {
                LogsTools.AddLogToFile("nie pobrano SystemCapabilies");
            }
            return null;
        }

        /// <summary>
        /// Requests the zone label broadcast and processes every reply frame. Each must give a
        /// success result for 0x07/0x71, or the read fails. MaxZones is passed to the progress
        /// check, whose reports are mapped onto 11–90.
        /// </summary>
        private bool GetZoneLabelNames(SystemConfiguration configuration, SystemCapabilities capabilities,
           progressReportDel progressReporter)
        {
            NormalizedProgress normalizer = new NormalizedProgress(11, 90, progressReporter);
            CheckConfigurationWithProgressMethod checkMeth = new CheckConfigurationWithProgressMethod(capabilities.MaxZones,
                normalizer.NormalizedReport);
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkMeth.checkConfiguration, DSCTools.sendConfigurationBroadcastZoneLabels());
                if (blockResult != null && blockResult.Result != null)
                {
                    foreach (FrameDSCPanel frame in blockResult.Result)
                    {
                        if (DSCTools.checkCmdResult(frame, 0x07, 0x71) == CommandResult.success)
                        {
                            DSCTools.ProcessZoneLabelNamesConfiguration(frame, configuration);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the zone label read, but sized by MaxPartitions, which also goes to the request
        /// builder, with progress mapped onto 91–100. The transport check comes first here, so no
        /// progress objects are built without a transport.
        /// </summary>
        private bool GetPartitionLabelNames(SystemConfiguration configuration, SystemCapabilities capabilities,
          progressReportDel progressReporter)
        {
            if (dscCom != null)
            {
                NormalizedProgress normalizer = new NormalizedProgress(91, 100, progressReporter);
                CheckConfigurationWithProgressMethod checkMeth = new CheckConfigurationWithProgressMethod(capabilities.MaxPartitions,
                    normalizer.NormalizedReport);
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkMeth.checkConfiguration, DSCTools.sendConfigurationPartitionLabel(capabilities.MaxPartitions));
                if (blockResult != null && blockResult.Result != null)
                {
                    foreach (FrameDSCPanel frame in blockResult.Result)
                    {
                        if (DSCTools.checkCmdResult(frame, 0x07, 0x71) == CommandResult.success)
                        {
                            DSCTools.ProcessPartitionLabelNamesConfiguration(frame, configuration);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Zone definition read with the same rule that every frame must succeed. It is sized by
        /// MaxZones, with progress mapped onto 6–10.
        /// </summary>
        private bool GetZoneDefinition(SystemConfiguration configuration, SystemCapabilities capabilities,
            progressReportDel progressReporter)
        {
            NormalizedProgress normalizer = new NormalizedProgress(6, 10, progressReporter);
            CheckConfigurationWithProgressMethod checkMeth = new CheckConfigurationWithProgressMethod(capabilities.MaxZones,
                normalizer.NormalizedReport);
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkMeth.checkConfiguration, DSCTools.sendConfigurationZoneDefinition());
                if (blockResult != null && blockResult.Result != null)
                {
                    foreach (FrameDSCPanel frame in blockResult.Result)
                    {
                        if (DSCTools.checkCmdResult(frame, 0x07, 0x71) == CommandResult.success)
                        {
                            DSCTools.ProcessZoneDefinitionConfiguration(frame, configuration);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends one event-reporting configuration write and inspects a single reply for command
        /// pair 0x05/0x02 with one data byte. Nothing is returned or logged either way.
        /// </summary>
        public void SendEventReportingConfigurationWrite()
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.WriteEventReportingConfiguration2());
                if (result != null && result.Result != null && result.Result.Count == 1)
                {
                    FrameDSCPanel frame = result.Result[0];
                    if (frame.HighCmd == 0x05 && frame.LowCmd == 0x02 && frame.Data != null && frame.Data.Length == 1)
                    {
                        byte slowDownValue = frame.Data[0];
                    }
                }
            }
        }

        /// <summary>
        /// Removes every person bound to this device from the shared list without saving. Returns
        /// true when at least one was removed.
        /// </summary>
        public bool RemovePersonel()
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => x is DscNeoPersonel && (x as DscNeoPersonel).deviceId == Id) > 0;
        }

        /// <summary>
        /// Builds one zone-assignment request per active partition and sends them together, with a
        /// CheckMethod sized to that count. For example, active partitions 1 and 3 give two
        /// requests. Each reply must give a success result for 0x07/0x70 and is merged into the
        /// configuration.
        /// </summary>
        private bool GetZoneAssigment(SystemConfiguration configuration)
        {
            List<FrameDSCPc> cmds = new List<FrameDSCPc>();
            foreach (PartitionConfiguration par in configuration.Partitions)
            {
                if (par.IsActive)
                {
                    cmds.Add(DSCTools.sendZoneAssignmentConfigurationCmdRequest(par.Number));
                }
            }
            if (dscCom != null)
            {
                CheckMethod checkIfResponse = new CheckMethod(cmds.Count);
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkSpecifiedTimes, cmds.ToArray());
                if (blockResult.Result != null)
                {
                    foreach(FrameDSCPanel frame in blockResult.Result)
                    if (DSCTools.checkCmdResult(frame, 0x07, 0x70) == CommandResult.success)
                    {
                        DSCTools.ProcessZoneAssignmentConfiguration(frame, configuration);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Succeeds only with exactly one reply whose result for 0x07/0x72 is success. That frame
        /// fills configuration.Partitions, which GetZoneAssigment reads next.
        /// </summary>
        private bool GetPartitionAssigment(SystemConfiguration configuration)
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.sendPartitionAssignmentConfigurationCmdRequest());
                if (blockResult != null && blockResult.Result != null && blockResult.Result.Count == 1 && DSCTools.checkCmdResult(blockResult.Result[0], 0x07, 0x72) == CommandResult.success)
                {
                    DSCTools.ProcessPartitionAssignmentConfiguration(blockResult.Result[0], configuration);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns parsed capabilities only for exactly one reply with a success result for
        /// 0x06/0x13. A wrong result is written to the file log with the device name, and every
        /// failure returns null.
        /// </summary>
        public SystemCapabilities GetSystemCapabilies()
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.sendSystemCapabilitiesCmdRequest());
                if (result != null && result.Result != null && result.Result.Count == 1)
                {
                    CommandResult error = DSCTools.checkCmdResult(result.Result[0], 0x06, 0x13);
                    if (error == CommandResult.success)
                    {
                        return DSCTools.GetSystemCapabilities(result.Result[0]);
                    }
                    else
                    {
                        LogsTools.AddLogToFile(Name + " GetSystemCapabilies " + error.ToString());
                    }
                }
            }
            return null;
        }
        #endregion
        #region fire Events
       
        /// <summary>
        /// Turns a decoded panel event into state changes and logs. An event without an event code
        /// is written to the file log with its raw code, and system_error events are dropped. The
        /// log type is the LogType named like the event type. The target is chosen in this order:
        /// zone events go to the detector with the event number, output events to getOutput, other
        /// events with a partition number to that partition, and the rest to the panel itself. A
        /// number with no matching zone, output or partition object produces no log.
        /// </summary>
        public void fireEvent(DSCEvent dscEvent)
        {
            if (dscEvent.eventCode != null)
            {
                bool unknownLog = false;
                if (dscEvent.eventCode.EventType != DscEventType.system_error)
                {
                    // Enum.Parse needs every DscEventType except system_error to have a LogType
                    // member of the same name, otherwise it throws ArgumentException.
                    LogType eventType = (LogType)Enum.Parse(typeof(LogType), dscEvent.eventCode.EventType.ToString());
                    // User and keypad events get their number appended, so a description D with
                    // number 5 becomes "D 5".
                    String labelName = dscEvent.eventCode.Description;
                    if (dscEvent.eventCode.IsUser || dscEvent.eventCode.IsKeypad)
                    {
                        labelName = labelName + " " + dscEvent.Number.ToString();
                    }
                    if (dscEvent.eventCode.IsZone)
                    {
                        // A zone alarm with a partition number also marks that partition in alarm
                        // and logs an Alarm on it. With partition 0, only the zone is marked.
                        // Non-alarm zone events become plain device logs on the zone.
                        if (dscEvent.Partition != 0)
                        {
                            AppObject zone = getZone(dscEvent.Number);
                            if (zone != null)
                            {
                                unknownLog = true;
                                if (eventType == LogType.foundAlarmInZone)
                                {
                                    Kernel.Instance.SetState(zone, State.alarmProgram, true);
                                    Kernel.Instance.AddLog(new Alarm(eventType, zone, zone.Name, labelName, DateTime.Now, null));
                                    AppObject partition = getPartition(dscEvent.Partition);
                                    if (partition != null)
                                    {
                                        Kernel.Instance.SetState(partition, State.alarmProgram, true);
                                        Kernel.Instance.AddLog(new Alarm(eventType, partition, partition.Name, labelName, DateTime.Now, null));
                                    }
                                }
                                else
                                {
                                    Kernel.Instance.AddLog(new DeviceLog(eventType, zone, zone.Name, labelName, DateTime.Now));
                                }
                            }
                        }
                        else if (dscEvent.Partition == 0)
                        {
                            AppObject obj = getZone(dscEvent.Number);
                            if (obj != null)
                            {
                                unknownLog = true;
                                if (eventType == LogType.foundAlarmInZone)
                                {
                                    Kernel.Instance.SetState(obj, State.alarmProgram, true);
                                    Kernel.Instance.AddLog(new Alarm(eventType, obj, obj.Name, labelName, DateTime.Now, null));
                                }
                                else
                                {
                                    Kernel.Instance.AddLog(new DeviceLog(eventType, obj, obj.Name, labelName, DateTime.Now));
                                }
                            }
                        }
                    }
                    else if (dscEvent.eventCode.IsOutput)
                    {
                        unknownLog = true;
                        AppObject obj = getOutput(dscEvent.Number);
                        if (obj != null)
                        {
                            Kernel.Instance.AddLog(new DeviceLog(eventType, obj, obj.Name, labelName, DateTime.Now));
                        }
                    }
                    else if (dscEvent.Partition != 0)
                    {
                        // An alarm type here logs an Alarm on the partition without changing its
                        // state. User events become an ACLog tied to the stored person when
                        // GetPerson finds one, and a device log otherwise.
                        AppObject obj = getPartition(dscEvent.Partition);
                        if (obj != null)
                        {
                            unknownLog = true;
                            if (eventType == LogType.foundAlarmInZone)
                            {
                                Kernel.Instance.AddLog(new Alarm(eventType, obj, obj.Name, labelName, DateTime.Now, null));
                            }
                            else if (dscEvent.eventCode.IsUser)
                            {
                                DscNeoPersonel person = GetPerson(dscEvent.Number);
                                if (person != null)
                                {
                                    Kernel.Instance.AddLog(new ACLog(eventType, person.Id, person.Name, obj, obj.Name, labelName, DateTime.Now));
                                }
                                else
                                {
                                    Kernel.Instance.AddLog(new DeviceLog(eventType, obj, obj.Name, labelName, DateTime.Now));
                                }
                            }
                            else
                            {
                                Kernel.Instance.AddLog(new DeviceLog(eventType, obj, obj.Name, labelName, DateTime.Now));
                            }
                        }
                    }
                    else if (dscEvent.Partition == 0)
                    {
                        // Events with no zone, output or partition fall back to the panel. The
                        // same rules apply as in the partition branch, with this device as the
                        // object.
                        unknownLog = true;
                        if (eventType == LogType.foundAlarmInZone)
                        {
                            Kernel.Instance.AddLog(new Alarm(eventType, this, this.Name, labelName, DateTime.Now, null));
                        }
                        else if (dscEvent.eventCode.IsUser)
                        {
                            DscNeoPersonel person = GetPerson(dscEvent.Number);
                            if (person != null)
                            {
                                Kernel.Instance.AddLog(new ACLog(eventType, person.Id, person.Name, this, this.Name, labelName, DateTime.Now));
                            }
                            else
                            {
                                Kernel.Instance.AddLog(new DeviceLog(eventType, this, this.Name, labelName, DateTime.Now));
                            }
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new DeviceLog(eventType, this, this.Name, labelName, DateTime.Now));
                        }
                    }
                }
            }
            else
            {
                LogsTools.AddLogToFile("Nie znalaziono zdarzenia dla kodu " + dscEvent.Code.ToString());
            }
        }

        /// <summary>
        /// Matches the event number against the PartitionNb of this device's command outputs.
        /// Returns the first match, or null.
        /// </summary>
        private DscNeoCommandOutput getOutput(int number)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<DscNeoCommandOutput>(Id).Where(xxx => xxx.PartitionNb == number).FirstOrDefault();
        }

        /// <summary>
        /// First partition of this device with that number, or null.
        /// </summary>
        private DscNeoPartition getPartition(int number)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<DscNeoPartition>(Id).Where(xxx => xxx.PartitionNb == number).FirstOrDefault();
        }

        /// <summary>
        /// First detector of this device with that DetectorNb, or null. Event handling, state
        /// packages and zone logs all look detectors up here.
        /// </summary>
        private DscNeoDetector getZone(int number)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<DscNeoDetector>(Id).Where(xxx => xxx.DetectorNb == number).FirstOrDefault();
        }

        #endregion
        #region logs

        /// <summary>
        /// Incremented before being returned, so the first call gives 1. As a byte in the default
        /// unchecked context it wraps from 255 to 0, so values repeat every 256 calls.
        /// </summary>
        byte appSeq = 0;
        public byte GetAppSeq()
        {
            appSeq++;
            return appSeq;
        }

        /// <summary>
        /// Logs against the partition with that number; when none exists, the message is dropped.
        /// </summary>
        private void getPartitionLog(int idx, LogType logtype, string description)
        {
            Partition partition = getPartition(idx);
            if (partition != null)
            {
                Kernel.Instance.AddLog(new DeviceLog(logtype, partition, partition.Name, description, DateTime.Now));
            }
        }

        /// <summary>
        /// Same as getPartitionLog, but for the detector with that number.
        /// </summary>
        private void getZoneLog(int number, LogType logtype, string description)
        {
            DscNeoDetector zone = getZone(number);
            if (zone != null)
            {
                Kernel.Instance.AddLog(new DeviceLog(logtype, zone, zone.Name, description, DateTime.Now));
            }
        }
        #endregion
        #region update
       
		/// <summary>
		/// Hands the new element list, the reporter and this device to DscNeoConfigurationUpdater.
		/// isActive and message come back through the ref parameters.
		/// </summary>
		public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message) 
        {
            DscNeoConfigurationUpdater updater = new DscNeoConfigurationUpdater(newElements, progressReporter, this.Id, this);
            return updater.Update(ref isActive, ref message);
        }
        #endregion

        #region Update on app loop
        /// <summary>
        /// Counts the status polls SendGeneralInfo sends between two trouble-status queries.
        /// </summary>
        int controlFlow = 0;
        /// <summary>
        /// Highest DetectorNb among this device's detectors, or 0 when it has none. SendGeneralInfo
        /// takes 0 as the signal to skip the zone status request.
        /// </summary>
        private int getMaxZone()
        {
            IEnumerable<int> nbs = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<DscNeoDetector>(this.Id).Select(xx => xx.DetectorNb);
            if (nbs.Count() > 0)
            {
                return nbs.Max();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Applies user changes from unsolicited frames only while autoUpdateUser is true. A
        /// 0x07/0x71 frame with at least six data bytes and 0xd9 as its second byte is parsed as
        /// user labels. Those labels rename people already stored for this device.
        /// </summary>
        public void updateUser(FrameDSCPanel frame)
        {
            if (autoUpdateUser)
            {
                if (frame.HighCmd == 0x07 && frame.LowCmd == 0x71 && frame.Data.Length >= 6 && frame.Data[1] == 0xd9)  //Zmiana nazwy
                {
                    SystemConfiguration systemConfiguration = new SystemConfiguration();
                    DSCTools.ProcessUserLabelNamesConfiguration(frame, systemConfiguration);
                    updateUsersName(systemConfiguration);
                }
                else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x50) // Dodanie i skasowanie usera
                {
                    foreach (int asm in DSCTools.GetRangeOfUserConfiguration0250(frame))
                    {

                    }

                }
            }
        }

        /// <summary>
        /// Polls status on a six-call cycle. While controlFlow is 0 to 4, a call sends zone status
        /// up to the highest detector number plus partition status, and counts up. The sixth call
        /// resets the counter and asks for system trouble status instead. With no detectors, only
        /// the partition request goes out and the CheckMethod is sized to one. The poll replies are
        /// not read here, and a single trouble reply is passed with this device to
        /// ProcessRepsonseForSystemTroubleStatus.
        /// </summary>
        public void SendGeneralInfo()
        {
            if (controlFlow < 5)
            {
                int maxZone = getMaxZone();
                List<FrameDSCPc> cmds = new List<FrameDSCPc>();
                if (maxZone != 0)
                {
                    cmds.Add(DSCTools.ZoneStatusCmd(maxZone));
                }
                cmds.Add(DSCTools.PartitionStatusCmd());
                CheckMethod checkIfResponse = new CheckMethod(cmds.Count);
                if (dscCom != null)
                {
                    dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkSpecifiedTimes, cmds.ToArray());
                }
                controlFlow++;
            }
            else
            {
                controlFlow = 0;
                if (dscCom != null)
                {
                    CheckMethod checkIfResponse = new CheckMethod();
                    BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.SystemTroubleStatus());
                    if (result.Result != null && result.Result.Count == 1)
                    {
                        DSCTools.ProcessRepsonseForSystemTroubleStatus(result.Result[0], this);
                    }
                }
            }
            
        }

        /// <summary>
        /// Only a combined TCP/UDP transport receives the partition status command, through
        /// setUdpCmd. With any other transport, or none, the method does nothing.
        /// </summary>
        public void SendUdpGeneralInfo() 
        {
            List<FrameDSCPc> cmds = new List<FrameDSCPc>();
            cmds.Add(DSCTools.PartitionStatusCmd());
            DscNeoTcpUdpCom udp = dscCom as DscNeoTcpUdpCom;
            if (udp != null)
            {
                udp.setUdpCmd(cmds.ToArray());
            }
        }

        /// <summary>
        /// Hands the panel's reported time to CheckTimeSynchronization with 60 as the second
        /// argument.
        /// </summary>
        public void checkTimeDif(DateTime time)
        {
            CheckTimeSynchronization(time, 60);
        }
        #endregion


        /// <summary>
        /// True unless ifPermanentConnection is set.
        /// </summary>
        public bool ShouldBeConnected()
        {
            return !ifPermanentConnection;
        }

        /// <summary>
        /// Asks a live transport to disconnect and marks the device inactive, returning true even
        /// without a transport. dscCom itself stays assigned until ForceConnect's
        /// HandleCommunication call returns.
        /// </summary>
        public override bool Disconnect()
        {
            if (dscCom != null)
            {
                dscCom.SetDisconnect();
            }
            IsActive = false;
            return true;
        }

        /// <summary>
        /// False after Disconnect until the next ForceConnect, and always false while
        /// ifPermanentConnection is set.
        /// </summary>
        public bool checkIfActive()
        {
            return IsActive && !ifPermanentConnection;
        }
        /// <summary>
        /// Per-partition counterpart of ArmPartition. One reply frame is expected and DisarmResult
        /// is checked. Failures are logged only if the partition object exists.
        /// </summary>
        public void DisarmPartition(int idx)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                bool responseFromDevice = false;
                if (dscCom != null)
                {
                    CheckMethod checker = new CheckMethod();
                    BlockResult result = dscCom.SendCmdSetUserBlockBefore(checker.checkOnce, DSCTools.PartitionDisarmControl(DecryptedUserCode, idx));
                    if (result != null && result.Result != null && result.Result.Count == 1)
                    {
                        responseFromDevice = true;
                        DisarmResult disarmResult = DSCTools.checkDisarmingResult(result.Result[0]);
                        if (disarmResult != DisarmResult.success)
                        {
                            getPartitionLog(idx, LogType.disarmProgramError, dictionary.Instance[disarmResult.ToString()]);
                        }
                    }
                }
                
                if(!responseFromDevice)
                {
                        getPartitionLog(idx, LogType.disarmProgramError, dictionary.Instance["Error connection. Device doesn't response"]);    
                }
            });
        }

        /// <summary>
        /// Writes changes for a stored user back to the panel; a person not already stored for this
        /// device gives false. getChangeProperties compares the edited object with the cached one,
        /// and sendEditUser builds the frames. A package of two frames or fewer returns true
        /// without sending anything. Otherwise, the reply count must equal the frame count and
        /// every reply must be Success. The stored person is not changed here.
        /// </summary>
        public bool editPerson(DscNeoPersonel person)
        {
            DscNeoPersonel personFromCache = GetPerson(person.number);
            if (personFromCache != null)
            {
                UserChangeProperty prop = DSCTools.getChangeProperties(person, personFromCache);
                FrameDSCPc[] dscPackage = DSCTools.sendEditUser(person.number, person.code, person.Supervisory, person.Duress, person.Bypass, person.RemoteAccess, person.BellSquawk, person.OneTimeUse, person.PartitionAssignments, person.Name, DecryptedUserCode, prop);
                if (dscPackage.Length > 2)
                {
                    CheckMethod checkIfResponse = new CheckMethod(dscPackage.Length);
                    if (dscCom != null)
                    {
                        BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkSpecifiedTimes, dscPackage);
                        if (blockResult.Result != null && blockResult.Result.Count == dscPackage.Length)
                        {
                            bool fine = true;
                            for (int i = 0; i < dscPackage.Length; i++)
                            {
                                if (DSCTools.checkEditPersonResponseResult(blockResult.Result[i]) != EditPersonResult.Success)
                                {
                                    fine = false;
                                    break;
                                }
                            }
                            if (fine)
                            {
                                return true;
                            }
                        }
                    }
                } 
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads one user with a multi-frame request and expects exactly as many replies as frames.
        /// Each reply is routed by its command pair into a fresh configuration. A 0x05/0x02 reply
        /// with a single zero data byte is accepted without processing, and any unrecognised frame
        /// fails the read. On success, each user found is created or updated, and Persons is saved
        /// after each one.
        /// </summary>
        public bool getUserInfo(int number)
        {
            FrameDSCPc[] package = DSCTools.getUserInformation(number, DecryptedUserCode);
            CheckMethod checkIfResponse = new CheckMethod(package.Length);
            if (dscCom != null)
            {
                BlockResult blockResult = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkSpecifiedTimes, package);
                if (blockResult.Result != null && blockResult.Result.Count == package.Length)
                {
                    bool noError = true;
                    SystemConfiguration configuration = new SystemConfiguration();
                    foreach (FrameDSCPanel frame in blockResult.Result)
                    {
                        if (DSCTools.CheckCmd(frame, 0x47, 0x36))
                        {
                            DSCTools.ProcessUserCodeConfiguration(frame, configuration);
                        }
                        else if (DSCTools.CheckCmd(frame, 0x47, 0x37))
                        {
                            DSCTools.ProcessUserCodeAttributesConfiguration(frame, configuration);
                        }
                        else if (DSCTools.CheckCmd(frame, 0x47, 0x38))
                        {
                            DSCTools.ProcessUserCodePartitionAssignments(frame, configuration);
                        }
                        else if (DSCTools.CheckCmd(frame, 0x47, 0x3c))
                        {
                            DSCTools.ProcessIfUserHasCodeAndProximityTag(frame, configuration);
                        }
                        else if (DSCTools.CheckCmd(frame, 0x05, 0x02) && frame.Data != null && frame.Data.Length == 1 && frame.Data[0] == 0)
                        {
                        }
                        else if (frame.HighCmd == 0x07 && frame.LowCmd == 0x71 && frame.Data != null && frame.Data.Length >= 6 && frame.Data[1] == 0xd9)  //Zmiana nazwy
                        {
                            DSCTools.ProcessUserLabelNamesConfiguration(frame, configuration);
                        }
                        else
                        {
                            noError = false;
                            break;
                        }
                    }
                    if (noError)
                    {
                        foreach (var user in configuration.Users)
                        {
                            DscNeoPersonel person = GetOrCreatePerson(user.Number);
                            updatePerson(person, user);
                            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Enters user programming with the decrypted code and 1 as the second argument. Returns
        /// true when any reply frame has command pair 0x05/0x02.
        /// </summary>
        private bool LogOnUser()
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.sendEnterConfigurationModeUserProgramming(DecryptedUserCode, 1));
                if (result != null && result.Result != null)
                {
                    foreach(FrameDSCPanel frame in result.Result)
                    if (DSCTools.CheckCmd(frame, 0x05, 0x02))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Leaves configuration mode with the same argument 1 and the same 0x05/0x02 test on the
        /// replies.
        /// </summary>
        private bool LogOffUser()
        {
            CheckMethod checkIfResponse = new CheckMethod();
            if (dscCom != null)
            {
                BlockResult result = dscCom.SendCmdSetUserBlockBefore(checkIfResponse.checkOnce, DSCTools.sendExitConfigurationMode(1));
                if (result != null && result.Result != null)
                {
                    foreach(FrameDSCPanel frame in result.Result)
                    if (DSCTools.CheckCmd(frame, 0x05, 0x02))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region DeviceTrouble
        /// <summary>
        /// Runtime-only cache, built on first use through DscTroubleStatusCache.
        /// </summary>
        [XmlIgnore]
        [NonSerialized()]
        DscNeoTroubleStatusCache dscTroubleCache = null;
        /// <summary>
        /// Creates the cache on first use and subscribes TroubleCache_TroubleChanged at that
        /// moment. Because this happens only while the field is null, the handler is attached once
        /// per cache instance.
        /// </summary>
        [XmlIgnore]
        private DscNeoTroubleStatusCache DscTroubleStatusCache
        {
            get
            {
                if (dscTroubleCache == null)
                {
                    dscTroubleCache = new DscNeoTroubleStatusCache();
                    dscTroubleCache.TroubleChanged += TroubleCache_TroubleChanged;
                }
                return dscTroubleCache;
            }
        }

        /// <summary>
        /// Mirrors each added or removed trouble to troubleCahe, then sets the damage state from
        /// whether any trouble is still active there. Clearing the last trouble therefore also
        /// clears damage. Other actions skip the mirror step but still recompute damage.
        /// </summary>
        void TroubleCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            switch (e.action)
            {
                case TroubleAction.add:
                    {
                        troubleCahe.setTroubleOnServer(e.value);
                        break;
                    }
                case TroubleAction.remove:
                    {
                        troubleCahe.unsetTroubleOnServer(e.value);
                        break;
                    }
            }
            if (troubleCahe.IsActive())
            {
                Kernel.Instance.SetState(this, State.damage, true);
            }
            else
            {
                Kernel.Instance.SetState(this, State.damage, false);
            }
        }

        /// <summary>
        /// Only troubles that ErrorIsSupportedInApp accepts reach the status cache; others are
        /// dropped.
        /// </summary>
        public void executeTrouble(TroubleStatusInfo info)
        {
            if (info.ErrorIsSupportedInApp())
            {
                DscTroubleStatusCache.Update(info);
            }
        }
        #endregion
    }
}
