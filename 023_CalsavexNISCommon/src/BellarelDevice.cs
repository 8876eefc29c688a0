/*
 * Models one device under a Bellarel central and handles its commands, connection state and
 * trouble states. Operator orders reach DoCommand, which builds output or shunt lists from the
 * device's children and sends them through the parent BellarelCentral's client at the device
 * address. Status reports enter through UpdateStatusInfo into the status cache. That cache's
 * TroubleChanged event drives TroubleCache_TroubleChanged, which writes logs, sets or clears
 * damage and tamper, and records each trouble in troubleCahe. On disconnect both caches are
 * emptied and the new state is pushed to every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common.DeviceTrouble;
using Bellarel.Common;
using Bellarel.Common.Nodes;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Integrations.Bellarel;
using Bellarel.Enums;

namespace Calsavex.NIS.Common
    {
    /// <summary>
    /// Base class for the intrusion detection devices that sit under a BellarelCentral. Subclasses
    /// only set NetworkType and add device-specific entries to PossibleDiagnostics, and this class
    /// turns those entries into damage and tamper states.
    /// </summary>
    [Serializable]
    public class BellarelDevice : SystemElem, IDeviceTrouble, IBellarelDamageDescription
        {
        /// <summary>
        /// Assigned only by the node constructor and not serialized, so it is null after
        /// deserialization or the parameterless constructor; GetBellarelNode therefore rebuilds a
        /// node from DeviceAddress and DeviceType.
        /// </summary>
        [NonSerialized]protected BellarelDeviceNode DevNode;

        /// <summary>
        /// Has no NonSerialized mark, unlike the status cache. It is created on first read of
        /// troubleCahe from Id and the damage strings.
        /// </summary>
        private BaseTroubleCache _troubleCahe;
        /// <summary>
        /// The status cache is rebuilt lazily through BellarelStatusCache after deserialization.
        /// That property also rewires the TroubleChanged handler, so always reach the cache through
        /// it.
        /// </summary>
        [NonSerialized] private BellarelTroubleStatusCache bellarelStatusCache;

        public int NetworkType { get; set; }
        /// <summary>
        /// -1 when the source node had no address. It is the target address for every client call
        /// and one of the two keys in IsTheSame.
        /// </summary>
        public int DeviceAddress { get; set; }
        /// <summary>
        /// Holds the node's type enum as an int, or -1 when the node had no type.
        /// </summary>
        public int DeviceType { get; set; }

        /// <summary>
        /// ATTENTION THIS MARKS THE FIRST CONNECTION ON SERVER STARTUP! IT's NOT EQUAL TO CONNECTED STATE!!!
        /// </summary>
        [field: NonSerialized]
        [field: XmlIgnore]
        public bool firstConnect = true;
        /// <summary>
        /// ATTENTION THIS MARKS THE FIRST CONNECTION DATE ON SERVER STARTUP! IT's NOT EQUAL TO last CONNECTED DATE!!!
        /// </summary>
        [field: NonSerialized]
        [field: XmlIgnore]
        public DateTime firstConnectDate = DateTime.Now;

        /// <summary>
        /// Leaves DevNode null and address and type at 0 until they are assigned.
        /// </summary>
        public BellarelDevice()
            {
            }

        public override string DisplayName
            {
            // For example, Name "Gate" with DeviceAddress 4 gives "Gate 4".
            get { return Name + " " + DeviceAddress.ToString(); }
            }

        /// <summary>
        /// A missing address or type becomes -1. For example, a node "Gate" without an address
        /// passes the name "Gate -1" to the base constructor.
        /// </summary>
        public BellarelDevice(long parentId, BellarelDeviceNode n) : base(n.Name + " " + (n.DeviceAddress.HasValue ? n.DeviceAddress.Value : -1).ToString(), parentId)
            {
            DevNode = n;
            DeviceAddress = DevNode.DeviceAddress.HasValue ? DevNode.DeviceAddress.Value : -1;
            DeviceType = n.Type.HasValue ? (int)n.Type.Value : -1;
            }


        public override IEnumerable<LogType> PossibleLogTypes
            {
            get
                {
                // The device-specific log types come first and the base class's types are appended
                // after them.
                var types = new List<LogType>
                    {
                    LogType.DEVICE_NOT_RESPONDING,
                    LogType.NOT_RESPONDING,
                    LogType.DEVICE_DAMAGE,
                    LogType.DEVICE_ERROR,
                    LogType.OUTPUTS_IS_OFF,
                    LogType.SystemIntegration,
                    LogType.ALARM,
                    LogType.INPUT,
                    LogType.INPUT_RESTORE,
                    LogType.DAMAGE_NO_RESET,
                    };
                types.AddRange(base.PossibleLogTypes);
                return types;
                }
            }

        public BellarelDeviceNode GetBellarelNode()
            {
            // Built from the stored address and type, so it also works when DevNode is null.
            return new BellarelDeviceNode(DeviceAddress, DeviceType);
            }

        public override IEnumerable<Order> PossibleOrders
            {
            get
                {
                // Each of these nine orders has a matching case in DoCommand.
                return new List<Order>
                    {
                    new Order(OrderKind.turnOffOutputs),
                    new Order(OrderKind.turnOnOutputs),
                    new Order(OrderKind.shuntAllInputs),
                    new Order(OrderKind.unshuntAllInputs),
                    new Order(OrderKind.Informations),
                    new Order(OrderKind.enableAlarmMonit),
                    new Order(OrderKind.disableAlarmMonit),
                    new Order(OrderKind.enableViolationMonit),
                    new Order(OrderKind.disableViolationMonit),
                    };
                }
            }

        /// <summary>
        /// Установка состояния всем выходам в подустройстве
        /// </summary>
        /// <param name="state"></param>
        private void SetOutputsState(bool state)
            {
            AppObject obj = null;
            // Commands go through the parent central's client. When the parent is missing or is
            // not a BellarelCentral, the command is silently dropped.
            obj = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
            if (obj != null)
                {
                BellarelCentral bellarelCentral = obj as BellarelCentral;
                if (bellarelCentral != null)
                    {
                    var tempList = new List<Bellarel.Comunication.TCPFrame.PointListElement>();

                    // Only BellarelOutput children of this device are collected.
                    var temp = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetChildren<BellarelOutput>(this).ToList();
                    if (temp != null)
                        {
                        // Every BellarelOutput child is driven to the same state. For example,
                        // state true sends (Nb, BoolToInt(true)) for each output.
                        tempList = temp.Select(x => new Bellarel.Comunication.TCPFrame.PointListElement(x.Nb, Tools.BoolToInt(state))).ToList();
                        }
                    // With no output children nothing is sent and nothing is logged.
                    if (tempList.Any())
                        {
                        var res = bellarelCentral.bellarelClient.SetControlOutputs(DeviceAddress, tempList);
                        // A null result logs nothing. Only a result whose completion flag is false
                        // produces a SystemIntegration log.
                        if (res != null && !res.Result.IsCempleted)
                            {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.SystemIntegration, this, Name, Translation.dictionary.Instance["Error in set outputs state"], DateTime.Now, true));
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Asks the central for the database version at this device's address. Only a failure is
        /// acted on, as a log entry, and the reply is not kept.
        /// </summary>
        public void GetInfo()
            {
            AppObject obj = null;
            obj = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
            if (obj != null)
                {
                BellarelCentral bellarelCentral = obj as BellarelCentral;
                if (bellarelCentral != null)
                    {
                    var res = bellarelCentral.bellarelClient.GetDataBaseVersion(DeviceAddress);
                    if (res != null && !res.Result.IsCempleted)
                        {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.SystemIntegration, this, Name, Translation.dictionary.Instance["Error"], DateTime.Now, true));
                        }
                    }
                }
            }

        /// <summary>
        /// Установка состояния всем детекторам в подустройстве
        /// </summary>
        /// <param name="shuntKind"></param>
        private void SetDetectorState(OrderKind shuntKind)
            {
            AppObject obj = null;
            obj = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
            if (obj != null)
                {
                BellarelCentral bellarelCentral = obj as BellarelCentral;
                if (bellarelCentral != null)
                    {
                    var tempList = new List<Bellarel.Comunication.TCPFrame.ShuntListElement>();

                    // Collects only the BellarelSensor children of this device.
                    var temp = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetChildren<BellarelSensor>(this).ToList();
                    if (temp != null)
                        {
                        // Each sensor computes its own status from the order kind, so one method
                        // serves both shunting and the alarm and violation monitoring orders.
                        tempList = temp.Select(x => new Bellarel.Comunication.TCPFrame.ShuntListElement(x.SensorNumber, x.GetCalculatedStatus(shuntKind))).ToList();
                        }
                    if (tempList.Any())
                        {
                        var res = bellarelCentral.bellarelClient.SetShuntList(DeviceAddress, tempList);
                        if (res != null && !res.Result.IsCempleted)
                            {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.SystemIntegration, this, Name, Translation.dictionary.Instance["Error in set outputs state"], DateTime.Now, true));
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// A null order is ignored, and so is any kind without a case here. There is no fallback to
        /// the base class.
        /// </summary>
        internal override void DoCommand(Order order)
            {
            if (order != null)
                {
                switch (order.Kind)
                    {
                    case OrderKind.turnOnOutputs:
                        SetOutputsState(true);
                        break;
                    case OrderKind.turnOffOutputs:
                        SetOutputsState(false);
                        break;
                    case OrderKind.shuntAllInputs:
                        SetDetectorState(OrderKind.shuntAllInputs);
                        break;
                    case OrderKind.unshuntAllInputs:
                        SetDetectorState(OrderKind.unshuntAllInputs);
                        break;
                    case OrderKind.Informations:
                        GetInfo();
                        break;
                    case OrderKind.disableAlarmMonit:
                        SetDetectorState(OrderKind.disableAlarmMonit);
                        break;
                    case OrderKind.enableAlarmMonit:
                        SetDetectorState(OrderKind.enableAlarmMonit);
                        break;
                    case OrderKind.disableViolationMonit:
                        SetDetectorState(OrderKind.disableViolationMonit);
                        break;
                    case OrderKind.enableViolationMonit:
                        SetDetectorState(OrderKind.enableViolationMonit);
                        break;
                    }
                }
            }

        /// <summary>
        /// Only address and type are copied from the Bellarel side, together with
        /// DeviceElementInformation. NetworkType is left as it is.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
            {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);

            // When the other object is not a BellarelDevice, only the base properties are copied.
            BellarelDevice bellarelDevice = anotherAppObject as BellarelDevice;
            if (bellarelDevice != null)
                {
                DeviceAddress = bellarelDevice.DeviceAddress;
                DeviceType = bellarelDevice.DeviceType;
                DeviceElementInformation = bellarelDevice.DeviceElementInformation;
                }
            }
        public override IEnumerable<State> PossibleStates
            {
            get
                {
                // Starts from the base states and adds alarm, damage and tamper.
                // GeneratePossibleDamagesString checks for tamper here.
                var l = new List<State>();
                l.AddRange(base.PossibleStates);
                l.Add(State.alarm);
                l.Add(State.damage);
                l.Add(State.tamper);
                return l;
                }
            }

        #region damage processing


        /// <summary>
        /// Builds the list of trouble strings that seeds troubleCahe. CONNECTION always comes
        /// first, then each diagnostic's description in order. SABOTAGE is inserted once, right
        /// after the first diagnostic. For BellarelMXZNDevice this gives CONNECTION,
        /// SYNCHRONIZATION_ERROR, SABOTAGE, SECURITY_MODE_CHANGED. A device with no diagnostics
        /// gets only CONNECTION.
        /// </summary>
        public string[] GeneratePossibleDamagesString()
            {
            var diagList = new List<string>();
            diagList.Add(EnumHelper.Description(BellarelTrouble.CONNECTION));
            if (PossibleDiagnostics.Count > 0)
                {
                foreach (var diag in PossibleDiagnostics)
                    {
                    diagList.Add(EnumHelper.Description(diag.Trouble));

                    // The Contains check keeps SABOTAGE from being added once per diagnostic.
                    // Diagnostic descriptions themselves are not deduplicated.
                    if (PossibleStates.Contains(State.tamper) && !diagList.Contains(EnumHelper.Description(BellarelTrouble.SABOTAGE)))
                        {
                        diagList.Add(EnumHelper.Description(BellarelTrouble.SABOTAGE));
                        }
                    }
                }

            return diagList.ToArray();
            }

        #region trouble

        [XmlIgnore][IgnorePropertyOnComparasion]
        public BaseTroubleCache troubleCahe
            {
            get
                {
                if (_troubleCahe == null)
                    {
                    // Built once and kept. Diagnostics that change later do not rebuild the
                    // declared list.
                    _troubleCahe = new DeclaredTroubleCache(Id, GeneratePossibleDamagesString());
                    }
                return _troubleCahe;
                }
            }

        [XmlIgnore]
        private BellarelTroubleStatusCache BellarelStatusCache
            {
            get
                {
                if (bellarelStatusCache == null)
                    {
                    bellarelStatusCache = new BellarelTroubleStatusCache();
                    // Subscription happens only when the cache is created, so the handler is
                    // attached once per cache instance.
                    bellarelStatusCache.TroubleChanged += new TroubleChangedEventHandler(TroubleCache_TroubleChanged);
                    }
                return bellarelStatusCache;
                }
            }

        /// <summary>
        /// Entry point for status reports. Any trouble change the cache detects reaches
        /// TroubleCache_TroubleChanged through the event wired above.
        /// </summary>
        public void UpdateStatusInfo(BellarelTroubleStatusInfo ts)
            {
            BellarelStatusCache.Update(ts);
            }
        /// <summary>
        /// Used for sabotage troubles. It logs DEVICE_TAMPER with e.value as given, not translated.
        /// It sets the state only when it is not already active, which avoids repeated state
        /// changes.
        /// </summary>
        void SetTroubleAsTamper(State s, TroubleChangedEventArgs e)
            {
            var dlog = new DeviceLog(LogType.DEVICE_TAMPER, this, Name, e.value, DateTime.Now, true);
            if (dlog != null)
                {
                Kernel.Instance.AddLog(dlog);
                }
            if (!HasActive(s))
                {
                Kernel.Instance.SetState(this, s);
                }
            }
        /// <summary>
        /// Maps one trouble change onto logs and device states. Sabotage and critical lists hold
        /// translated descriptions and are compared with e.value and with the active trouble types.
        /// An add is ignored if troubleCahe already has that trouble active. A sabotage goes to
        /// tamper, and any other trouble is logged as DEVICE_DAMAGE and sets damage. A remove logs
        /// a restore and unsets the trouble, then re-evaluates tamper and damage. Other actions do
        /// nothing.
        /// </summary>
        void TroubleCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
            {
            var criticals = bellarelStatusCache.GetCriticalDiagnostic().Select(x => Translation.dictionary.Instance[EnumHelper.Description(x)]).ToList();
            var sabotages = bellarelStatusCache.GetSabotageTroubles().Select(x => Translation.dictionary.Instance[EnumHelper.Description(x)]).ToList();

            switch (e.action)
                {
                case TroubleAction.add:
                    // This check stops a repeated report of the same trouble from logging again or
                    // setting state again.
                    if (!troubleCahe.IsActiveTrouble(e.value))
                        {
                        if (sabotages.Any(x => x == e.value))
                            {
                            SetTroubleAsTamper(State.tamper, e);
                            }
                        else
                            {
                            var dlog = new Damage(LogType.DEVICE_DAMAGE, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);
                            if (dlog != null)
                                {
                                Kernel.Instance.AddLog(dlog);
                                }
                            if (!HasActive(State.damage))
                                {
                                Kernel.Instance.SetState(this, State.damage);
                                }
                            }

                        // The trouble is recorded only after logging and state setting, so the
                        // matching remove later finds it active.
                        troubleCahe.setTroubleOnServer(e.value);
                        }
                    break;
                case TroubleAction.remove:
                    {
                    // A remove for a trouble that was never recorded writes no log. The tamper and
                    // damage checks below still run.
                    if (troubleCahe.IsActive())
                        {
                        if (troubleCahe.IsActiveTrouble(e.value))
                            {
                            // A non-sabotage trouble is restored with a DEVICE_ERROR entry. A
                            // sabotage trouble uses DEVICE_TAMPER_RESTORE.
                            LogType t = LogType.DEVICE_ERROR;
                            if (sabotages.Any(x => x == e.value))
                                {
                                t = LogType.DEVICE_TAMPER_RESTORE;
                                }
                            DeviceLog dlog = null;
                            dlog = new DeviceLog(t, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now, true);
                            if (dlog != null)
                                {
                                Kernel.Instance.AddLog(dlog);
                                }
                            troubleCahe.unsetTroubleOnServer(e.value);
                            }
                        }
                    // Tamper is cleared only when no active trouble is a sabotage and tamper is
                    // currently set.
                    if (!troubleCahe.ActiveTroubleType.Any(x => sabotages.Contains(x)) && HasActive(State.tamper))
                        {
                        Kernel.Instance.SetState(this, State.tamper, false);
                        }
                    // Damage is cleared once neither a sabotage nor a critical trouble is still
                    // active. For example, if only one critical trouble remains and no sabotage is
                    // active, damage stays set.
                    if(!troubleCahe.ActiveTroubleType.Any(x => sabotages.Contains(x)) && !troubleCahe.ActiveTroubleType.Any(x => criticals.Contains(x)))
                        {
                        if (HasActive(State.damage))
                            {
                            Kernel.Instance.SetState(this, State.damage, false);
                            }
                        }

                    // Damage is also cleared when the trouble cache reports nothing active at all.
                    if (!troubleCahe.IsActive() && HasActive(State.damage))
                        {
                        Kernel.Instance.SetState(this, State.damage, false);
                        }
                    }
                    break;
                }
            }

        #endregion trouble

        /// <summary>
        /// The base returns a new empty list on each read. Subclasses put their own entries first
        /// and append the base list.
        /// </summary>
        [XmlIgnore][IgnorePropertyOnComparasion]
        public virtual List<PossibleDamageElement> PossibleDiagnostics
            {
            get
                {
                return new List<PossibleDamageElement>();
                }
            }


        #endregion
        /// <summary>
        /// Включение всех детей в базе. Подустройств в том числе
        /// </summary>
        /// <param name="condition"></param>
        private void SetAllChildren(bool condition)
            {
            // Goes through every object whose parent id is this device's Id. Nested BellarelDevice
            // children repeat the same step for their own children.
            foreach (var o in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id))
                {
                o.SetConnectedState(condition);
                }
            }

        /// <summary>
        /// Children are updated first, then this device's own state through the base call, whose
        /// result is returned.
        /// </summary>
        public override bool SetConnectedState(bool value)
            {
            SetAllChildren(value);

            // On disconnect both caches are emptied, so after reconnecting troubles start from an
            // empty state. Clearing through BellarelStatusCache creates that cache and wires its
            // handler if it did not exist yet.
            if(!value)
                {
                troubleCahe.clearOnServer();
                BellarelStatusCache.clear();
                }
            return base.SetConnectedState(value);
            }


        /// <summary>
        /// cоответствуют ли сравниваемые, единственному для NIS-а
        /// (то есть друг-другу) 
        /// </summary>
        /// <param name="objectToCompare"></param>
        /// <returns></returns>
        public override bool IsTheSame(AppObject objectToCompare)
            {
            // Only address and type are compared. Name, NetworkType and parent are ignored, and
            // any two BellarelDevice subclasses match. For example, an MX5000 and an MX7000 device
            // both at address 3 with type 2 count as the same.
            if (objectToCompare is BellarelDevice)
                {
                BellarelDevice comparableItem = objectToCompare as BellarelDevice;

                return
                    comparableItem.DeviceAddress == DeviceAddress &&
                    comparableItem.DeviceType == DeviceType;
                }
            else
                {
                return false;
                }
            }
        }
    }
