/*
 * Represents one addressed element on a Polon 6000 loop, with its loop, element and zone numbers,
 * Modbus slave ids and register addresses, and turns raw register readings into system states and
 * log entries. SetDataOnElement is the entry point for polled data. It decodes a status-register
 * word with ElementState and sends each flag through SetElementStateAndLog, which changes the
 * state through Kernel and logs only on a real change. A damage-register value sets the damage
 * state and feeds UpdateDamageDescription, which passes its descriptions to a lazily created
 * status cache whose TroubleChanged event logs faults and mirrors them on the server through
 * troubleCahe. Operator orders travel the other way, through DoCommand to the Polon6000 found for
 * this element.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Utilities;
using Torlaren.Integrations;
using Torlaren.Integrations.Polon;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;
using Calsavex.NIS.Common.Essential.Integrations.Polon6000;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.DeviceTrouble;
namespace Calsavex.NIS.Common {
    /// <summary>
    /// Identity for comparison is the serial number (see IsTheSame). LogicalParentID can place the
    /// element under a parent other than ParentId, and TypeofParent names the expected parent type.
    /// </summary>
    [Serializable]
    public class Polon6000BaseLinearElement : SystemElem, Torlaren.Integrations.Polon.P6000.IPolon6000Device, IPolon6000Element, IInPolon6000Zone, IPolonIdentificationNumber, IPolon6000ElementExtendSlave, IPolon6000DamageDescription, IDeviceTrouble, IPolon6000LogicalChild
    {
        /// <summary>
        /// Not serialized, so after deserialization the field is null and the property below
        /// rebuilds it and subscribes the handler again on first use.
        /// </summary>
        [NonSerialized]
        private Polon6000TroubleStatusCache polon6000StatusCache;

        [XmlIgnore]
        private Polon6000TroubleStatusCache Polon6000StatusCache
        {
            get
            {
                // Creation and subscription happen together here, and this is the only place the
                // field is assigned, so each cache instance gets the handler once.
                if (polon6000StatusCache == null)
                {
                    polon6000StatusCache = new Polon6000TroubleStatusCache();
                    polon6000StatusCache.TroubleChanged += Polon6000StatusCache_TroubleChanged;
                }
                return polon6000StatusCache;
            }
        }

        /// <summary>
        /// Turns cache changes into logs. On add, a Damage log and a server-side trouble are
        /// produced only if troubleCahe does not already hold that value, so repeated adds of the
        /// same value log once. On remove, an endOfDamage DeviceLog is written only when the
        /// trouble cache is active and holds the value. e.value serves both as the translation key
        /// for the log text and as the trouble key on the server.
        /// </summary>
        private void Polon6000StatusCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            switch (e.action)
            {
                case TroubleAction.add:
                    if (!troubleCahe.IsActiveTrouble(e.value))
                    {
                        var log = new Damage(LogType.damage, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);
                        if (log != null)
                            Kernel.Instance.AddLog(log);
                        troubleCahe.setTroubleOnServer(e.value);
                    }
                    break;
                case TroubleAction.remove:
                    if (troubleCahe.IsActive() && troubleCahe.IsActiveTrouble(e.value))
                    {
                        DeviceLog log = null;
                        log = new DeviceLog(LogType.endOfDamage, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now, true);
                        if (log != null)
                            Kernel.Instance.AddLog(log);
                        troubleCahe.unsetTroubleOnServer(e.value);
                    } break;
            }
        }

        /// <summary>
        /// Backing fields for TestStates and BlockStates, which create a zero-valued instance on
        /// first read.
        /// </summary>
        private ElementTestState _testStates;
        private ElementBlockState _blockStates;
        /// <summary>
        /// SetDataOnElement reads this to choose between test-alarm and fire-alarm logs, and
        /// SetElementStateAndLog reads it to decide whether alarmProgram is raised.
        /// </summary>
        public bool IsInTest => HasActive(State.test);

        /// <summary>
        /// Brings one state in line with a reading. Nothing happens when HasActive(state) already
        /// equals stateValue, and nothing is logged if Kernel.Instance.SetState reports failure, so
        /// a repeated reading produces no duplicate logs. Example: alarm goes from false to true
        /// while not in test, so the state is set, alarmProgram is set, and because logTypeBegin is
        /// zoneAlarm an Alarm log with logBeginDescr is added.
        /// </summary>
        protected  void SetElementStateAndLog(State state, bool stateValue, LogType logTypeBegin, string logBeginDescr, LogType logTypeEnd, string logEndDescr)
        {
            if (HasActive(state) != stateValue)
            {
                if (Kernel.Instance.SetState(this, state, stateValue))
                {
                    if (stateValue)
                    {
                        // Entering alarm also raises alarmProgram unless the element is in test.
                        // The end of an alarm does not clear alarmProgram here.
                        if (state == State.alarm)
                        {
                            if(!IsInTest)
                                Kernel.Instance.SetState(this, State.alarmProgram, true);
                        }
                        
                        // The class of the begin log follows its type: zoneAlarm becomes Alarm,
                        // damage becomes Damage, and every other type, testZoneAlarm included,
                        // becomes a DeviceLog. End logs are always DeviceLog.
                        if (logTypeBegin == LogType.zoneAlarm)
                            Kernel.Instance.AddLog(new Alarm(logTypeBegin, this, Name, logBeginDescr, DateTime.Now));
                        else if (logTypeBegin == LogType.damage)
                            Kernel.Instance.AddLog(new Damage(logTypeBegin, this, Name, logBeginDescr, DateTime.Now));
                        else
                           Kernel.Instance.AddLog(new DeviceLog(logTypeBegin, this, Name, logBeginDescr, DateTime.Now, true));
                    }
                    else
                        Kernel.Instance.AddLog(new DeviceLog(logTypeEnd, this, Name, logEndDescr, DateTime.Now, true));
                }
            }
        }

        public string ConfigurationDescription { get; set; }

        /// <summary>
        /// The getter turns a stored null into an empty string, so IsTheSame and other readers get
        /// a string.
        /// </summary>
        protected string serialNumber = "";
        public string SerialNumber
        {
            get { if (serialNumber == null) serialNumber = ""; return serialNumber; }
            set { serialNumber = value; }
        }

        protected string deviceType = "";
        public string DeviceType
        {
            get
            {
                if (deviceType == "" || deviceType == null)
                    deviceType = "";
                return deviceType;
            }
            set { deviceType = value; }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public virtual PropertyInfo[] LogProperties
        {
            get
            {
                return (new List<PropertyInfo> {
                        typeof(Polon6000BaseLinearElement).GetProperty("SerialNumber"),
                        typeof(Polon6000BaseLinearElement).GetProperty("DeviceType"),
                        typeof(Polon6000BaseLinearElement).GetProperty("Type"),
                        typeof(Polon6000BaseLinearElement).GetProperty("Nb"),
                        typeof(Polon6000BaseLinearElement).GetProperty("LoopNb"),
                        typeof(Polon6000BaseLinearElement).GetProperty("ZoneNb")
                        }).ToArray();
            }
        }

        /// <summary>
        /// Another base linear element, other than a Polon6000Line, counts as the same when the
        /// serial numbers are equal, whatever its loop, number or addresses. Everything else, null
        /// included, falls back to the base comparison. Because SerialNumber maps null to empty, a
        /// null serial matches an empty one.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            var anotherPolon6000BaseLinearElement = objectToCompare as Polon6000BaseLinearElement;
            if (anotherPolon6000BaseLinearElement != null && !(anotherPolon6000BaseLinearElement is Polon6000Line))
            {
                return this.SerialNumber == anotherPolon6000BaseLinearElement.SerialNumber;
            }
            return base.IsTheSame(objectToCompare);
        }

        public string Type { get; set; }

        public int Nb { get; set; }

        public int LoopNb { get; set; }

        public int ZoneNb { get; set; }

        /// <summary>
        /// Modbus slave and register that hold this element's status word. Block, Unblock, TestOn
        /// and TestOff also address the element by this pair.
        /// </summary>
        public byte SlaveUnitId { get; set; }
        public ushort RegisterAddress { get; set; }

        /// <summary>
        /// Register whose value is handled by the damage branch of SetDataOnElement.
        /// </summary>
        public ushort DamageRegisterAddress { get; set; }

        /// <summary>
        /// Slave id that the error logs in SetDataOnElement pair with BlockRegisterAddress and
        /// TestRegisterAddress.
        /// </summary>
        public byte ExtendSlaveUnitId { get; set; }
        public ushort BlockRegisterAddress { get; set; }

        public ushort TestRegisterAddress { get; set; }

        /// <summary>
        /// Runtime-only and excluded from XML and comparison. A zero-valued state is created on
        /// first read, so the getter does not return null unless null was assigned.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public ElementTestState TestStates
        {
            get
            {
                if (_testStates == null)
                {
                    _testStates = new ElementTestState(0);
                }

                return _testStates;
            }
            set { _testStates = value; }
        }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public ElementBlockState BlockStates
        {
            get
            {
                if (_blockStates == null)
                {
                    _blockStates = new ElementBlockState(0);
                }
                return _blockStates;
            }
            set { _blockStates = value; }
        }

        public Polon6000BaseLinearElement()
        {
            var x = LogicalParentID;
            if(LogicalParentID == 0)
                LogicalParentID = ParentId;
        }
        /// <summary>
        /// Runs the base copy, then copies loop, zone, type, identity and all Modbus addressing
        /// from another element of this kind. If the argument is not a Polon6000BaseLinearElement,
        /// nothing is copied at all, not even the base properties. Test and block states, runtime
        /// flags and the logical parent are left unchanged.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            Polon6000BaseLinearElement anotherP6000BaseLinearElement = anotherAppObject as Polon6000BaseLinearElement;
            if (anotherP6000BaseLinearElement != null)
            {
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
                Nb = anotherP6000BaseLinearElement.Nb;
                Type = anotherP6000BaseLinearElement.Type;
                LoopNb = anotherP6000BaseLinearElement.LoopNb;
                ZoneNb = anotherP6000BaseLinearElement.ZoneNb;
                ExtendSlaveUnitId = anotherP6000BaseLinearElement.ExtendSlaveUnitId;
                BlockRegisterAddress = anotherP6000BaseLinearElement.BlockRegisterAddress;
                TestRegisterAddress = anotherP6000BaseLinearElement.TestRegisterAddress;
                SerialNumber = anotherP6000BaseLinearElement.SerialNumber;
                DeviceType = anotherP6000BaseLinearElement.DeviceType;
                SlaveUnitId = anotherP6000BaseLinearElement.SlaveUnitId;
                RegisterAddress = anotherP6000BaseLinearElement.RegisterAddress;
                DamageRegisterAddress = anotherP6000BaseLinearElement.DamageRegisterAddress;
                ConfigurationDescription = anotherP6000BaseLinearElement.ConfigurationDescription;
            }
        }

        public override IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements)
        {
            
            return elements.Where(e => (e.Id == this.ParentId 
                                        && this == null 
                                        && !(e is IPolon6000LogicalChild)) 
                                        || (this != null 
                                        && (this as IPolon6000LogicalChild).LogicalParentID == e.Id 
                                        || (e.Id == this.ParentId && this == null ))).ToList();

        }
        /// <summary>
        /// Builds an element from device parameters plus a separate Modbus configuration. The
        /// serial number is written straight to the field, and DeviceType and
        /// ConfigurationDescription keep their defaults.
        /// </summary>
        public Polon6000BaseLinearElement(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(param.Description, parentId)
        {
            LoopNb = param.Line;
            Nb = param.Nr;
            Type = param.Type;
            ZoneNb = param.ZoneNb;
            serialNumber = param.SerialNumber;
            RegisterAddress = config6000ElemModbus.RegisterAddress;
            DamageRegisterAddress = config6000ElemModbus.DamageRegisterAddress;
            SlaveUnitId = config6000ElemModbus.SlaveUnitId;
            ExtendSlaveUnitId = config6000ElemModbus.ExtendSlaveUnitId;
            BlockRegisterAddress = config6000ElemModbus.BlockRegisterAddress;
            TestRegisterAddress = config6000ElemModbus.TestRegisterAddress;
        }

        /// <summary>
        /// Same mapping as the constructor above, but read from an XML line element whose
        /// ModbusConfiguration carries the addresses.
        /// </summary>
        public Polon6000BaseLinearElement(long parentId, XmlPolonLineElement param)
            : base(param.Description, parentId)
        {
            LoopNb = param.LineNumber;
            Nb = param.ElementNumber;
            Type = param.Type;
            ZoneNb = param.ZoneNumber;
            serialNumber = param.SerialNumber;
            RegisterAddress = param.ModbusConfiguration.RegisterAddress;
            DamageRegisterAddress = param.ModbusConfiguration.DamageRegisterAddress;
            SlaveUnitId = param.ModbusConfiguration.SlaveUnitId;
            ExtendSlaveUnitId = param.ModbusConfiguration.ExtendSlaveUnitId;
            BlockRegisterAddress = param.ModbusConfiguration.BlockRegisterAddress;
            TestRegisterAddress = param.ModbusConfiguration.TestRegisterAddress;
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var orders = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order> {
                    new Order(OrderKind.blockElement),
                    new Order(OrderKind.unblockElement),
                    new Order(OrderKind.testOn),
                    new Order(OrderKind.testOff)
                };
                }
                return orders;
            }
        }

        /// <summary>
        /// Dispatches the four supported orders. Any other order kind is silently ignored, as is
        /// every order while IsPolonControling is false.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement:
                        Block();
                        break;
                    case OrderKind.unblockElement:
                        Unblock();
                        break;
                    case OrderKind.testOn:
                        TestOn();
                        break;
                    case OrderKind.testOff:
                        TestOff();
                        break;
                }
            }
        }
        /// <summary>
        /// Each of the four control methods finds the Polon6000 that owns this element and sends
        /// the command with SlaveUnitId and RegisterAddress. If no owner is found, the call does
        /// nothing and reports nothing.
        /// </summary>
        public void Unblock()
        {
            var polon6000 = Singleton<AppObjects>.Instance.FindPolon6000(this);
            if (polon6000 != null)
            {
                polon6000.Unblock(SlaveUnitId, RegisterAddress);
            }
        }

        public void Block()
        {
            var polon6000 = Singleton<AppObjects>.Instance.FindPolon6000(this);
            if (polon6000 != null)
            {
                polon6000.Block(SlaveUnitId, RegisterAddress);
            }
        }

        public void TestOn()
        {
            var polon6000 = Singleton<AppObjects>.Instance.FindPolon6000(this);
            if (polon6000 != null)
            {
                polon6000.TestOn(SlaveUnitId, RegisterAddress);
            }
        }

        public void TestOff()
        {
            var polon6000 = Singleton<AppObjects>.Instance.FindPolon6000(this);
            if (polon6000 != null)
            {
                polon6000.TestOff(SlaveUnitId, RegisterAddress);
            }
        }
 
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var ret = new List<State>();
                ret.AddRange(base.PossibleStates);
                ret.Add(State.alarm);
                ret.Add(State.test);
                ret.Add(State.bypass);
                ret.Add(State.damage);
                ret.Add(State.replace);
                ret.Add(State.service);
                return ret;
            }
        }

        /// <summary>
        /// This and the three flags below are runtime-only and excluded from XML and comparison.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public bool TestActivatedByZone { get; set; }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public bool TestActivatedByItSelf { get; set; }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public bool BlockActivatedByZone { get; set; }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public bool BlockActivatedByItSelf { get; set; }

        public override bool SetState(State state, int val)
        {
            return base.SetState(state, val);
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var ret = new List<LogType>
                {
                    LogType.zoneAlarm,
                    LogType.endOfZoneAlarm,
                    LogType.testOn,
                    LogType.testOff,
                    LogType.damage,
                    LogType.endOfDamage,
                    LogType.deviceBypass,
                    LogType.endOfDeviceBypass,
                    LogType.deviceReplaced,
                    LogType.endOfDeviceReplaced,
                    LogType.serviceElementAlarm,
                    LogType.endOfServiceElementAlarm,
                    LogType.testZoneAlarm,
                    LogType.endOFTestZoneAlarm

                };
                ret.AddRange(base.PossibleLogTypes);
                return ret;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public virtual List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                return new List<DamageDescription>(new List<DamageDescription> {
                        new DamageDescription("Device doesn't answer", 0),
                        new DamageDescription("Fault of EEPROM", 5),
                        new DamageDescription("Fault of insulator", 6),
                        new DamageDescription("Fault of device", 7)});
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public BaseTroubleCache troubleCahe
        {
            get
            {
                if (_troubleCahe == null)
                    _troubleCahe = Polon6000Tools.GenerateTroubleCache(this);
                return _troubleCahe;
            }
        }

        private BaseTroubleCache _troubleCahe;
        /// <summary>
        /// Zero means no logical parent was set, and the getter then falls back to ParentId.
        /// </summary>
        private long _logicalparent;
        public virtual long LogicalParentID
        {
            get {

                if(_logicalparent != 0)
                    return _logicalparent;
                return ParentId; 
            }
            set { _logicalparent = value; }
        }
        public virtual Type TypeofParent => typeof(Polon6000Zone);

        /// <summary>
        /// On disconnect, both trouble caches are cleared before the connected state drops, so that
        /// troubles are reported afresh after reconnection. The return value is the Kernel result
        /// for the connected state.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
           
            if (!value)
            {
                troubleCahe?.clearOnServer();
                Polon6000StatusCache?.clear();
            }

            return Kernel.Instance.SetState(this, State.connected, value);
            
        }

        /// <summary>
        /// Applies one polled register block and reads only data[0]. It returns true when
        /// processing finishes, and test and block register types are not processed but still
        /// return true. An exception, such as from an empty array, is caught and logged twice with
        /// the address and slave of the register type involved, and the method returns false.
        /// </summary>
        public virtual bool SetDataOnElement(int[] data, Polon6000RegisterType regType)
        {
            bool ok = false;
            try
            {
                if (regType == Polon6000RegisterType.ElementOrExtendSlaveStatusRegister)
                {
                    // The first word is cast to ushort, so only its low 16 bits are decoded.
                    // ElementState splits them into the flags used below.
                    ElementState elementState = new ElementState((ushort)data[0]);
 
                    // Connection follows the ElementExist flag. Other states are updated only
                    // while connected, so a missing element's flags are left untouched by this
                    // reading.
                    if (IsConnected != elementState.ElementExist)
                        SetConnectedState(elementState.ElementExist);

                   if(IsConnected)
                   {
                        // Test is set before alarm because IsInTest decides whether the alarm is
                        // logged as a test alarm or a fire alarm. The end of an alarm follows the
                        // test state from before this reading, so it matches its begin log.
                        bool wasInTest = IsInTest;
                        SetElementStateAndLog(State.test, elementState.Test, LogType.testOn, Translation.dictionary.Instance["Test"], LogType.testOff, Log.GetTypeDescription(LogType.testOff));
                        SetElementStateAndLog(State.alarm, elementState.Alarm, IsInTest ? LogType.testZoneAlarm : LogType.zoneAlarm, IsInTest ? Translation.dictionary.Instance["Test alarm"] : Translation.dictionary.Instance["Fire alarm"], wasInTest ? LogType.endOFTestZoneAlarm : LogType.endOfZoneAlarm, wasInTest ? Translation.dictionary.Instance["End of test alarm"] : Translation.dictionary.Instance["End of fire alarm"]);
                        SetElementStateAndLog(State.bypass, elementState.Bypass, LogType.deviceBypass, Translation.dictionary.Instance["Blocked"], LogType.endOfDeviceBypass, Translation.dictionary.Instance["Unblocked"]);
                        SetElementStateAndLog(State.on, elementState.On, LogType.trueOutputState, Translation.dictionary.Instance["Output on"], LogType.falseOutputState, Translation.dictionary.Instance["Output off"]);

                        SetElementStateAndLog(State.deviceOn, elementState.DeviceOn, LogType.deviceOn, Translation.dictionary.Instance["Device on"], LogType.deviceOff, Translation.dictionary.Instance["Device off"]);
                        SetElementStateAndLog(State.deviceDamage, elementState.DeviceDamage, LogType.deviceDamage, Translation.dictionary.Instance["Device damaged"], LogType.endOfDamageDevice, Translation.dictionary.Instance["End of damaged device"]);

                        SetElementStateAndLog(State.replace, elementState.Replace, LogType.deviceReplaced, Translation.dictionary.Instance["Element replaced"], LogType.endOfDeviceReplaced, Translation.dictionary.Instance["End of replaced element"]);      
                        SetElementStateAndLog(State.preAlarmSmoke, elementState.PreAlarmSmoke, LogType.prealarmSmoke, Translation.dictionary.Instance["Prealarm: SMOKE"], LogType.endPrealarmSmoke, Translation.dictionary.Instance["End of prealarm: SMOKE"]);
                        SetElementStateAndLog(State.preAlarmTemp, elementState.PreAlarmTemp, LogType.prealarmTemp, Translation.dictionary.Instance["Prealarm: TEMPERATURE"], LogType.endPrealarmTemp, Translation.dictionary.Instance["End of prealarm: TEMPERATURE"]);
                        SetElementStateAndLog(State.service, elementState.Service, LogType.serviceElementAlarm, Translation.dictionary.Instance["Service"], LogType.endOfServiceElementAlarm, Translation.dictionary.Instance["End of service"]);
                    }
                   
                }
                else if (regType == Polon6000RegisterType.ElementOrExtendSlaveDamageRegister && IsConnected)
                {
                    // Any nonzero value means damage: 6 sets it and 0 clears it. The state changes
                    // only when it differs, but the description update below runs on every
                    // connected reading, 0 included.
                    if(HasActive(State.damage) != data[0] > 0)
                        Kernel.Instance.SetState(this, State.damage, data[0] > 0);
                    //#4 всего-лишь номер первой неисправности
                    UpdateDamageDescription(data[0]);
                }

                ok = true;
            }
            catch (Exception ex)
            {
                // Each register type logs the address it relates to. Status and damage registers
                // use SlaveUnitId, and test and block registers use ExtendSlaveUnitId.
                if (regType == Polon6000RegisterType.ElementOrExtendSlaveStatusRegister)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + RegisterAddress + " slaveUnit:" + SlaveUnitId, ex, Name, false);
                    LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + RegisterAddress + " slaveUnit:" + SlaveUnitId, ex);
                }
                if (regType == Polon6000RegisterType.ElementOrExtendSlaveDamageRegister)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + DamageRegisterAddress + " slaveUnit:" + SlaveUnitId, ex, Name, false);
                    LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + DamageRegisterAddress + " slaveUnit:" + SlaveUnitId, ex);
                }
                if (regType == Polon6000RegisterType.ElementTestRegister)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + TestRegisterAddress + " slaveUnit:" + ExtendSlaveUnitId, ex, Name, false);
                    LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + TestRegisterAddress + " slaveUnit:" + ExtendSlaveUnitId, ex);
                }
                if (regType == Polon6000RegisterType.ElementBlockRegister)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + BlockRegisterAddress + " slaveUnit:" + ExtendSlaveUnitId, ex, Name, false);
                    LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + BlockRegisterAddress + " slaveUnit:" + ExtendSlaveUnitId, ex);
                }
            }
            return ok;
        }

        /// <summary>
        /// Passes each description that Polon6000Tools derives from the raw value to the status
        /// cache, whose TroubleChanged event is handled above.
        /// </summary>
        public void UpdateDamageDescription(int val)
        {
            foreach (var d in Polon6000Tools.GetDamageDescription(this, val))
                Polon6000StatusCache.Update(d);
        }

    }
}
