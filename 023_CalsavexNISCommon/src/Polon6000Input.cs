/*
 * Represents one input of a Polon 6000 panel read over Modbus. It holds the slave ids and register
 * addresses used for polling and commands, plus settings copied from XML or from a Modbus element
 * config. Polled register words arrive through SetDataOnElement. State bits there become kernel
 * states with matching log entries, and damage register values pass through Polon6000Tools into a
 * lazily created status cache whose TroubleChanged event writes fault logs, checked against
 * troubleCahe so each fault is logged once. Block, unblock and test orders exist only when the
 * license allows Polon control and go through the owning Polon6000 object; a control subclass
 * picks the logical parent from the XML work mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.ComponentModel;
using System.Xml.Serialization;
using Logs.Enum;
using Utilities.Tools.Logs;
using Torlaren.Integrations.Polon.P6000;
using System.Text.RegularExpressions;
using Utilities;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.Integrations.Polon6000;
using Calsavex.NIS.Common.DeviceTrouble;
using Polon6000RegisterType = Torlaren.Integrations.Polon.Common.Polon6000RegisterType;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon6000Input : PolonInput, IPolon6000Device, IPolon6000Element, IInPolon6000Zone, IPolonIdentificationNumber, IPolon6000ElementExtendSlave, IDeviceTrouble, IPolon6000DamageDescription, IPolon6000LogicalChild
    {
        public string ConfigurationDescription { get; set; }
        public int ZoneNb { get; set; }
        public int OnControlDelayTime { get; set; }
        public int OffControlDelayTime { get; set; }
        public string InputDescription { get; set; }
        public string DeviceOnMessage { get; set; }
        public string DeviceDamageMessage { get; set; }
        public int WorkMode { get; set; }
        public int Level { get; set; }
        public int OperationWay { get; set; }
        public int InputPolonId { get; set; }
        public int StateMode { get; set; }

    /// <summary>
    /// WorkMode, InputPolonId and ZoneNb keep their default 0. Level starts at 1, and the text
    /// fields start as empty strings, so the IsNullOrEmpty checks in SetDataOnElement see empty
    /// rather than null.
    /// </summary>
    public Polon6000Input() //сериализация
    {
        OperationWay = 0;
        StateMode = 0;
           Level = 1;
           OnControlDelayTime = 0;
           OffControlDelayTime = 0;
           InputDescription = "";
           DeviceDamageMessage = "";
           DeviceOnMessage = "";

        }
    /// <summary>
    /// Copies all six Modbus addressing values from the config element. The per-input settings are
    /// not read from it and take the same fixed defaults as the parameterless constructor; only the
    /// zone comes from the arguments.
    /// </summary>
    public Polon6000Input(String name, int nb, long parentId, int loopNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
           : base(name, nb, parentId, loopNb, ioType)
    {
        ZoneNb = zoneNb;
        RegisterAddress = config6000ElemModbus.RegisterAddress;
        DamageRegisterAddress = config6000ElemModbus.DamageRegisterAddress;
        SlaveUnitId =  config6000ElemModbus.SlaveUnitId;
        BlockRegisterAddress =  config6000ElemModbus.BlockRegisterAddress;
        TestRegisterAddress =  config6000ElemModbus.TestRegisterAddress;
        ExtendSlaveUnitId =  config6000ElemModbus.ExtendSlaveUnitId;

            StateMode = 0;
            WorkMode = 0;
            InputPolonId = 0;
            OperationWay = 0;
        Level = 1;
        OnControlDelayTime = 0;
        OffControlDelayTime = 0;
        InputDescription = "";
        DeviceDamageMessage = "";
        DeviceOnMessage = "";
    }

        /// <summary>
        /// Same as the previous constructor, except that it also passes an explicit input number to
        /// the base constructor.
        /// </summary>
        public Polon6000Input(String name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
            : base(name, nb, parentId, loopNb, inpNb, ioType)
        {
            ZoneNb = zoneNb;
            RegisterAddress = config6000ElemModbus.RegisterAddress;
            DamageRegisterAddress = config6000ElemModbus.DamageRegisterAddress;
            SlaveUnitId = config6000ElemModbus.SlaveUnitId;
            BlockRegisterAddress = config6000ElemModbus.BlockRegisterAddress;
            TestRegisterAddress = config6000ElemModbus.TestRegisterAddress;
            ExtendSlaveUnitId = config6000ElemModbus.ExtendSlaveUnitId;

            WorkMode = 0;
            OperationWay = 0;
            InputPolonId = 0;
            Level = 1;
            StateMode = 0;
            OnControlDelayTime = 0;
            OffControlDelayTime = 0;
            InputDescription = "";
            DeviceDamageMessage = "";
            DeviceOnMessage = "";

        }

        /// <summary>
        /// Builds the input from its XML description. The input number comes from xml.InputNumber,
        /// Modbus addressing from xml.ModbusConfiguration, and the numeric settings through
        /// Convert.ToInt32, which throws on text that is not a number.
        /// </summary>
        public Polon6000Input(String name, int nb, long parentId, int loopNb, PolonIOType ioType, Torlaren.Integrations.Polon.P6000.XmlPolonInput xml)
            : base(name, nb, parentId, loopNb, xml.InputNumber, ioType)
        {
            RegisterAddress = xml.ModbusConfiguration.RegisterAddress;
            DamageRegisterAddress = xml.ModbusConfiguration.DamageRegisterAddress;
            SlaveUnitId = xml.ModbusConfiguration.SlaveUnitId;
            BlockRegisterAddress = xml.ModbusConfiguration.BlockRegisterAddress;
            TestRegisterAddress = xml.ModbusConfiguration.TestRegisterAddress;
            ExtendSlaveUnitId = xml.ModbusConfiguration.ExtendSlaveUnitId;


            WorkMode = Convert.ToInt32(xml.Mode);
            OperationWay = Convert.ToInt32(xml.INcMode);
            Level = Convert.ToInt32(xml.AnalyseInputLevel);
            OnControlDelayTime = Convert.ToInt32(xml.OnControlDelayTime);
            OffControlDelayTime = Convert.ToInt32(xml.OffControlDelayTime);
            InputDescription = xml.Description;
            StateMode = Convert.ToInt32(xml.StateMode);
            InputPolonId = Convert.ToInt32(xml.Id);
            // Strips CRLF, CR, LF and tabs so each message stays on one line; for example
            // "Smoke\r\nhall\t" becomes "Smokehall". A null message makes Regex.Replace throw
            // ArgumentNullException.
            DeviceDamageMessage = Regex.Replace(xml.DeviceDamageMessage, @"\r\n?|\n|\t", String.Empty);
            DeviceOnMessage = Regex.Replace(xml.DeviceOnMessage, @"\r\n?|\n|\t", String.Empty);

            // Appends the description straight onto the name with no separator, so "Input 2" with
            // "Kitchen" gives "Input 2Kitchen".
            if (!string.IsNullOrEmpty(xml.Description)) Name += xml.Description;

            ZoneNb = xml.ZoneNumber;
        }

        /// <summary>
        /// Builds a new array on each read, resolving each listed name by reflection.
        /// Type.GetProperty returns null for a name the type does not expose as a public property,
        /// and that null then sits in the array.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public System.Reflection.PropertyInfo[] LogProperties
        {
            get
            {
                return new List<System.Reflection.PropertyInfo>
                {
                    typeof(Polon6000Input).GetProperty("ZoneNb"),
                    typeof(Polon6000Input).GetProperty("OnControlDelayTime"),
                    typeof(Polon6000Input).GetProperty("OffControlDelayTime"),
                    typeof(Polon6000Input).GetProperty("WorkMode"),
                    typeof(Polon6000Input).GetProperty("Level"),
                    typeof(Polon6000Input).GetProperty("OperationWay"),
                    typeof(Polon6000Input).GetProperty("StateMode"),
                    typeof(Polon6000Input).GetProperty("MaxNb"),
                    typeof(Polon6000Input).GetProperty("DeviceType"),
                    typeof(Polon6000Input).GetProperty("InpNb"),
                    typeof(Polon6000Input).GetProperty("LoopNb")
                }.ToArray();
            }
        }

        /// <summary>
        /// Filters the given elements down to this input's logical parent: those whose Id equals
        /// LogicalParentID, which is ParentId unless a logical parent was set.
        /// </summary>
        public override IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements)
        {

            return elements.Where(e => (e.Id == ParentId && this==null && !(e is IPolon6000LogicalChild) ) ||
            (this !=null && ((IPolon6000LogicalChild)this).LogicalParentID ==e.Id || (e.Id == ParentId && this==null))
             ).ToList();

        }

        /// <summary>
        /// Not serialized, so a deserialized input starts with no cache, and the property below
        /// builds and wires a new one on first use.
        /// </summary>
        [NonSerialized]
        Polon6000TroubleStatusCache polon6000StatusCache = null;

        /// <summary>
        /// Creates the cache on first read and subscribes the handler only at creation, so later
        /// reads add no duplicate subscriptions.
        /// </summary>
        [XmlIgnore]
        Polon6000TroubleStatusCache Polon6000StatusCache
        {
            get
            {
                if (polon6000StatusCache == null)
                {
                    polon6000StatusCache = new Polon6000TroubleStatusCache();
                    polon6000StatusCache.TroubleChanged += new TroubleChangedEventHandler(Polon6000StatusCache_TroubleChanged);
                }
                return polon6000StatusCache;
            }
        }

        /// <summary>
        /// Turns status cache changes into log entries and server marks, using troubleCahe as the
        /// record of what is already logged.
        /// </summary>
        void Polon6000StatusCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            switch (e.action)
            {
                // A fault is logged and marked on the server only when troubleCahe does not
                // already hold it, so repeated reports of the same fault yield one log entry.
                case TroubleAction.add:
                    if (!troubleCahe.IsActiveTrouble(e.value))
                    {
                        Damage d = new Damage(LogType.AddFaultOrTroubleInDevice, this, this.Name, Translation.dictionary.Instance[e.value], DateTime.Now);
                        if (d != null) Kernel.Instance.AddLog(d);
                        troubleCahe.setTroubleOnServer(e.value);
                    }
                    break;
                // A removal is logged only if the trouble cache is active and holds this fault, so
                // clearing a fault that was never logged writes nothing.
                case TroubleAction.remove:
                    if (troubleCahe.IsActive())
                    {
                        if (troubleCahe.IsActiveTrouble(e.value))
                        {
                            DeviceLog dl = null;
                            dl = new DeviceLog(LogType.RemoveFaultOrTroubleInDevice, this, this.Name, Translation.dictionary.Instance[e.value], DateTime.Now, true);
                            if (dl != null) Kernel.Instance.AddLog(dl);
                            troubleCahe.unsetTroubleOnServer(e.value);
                        }


                    }
                    break;
            }
        }

        /// <summary>
        /// Applies one boolean state through the kernel and writes the begin or end log that
        /// matches the new value.
        /// </summary>
        protected void SetElementStateAndLog(State state, bool stateValue, LogType logTypeBegin, String logBeginDescr, LogType logTypeEnd, String logEndDescr)
        {

            // Does nothing when the state already has the requested value, so polling the same
            // bits again writes no logs.
            if ((HasActive(state)) != stateValue)
            {
                // Logs only when the kernel reports that it accepted the state change.
                if (Kernel.Instance.SetState(this, state, stateValue))
                {
                    if (stateValue)
                    {
                        // An alarm outside test mode also raises alarmProgram.
                        if ((state == State.alarm) && (!IsInTest))
                        {
                            Kernel.Instance.SetState(this, State.alarmProgram, true);
                        }
                        // Picks the log class from the begin type: Alarm for fire alarms, Damage
                        // for device faults and DeviceLog for all others. End events always use
                        // DeviceLog.
                        if (logTypeBegin == LogType.AddFireAlarm)
                            Kernel.Instance.AddLog(new Alarm(logTypeBegin, this, Name, logBeginDescr, DateTime.Now));
                        else if (logTypeBegin == LogType.AddFaultOrTroubleInDevice)
                            Kernel.Instance.AddLog(new Damage(logTypeBegin, this, Name, logBeginDescr, DateTime.Now));
                        else
                            Kernel.Instance.AddLog(new DeviceLog(logTypeBegin, this, Name, logBeginDescr, DateTime.Now, true));
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(logTypeEnd, this, Name, logEndDescr, DateTime.Now, true));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the test state tracked by the kernel, so it reflects a new test bit as soon as
        /// SetElementStateAndLog has applied it.
        /// </summary>
        public bool IsInTest
        {
            get
            {
                return HasActive(State.test);
            }
        }

        /// <summary>
        /// Меняет состояние концевого/адресного элемента на новое значение
        /// </summary>
        /// <param name="data">значения регистров концевого/адресного элемента</param>
        /// <param name="regType">Тип регистра (регистр состояния, регистр повреждений, регистр режима "Тест" и т.п.)</param>
        public bool SetDataOnElement(Int32[] data, Polon6000RegisterType regType)
        {
            // True when the data was handled without an exception. This includes the test and
            // block register types, which this method does not act on in the try block.
            bool res = false;
            try
            {
                if (regType == Polon6000RegisterType.state)
                {
                    // Decodes the first register word as a 16-bit state. An empty array throws
                    // here, and the catch then returns false.
                    Torlaren.Integrations.Polon.Common.ElementState elemenetState = new Torlaren.Integrations.Polon.Common.ElementState((ushort)data[0]);
                    // Если элемент должен быть жив
                    if (IsConnected != elemenetState.ElementExist)
                    {
                        // Going offline through SetConnectedState also clears both trouble caches
                        // before the connected state changes.
                        SetConnectedState(elemenetState.ElementExist);
                    }
                    // Если элемент - живой
                    if (IsConnected)
                    {
                        // A configured device message replaces the translated default only when it
                        // is non-empty.
                        String devOn = !String.IsNullOrEmpty(DeviceOnMessage) ? DeviceOnMessage : Translation.dictionary.Instance["Device on"];
                        String devDamaged = !String.IsNullOrEmpty(DeviceDamageMessage) ? DeviceDamageMessage : Translation.dictionary.Instance["Device damaged"];
                        // Test is applied before alarm because the alarm call reads IsInTest to
                        // choose between test-alarm and fire-alarm log types and texts. The end of
                        // an alarm follows the test state from before this reading.
                        bool wasInTest = IsInTest;
                        SetElementStateAndLog(State.test, elemenetState.Test, LogType.SetTestState, Translation.dictionary.Instance["Test"],
                            LogType.RemoveTestState, Log.GetTypeDescription(LogType.RemoveTestState));
                        SetElementStateAndLog(State.alarm, elemenetState.Alarm, IsInTest ? LogType.SetTestAlarmState : LogType.AddFireAlarm,
                            IsInTest ? Translation.dictionary.Instance["Test alarm"] : Translation.dictionary.Instance["Fire alarm"],
                            wasInTest ? LogType.RemoveTestAlarmState : LogType.RemoveFireAlarm,
                            wasInTest ? Translation.dictionary.Instance["End of test alarm"] : Translation.dictionary.Instance["End of fire alarm"]);
                        SetElementStateAndLog(State.bypass, elemenetState.Bypass,
                            LogType.AddLineBypassing, Translation.dictionary.Instance["Blocked"],
                            LogType.RemoveLineBypassing, Translation.dictionary.Instance["Unblocked"]);
                        SetElementStateAndLog(State.on, elemenetState.On,
                            LogType.AddOutputActive, Translation.dictionary.Instance["Output on"],
                            LogType.RemoveOutputActive, Translation.dictionary.Instance["Output off"]);
                        SetElementStateAndLog(State.deviceOn, elemenetState.DeviceOn,
                            LogType.AddDeviceOn, devOn,
                            LogType.RemoveDeviceOn, Translation.dictionary.Instance["Device off"]);
                        SetElementStateAndLog(State.deviceDamage, elemenetState.DeviceDamage,
                            LogType.AddDeviceDamage, devDamaged,
                            LogType.RemoveDeviceDamage, Translation.dictionary.Instance["End of damaged device"]);

                    }
                }
                else if ((regType == Polon6000RegisterType.damage) && (IsConnected))
                {
                    // Damage words are ignored while the input is disconnected. Any nonzero value
                    // marks damage: 0 clears it and 6 sets it. The raw value is decoded into
                    // faults even when the damage state did not change.
                    if (HasActive(State.damage) != (data[0] > 0))
                    {
                        Kernel.Instance.SetState(this, State.damage, (data[0] > 0));
                    }
                    UpdateDamageDescription(data[0]);
                }
                res = true;
            }
            catch (Exception ex)
            {
                // Each register type writes its own address to the error log twice, once tagged
                // with this element's name and once without. Test and block errors report
                // ExtendSlaveUnitId instead of SlaveUnitId.
                if (regType == Polon6000RegisterType.state)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex, this.Name);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex);
                }
                if (regType == Polon6000RegisterType.damage)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex, this.Name);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex);
                }
                if (regType == Polon6000RegisterType.test)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.TestRegisterAddress.ToString() + " slaveUnit:" + this.ExtendSlaveUnitId.ToString(), ex, this.Name);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.TestRegisterAddress.ToString() + " slaveUnit:" + this.ExtendSlaveUnitId.ToString(), ex);
                }
                if (regType == Polon6000RegisterType.block)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.BlockRegisterAddress.ToString() + " slaveUnit:" + this.ExtendSlaveUnitId.ToString(), ex, this.Name);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.BlockRegisterAddress.ToString() + " slaveUnit:" + this.ExtendSlaveUnitId.ToString(), ex);
                }
            }
            return res;
        }

        /// <summary>
        /// Polon6000Tools.GetDamageDescription splits the raw damage word into fault entries. Each
        /// entry goes to the lazily created status cache, whose TroubleChanged event is handled by
        /// Polon6000StatusCache_TroubleChanged.
        /// </summary>
        public void UpdateDamageDescription (int val)
        {
            List<Polon6000DamageInfo> faults = Polon6000Tools.GetDamageDescription(this, val);
            foreach(var fault in faults)
            {
                Polon6000StatusCache.Update(fault);
            }
        }

        /// <summary>
        /// Проверяет на идентичность с другим входом/выходом
        /// </summary>
        /// <param name="objectToCompare">входвыход для сравнения</param>
        /// <returns>идентичность</returns>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Two Polon6000Input objects match on input number and I/O type alone; any other
            // object type falls back to the base comparison.
            Polon6000Input other = objectToCompare as Polon6000Input;
            if (other != null)
                return InpNb == other.InpNb && IOType == other.IOType;
            else
                return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// Copies nothing, not even the base properties, unless the source is a Polon6000Input. The
        /// trouble caches and LogicalParentID are not part of the copy.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
          
            if (anotherAppObject is Polon6000Input other)
            {
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
                Nb = other.Nb;
                LoopNb = other.LoopNb;
                IOType = other.IOType;
                ZoneNb = other.ZoneNb;
                ExtendSlaveUnitId = other.ExtendSlaveUnitId;
                BlockRegisterAddress = other.BlockRegisterAddress;
                TestRegisterAddress = other.TestRegisterAddress;
                SerialNumber = other.SerialNumber;
                DeviceType = other.DeviceType;
                SlaveUnitId = other.SlaveUnitId;
                RegisterAddress = other.RegisterAddress;
                DamageRegisterAddress = other.DamageRegisterAddress;
           
                   
                ConfigurationDescription = other.ConfigurationDescription;
                OnControlDelayTime = other.OnControlDelayTime;
                OffControlDelayTime = other.OffControlDelayTime;
                InpNb = other.InpNb;
                InputDescription = other.InputDescription;
                DeviceOnMessage = other.DeviceOnMessage;
                DeviceDamageMessage = other.DeviceDamageMessage;
                WorkMode = other.WorkMode;
                Level = other.Level;
                OperationWay = other.OperationWay;
                InputPolonId = other.InputPolonId;
                StateMode = other.StateMode;
            }
        }

       


        public string DeviceType { get; set; }   // Тип устройства

        /// <summary>
        /// SlaveUnitId with RegisterAddress is the pair sent with every block, unblock and test
        /// command, and it is also reported in state register errors.
        /// </summary>
        public byte SlaveUnitId { get; set; }

        public UInt16 RegisterAddress { get; set; }

        public UInt16 DamageRegisterAddress { get; set; }

        /// <summary>
        /// ExtendSlaveUnitId is paired with BlockRegisterAddress and TestRegisterAddress in the
        /// error messages for those register types.
        /// </summary>
        public byte ExtendSlaveUnitId { get; set; }

        public UInt16 BlockRegisterAddress { get; set; }

        public UInt16 TestRegisterAddress { get; set; }

        String serialnumber;
        /// <summary>
        /// Never returns null: a null backing value turns into an empty string on the next read.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                if (serialnumber == null) serialnumber = "";
                return serialnumber;
            }
            set
            {
                serialnumber = value;
            }
        }

        /// <summary>
        /// Empty unless the license enables Polon control, which is the same check that DoCommand
        /// makes before it acts.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> possibleOrders = new List<Order>();
                if (ClientSide.CurrentLicenseSetting.IsPolonControling)
                {
                    possibleOrders = new List<Order> { new Order(OrderKind.blockElement), new Order(OrderKind.unblockElement), new Order(OrderKind.testOn), new Order(OrderKind.testOff) };
                }
                return possibleOrders;
            }
        }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The Polon 6000 states come first, followed by the inherited states minus
                // techAlarm and damageUnmask.
                List<State> possibleStates = new List<State> { State.test, State.deviceOn, State.deviceDamage };
                possibleStates.AddRange(base.PossibleStates);
                possibleStates.Remove(State.techAlarm);
                possibleStates.Remove(State.damageUnmask);
                return possibleStates;
            }
        }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Adds the test, test-alarm and device on/damage log types that SetDataOnElement
                // writes, then removes four inherited types from the combined list.
                List<LogType> possibleLogTypes = new List<LogType> { LogType.SetTestState, LogType.RemoveTestState, LogType.AddDeviceOn, LogType.RemoveDeviceOn,
                     LogType.AddDeviceDamage, LogType.RemoveDeviceDamage, LogType.SetTestAlarmState, LogType.RemoveTestAlarmState };
                possibleLogTypes.AddRange(base.PossibleLogTypes);
                possibleLogTypes.Remove(LogType.AddOutputIgnoreKZ);
                possibleLogTypes.Remove(LogType.RemoveOutputIgnoreKZ);
                possibleLogTypes.Remove(LogType.AddFireAlarmProgram);
                possibleLogTypes.Remove(LogType.RemoveFireAlarmProgram);
                return possibleLogTypes;
            }
        }

        /// <summary>
        /// Orders are ignored when the license disallows Polon control, and unknown kinds fall
        /// through to the empty default.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (ClientSide.CurrentLicenseSetting.IsPolonControling)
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
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Finds the owning Polon6000 panel and sends the order for this input's SlaveUnitId and
        /// RegisterAddress. If no panel is found, the order is dropped without a log; Block,
        /// Unblock and TestOff below follow the same pattern.
        /// </summary>
        public void TestOn()
        {

            Polon6000 p6000 = AppObjects.Instance.FindPolon6000(this);
            if (p6000 != null)
                p6000.TestOn(SlaveUnitId, RegisterAddress);

        }

        public void TestOff()
        {
            Polon6000 p6000 = AppObjects.Instance.FindPolon6000(this);
            if (p6000 != null)
                p6000.TestOff(SlaveUnitId, RegisterAddress);

        }

        public void Unblock()
        {
            Polon6000 p6000 = AppObjects.Instance.FindPolon6000(this);
            if (p6000 != null)
                p6000.Unblock(SlaveUnitId, RegisterAddress);

        }

        public void Block()
        {
            Polon6000 p6000 = AppObjects.Instance.FindPolon6000(this);
            if (p6000 != null)
                p6000.Block(SlaveUnitId, RegisterAddress);

        }


        /// <summary>
        /// Builds a new list of fault texts paired with numeric codes on each read.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                return new List<DamageDescription>((new List<DamageDescription> (new DamageDescription[]{
                    new DamageDescription("Fault of line",         0),
                    new DamageDescription("Short circuit",         1), 
                    new DamageDescription("Break",                 2), 
                    new DamageDescription("Alarm X",               3), 
                    new DamageDescription("Alarm Y"      ,         4), 
                    new DamageDescription("Module with this input doesn't answer",              8)

                }
                    )
                ));

            }
        }

        /// <summary>
        /// Created on first read by Polon6000Tools.GenerateTroubleCache for this input and kept for
        /// the object's lifetime. Handlers use it to decide whether a fault is already logged.
        /// </summary>
        BaseTroubleCache _troubleCahe = null;
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public BaseTroubleCache troubleCahe
        {
            get
            {
                if (_troubleCahe == null)
                {
                    _troubleCahe = Polon6000Tools.GenerateTroubleCache(this);
                }
                return _troubleCahe;
            }
        }

        /// <summary>
        /// 0 means no logical parent, so the getter falls back to ParentId. Assigning 0 brings that
        /// fallback back.
        /// </summary>
        long _logicalparent = 0;
        public long LogicalParentID
        {
            get
            {
                if (_logicalparent != 0)
                    return _logicalparent;
                else
                    return this.ParentId;
            }
            set
            {
                _logicalparent = value;
            }
        }

        /// <summary>
        /// Returns Polon6000Input's own type, also for a Polon6000InputControl instance, because
        /// typeof is fixed at compile time.
        /// </summary>
        public Type TypeofParent
        {
            get
            {
                return typeof(Calsavex.NIS.Common.Polon6000Input);
            }
        }

        /// <summary>
        /// Defaults to a state built from 0 on first read. Assigning null makes the next read
        /// create a new default.
        /// </summary>
        Torlaren.Integrations.Polon.Common.ElementTestState _testStates = null;
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public Torlaren.Integrations.Polon.Common.ElementTestState TestStates
        {
            get
            {
                if (_testStates == null)
                    _testStates = new Torlaren.Integrations.Polon.Common.ElementTestState(0);
                return _testStates;
            }
            set
            {
                _testStates = value;
            }
        }
        /// <summary>
        /// Same lazy default as TestStates: built from 0 on first read, and rebuilt after a null
        /// assignment.
        /// </summary>
        Torlaren.Integrations.Polon.Common.ElementBlockState _blockStates = null;
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public Torlaren.Integrations.Polon.Common.ElementBlockState BlockStates
        {
            get
            {
                if (_blockStates == null)
                    _blockStates = new Torlaren.Integrations.Polon.Common.ElementBlockState(0);
                return _blockStates;
            }
            set
            {
                _blockStates = value;
            }
        }

        /// <summary>
        /// On disconnect, clears the server-side trouble marks and the status cache before the
        /// connected state changes. The result is the kernel's answer for the connected state.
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
    }

    /// <summary>
    /// Input whose logical parent can differ from its physical parent, chosen by the work mode read
    /// at construction.
    /// </summary>
    [Serializable]
    public class Polon6000InputControl : Polon6000Input
    {
        public Polon6000InputControl()
            : base()
        {
        }

        /// <summary>
        /// Work mode 3 keeps parentId as the logical parent; any other mode resets it to ParentId.
        /// </summary>
        public Polon6000InputControl(String name, int nb, long parentId, int loopNb, int zoneNb, PolonIOType ioType, Torlaren.Integrations.Polon.P6000.XmlPolonInput xmlInput)
            : base(name, nb, parentId, loopNb, ioType, xmlInput)
        {
            WorkMode = Convert.ToInt32(xmlInput.Mode);
            LogicalParentID = parentId;

            if (WorkMode != 3)
                LogicalParentID = ParentId;
        }

        /// <summary>
        /// With logicalParent 42 and an XML mode of 3, the logical parent stays 42. With mode 1 it
        /// becomes ParentId, so the explicit parent is kept only in mode 3.
        /// </summary>
        public Polon6000InputControl(String name, int nb, long parentId, int loopNb, PolonIOType ioType, Torlaren.Integrations.Polon.P6000.XmlPolonInput xmlInput,long logicalParent)
           : base(name, nb, parentId, loopNb, ioType, xmlInput)
        {
            LogicalParentID = logicalParent;
            WorkMode = Convert.ToInt32(xmlInput.Mode);
            if (WorkMode != 3)
                LogicalParentID = ParentId;
        }

        /// <summary>
        /// The config base constructor sets WorkMode to 0, so the mode check here always resets the
        /// logical parent to ParentId.
        /// </summary>
        public Polon6000InputControl(String name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
            : base(name, nb, parentId, loopNb, inpNb, zoneNb, ioType, config6000ElemModbus)
        {
            LogicalParentID = parentId;

            if (WorkMode != 3)
                LogicalParentID = ParentId;

        }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Returns a new copy of the inherited list, unchanged.
                List<State> possibleStates = new List<State>();
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }

        /// <summary>
        /// Возвращает список действий оператора с входом
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Returns a new copy of the inherited list, unchanged.
                List<LogType> possibleLogTypes = new List<LogType>();
                possibleLogTypes.AddRange(base.PossibleLogTypes);
                return possibleLogTypes;
            }
        }
    }
}
