/*
 * Represents a Polon 6000 system node whose live data are a connection flag and a fault word read
 * from Modbus registers. SetDataOnElement turns the state register into the connected state and
 * the fault register into the damage state. It then passes the fault value through Polon6000Tools
 * into a status cache, whose TroubleChanged event reports troubles added or removed. The handler
 * writes a Damage or End_Of_Damages log and marks or unmarks the trouble on the server only when
 * the trouble cache's record actually changes. Losing the connection clears both caches, and both
 * are created lazily on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Essential.Integrations.Polon6000;
using Res = Translation.dictionary;
using Utilities;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class Polon6000Node : SystemElem, IPolon6000DamageDescription, IPolon6000Element,IDeviceTrouble
    {
        /// <summary>
        /// Not serialised; the property below rebuilds it on first access after deserialisation.
        /// </summary>
        [NonSerialized]
        Polon6000TroubleStatusCache polon6000StatusCache;
        [XmlIgnore]
        Polon6000TroubleStatusCache Polon6000StatusCache
        {
            get
            {
                // Creating and subscribing in the same step attaches the handler exactly once per
                // cache instance.
                if (this.polon6000StatusCache == null)
                {
                    this.polon6000StatusCache = new Polon6000TroubleStatusCache();
                    this.polon6000StatusCache.TroubleChanged += new TroubleChangedEventHandler(Polon6000StatusCache_TroubleChanged);
                }
                return this.polon6000StatusCache;
            }
        }

        /// <summary>
        /// Created on the first read of troubleCahe by Polon6000Tools.GenerateTroubleCache.
        /// </summary>
        private BaseTroubleCache _troubleCahe;

        void Polon6000StatusCache_TroubleChanged(object sender, Calsavex.NIS.Common.DeviceTrouble.TroubleChangedEventArgs e)
        {
            switch (e.action)
            {
                case TroubleAction.add:
                    // A trouble already active on the server is not logged again, so repeated add
                    // events for the same value give a single Damage log.
                    if (!this.troubleCahe.IsActiveTrouble(e.value))
                    {
                        // The trouble value serves as the translation key for the log text.
                        Damage dmg = new Damage(LogType.Damage, this, this.Name, Res.Instance[e.value], DateTime.Now);
                        if (dmg != null)
                            Kernel.Instance.AddLog(dmg);
                        this.troubleCahe.setTroubleOnServer(e.value);
                    }
                    break;
                case TroubleAction.remove:
                    // Removal is logged only while the trouble cache is active and holds this
                    // trouble, so an unknown or already cleared trouble gives no End_Of_Damages
                    // log.
                    if (this.troubleCahe.IsActive() && this.troubleCahe.IsActiveTrouble(e.value))
                    {
                        DeviceLog log = null;
                        log = new DeviceLog(LogType.End_Of_Damages, this, this.Name, Res.Instance[e.value], DateTime.Now, true);
                        if (log != null)
                            Kernel.Instance.AddLog(log);
                        this.troubleCahe.unsetTroubleOnServer(e.value);
                    }
                    break;
            }
        }

        /// <summary>
        /// устанавливает состояние соединения "связано" или "не связано"
        /// </summary>
        /// <param name="value"></param>
        public override bool SetConnectedState(bool value)
        {
            // On disconnect, troubles are cleared on the server and in the status cache before the
            // base records the new state; connecting clears nothing.
            if (!value)
            {
                this.troubleCahe?.clearOnServer();
                this.Polon6000StatusCache?.clear();
                if (!value)
                {
                    this.troubleCahe?.clearOnServer();
                    this.Polon6000StatusCache?.clear();
                }
            }

            return base.SetConnectedState(value);
        }

        public bool SetDataOnElement(int[] data, Torlaren.Integrations.Polon.Common.Polon6000RegisterType regType)
        {
            bool ret = false;
            try
            {
                if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.ElementState)
                {
                    // состояние узла на оповещателе представлено как int (4 байта)
                    bool eh = Tools.IntToBool((ushort)data[0]);
                    // The connection is updated only when the decoded flag differs from the
                    // current state; unchanged reads do nothing.
                    if (this.IsConnected != eh)
                        this.SetConnectedState(eh);
                }
                else if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.ElementFault)
                {
                    if (this.IsConnected)
                    {
                        // A positive fault word means damage; the kernel is called only when this
                        // differs from the current damage state.
                        if (this.HasActive(Calsavex.NIS.Common.State.damage) != (data[0] > 0))
                            Kernel.Instance.SetState(this, Calsavex.NIS.Common.State.damage, (data[0] > 0));

                        // Runs on each fault read while connected, so the status cache sees every
                        // new fault value.
                        UpdateDamageDescription(data[0]);
                    }
                }
                // Any other register kind is accepted without effect and still returns true.
                ret = true;
            }
            catch (Exception ex)
            {
                // Unlike Polon6000Line, a failed read also marks the node disconnected, and
                // SetConnectedState then clears both trouble caches.
                this.SetConnectedState(false);
                if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.ElementState)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex, this.Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex);
                }
                if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.ElementFault)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex, this.Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex);
                }
            }
            return ret;
        }

        /// <summary>
        /// Each damage entry that Polon6000Tools derives from the fault value is passed to the
        /// status cache; any change the cache reports reaches Polon6000StatusCache_TroubleChanged.
        /// </summary>
        public void UpdateDamageDescription(int val)
        {
            //кэшируем информацию о неисправностях
            foreach (Polon6000DamageInfo pdi in Polon6000Tools.GetDamageDescription(this, val))
                Polon6000StatusCache.Update(pdi);
        }

        /// <summary>
        /// Свойство содержит информацию о серийном номере прибора (относительно основного ПО)
        /// </summary>
        public string ConfigurationDescription { get; set; }

        /// <summary>
        /// Идентификационный номер устройства (при ответе 6000 модулей), хранится лишь для возможности полургого сравнения двух объектов
        /// </summary>
        public int NodeNumber { get; set; }

        /// <summary>
        /// Тип устройства
        /// </summary>
        public string DeviceType { get; set; }

        public Polon6000Node() { }

        public Polon6000Node(Torlaren.Integrations.Polon.P6000.XmlPolonNode xmlNode, long parentId)
            : base(xmlNode.Description, parentId)
        {
            // Only the numeric node id is kept for comparison, and the register settings are
            // fixed: state register 1, fault register 0, slave unit 1.
            this.NodeNumber = Convert.ToInt32(xmlNode.Id);
            this.RegisterAddress = 1;
            this.DamageRegisterAddress = 0;
            this.SlaveUnitId = 1;
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Node-specific log types come first, followed by the base ones.
                List<LogType> logTypes = new List<LogType>
                    { 
                        LogType.All_True,
                        LogType.Damage, 
                        LogType.End_Of_Damages,
                    };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public PropertyInfo[] LogProperties
        {
            get
            {
                // Only the node number is logged.
                return new List<PropertyInfo>()
                {
                    typeof(Polon6000Node).GetProperty("NodeNumber"),
                }.ToArray();
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Calsavex.NIS.Common.State> PossibleStates
        {
            get
            {
                // A fresh copy of the base states, so callers may change it.
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                return states;
            }
        }


        public override bool IsTheSame(AppObject objectToCompare)
        {
            Polon6000Node polon6000Node = objectToCompare as Polon6000Node;
            if (polon6000Node != null)
            {
                // Nodes match by NodeNumber alone; other objects fall back to the base comparison.
                return polon6000Node.NodeNumber == this.NodeNumber;
            }
            return base.IsTheSame(objectToCompare);
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            Polon6000Node polon6000Node = anotherAppObject as Polon6000Node;
            // Only another node is copied from; base properties go first, then node identity and
            // register settings.
            if (polon6000Node != null)
            {
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
                this.NodeNumber = polon6000Node.NodeNumber;
                this.DeviceType = polon6000Node.DeviceType;
                this.SlaveUnitId = polon6000Node.SlaveUnitId;
                this.RegisterAddress = polon6000Node.RegisterAddress;
                this.DamageRegisterAddress = polon6000Node.DamageRegisterAddress;
                this.ConfigurationDescription = polon6000Node.ConfigurationDescription;
            }
        }

        [XmlIgnore]
       [IgnorePropertyOnComparasion]
        /// <summary>
        /// возможные полоновские ошибки, генеренты из класса Polon6000ErrorCode
        /// </summary>
        public virtual List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Empty here; because the property is virtual, subclasses can supply their own
                // codes.
                return new List<DamageDescription>(
                    new List<DamageDescription>
                    {
                    }
					);
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public Calsavex.NIS.Common.DeviceTrouble.BaseTroubleCache troubleCahe
        {
            get
            {
                // Built once per instance and reused afterwards.
                if (this._troubleCahe == null)
                    this._troubleCahe = Polon6000Tools.GenerateTroubleCache(this);
                return this._troubleCahe;
            }
        }

        /// <summary>
        /// Регистр для ключевых параметров по линии 6000 серии
        /// </summary>
        public ushort RegisterAddress { get; set; }

        /// <summary>
        /// Address of the register whose word is handled as ElementFault.
        /// </summary>
        public ushort DamageRegisterAddress { get; set; }

        /// <summary>
        /// Идентификационный номер устройства на слейве
        /// </summary>
        public byte SlaveUnitId { get; set; }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public Torlaren.Integrations.Polon.Common.ElementTestState TestStates { get; set; }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public Torlaren.Integrations.Polon.Common.ElementBlockState BlockStates { get; set; }

        long _logicalparent;

        public long LogicalParentID
        {
            get
            {
                // Zero means no logical parent was set, so the real ParentId is returned instead.
                if (_logicalparent != 0)
                    return this._logicalparent;
                else
                    return ParentId;
            }
            set
            {
                this._logicalparent = value;
            }
        }

        [XmlIgnore]
        public Type TypeofParent
        {
            get
            {
                // Nodes belong directly to a Polon6000 element, whereas lines belong to a central
                // module.
                return typeof(Polon6000);
            }
        }
    }
}
