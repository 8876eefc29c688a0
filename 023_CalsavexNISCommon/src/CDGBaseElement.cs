/*
 * Turns a raw 16-bit detector status register into alarm and damage states and log entries.
 * SetElementLogAndState marks the element connected and uses CDGDetectorState to set or clear the
 * alarm state from the three alarm bits. It then has CDGTools.GetDamageDescription test every
 * PossibleDamages bit and passes each result to the lazily created CDGStatusCache. TroubleChanged
 * events from that cache reach TroubleCache_TroubleChanged, which checks troubleCahe so nothing is
 * logged twice, writes alarm, damage or repair logs and states through the Kernel singleton, and
 * records the trouble in troubleCahe. Going offline clears both caches, and two detectors are
 * matched by sensor type and register address.
 */
using Logs.Enum;
using Calsavex.NIS.Common.CDG;
using Calsavex.NIS.Common.DeviceTrouble;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// cdgStatusCache is marked NonSerialized. After deserialization it is rebuilt on first access,
    /// and its TroubleChanged handler is subscribed again through the CDGStatusCache property.
    /// </summary>
    [Serializable]
    public class CDGBaseElement : SystemElem, ICDGElement, ICDGPossibleDamage, IDeviceTrouble
    {
        #region Поля
        /// <summary>
        /// Backing field for troubleCahe. It stays null until the property is first read.
        /// </summary>
        private BaseTroubleCache _troubleCahe;

        /// <summary>
        /// Read this only through the CDGStatusCache property, which creates the cache and
        /// subscribes this element to its TroubleChanged event in the same step.
        /// </summary>
        [NonSerialized]
        private CDGStatusCache cdgStatusCache;
        /// <summary>
        /// Значение тревожного состояния
        /// </summary>
        private UInt16 actualAlarm;
        /// <summary>
        /// Значение последнего тревожного состояния
        /// </summary>
        private UInt16 lastActualAlarm;
        #endregion
        /// <summary>
        /// Отображаемое имя в интерфейсе
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // The register address is appended to the base display name, so a base name
                // "Detector" with address 12 is shown as "Detector 12".
                return base.DisplayName + " " + RegisterAddress.ToString();
            }
        }
        #region Свойства
        /// <summary>
        /// Объект, хранящий в себе предыдущее состояние датчика и состояние его повреждений
        /// </summary>
        [XmlIgnore, IgnorePropertyOnComparasion]
        public BaseTroubleCache troubleCahe
        {
            get
            {
                // The cache is built on first use from this element's Id and the descriptions in
                // PossibleDamages, so a subclass that overrides PossibleDamages gets its own set
                // of trackable troubles here.
                if (_troubleCahe == null)
                {
                    _troubleCahe = CDGTools.GenerateTroubleCache(this);
                }
                return _troubleCahe;
            }
        }
        /// <summary>
        /// Адрес в системе ModBus
        /// </summary>
        public int RegisterAddress { get; set; }
        /// <summary>
        /// Тип сенсора датчика
        /// </summary>
        public int SensorType { get; set; }
        /// <summary>
        /// Серийный номер датчика
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Зона датчика
        /// </summary>
        public int Zone { get; set; }
        #endregion

        /// <summary>
        /// Two detectors count as the same when both sensor type and Modbus register address match;
        /// name and serial number play no part. Objects that are not detectors fall through to the
        /// base comparison.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            var elem = objectToCompare as CDGBaseElement;
            if (elem != null)
                return elem.SensorType == SensorType && elem.RegisterAddress == RegisterAddress;
            return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// Base properties are copied first. The four detector fields are copied only when the
        /// source is a CDGBaseElement; otherwise they keep their current values.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var elem = anotherAppObject as CDGBaseElement;
            if (elem != null)
            {
                RegisterAddress = elem.RegisterAddress;
                SerialNumber = elem.SerialNumber;
                SensorType = elem.SensorType;
                Zone = elem.Zone;
            }
        }

        /// <summary>
        /// Parameterless constructor, so the element can be created without a name or address, as
        /// serializers require; RegisterAddress then stays 0 until set.
        /// </summary>
        public CDGBaseElement()
        { }

        /// <summary>
        /// Метод для заполнения полей класса CDGBaseElement
        /// </summary>
        /// <param name="conf"></param>
        public void SetConfig(CDGConfigLineElement conf)
        {
            // Fills the detector fields from one configuration line. The USB configuration updater
            // calls this right after constructing each detector.
            RegisterAddress = conf.ModbusRegisterAddress;
            Zone = conf.Zone;
            SerialNumber = conf.GetSerialNumber();
            SensorType = conf.DetectedSensor;
        }

        /// <summary>
        /// The register address is appended to the name given to the base, so name "Detector" with
        /// address 5 becomes "Detector 5".
        /// </summary>
        public CDGBaseElement(string name, int regAddr, long parent) : base(name + " " + regAddr.ToString(), parent)
        {
            RegisterAddress = regAddr;
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // A new list is built on each read: the base log types plus start and end entries
                // for each of three alarm levels and for damage and repair.
                List<LogType> res = new List<LogType>();
                res.AddRange(base.PossibleLogTypes);
                res.Add(LogType.AlarmOnDetector);
                res.Add(LogType.ClearAlarmOnDetector);
                res.Add(LogType.SecondAlarmOnDetector);
                res.Add(LogType.EndSecondAlarmOnDetector);
                res.Add(LogType.ThirdAlarmOnDetector);
                res.Add(LogType.EndThirdAlarmOnDetector);
                res.Add(LogType.Damage);
                res.Add(LogType.RepairedDamage);
                return res;
            }
        }

        public override bool SetConnectedState(bool value)
        {
            if(!value)// если устройство отключается, то очищаются данные об имеющихся его ошибках
            {
                // Both caches are cleared only when the element goes offline. Passing true leaves
                // them untouched, and in both cases the base result is returned unchanged.
                troubleCahe.clearOnServer();
                CDGStatusCache.clear();
            }
            return base.SetConnectedState(value);
        }

        #region Проблемы по имени

        /// <summary>
        /// Перечень проблем
        /// </summary>
        [XmlIgnore]
        public virtual List<CDGDamageInfo> PossibleDamages
        {
            get
            {
                // Each entry maps one bit of the status register to a damage type, and
                // GetDamageDescription tests it with a mask. For example, register 8196 (8192 + 4)
                // matches SensorNotAnswer and FirstAlarm. Bits 2048 and 4096 have no entry, so
                // they are never reported. The list is rebuilt on every read.
                return new List<CDGDamageInfo>()
                {
                    new CDGDamageInfo(CDGElemType.Detector, 1, CDGDamageType.DamageDetectorBase,""),
                    new CDGDamageInfo(CDGElemType.Detector, 2, CDGDamageType.DamageInternalDetectorBaseMemory, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 4, CDGDamageType.SensorNotAnswer, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 8, CDGDamageType.SensorExpires, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 16, CDGDamageType.SensorExpired, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 32, CDGDamageType.SensorDamage, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 64, CDGDamageType.DetectorNotAnswer, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 128, CDGDamageType.DamageInternalSensorMemory, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 256, CDGDamageType.IncorrectSensorType, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 512, CDGDamageType.Heating, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 1024, CDGDamageType.SwitchingOnShortCircuitIsolator, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 8192, CDGDamageType.FirstAlarm,""),
                    new CDGDamageInfo(CDGElemType.Detector, 16384, CDGDamageType.SecondAlarm, ""),
                    new CDGDamageInfo(CDGElemType.Detector, 32768, CDGDamageType.ThirdAlarm, "" )
                };
            }
        }
        #endregion
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Adds alarm and damage to the base states. These are the two states the trouble
                // handler and SetElementLogAndState switch on and off.
                List<State> res = new List<State>();
                res.AddRange(base.PossibleStates);
                res.Add(State.alarm);
                res.Add(State.damage);
                return res;
            }
        }

        /// <summary>
        /// локальный список из описаний возможных проблем
        /// </summary>
        [XmlIgnore]
        private CDGStatusCache CDGStatusCache
        {
            get
            {
                // Created and subscribed in one step, so exactly one handler is attached per cache
                // instance, including the one rebuilt after deserialization.
                if (cdgStatusCache == null)
                {
                    cdgStatusCache = new CDGStatusCache();
                    cdgStatusCache.TroubleChanged += new TroubleChangedEventHandler(TroubleCache_TroubleChanged);
                }
                return cdgStatusCache;
            }
        }

        public virtual CDGElemType ElemType
        {
            get
            {
                // Subclasses may override this. The base detector always reports Detector.
                return CDGElemType.Detector;
            }
        }

        /// <summary>
        /// Обработка изменения состояния повреждений датчика
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TroubleCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            // Translated descriptions of the alarm troubles the status cache currently holds.
            // e.value is compared against these strings to decide whether the event is an alarm or
            // a damage.
            var alarmList = this.CDGStatusCache.GetAlarms().Select(x => Translation.dictionary.Instance[EnumHelper.Description(x)]).ToList();
            switch (e.action)
            {
                case TroubleAction.add:
                    // troubleCahe remembers which descriptions were already recorded, so a
                    // repeated add for the same trouble writes no second log line.
                    if (!troubleCahe.IsActiveTrouble(e.value)) // если запись уже была в кэше, то не повторяем запись в лог
                    {
                        if (alarmList.Any(x => x == e.value)) //Если это тревога добавляем в лог тревогу
                        {
                            // The level defaults to the first alarm. Second and third are chosen
                            // by comparing e.value with the translated descriptions of SecondAlarm
                            // and ThirdAlarm.
                            LogType logType = LogType.AlarmOnDetector;
                            if (e.value == Translation.dictionary.Instance[EnumHelper.Description(CDGDamageType.SecondAlarm)])
                                logType = LogType.SecondAlarmOnDetector;
                            else if (e.value == Translation.dictionary.Instance[EnumHelper.Description(CDGDamageType.ThirdAlarm)])
                                logType = LogType.ThirdAlarmOnDetector;

                            Alarm resAlarm = new Alarm(logType, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now, null);
                            if (resAlarm != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(resAlarm);
                            }

                            // The alarm state is set only when it is not already active, while
                            // alarmProgram is set on every new alarm.
                            if (!HasActive(State.alarm))
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarm, true);
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, true);
                        }
                        else
                        {
                            // иначе добавляем в лог ошибки датчика
                            Damage resDam = new Damage(LogType.Damage, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);
                            if (resDam != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(resDam);
                            }
                            // The damage state is raised once. Further damages are logged but do
                            // not set the state again.
                            if (!HasActive(State.damage))
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, true);

                        }
                        // Marks the description as active, so later adds for it are skipped and a
                        // later remove is logged.
                        troubleCahe.setTroubleOnServer(e.value);
                    }
                    break;
                case TroubleAction.remove:
                    // Only removals of troubles recorded as active are logged, so clearing a
                    // trouble that was never reported writes nothing.
                    if (troubleCahe.IsActive() && troubleCahe.IsActiveTrouble(e.value)) // если запись не была в кэше, то не повторяем запись в лог
                    {
                        if (alarmList.Any(x => x == e.value)) //Если это тревога добавляем в лог обрыв тревоги
                        {
                            DeviceLog resAlarm = null;
                            // The end log type matches the level: ClearAlarmOnDetector by default,
                            // and the second or third end type when e.value equals that level's
                            // translated description.
                            LogType logType = LogType.ClearAlarmOnDetector;

                            if (e.value == Translation.dictionary.Instance[EnumHelper.Description(CDGDamageType.SecondAlarm)])
                                logType = LogType.EndSecondAlarmOnDetector;
                            else if (e.value == Translation.dictionary.Instance[EnumHelper.Description(CDGDamageType.ThirdAlarm)])
                                logType = LogType.EndThirdAlarmOnDetector;

                            // The end of an alarm is logged as a DeviceLog with the end type
                            // chosen above. The alarm state itself is not cleared here;
                            // SetElementLogAndState does that when no alarm bit remains.
                            resAlarm = new DeviceLog(logType, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now, true);
                            if (resAlarm != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(resAlarm);
                            }

                        }
                        else
                        {
                            // Иначе добавляем в лог восстановление датчика
                            DeviceLog resRep = null;
                            resRep = new DeviceLog(LogType.RepairedDamage, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now, true);
                            if (resRep != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(resRep);
                            }
                        }
                        // Unsetting lets the same trouble be logged as new if it returns. After
                        // this block, the damage state is cleared once no active non-alarm trouble
                        // remains, and that check runs on every remove event, even ignored ones.
                        troubleCahe.unsetTroubleOnServer(e.value);
                    }
                    // Если нет активных повреждений, снимаем тревогу
                    if (!HasActiveDamage(alarmList) && HasActive(State.damage))
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, false);
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Есть ли в кэше активные повреждения, не являющиеся тревогами
        /// </summary>
        private bool HasActiveDamage(List<string> alarmList)
        {
            // With nothing active in the cache, there is no damage to look for.
            if (!troubleCahe.IsActive())
                return false;
            // Walks every CDGDamageType except the three alarm levels and translates each
            // description. It returns true if one is active in troubleCahe and not in the current
            // alarm list. For example, only SensorExpired active gives true, and only FirstAlarm
            // active gives false.
            return Enum.GetValues(typeof(CDGDamageType)).Cast<CDGDamageType>()
                .Where(x => x != CDGDamageType.FirstAlarm && x != CDGDamageType.SecondAlarm && x != CDGDamageType.ThirdAlarm)
                .Select(x => Translation.dictionary.Instance[EnumHelper.Description(x)])
                .Any(x => !alarmList.Contains(x) && troubleCahe.IsActiveTrouble(x));
        }
        /// <summary>
        /// Обновение информации о датчиках в списке отказов
        /// </summary>
        /// <param name="ts"></param>
        public void UpdateStatusInfo(CDGTroubleStatus ts)
        {
            // Passes one decoded status to the status cache. Any add or remove it raises comes
            // back through TroubleCache_TroubleChanged, via the subscription made in the
            // CDGStatusCache property.
            this.CDGStatusCache.Update(ts);
        }

        /// <summary>
        /// Метод для записи в лог об событиях датчика
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SetElementLogAndState(ushort data)
        {
            bool result = false;
            try
            {
                if (data >= 0)
                {
                    // задаём флагу соедниения определённое значение
                    if (!IsConnected)
                        SetConnectedState(true);
                    // формируем состояние датчика
                    CDGDetectorState state = new CDGDetectorState(data);
                    if (state.CanConnect)
                    {
                        // Keeps the raw register value; lastActualAlarm takes the same value once
                        // the alarm state has been handled.
                        this.actualAlarm = data;
                        // если состояние тревожное, устанавливается состояние лога датчика
                        if (state.IsAlarm)
                        {
                            // Any of bits 8192, 16384 or 32768 sets the alarm state once. With
                            // none of them set, an active alarm state is cleared: 16384 sets it,
                            // while 4 clears it.
                            if (!HasActive(State.alarm))
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarm, true);
                            }
                        }
                        else
                        {
                            // иначе, если было тревожное состояние, устанавливается нетревожное
                            if (HasActive(State.alarm))
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarm, false);
                        }
                        lastActualAlarm = this.actualAlarm;
                        // Сверяем значение регистра со списоком возожных проблем
                        List<CDGTroubleStatus> troubles = CDGTools.GetDamageDescription(this, data);
                        foreach (CDGTroubleStatus ts in troubles)
                            UpdateStatusInfo(ts);
                    }
                }
                // Returns true after normal processing. Any exception is written to the error file
                // with the element name, and false is returned instead.
                result = true;
            }
            catch (Exception e)
            {
                result = false;
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("CDG SetElementLogAndState " + Name, e);
            }
            return result;
        }
    }
}
