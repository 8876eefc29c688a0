/*
 * Represents one output element read over Modbus and mirrors its hardware status into the
 * application's state and log system. Callers pass register values to SetDataOnElement. A base
 * register word is turned into connected, test, bypass and on states, each changed through
 * SetElementStateAndLog, so a log entry is written only on a real change. A damage register sets
 * the damage state and is turned into individual faults that feed Polon6000StatusCache, whose
 * TroubleChanged events write damage logs and update troubleCahe. Block and test commands go to
 * the parent panel object only when the license allows control, and constructors fill the Modbus
 * addresses from a config object or XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Essential.Integrations.Polon6000;
using System.Windows;
using System.Xml.Linq;
using Logs.Enum;
using Calsavex.NIS.Common.ClientSide;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Every subclass in this document adds only constructors, so all state, command, comparison
    /// and copy rules for them live here.
    /// </summary>
    [Serializable]
    public class Polon6000Output : PolonOutput, IPolon6000Element, IPolon6000DamageDescription, IDeviceTrouble, IPolon6000ElementExtendSlave
    {

        #region Поля классов

        /// <summary>
        /// Кеш, информация о повреждениях элемента
        /// </summary>
        [NonSerialized]
        Polon6000TroubleStatusCache polon6000StatusCache;

        /// <summary>
        /// Кеш неисправностей устройства
        /// </summary>
        BaseTroubleCache _troubleCahe; //кеш неисправностей

        /// <summary>
        /// Stays null until TestStates is first read or set; the getter then creates it with a
        /// count of zero.
        /// </summary>
        ElementTestState _testStates =
            null; //кол-во еще не реализованных каналов в тесте(для оперативного вывода информации для контроля слаботочных цепей). 

        /// <summary>
        /// Stays null until BlockStates is first read or set, like _testStates.
        /// </summary>
        ElementBlockState _blockStates =
            null; //кол-во еще не реализованных заблокированных каналов(для оперативного вывода информации для контроля слаботочных цепей). 
        #endregion

        #region Свойства классов
        /// <summary>
        /// Кеш, информация о повреждениях элемента
        /// </summary>
        [XmlIgnore()]
        Polon6000TroubleStatusCache Polon6000StatusCache
        {
            // Creates the cache on first access and subscribes to TroubleChanged only at that
            // moment, so the handler is attached once per cache instance. The field is
            // NonSerialized, so after binary deserialization it is null and gets recreated and
            // resubscribed here on next use.
            get
            {
                if (polon6000StatusCache == null)
                {
                    polon6000StatusCache = new Polon6000TroubleStatusCache();
                    polon6000StatusCache.TroubleChanged += Polon6000StatusCache_TroubleChanged;
                }

                return polon6000StatusCache;
            }
        }

        /// <summary>
        /// Turns cache changes into log entries and server trouble flags. On add, a Damage log is
        /// written and the trouble set only if troubleCahe does not already hold it active, so a
        /// repeated add gives no second log. On remove, an off log is written and the trouble unset
        /// only when the cache is active and holds that trouble, so removing an unknown fault is
        /// silent.
        /// </summary>
        private void Polon6000StatusCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            switch (e.action)
            {
                case TroubleAction.add:

                    //ставим ошибку на элементе
                    if (!troubleCahe.IsActiveTrouble(e.value))
                    {
                        // e.value serves both as the translation key for the log text and as the
                        // trouble key in troubleCahe.
                        Damage damage = new Damage(LogType.DeviceComponentDamageOn, this, this.Name, Translation.dictionary.Instance[e.value], DateTime.Now);
                        if (damage != null)
                            Kernel.Instance.AddLog(damage);
                        troubleCahe.setTroubleOnServer(e.value);
                    }

                    break;
                case TroubleAction.remove:
                    if (troubleCahe.IsActive() && troubleCahe.IsActiveTrouble(e.value))
                    {
                        DeviceLog log = null;
                        log = new DeviceLog(LogType.DeviceComponentDamageOff, this, this.Name, Translation.dictionary.Instance[e.value], DateTime.Now, true);
                        if (log != null)
                            Kernel.Instance.AddLog(log);
                        //снимаем неисправость с элемента
                        troubleCahe.unsetTroubleOnServer(e.value);
                    }
                    break;
            }
        }
        /// <summary>
        /// SetElementStateAndLog reads this to avoid raising alarmProgram while the element is
        /// under test.
        /// </summary>
        public bool IsInTest
        {
            get
            {
                return HasActive(State.test);
            }
        }

        #endregion

        #region Функции класса

        /// <summary>
        /// Changes one state and logs the transition. Nothing happens when the state already has
        /// the requested value, and no log is written when Kernel.Instance.SetState returns false.
        /// Example: bypass inactive and stateValue true sets bypass and logs IsLocked with the
        /// "Blocked" text through the plain DeviceLog branch; a second call with true returns at
        /// the first check.
        /// </summary>
        protected void SetElementStateAndLog(State state, bool stateValue, LogType logTypeBegin, string logBeginDescr,LogType logTypeEnd, string logEndDescr)
        {
            // This check keeps repeated polls of an unchanged register from flooding the log.
            if (this.HasActive(state) == stateValue)
                return;

            if (Kernel.Instance.SetState(this, state, stateValue))
            {
                if (stateValue)
                {
                    // An alarm outside a test also raises alarmProgram; during a test only the
                    // alarm state itself is set, and alarmProgram is not cleared anywhere in this
                    // method.
                    if (state == State.alarm && !this.IsInTest)
                        Kernel.Instance.SetState(this, State.alarmProgram, true);

                    // The begin log type selects the log class: DeviceAlarmOn gives an Alarm with
                    // no priority, DeviceComponentDamageOn gives a Damage, anything else a
                    // DeviceLog.
                    if (logTypeBegin == LogType.DeviceAlarmOn)
                        Kernel.Instance.AddLog(
                            new Alarm(logTypeBegin, this, this.Name, logBeginDescr, DateTime.Now,
                                priority: null));
                    else if (logTypeBegin == LogType.DeviceComponentDamageOn)
                        Kernel.Instance.AddLog(
                            new Damage(logTypeBegin, this, this.Name, logBeginDescr, DateTime.Now));
                    else
                        Kernel.Instance.AddLog(
                            new DeviceLog(logTypeBegin, this, this.Name, logBeginDescr, DateTime.Now, true));
                }
                else
                {
                    // The end log is a DeviceLog of logTypeEnd, whatever class the begin log had.
                    Kernel.Instance.AddLog(
                        new DeviceLog(logTypeEnd, this, this.Name, logEndDescr, DateTime.Now, true));
                }
            }
        }

        /// <summary>
        /// Устанавливает данные полученные для элемента
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="regType">Тип регистра</param>
        /// <returns></returns>
        public bool SetDataOnElement(int[] data, Polon6000RegisterType regType)
        {
            // Returns true when the register was handled without an exception, which also covers
            // Test and Block registers, since this method does nothing for them, and a
            // disconnected element. Any exception, such as an empty data array, is logged with the
            // address that matches regType, and the method returns false.
            bool success = false;
            try
            {
                if (regType == Polon6000RegisterType.Base)
                {

                    // Only data[0] is used; the cast keeps its low 16 bits, so 65537 becomes 1,
                    // and ElementState supplies the ElementExist, Test, Bypass and On flags read
                    // below.
                    var elementState = new ElementState((ushort)data[0]);

                    // Connection follows ElementExist; going to disconnected also clears both
                    // trouble caches inside SetConnectedState.
                    if (IsConnected != elementState.ElementExist)
                        SetConnectedState(elementState.ElementExist);


                    // Test, bypass and on are updated only while connected, so a vanished element
                    // keeps its last values for these states.
                    if (IsConnected)
                    {
                        //Тест
                        SetElementStateAndLog(State.test, elementState.Test, LogType.OutOnIsTested, Translation.dictionary.Instance["Test"],
                            LogType.OutOnIsNotTested, Log.GetTypeDescription(LogType.OutOnIsNotTested));
                        

                        //Блокировка
                        SetElementStateAndLog(State.bypass, elementState.Bypass, LogType.IsLocked, Translation.dictionary.Instance["Blocked"], LogType.IsUnLocked, Translation.dictionary.Instance["Unblocked"]);
                       

                        //Включен\Выключен
                        SetElementStateAndLog(State.on,  elementState.On, LogType.OutOn, Translation.dictionary.Instance["Output on"],
                            LogType.OutOff, Translation.dictionary.Instance["Output off"]);

                    }

                    
                }
                else if (regType == Polon6000RegisterType.Damage)
                {

                    // узнаем нету ли обрыва по этому регистру
                    if (IsConnected)
                    {
                        // Any positive damage word sets damage, and zero or a negative value
                        // clears it; SetState is called only on a change. Example: data[0] = 4
                        // with damage inactive sets damage, and a later 0 clears it.
                        if (this.HasActive(State.damage) != data[0] > 0)
                            Kernel.Instance.SetState(this, State.damage, data[0] > 0);

                        // Runs on every damage read even when the damage state did not change, so
                        // the status cache can add or remove individual faults inside an ongoing
                        // damage.
                        UpdateDamageDescription(data[0]);
                    }
                }
                success = true;
            }
            catch (Exception e)
            {
                // Each branch writes the error twice, once with the element name and false and
                // once without. Base and Damage report SlaveUnitId, while Test and Block report
                // ExtendSlaveUnitId, matching the address pairs below.
                if (regType == Polon6000RegisterType.Base)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + RegisterAddress + " slaveUnit:" + SlaveUnitId, e, Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + RegisterAddress + " slaveUnit:" + SlaveUnitId, e);
                }
                if (regType == Polon6000RegisterType.Damage)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + DamageRegisterAddress + " slaveUnit:" + SlaveUnitId, e, Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + DamageRegisterAddress + " slaveUnit:" + SlaveUnitId, e);

                }
                if (regType == Polon6000RegisterType.Test)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + TestRegisterAddress + " slaveUnit:" + ExtendSlaveUnitId, e, Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + TestRegisterAddress + " slaveUnit:" + ExtendSlaveUnitId, e);

                }
                if (regType == Polon6000RegisterType.Block)
                {                   
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + BlockRegisterAddress + " slaveUnit:" + ExtendSlaveUnitId, e, Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + BlockRegisterAddress + " slaveUnit:" + ExtendSlaveUnitId, e);
                }
            }

            return success;
        }

        /// <summary>
        /// Обновляем информацию о повреждениях
        /// </summary>
        /// <param name="val"></param>
        public void UpdateDamageDescription(int val)
        {
            // GetDamageDescription turns the damage word into Polon6000DamageInfo entries. Each
            // entry goes to the status cache, whose TroubleChanged events drive the logging in
            // Polon6000StatusCache_TroubleChanged.
            List<Polon6000DamageInfo> desList = Polon6000Tools.GetDamageDescription(this, val);
            foreach (var des in desList)
            {
                Polon6000StatusCache.Update(des);
            }
        }
        /// <summary>
        /// Two outputs of this class or its subclasses count as the same when OutNb and IOType are
        /// equal, whatever their names, loops or addresses; any other object falls back to the base
        /// rule.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            if (objectToCompare is Polon6000Output)
            {
                Polon6000Output other = (Polon6000Output)objectToCompare;
                return OutNb == other.OutNb && IOType == other.IOType;
            }
            return base.IsTheSame(objectToCompare);
        }
        /// <summary>
        /// Copies only from another Polon6000Output or subclass, and for any other type nothing is
        /// copied, not even base properties. Base properties come first, then numbering, Modbus
        /// addresses and output settings are overwritten from other.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            if (anotherAppObject is Polon6000Output)
            {
                Polon6000Output other = (Polon6000Output)anotherAppObject;
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
                Nb = other.Nb;
                LoopNb = other.LoopNb;
                IOType = other.IOType;
                OutNb = other.OutNb;
                ExtendSlaveUnitId = other.ExtendSlaveUnitId;
                BlockRegisterAddress = other.BlockRegisterAddress;
                TestRegisterAddress = other.TestRegisterAddress;
                OutputMode = other.OutputMode;
                DeviceType = other.DeviceType;
                SlaveUnitId = other.SlaveUnitId;
                RegisterAddress = other.RegisterAddress;
                DamageRegisterAddress = other.DamageRegisterAddress;
                ConfigurationDescription = other.ConfigurationDescription;
                FailSafe = other.FailSafe;
                OnDelay = other.OnDelay;
                OffDelay = other.OffDelay;
                OnTime = other.OnTime;
                OffTime = other.OffTime;
                PulsesNumber = other.PulsesNumber;
                ContinuityControl = other.ContinuityControl;
                OutputDescription = other.OutputDescription;
                OutputPolonId = other.OutputPolonId;
            }
        }
        #endregion

        #region XML

        /// <summary>
        /// ConfigurationDescription is assigned here only by CopyPropertiesFromAnother. The other
        /// settings are filled by the XML constructors and otherwise stay 0 or empty; eight of the
        /// numeric ones are listed in LogProperties, while OutputPolonId is not.
        /// </summary>
        public string ConfigurationDescription { get; set; }
        public int OutputMode { get; set; }
        public int FailSafe { get; set; }
        public int OnDelay { get; set; }
        public int OffDelay { get; set; }
        public int OnTime { get; set; }
        public int OffTime { get; set; }
        public int PulsesNumber { get; set; }
        public int ContinuityControl { get; set; }
        public string OutputDescription { get; set; }
        public int OutputPolonId { get; set; }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor. Modbus addresses keep their default
        /// values, settings are zero and OutputDescription is empty rather than null.
        /// </summary>
        public Polon6000Output() : base()
        {
            OutputMode = 0;
            FailSafe = 0;
            OnDelay = 0;
            OffDelay = 0;
            OnTime = 0;
            OffTime = 0;
            PulsesNumber = 0;
            OutputPolonId = 0;
            ContinuityControl = 0;
            OutputDescription = "";
        }



        /// <summary>
        /// Each read builds a fresh array by reflecting on the named public properties, inherited
        /// ones such as OutNb and LoopNb included. It covers settings and numbering but no Modbus
        /// addresses.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public PropertyInfo[] LogProperties
        {
            get
            {
                return new List<PropertyInfo>
                    {
                        typeof (Polon6000Output).GetProperty("OutputMode"),
                        typeof (Polon6000Output).GetProperty("FailSafe"),
                        typeof (Polon6000Output).GetProperty("OnDelay"),
                        typeof (Polon6000Output).GetProperty("OffDelay"),
                        typeof (Polon6000Output).GetProperty("OnTime"),
                        typeof (Polon6000Output).GetProperty("OffTime"),
                        typeof (Polon6000Output).GetProperty("PulsesNumber"),
                        typeof (Polon6000Output).GetProperty("ContinuityControl"),
                        typeof (Polon6000Output).GetProperty("DeviceType"),
                        typeof (Polon6000Output).GetProperty("OutNb"),
                        typeof (Polon6000Output).GetProperty("LoopNb")
                        ,typeof (Polon6000Output).GetProperty("MaxNb")
                    }
                    .ToArray();
            }
        }

        /// <summary>
        /// Takes the six Modbus addressing values from the config object and zeroes every output
        /// setting; the base constructor gets no out number.
        /// </summary>
        public Polon6000Output(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType)
        {
            RegisterAddress = config6000ElemModbus.RegisterAddress;
            DamageRegisterAddress = config6000ElemModbus.DamageRegisterAddress;
            SlaveUnitId = config6000ElemModbus.SlaveUnitId;
            BlockRegisterAddress = config6000ElemModbus.BlockRegisterAddress;
            TestRegisterAddress = config6000ElemModbus.TestRegisterAddress;
            ExtendSlaveUnitId = config6000ElemModbus.ExtendSlaveUnitId;

            OutputMode = 0;
            FailSafe = 0;
            OnDelay = 0;
            OffDelay = 0;
            OnTime = 0;
            OutputPolonId = 0;
            OffTime = 0;
            PulsesNumber = 0;
            ContinuityControl = 0;
            OutputDescription = "";
        }

        /// <summary>
        /// Same as the constructor above, except that outNb is passed to the base constructor.
        /// </summary>
        public Polon6000Output(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) 
            : base(name, nb, parentId, loopNb, outNb, ioType)
        {
            RegisterAddress = config6000ElemModbus.RegisterAddress;
            DamageRegisterAddress = config6000ElemModbus.DamageRegisterAddress;
            SlaveUnitId = config6000ElemModbus.SlaveUnitId;
            BlockRegisterAddress = config6000ElemModbus.BlockRegisterAddress;
            TestRegisterAddress = config6000ElemModbus.TestRegisterAddress;
            ExtendSlaveUnitId = config6000ElemModbus.ExtendSlaveUnitId;

            OutputMode = 0;
            FailSafe = 0;
            OnDelay = 0;
            OffDelay = 0;
            OnTime = 0;
            OutputPolonId = 0;
            OffTime = 0;
            PulsesNumber = 0;
            ContinuityControl = 0;
            OutputDescription = "";
        }

        /// <summary>
        /// Reads addressing from xml.ModbusConfiguration and converts each setting with
        /// Convert.ToInt32. xml.Description must not be null, since Regex.Replace throws on null
        /// input.
        /// </summary>
        public Polon6000Output(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xml)
                       : base(name, nb, parentId, loopNb, outNb, ioType)
        {
            RegisterAddress = xml.ModbusConfiguration.RegisterAddress;
            DamageRegisterAddress = xml.ModbusConfiguration.DamageRegisterAddress;
            SlaveUnitId = xml.ModbusConfiguration.SlaveUnitId;
            BlockRegisterAddress = xml.ModbusConfiguration.BlockRegisterAddress;
            TestRegisterAddress = xml.ModbusConfiguration.TestRegisterAddress;
            ExtendSlaveUnitId = xml.ModbusConfiguration.ExtendSlaveUnitId;

            OutputMode = Convert.ToInt32(xml.Mode);
            FailSafe = Convert.ToInt32(xml.FailSafe);
            OnDelay = Convert.ToInt32(xml.OnDelay);
            OffDelay = Convert.ToInt32(xml.OffDelay);
            OnTime = Convert.ToInt32(xml.OnTime);
            OffTime = Convert.ToInt32(xml.OffTime);
            PulsesNumber = Convert.ToInt32(xml.NumberOfPulses);
            ContinuityControl = Convert.ToInt32(xml.ContinuityControl);
            OutputPolonId = Convert.ToInt32(xml.Id);

            // Removes every CR, LF and tab, so "A\r\nB\t" becomes "AB".
            OutputDescription = System.Text.RegularExpressions.Regex.Replace(xml.Description, @"\r\n?|\n|\t", String.Empty);
            // The description is appended with no separator: name "Out 1" and description "Siren"
            // give "Out 1Siren".
            if (!string.IsNullOrEmpty(OutputDescription))
                this.Name += OutputDescription;
        }
        

        /// <summary>
        /// Takes the out number from xml.LogicalOutputNumber and stores the description as given.
        /// Unlike the constructor above, it does not strip line breaks or change Name.
        /// </summary>
        public Polon6000Output(string name
                               , int nb, long parentId
                               , int loopNb, PolonIOType ioType
                               , XmlPolonOutput xml) : base(name, nb, parentId, loopNb, xml.LogicalOutputNumber, ioType)
        {
            RegisterAddress = xml.ModbusConfiguration.RegisterAddress;
            DamageRegisterAddress = xml.ModbusConfiguration.DamageRegisterAddress;
            SlaveUnitId = xml.ModbusConfiguration.SlaveUnitId;
            BlockRegisterAddress = xml.ModbusConfiguration.BlockRegisterAddress;
            TestRegisterAddress = xml.ModbusConfiguration.TestRegisterAddress;
            ExtendSlaveUnitId = xml.ModbusConfiguration.ExtendSlaveUnitId;
            ExtendSlaveUnitId = xml.ModbusConfiguration.ExtendSlaveUnitId;

            OutputMode = Convert.ToInt32(xml.Mode);
            FailSafe = Convert.ToInt32(xml.FailSafe);
            OnDelay = Convert.ToInt32(xml.OnDelay);
            OffDelay = Convert.ToInt32(xml.OffDelay);
            OnTime = Convert.ToInt32(xml.OnTime);
            OutputPolonId = Convert.ToInt32(xml.Id);
            OffTime = Convert.ToInt32(xml.OffTime);
            PulsesNumber = Convert.ToInt32(xml.NumberOfPulses);
            ContinuityControl = Convert.ToInt32(xml.ContinuityControl);
            OutputDescription = xml.Description;
        }
        #endregion
        /// <summary>
        /// SlaveUnitId with RegisterAddress and DamageRegisterAddress address the base and damage
        /// registers. ExtendSlaveUnitId with TestRegisterAddress and BlockRegisterAddress address
        /// the test and block registers, as in SetDataOnElement's error logs. DeviceType is set
        /// here only by copying.
        /// </summary>
        public string DeviceType { get; set; }
        public byte SlaveUnitId { get; set; }
        public ushort RegisterAddress { get; set; }
        public ushort DamageRegisterAddress { get; set; }
        public byte ExtendSlaveUnitId { get; set; }
        public ushort BlockRegisterAddress { get; set; }
        public ushort TestRegisterAddress { get; set; }


        #region Possible...

        /// <summary>
        /// Offers block, unblock, test on and test off only when the license allows control;
        /// otherwise it returns an empty list, never null.
        /// </summary>
        [XmlIgnore()]
        public override IEnumerable<Order> PossibleOrders
        {
            get 
            {
                var orders = new List<Order>();
                if(CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order>
                    {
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
        /// Starts from the base list and removes techAlarm and damageUnmask. List.Remove drops only
        /// the first match and ignores absent values.
        /// </summary>
        [XmlIgnore()]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                states.Remove(State.techAlarm);
                states.Remove(State.damageUnmask);
                return states;
            }
        }

        /// <summary>
        /// Removes trouble, local-change and damage-unmask log types from the base list; the same
        /// List.Remove rules apply.
        /// </summary>
        [XmlIgnore()]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> types = new List<LogType>();
                types.AddRange(base.PossibleLogTypes);
                types.Remove(LogType.DeviceTroubleOn);
                types.Remove(LogType.DeviceTroubleOff);
                types.Remove(LogType.LocalChanged);
                types.Remove(LogType.DamageUnMask);
                return types;
            }
        }

        #endregion

        /// <summary>
        /// Checks the license again, so an order is ignored when control is not allowed even if it
        /// was offered earlier. Kinds other than these four are ignored.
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
        /// Finds the parent panel object for this element and sends it SlaveUnitId and
        /// RegisterAddress, the base register pair rather than the extend pair. If no parent is
        /// found, nothing is sent and no error is raised.
        /// </summary>
        public void TestOn()
        {
            Polon6000 parentP6000 = AppObjects.Instance.FindPolon6000(this);
            if (parentP6000 != null)
            {
                parentP6000.TestOn(this.SlaveUnitId, this.RegisterAddress);
            }
        }

        /// <summary>
        /// Same lookup and addressing as TestOn; ends the test on the parent.
        /// </summary>
        public void TestOff()
        {
            Polon6000 parentP6000 = AppObjects.Instance.FindPolon6000(this);
            if (parentP6000 != null)
            {
                parentP6000.TestOff(this.SlaveUnitId, this.RegisterAddress);
            }
        }

        /// <summary>
        /// Same lookup and addressing as TestOn; a missing parent makes this a no-op.
        /// </summary>
        public void Unblock()
        {
            Polon6000 parentP6000 = AppObjects.Instance.FindPolon6000(this);
            if (parentP6000 != null)
            {
                parentP6000.Unblock(this.SlaveUnitId, this.RegisterAddress);
            }
        }

        /// <summary>
        /// Same lookup and addressing as TestOn; a missing parent makes this a no-op.
        /// </summary>
        public void Block()
        {
            Polon6000 parentP6000 = AppObjects.Instance.FindPolon6000(this);
            if (parentP6000 != null)
            {
                parentP6000.Block(this.SlaveUnitId, this.RegisterAddress);
            }
        }


        /// <summary>
        /// Each read returns a new list pairing fault texts with numeric codes; the codes are not
        /// contiguous (0 to 3, then 8).
        /// </summary>
        [IgnorePropertyOnComparasion()]
        [XmlIgnore()]
        public List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                return new List<DamageDescription>(new List<DamageDescription>()
                {
                     new DamageDescription("No continuity", 0),
                     new DamageDescription("Short circuit", 1),
                     new DamageDescription("Break", 2),
                     new DamageDescription("Fault of relay", 3),
                     new DamageDescription("Module with this output doesn't answer", 8)
                });
            }
        }

     
        /// <summary>
        /// Built by Polon6000Tools.GenerateTroubleCache on first access and reused afterwards.
        /// Unlike the status cache, the backing field is not marked NonSerialized.
        /// </summary>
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
        /// кол-во не реализованных каналов в тесте(для оперативного вывода информации для контроля слаботочных цепей). 
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public ElementTestState TestStates
        {
            // Creates an ElementTestState(0) on first read. The setter may replace it, and setting
            // null makes the next read create a fresh one.
            get
            {
                if (_testStates == null)
                    _testStates = new ElementTestState(0);
                return _testStates;
            }
            set { _testStates = value; }
        }


        /// <summary>
        /// кол-во не реализованных заблокированных каналов(для оперативного вывода информации для контроля слаботочных цепей). 
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public ElementBlockState BlockStates
        {
            // Creates an ElementBlockState(0) on first read, with the same null handling as
            // TestStates.
            get
            {
                if (_blockStates == null)
                    _blockStates = new ElementBlockState(0);
                return _blockStates;
            }
            set { _blockStates = value; }
        }

        /// <summary>
        /// On disconnect, troubleCahe.clearOnServer and the status cache's clear run before the
        /// connected state changes, so faults from the lost connection are not carried over;
        /// connecting leaves both caches alone. Returns the result of Kernel.Instance.SetState.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            if (value == false)
            {
                troubleCahe?.clearOnServer();
                Polon6000StatusCache?.clear();
                if (value == false)
                {
                    troubleCahe?.clearOnServer();
                    Polon6000StatusCache?.clear();
                }
            }
            return Kernel.Instance.SetState(this, State.connected, value);
        }
    }
}
