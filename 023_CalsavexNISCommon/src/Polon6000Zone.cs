/*
 * Models a Polon-6000 zone that is addressed over Modbus by a slave unit id and two register
 * addresses, and turns a polled main-register value into application states and logs.
 * SetDataOnElement decodes the first word with ElementState and updates the connected state. It
 * then runs SetElementStateAndLog for test, alarm and bypass in that order, which changes state
 * through Kernel.Instance and adds the matching log. Block and test commands inherited from
 * PolonZone look this zone up by Id to read SlaveUnitId and RegisterAddress, so these must be
 * filled by a constructor or by CopyPropertiesFromAnother. LogicalParentID links the zone to its
 * parent and falls back to ParentId when unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;


using Logs.Enum;



using Translation;

using Utilities;

using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common {

    /// <summary>
    /// Зона Polon-6000
    /// </summary>
    [Serializable()]
    public class Polon6000Zone : PolonZone, IPolon6000Element, INotLicensed, IPolon6000LogicalChild {
        public string ConfigurationDescription { get; set; }
        /// <summary>
        /// Parameterless constructor used when deserializing. Variant and VariantPN start as empty
        /// strings rather than null, and the logical parent is copied from ParentId as it stands at
        /// this point.
        /// </summary>
        public Polon6000Zone() {
            this.Variant = "";
            this.VariantPN = "";
            this.LogicalParentID = ParentId;
        }
        public string VariantPN { get; set; }
        public string Variant { get; set; }

        /// <summary>
        /// Builds the zone from its XML description. xml and xml.ModbusConfiguration must be
        /// non-null, since both are dereferenced. The XML Description serves both as the base name
        /// and as ConfigurationDescription.
        /// </summary>
        public Polon6000Zone(XmlPolonZone xml, long parentId) : base(xml.Description, xml.Nr, parentId) {
            this.ConfigurationDescription = xml.Description;
            this.RegisterAddress = xml.ModbusConfiguration.RegisterAddress;
            this.DamageRegisterAddress = xml.ModbusConfiguration.DamageRegisterAddress;
            this.SlaveUnitId = xml.ModbusConfiguration.SlaveUnitId;
            Variant = xml.Variant;
            VariantPN = xml.Variant_PN;
            LogicalParentID = parentId;
        }

        /// <summary>
        /// Two Polon6000Zone objects count as the same when their Nb values match, whatever their
        /// name, parent or Modbus addresses. Any other object type is compared by the base rules.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare) {
            Polon6000Zone polon6000Zone = objectToCompare as Polon6000Zone;
            if(polon6000Zone != null) {
                return this.Nb == polon6000Zone.Nb;
            }
            return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// Builds a zone from a Modbus element configuration. Unlike the XML constructor, it leaves
        /// ConfigurationDescription and DeviceType unset.
        /// </summary>
        public Polon6000Zone(string name, int nb, long parentId, Config6000ElemModbus config6000ElemModbus)
            : base(name, nb, parentId) {
            this.RegisterAddress = config6000ElemModbus.RegisterAddress;
            this.DamageRegisterAddress = config6000ElemModbus.DamageRegisterAddress;
            SlaveUnitId = config6000ElemModbus.SlaveUnitId;
            this.LogicalParentID = parentId;
            this.Variant = "";
            this.VariantPN = "";
        }

        [XmlIgnore()]
        [IgnorePropertyOnComparasion()]
        public PropertyInfo[] LogProperties {
            get {
                // Built by reflection on every read. Type.GetProperty returns null for a name that
                // does not exist, so renaming one of these four properties leaves a null entry in
                // the array.
                var lst = new List<PropertyInfo>() {
                    typeof (Polon6000Zone).GetProperty("VariantPN"),
                    typeof (Polon6000Zone).GetProperty("Variant"),
                    typeof (Polon6000Zone).GetProperty("Nb"),
                    typeof (Polon6000Zone).GetProperty("DeviceType")
                };
                return lst.ToArray();
            }
        }

        public string DeviceType { get; set; }

        public byte SlaveUnitId { get; set; }

        public ushort RegisterAddress { get; set; }

        public ushort DamageRegisterAddress { get; set; }

        [XmlIgnore()]
        [IgnorePropertyOnComparasion()]
        public override IEnumerable<State> PossibleStates {
            get {
                // Test and bypass come first, followed by the base states, which PolonZone starts
                // with alarm. AddRange keeps any duplicates.
                var states = new List<State>()
                {
                    State.test,
                    State.bypass
                };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore()]
        [IgnorePropertyOnComparasion()]
        public override IEnumerable<LogType> PossibleLogTypes {
            get {
                // Test start/end and block/unblock log types are added ahead of the base log
                // types.
                var logTypes = new List<LogType>()
                {
                    LogType.testStart,
                    LogType.testEnd,
                    LogType.block,
                    LogType.unblock
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        [IgnorePropertyOnComparasion()]
        [XmlIgnore()]
        public ElementTestState TestStates {
            get {
                // Created on first read with an initial value of 0, so the getter never returns
                // null. The property is excluded from XML, so a deserialized zone starts from this
                // default again.
                if(this._testStates == null) {
                    this._testStates = new ElementTestState(0);
                }
                return this._testStates;
            }
            set {
                this._testStates = value;
            }
        }

        [IgnorePropertyOnComparasion()]
        [XmlIgnore()]
        public ElementBlockState BlockStates {
            get {
                if(this._blockStates == null) {
                    this._blockStates = new ElementBlockState(0);
                }
                return this._blockStates;
            }
            set {
                this._blockStates = value;
            }
        }
        private Torlaren.Integrations.Polon.Common.ElementTestState _testStates;

        private Torlaren.Integrations.Polon.Common.ElementBlockState _blockStates;

        public bool IsInTest {
            get {
                return this.HasActive(State.test);
            }
        }

        /// <summary>
        /// Acts only when the requested value differs from the current one, so repeated reads of
        /// the same register bit add no new logs.
        /// </summary>
        protected void SetElementStateAndLog(State state, bool stateValue, LogType logTypeBegin, string logBeginDescr, LogType logTypeEnd, string logEndDescr) {
            if(this.HasActive(state) != stateValue) {
                // If the kernel rejects the state change, nothing is logged.
                if(Kernel.Instance.SetState(this, state, stateValue)) {
                    if(stateValue) {                        
                        // An alarm raised outside test mode also sets alarmProgram. During a test,
                        // the alarm state is set without it.
                        if(state == State.alarm) {
                            if(!IsInTest)
                                Kernel.Instance.SetState(this, State.alarmProgram, true);
                        }
                        // A fireZoneAlarm start sets alarmProgram, whether or not it was set just
                        // above, and is logged as an Alarm. zoneDamage is logged as a Damage.
                        // Every other start type, test alarms included, is logged as a DeviceLog.
                        if(logTypeBegin == LogType.fireZoneAlarm) {
                            Kernel.Instance.SetState(this, State.alarmProgram, true);
                            Kernel.Instance.AddLog(new Alarm(logTypeBegin, this, this.Name, logBeginDescr, DateTime.Now, null));
                        } else if(logTypeBegin == LogType.zoneDamage) {
                            Kernel.Instance.AddLog(new Damage(logTypeBegin, this, this.Name, logBeginDescr, DateTime.Now));
                        } else {
                            Kernel.Instance.AddLog(new DeviceLog(logTypeBegin, this, this.Name, logBeginDescr, DateTime.Now, true));
                        }
                    } else {
                        // Clearing a state always logs a DeviceLog with the end type, whatever
                        // kind of log opened it.
                        Kernel.Instance.AddLog(new DeviceLog(logTypeEnd, this, this.Name, logEndDescr, DateTime.Now, true));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true unless an exception is thrown. A damageRegister call changes nothing and
        /// still returns true.
        /// </summary>
        public bool SetDataOnElement(int[] data, Polon6000RegisterType regType) {
            bool result = false;
            try {
                if(regType == Polon6000RegisterType.mainRegister) {
                    // Only data[0] is read. It is cast to ushort, which keeps the low 16 bits, so
                    // 65537 becomes 1. An empty array throws, and the method returns false.
                    var elemState = new ElementState((ushort)data[0]);
                    if(this.IsConnected != elemState.ElementExist) {
                        this.SetConnectedState(elemState.ElementExist);
                    }
                    // While the element is reported absent, the test, alarm and bypass states are
                    // left as they were.
                    if(this.IsConnected) {
                        // Test is handled before alarm so that IsInTest already reflects this read
                        // when the alarm log types are chosen. If both bits rise together and the
                        // kernel accepts the test state, the alarm is logged as TestFireZoneAlarm
                        // and alarmProgram is not set.
                        this.SetElementStateAndLog(State.test, elemState.Test, LogType.testStart, dictionary.Instance["Test"], LogType.testEnd, Log.GetTypeDescription(LogType.testEnd));
                        SetElementStateAndLog(State.alarm, elemState.Alarm, IsInTest ? LogType.TestFireZoneAlarm : LogType.fireZoneAlarm, IsInTest ? dictionary.Instance["Test alarm"] : dictionary.Instance["Fire alarm"], IsInTest ? LogType.TestEndFireZoneAlarm : LogType.fireZoneAlarmEnd, IsInTest ? dictionary.Instance["End of test alarm"] : dictionary.Instance["End of fire alarm"]);
                        this.SetElementStateAndLog(State.bypass, elemState.Bypass, LogType.block, dictionary.Instance["Blocked"], LogType.unblock, dictionary.Instance["Unblocked"]);
                    }
                }
                result = true;

            } catch(Exception e) {
                // The error text names the register address belonging to regType together with the
                // slave unit id.
                if(regType == Polon6000RegisterType.mainRegister) {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + SlaveUnitId, e, Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + SlaveUnitId, e);
                }
                if(regType == Polon6000RegisterType.damageRegister) {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + SlaveUnitId, e, Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + SlaveUnitId, e);
                }
            }
            return result;
        }

       public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true) {
            // Copies only from another Polon6000Zone. For any other type nothing is copied, not
            // even the base properties.
            Polon6000Zone polon6000Zone = anotherAppObject as Polon6000Zone;
            if(polon6000Zone != null) {

                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
                this.Nb = polon6000Zone.Nb;
                this.Variant = polon6000Zone.Variant;
                this.VariantPN = polon6000Zone.VariantPN;
                this.Nb = polon6000Zone.Nb;
                this.DeviceType = polon6000Zone.DeviceType;
                this.SlaveUnitId = polon6000Zone.SlaveUnitId;
                this.RegisterAddress = polon6000Zone.RegisterAddress;
                this.DamageRegisterAddress = polon6000Zone.DamageRegisterAddress;
                this.ConfigurationDescription = polon6000Zone.ConfigurationDescription;
            }
        }


        long _logicalparent;
        /// <summary>
        /// A stored value of 0 means no logical parent was set. For example, with _logicalparent 0
        /// and ParentId 12, the getter returns 12.
        /// </summary>
        public long LogicalParentID {
            get {
                if(_logicalparent != 0)
                    return _logicalparent;
                else
                    return this.ParentId;
            }
            set {
                _logicalparent = value;
            }
        }

        public override IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements) {
            // Returns, as a list, the elements whose Id equals LogicalParentID, which is ParentId
            // unless another logical parent was stored.
            return elements.Where(e => e.Id == this.ParentId && this == null && !(e is IPolon6000LogicalChild)
            || (this != null && ((IPolon6000LogicalChild)this).LogicalParentID == e.Id || e.Id == this.ParentId && this == null)).ToList();
        }

        public Type TypeofParent {
            // The parent type expected for this zone is Polon6000.
            get { return typeof(Polon6000); }
        }
    }
}
