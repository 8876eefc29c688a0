/*
 * Represents one Polon 6000 central module as a system element. Register values arrive through
 * SetDataOnElement, which updates the module's connected and damage states through the Kernel
 * singleton and passes the damage register value to UpdateDamageDescription. That method turns the
 * value into damage descriptions and pushes them into a lazily created status cache, whose
 * TroubleChanged event is handled by Polon6000StatusCache_TroubleChanged. The handler checks and
 * updates the separate trouble cache, and it writes a damage or end-of-damage log only when a
 * trouble's active state actually changes. Losing the connection clears both caches before the
 * connected state is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlaren.Integrations.Polon.P6000;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential.Integrations.Polon6000;
using Calsavex.NIS.Common.DeviceTrouble;
using Torlaren.Integrations.Polon.Common;
using System.Reflection;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon6000CentralModule : SystemElem
                                        , IPolon6000Element, IPolon6000DamageDescription , IDeviceTrouble
    {
        /// <summary>
        /// The log types of a module's damage, the same as those of the line elements.
        /// </summary>
        private enum eventType
        {
            /// <summary>
            /// Damage logs reuse the general LogType codes, so casting these members back to
            /// LogType gives LogType.damage and LogType.endOfDamage.
            /// </summary>
            CENTRAL_MODULE_DAMAGE_SET = (int)LogType.damage,
            CENTRAL_MODULE_DAMAGE_RESET = (int)LogType.endOfDamage
        }

        #region IDeviceTrouble
        /// <summary>
        /// The field is not serialized, so after deserialization it is null and the property below
        /// rebuilds the cache and reattaches the handler on first access.
        /// </summary>
        [NonSerialized]
        private Polon6000TroubleStatusCache polon6000StatusCache;

        [XmlIgnore]
        private Polon6000TroubleStatusCache Polon6000StatusCache
        {
            get
            {
                // The handler is attached only when a cache is created, so each cache instance
                // gets one subscription from this object.
                if (polon6000StatusCache == null)
                {
                    polon6000StatusCache = new Polon6000TroubleStatusCache();
                    polon6000StatusCache.TroubleChanged += Polon6000StatusCache_TroubleChanged;
                }
                return polon6000StatusCache;
            }
        }

        /// <summary>
        /// Keeps the trouble cache in step with the status cache. An added trouble is logged and
        /// set on the server only if troubleCahe does not already list it as active. A removed one
        /// is logged and unset only if it is currently active. Repeated notifications for the same
        /// value therefore produce no duplicate logs. The log text is looked up in the translation
        /// dictionary by e.value.
        /// </summary>
        private void Polon6000StatusCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            switch (e.action)
            {
                case TroubleAction.add:
                    if (!troubleCahe.IsActiveTrouble(e.value))
                    {
                        var log = new Damage((LogType)eventType.
                                                            CENTRAL_MODULE_DAMAGE_SET, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);

                        if (log != null)
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);

                        troubleCahe.setTroubleOnServer(e.value);
                    }
                    break;
                case TroubleAction.remove:
                    // Both checks must pass; if either is false, the removal is ignored and
                    // nothing is logged.
                    if (this.troubleCahe.IsActive() && this.troubleCahe.IsActiveTrouble(e.value))
                    {
                        DeviceLog log = null;
                      
                        log = new DeviceLog((LogType)eventType.CENTRAL_MODULE_DAMAGE_RESET,
                                                    this,   this.Name, Translation.dictionary.Instance[e.value], DateTime.Now, true);

                        if (log != null)
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);

                        this.troubleCahe.unsetTroubleOnServer(e.value);
                    }

                    break;
            }
        }
        #endregion IDeviceTrouble
        /// <summary>
        /// Applies one register read to the module and returns true when it was handled without an
        /// exception. Register types other than the two below are accepted and also return true
        /// without changing anything. Any exception is logged and the method returns false; for
        /// example, reading data[0] from an empty array throws.
        /// </summary>
        public bool SetDataOnElement(int[] data, Polon6000RegisterType regType)
        {
            bool res = false;
            try
            {
                switch (regType)
                {
                    case Polon6000RegisterType.ELEMENT_STATE:

                        // Only the first register word is used, and the cast to ushort keeps its
                        // low 16 bits before ElementState decodes it.
                        ElementState elementState = new ElementState((ushort)data[0]);
                        // SetConnectedState is called only on a change, so repeated reads of the
                        // same state don't set the state again or clear the caches again.
                        if (this.IsConnected != elementState.ElementExist)
                        {
                            SetConnectedState(elementState.ElementExist);
                        }

                        break;
                    case Polon6000RegisterType.MODULE_DAMAGE_STATE:
                        // Damage values are ignored while the module is disconnected, so no damage
                        // state or description is updated for a module the element-state register
                        // reports as absent.
                        if (this.IsConnected)
                        {
                            // Any positive value counts as damage. For data[0] = 3, the damage
                            // state is set if it is not already active; for data[0] = 0 or any
                            // negative value, it is cleared if active.
                            if (HasActive(State.damage) != (data[0] > 0))
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, data[0] > 0);
                            // Descriptions are refreshed on every connected read, even when the
                            // damage state did not change.
                            UpdateDamageDescription(data[0]);
                        }
                        break;
                }
                res = true;
            }
            catch (Exception ex)
            {
                // Each error is written twice, once with the element name and once without, and
                // the address reported depends on which register was being handled.
                switch (regType)
                {
                    case Polon6000RegisterType.ELEMENT_STATE:
                        Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex,this.Name);
                        Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex);
                        break;
                    case Polon6000RegisterType.MODULE_DAMAGE_STATE:
                        Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex, this.Name);
                        Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex);
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Each description that Polon6000Tools derives from the register value is handed to the
        /// status cache; that cache's TroubleChanged event is what the handler above reacts to.
        /// </summary>
        public void UpdateDamageDescription(int val)
        {
            foreach (var item in Polon6000Tools.GetDamageDescription(this, (val)))
            {
                Polon6000StatusCache.Update(item);
            }
        }

        /// <summary>
        /// Two modules match when ModuleType and Nb are equal, regardless of name or addresses; a
        /// comparison with any other type falls back to the base rule.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            Polon6000CentralModule cmp = objectToCompare as Polon6000CentralModule;
            if (cmp != null)
                return (ModuleType == cmp.ModuleType && Nb == cmp.Nb);
            return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// When the source is not a Polon6000CentralModule, nothing is copied at all, not even the
        /// base properties.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject,
                                                  bool actualiseNames = true)
        {
            Polon6000CentralModule cmp = anotherAppObject as Polon6000CentralModule;
            if (cmp != null)
            {
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
                ModuleType = cmp.ModuleType;
                Nb = cmp.Nb;
                NodeNb = cmp.NodeNb;
                DeviceType = cmp.DeviceType;
                SlaveUnitId = cmp.SlaveUnitId;
                RegisterAddress = cmp.RegisterAddress;
                DamageRegisterAddress = cmp.DamageRegisterAddress;
                ConfigurationDescription = cmp.ConfigurationDescription;
            }
        }

        public Polon6000CentralModule()
            : base()
        { }

        /// <summary>
        /// Register addresses and the slave unit id come from the Modbus configuration. ModuleType,
        /// DeviceType, NodeNb and ConfigurationDescription stay unset until they are assigned or
        /// copied.
        /// </summary>
        public Polon6000CentralModule(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus)
            : base(name, parentId)
        {
            RegisterAddress = config6000ElemModbus.RegisterAddress;
            DamageRegisterAddress = config6000ElemModbus.DamageRegisterAddress;
            SlaveUnitId = config6000ElemModbus.SlaveUnitId;
            Nb = moduleNb;
        }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public PropertyInfo[] LogProperties
        {
            get
            {
                // Properties are looked up by name, so renaming ModuleType, DeviceType or Nb puts
                // a null into the array; a new array is built on every read.
                return new List<PropertyInfo>()
                {
                    typeof(Polon6000CentralModule).GetProperty("ModuleType"),
                    typeof(Polon6000CentralModule).GetProperty("DeviceType"),
                    typeof(Polon6000CentralModule).GetProperty("Nb")
                }.ToArray();
            }
        }

        public string DeviceType
        {
            get;
            set;
        }

        public int NodeNb
        {
            get;
            set;
        }

        public string ModuleType
        {
            get;
            set;
        }

        public byte SlaveUnitId
        {
            get;
            set;
        }
        public ushort RegisterAddress
        {
            get;
            set;
        }

        public ushort DamageRegisterAddress
        {
            get;
            set;
        }

        public int Nb
        {
            get;
            set;
        }


        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Damage is listed ahead of the states the base class reports.
                var val = new List<State> { State.damage };
                val.AddRange(base.PossibleStates);
                return val;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> val = new List<LogType>()
                {
                    (LogType)eventType.CENTRAL_MODULE_DAMAGE_SET,
                    (LogType)eventType.CENTRAL_MODULE_DAMAGE_RESET
                };
                val.AddRange(base.PossibleLogTypes);
                return val;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public virtual List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // A new list is built on every read, so changes a caller makes don't affect later
                // reads; each description is paired with a number from 0 to 4.
                var p = new List<DamageDescription>(new[]
                                                        {
                                                            new DamageDescription("Module doesn't answer", 0)
                                                            , new DamageDescription("Module doesn't answer in channel A",1)
                                                            , new DamageDescription("Module doesn't answer in channel B",2)
                                                            , new DamageDescription("Incorrect status in channel A. Channel's status = B",3)
                                                            , new DamageDescription("Incorrect status in channel B. Channel's status = A",4)

                                                        });
                return new List<DamageDescription>(p);
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public BaseTroubleCache troubleCahe
        {
            get
            {
                // Created on first access by Polon6000Tools; the same instance is then reused by
                // the trouble handler and by SetConnectedState.
                if (_troubleCahe == null)
                {
                    _troubleCahe = Polon6000Tools.GenerateTroubleCache(this);
                }
                return _troubleCahe;
            }
        }
        BaseTroubleCache _troubleCahe;
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public ElementTestState TestStates
        {
            get
            {
                // The first read creates a state built from 0, and assigning null makes the next
                // read create a fresh default.
                return _testStates ?? (_testStates = new ElementTestState(0));
            }
            set
            {
                _testStates = value;
            }
        }
     

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public ElementBlockState BlockStates
        {
            get
            {
                // Same lazy default as TestStates: built from 0 on first read or after null is
                // assigned.
                return _blockStates ?? (_blockStates = new ElementBlockState(0));
            }
            set
            {
                _blockStates = value;
            }
        }
        private ElementTestState _testStates;
        private ElementBlockState _blockStates;
        public string ConfigurationDescription { get; set; }

        /// <summary>
        /// On disconnect both caches are cleared before the state changes, so a later reconnect
        /// starts with no active troubles. The Kernel call then records the connected state, and
        /// its result is returned.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            if (!value)
            {
                troubleCahe?.clearOnServer();
                Polon6000StatusCache?.clear();
            }

            if (!value)
            {
                troubleCahe?.clearOnServer();
                Polon6000StatusCache?.clear();
            }
            return SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, value); 
        }

      
    }
}
