/*
 * Maps one CDG-90 controller input onto the application's state, log and trouble model.
 * SetElementLogAndState takes the raw register word for the input. It decodes the word into
 * supervision, device-on, change and alarm flags, and raises states and log entries only on
 * transitions. It then passes the word's trouble statuses to a lazily created status cache. When
 * that cache raises TroubleChanged, the handler sorts the trouble into damage, alarm or other,
 * writes matching log entries and mirrors it to the server-side trouble cache. Dropping the
 * connection clears both caches.
 */
using Logs.Enum;
using Calsavex.NIS.Common.CDG;
using Calsavex.NIS.Common.DeviceTrouble;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс описывающий внутренние входы для контроллера CDG-90.
    /// </summary>
    [System.Serializable]
    public class CDGInput : Input, ICDGElement, ICDGPossibleDamage, IDeviceTrouble
    {
        /// <summary>
        /// Заданное значение кеша неисправностей
        /// </summary>
        [System.NonSerialized]
        private CDGStatusCache cdgStatusCache;

        /// <summary>
        /// Заданное значение кеша неисправностей
        /// </summary>
        private BaseTroubleCache _troubleCahe;

        /// <summary>
        /// Короткое описание (Отображаемое имя) события
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Appends the input number to the base display name, so a base name of "Вход" with
                // Nb 3 shows as "Вход 3"; because SetConfig and CopyPropertiesFromAnother reassign
                // Nb, the displayed number follows them.
                return base.DisplayName + " " + this.Nb;
            }
        }

        /// <summary>
        /// Внутренний регистр адрес для ModBus
        /// </summary>
        public int RegisterAddress { get; set; }

        /// <summary>
        /// Тип элемента контроллера CDG-90
        /// </summary>
        public CDGElemType ElemType { get { return CDGElemType.Input; } }

        /// <summary>
        /// Режим работы входа
        /// </summary>
        public LKMode_TypeDef Mode { get; set; }

        /// <summary>
        /// Задержка на включение
        /// </summary>
        public int OnDelay { get; set; }

        /// <summary>
        /// Задержка на выключение
        /// </summary>
        public int OffDelay { get; set; }

        /// <summary>
        /// Log нумбер для контроля 
        /// </summary>
        public int ControlPKLogNr { get; set; }

        /// <summary>
        /// Очищает список состояний CDG
        /// </summary>
        private void SetEmptyControlStates()
        {
            // The Add loop below needs ControlStates to exist; the named constructor creates it
            // before calling here.
            if (ControlStates != null)
                ControlStates.Clear();

            // Fills exactly five LK_OFF entries, one for each of the five control inputs this list
            // describes.
            for (int i = 0; i < 5; i++)
                ControlStates.Add(LKState_TypeDef.LK_OFF);
        }

        /// <summary>
        /// Конструирует объекта класса по умолчанию.
        /// </summary>
        public CDGInput() : base()
        {

        }

        /// <summary>
        /// Конструирует объект класса с именем, номером и родительским идентификатором.
        /// </summary>
        /// <param name="name">Имя входа.</param>
        /// <param name="nb">Номер входа.</param>
        /// <param name="parent">Идентификатор родительского объекта.</param>
        public CDGInput(string name, int nb, long parent)
            : base(name + " " + nb, nb, parent)
        {
            // The default constructor leaves ControlStates alone, so only objects built through
            // this constructor are guaranteed a list here.
            if (ControlStates == null)
                ControlStates = new List<LKState_TypeDef>();

            // A list with fewer than five entries is cleared and rebuilt, not extended; a list
            // with three entries ends up as five LK_OFF values.
            if (ControlStates.Count < 5)
                SetEmptyControlStates();
        }

        /// <summary>
        /// Устанавливает свойства объекта из конфигурации контроллера
        /// </summary>
        /// <param name="conf">Конфигурация контроллера</param>
        public void SetConfig(CDGConfigInput conf)
        {
            // Copies the controller's configuration over this object's fields, including Nb, which
            // also changes DisplayName.
            this.RegisterAddress = conf.ModbusRegisterAddress;
            this.Nb = conf.Nb;

            this.Mode = conf.Mode;
            this.OnDelay = conf.OnDelay;
            this.OffDelay = conf.OffDelay;
            this.ControlPKLogNr = conf.ControlPKLogNr;
            // Assigns the configuration's list reference, so this input and conf share one
            // ControlStates list afterwards.
            this.ControlStates = conf.ControlStates;
        }

        /// <summary>
        /// Состояние 5&apos;и входов для управления
        /// </summary>
        public List<LKState_TypeDef> ControlStates { get; set; }

        /// <summary>
        /// Возвращает список потенциальных двойных входа
        /// </summary>
        [XmlIgnore]
        public List<CDGDamageInfo> PossibleDamages
        {
            get
            {
                // Builds a new list on every read, with entries indexed 0 to 11 in order. The
                // short-circuit and break entries have empty descriptions. The others take
                // translated text, looked up by enum description or, for the three alarms, by
                // literal keys.
                return new List<CDGDamageInfo>()
                {
                    new CDGDamageInfo(CDGElemType.Input, 0, CDGDamageType.ShortCircuit, ""),
                    new CDGDamageInfo(CDGElemType.Input, 1, CDGDamageType.Break, ""),
                    new CDGDamageInfo(CDGElemType.Input, 2, CDGDamageType.DeviceOn, dictionary.Instance[EnumHelper.Description(CDGDamageType.DeviceOn)]),
                    new CDGDamageInfo(CDGElemType.Input, 3, CDGDamageType.DeviceOff, dictionary.Instance[EnumHelper.Description(CDGDamageType.DeviceOff)]),
                    new CDGDamageInfo(CDGElemType.Input, 4, CDGDamageType.DeviceStateChange, dictionary.Instance[EnumHelper.Description(CDGDamageType.DeviceStateChange)]),
                    new CDGDamageInfo(CDGElemType.Input, 5, CDGDamageType.Supervision, dictionary.Instance[EnumHelper.Description(CDGDamageType.Supervision)]),
                    new CDGDamageInfo(CDGElemType.Input, 6, CDGDamageType.FirstAlarm, dictionary.Instance["First Alarm"]),
                    new CDGDamageInfo(CDGElemType.Input, 7, CDGDamageType.SecondAlarm, dictionary.Instance["Second Alarm"]),
                    new CDGDamageInfo(CDGElemType.Input, 8, CDGDamageType.ThirdAlarm, dictionary.Instance["Third Alarm"]),
                    new CDGDamageInfo(CDGElemType.Input, 9, CDGDamageType.StateX, string.Format(dictionary.Instance[EnumHelper.Description(CDGDamageType.StateX)])),
                    new CDGDamageInfo(CDGElemType.Input, 10, CDGDamageType.StateY, string.Format(dictionary.Instance[EnumHelper.Description(CDGDamageType.StateY)])),
                    new CDGDamageInfo(CDGElemType.Input, 11, CDGDamageType.StateZ, string.Format(dictionary.Instance[EnumHelper.Description(CDGDamageType.StateZ)]))
                };
            }
        }

        /// <summary>
        /// Обновляет состояние входа CDG-90 в соответствии пришедшими данными от управляющего сервера.
        /// </summary>
        /// <param name="ts"></param>
        public void UpdateStatusInfo(CDGTroubleStatus ts)
        {
            // Reads through the lazy CDGStatusCache property, so the first update creates the
            // cache and subscribes TroubleCache_TroubleChanged to it. Any TroubleChanged the cache
            // raises is handled there.
            this.CDGStatusCache.Update(ts);
        }

        /// <summary>
        /// Список возможных типов лога.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Returns a new list each time: the base log types first, then the damage,
                // trouble, alarm, supervision, device and operator types this input can write.
                List<LogType> logs = new List<LogType>();
                logs.AddRange(base.PossibleLogTypes);
                logs.Add(LogType.Damage);
                logs.Add(LogType.DoubleDamageClear);
                logs.Add(LogType.InputDeviceTroubleAppear);
                logs.Add(LogType.InpupDeviceTroubleDisappear);

                logs.Add(LogType.Alarm);
                logs.Add(LogType.AlarmClear);
                logs.Add(LogType.SecondAlarm);
                logs.Add(LogType.SecondAlarmClear);
                logs.Add(LogType.ThirdAlarm);
                logs.Add(LogType.ThirdAlarmClear);

                logs.Add(LogType.SupervisionOn);
                logs.Add(LogType.DeviceOn);
                logs.Add(LogType.DeviceOff);
                logs.Add(LogType.SupervisionOff);

                logs.Add(LogType.ChangeByOperator);
                logs.Add(LogType.SABDAlarm);
                return logs;
            }
        }

        /// <summary>
        /// При установки не состояния соединения сбрасывает проблемы.
        /// </summary>
        /// <param name="value">Значение состояния соединения</param>
        /// <returns></returns>
        public override bool SetConnectedState(bool value)
        {
            // On disconnect, the server-side troubles and the local status cache are cleared
            // before the base records the new state. Reading troubleCahe here creates it if it
            // does not exist yet.
            if (!value)
            {
                troubleCahe.clearOnServer();
                CDGStatusCache.clear();
            }
            return base.SetConnectedState(value);
        }

        /// <summary>
        /// Список возможных состояний.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Extends the base states with the ones SetElementLogAndState and the trouble
                // handler set on this input.
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                states.Add(State.damage);
                states.Add(State.deviceChangeState);
                states.Add(State.on);
                states.Add(State.deviceOn);
                states.Add(State.alarm);
                return states;
            }
        }

        /// <summary>
        /// Устанавливает состояние элемента.
        /// </summary>
        /// <param name="data">Состояние входа CDG.</param>
        /// <returns></returns>
        public bool SetElementLogAndState(ushort data)
        {
            // Stays false unless every step below completes without throwing.
            bool ret = false;
            try
            {
                // Receiving register data means the controller answered, so the input is marked
                // connected before any state is compared.
                if (!IsConnected)
                    SetConnectedState(true);

                // CDGInputState splits the single register word into the flags compared below.
                CDGInputState ds = new CDGInputState(data);
                // Acts only on a change. The log entry is written only when
                // Kernel.Instance.SetState reports that it applied the state, so repeated
                // identical frames add no entries.
                if (HasActive(State.on) != ds.Supervision)
                {
                    if (Kernel.Instance.SetState(this, State.on, ds.Supervision))
                    {
                        // создадим запись об изменении состояния входа

                        LogType logType = ds.Supervision ? LogType.SupervisionOn : LogType.SupervisionOff;
                        Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now));
                    }
                }

                // The change-state flag is tracked as a state only; no log entry is written for
                // it.
                if (HasActive(State.deviceChangeState) != ds.ChangeState)
                    Kernel.Instance.SetState(this, State.deviceChangeState, ds.ChangeState);

                // Same pattern as supervision: the state is set on a change, and On or Off is
                // logged only if SetState succeeded.
                if (HasActive(State.deviceOn) != ds.DeviceOn)
                {
                    if (Kernel.Instance.SetState(this, State.deviceOn, ds.DeviceOn))
                    {
                        LogType logType = ds.DeviceOn ? LogType.DeviceOn : LogType.DeviceOff;
                        Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now));
                    }
                }

                // Entering alarm also sets alarmProgram; leaving alarm clears only State.alarm
                // here.
                if (HasActive(State.alarm) != ds.IsAlarm)
                {
                    if (Kernel.Instance.SetState(this, State.alarm, ds.IsAlarm))
                    {
                        // Если вход перешел в состояние ТРЕВОГА - устанавливаем состояние ProgramAlarm
                        if(ds.IsAlarm)
                            Kernel.Instance.SetState(this, State.alarmProgram, ds.IsAlarm);
                                                
                        // создадим запись об изменении состояния входа

                        LogType logType = ds.IsAlarm ? LogType.Alarm : LogType.AlarmClear;
                        // A raised alarm is logged as an Alarm object, while clearing uses an
                        // ordinary DeviceLog.
                        if (logType == LogType.Alarm)
                            Kernel.Instance.AddLog(new Alarm(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now));
                        else
                            Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now));
                    }
                }
                
                // Each trouble status derived from the same word goes to the status cache, and
                // changes come back through TroubleCache_TroubleChanged.
                foreach (var item in CDGTools.GetDamageDescription(this, data))
                {
                    UpdateStatusInfo(item);
                }

                // Reached only after every state and trouble update above has finished.
                ret = true;              
            }
            catch (System.Exception ex)
            {
                // Any exception is written to the error file under this input's name and reported
                // as false; state changes made before the failure stay in place.
                ret = false;
                LogsTools.AddErrorToFileWithInnerExceptions("CDG SetElementLogAndState " + Name, ex);
            }
            return ret;
        }


        /// <summary>
        /// The base properties are copied first; the CDG fields follow only when the source is also
        /// a CDGInput.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var a = anotherAppObject as CDGInput;
            if (a != null)
            {
                RegisterAddress = a.RegisterAddress;               

                Nb = a.Nb;
                Mode = a.Mode;
                OnDelay = a.OnDelay;
                OffDelay = a.OffDelay;
                // Shares the source's ControlStates list instead of copying its items.
                ControlStates = a.ControlStates;
                ControlPKLogNr = a.ControlPKLogNr;                            
            }
        }

        /// <summary>
        /// Two CDGInputs count as the same when register address and number match, whatever their
        /// other settings; other types fall back to the base comparison.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            CDGInput i = objectToCompare as CDGInput;
            if (i != null)
                return (i.RegisterAddress == RegisterAddress) && (i.Nb == Nb);
            return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// The backing field is NonSerialized, so after deserialization it is null. The first read
        /// then recreates the cache and reattaches the TroubleChanged handler, and the handler is
        /// subscribed once per cache instance.
        /// </summary>
        [XmlIgnore]
        private CDGStatusCache CDGStatusCache
        {
            get
            {
                if (cdgStatusCache == null)
                {
                    cdgStatusCache = new CDGStatusCache();
                    cdgStatusCache.TroubleChanged += TroubleCache_TroubleChanged;
                }
                return cdgStatusCache;
            }
        }

        /// <summary>
        /// Свойство которое возвращает кеш неисправностей для оупереденного элемента
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public BaseTroubleCache troubleCahe
        {
            // Created on first use by CDGTools.GenerateTroubleCache for this element, then reused.
            get
            {
                if (_troubleCahe == null)
                {
                    _troubleCahe = CDGTools.GenerateTroubleCache(this);
                }

                return _troubleCahe;
            }
        }

        /// <summary>
        /// Событие срабатывает при изменении неисправности,возникает для передачи в интерфейс.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TroubleCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            // The three lists hold translated names of the status cache's damages, alarms and
            // other states, rebuilt on every event. e.value is matched against these translated
            // strings, so a value can fall into more than one list, and each match is handled on
            // its own.
            List<string> Damages = CDGStatusCache.GetInputDamages().Select(x => dictionary.Instance[EnumHelper.Description(x)]).ToList(); ;
            List<string> Alarms = CDGStatusCache.GetAlarms().Select(x => dictionary.Instance[EnumHelper.Description(x)]).ToList(); ;
            List<string> Others = CDGStatusCache.GetInputOtherStates().Select(x => dictionary.Instance[EnumHelper.Description(x)]).ToList(); ;
            // Only add and remove are handled; any other action does nothing.
            switch (e.action)
            {
                case TroubleAction.add:
                    //выдаем ошибку о новой проблеме.
                    if (troubleCahe.IsActiveTrouble(e.value))
                    {
                        // A trouble already active in the trouble cache is skipped entirely, so no
                        // duplicate log and no second server call is made for it.
                        break;
                    }
                    // Other states are logged as a device trouble appearing, with no state change.
                    if (Others.Any(x => x == e.value))
                    {
                        DeviceLog log = new DeviceLog(LogType.InputDeviceTroubleAppear, this, Name, dictionary.Instance[e.value], System.DateTime.Now);
                        Kernel.Instance.AddLog(log);
                    }
                    // A damage is logged every time it is added, but State.damage is set only if
                    // it is not active yet.
                    if (Damages.Any(x => x == e.value))
                    {
                        Damage log = new Damage(LogType.Damage, this, Name, dictionary.Instance[e.value], System.DateTime.Now);
                        if (log != null)
                        {
                            Kernel.Instance.AddLog(log);
                        }

                        if (!HasActive(State.damage))
                        {
                            // Выставить состояние и все остальное 
                            Kernel.Instance.SetState(this, State.damage, true);
                        }
                    }
                    // Alarm level is chosen by matching the translated SecondAlarm or ThirdAlarm
                    // description; any other alarm value is logged as the first alarm.
                    if (Alarms.Any(x => x == e.value))
                    {
                        LogType type = LogType.Alarm;
                        if (e.value == dictionary.Instance[EnumHelper.Description(CDGDamageType.SecondAlarm)])
                        {
                            type = LogType.SecondAlarm;
                        }
                        else if (e.value == dictionary.Instance[EnumHelper.Description(CDGDamageType.ThirdAlarm)])
                        {
                            type = LogType.ThirdAlarm;
                        }

                        Alarm log = new Alarm(type, this, Name, dictionary.Instance[e.value], System.DateTime.Now);
                        if (log != null)
                        {
                            Kernel.Instance.AddLog(log);
                        }
                        // Выставить состояние и все остальное
                        if (!HasActive(State.alarm))
                        {
                            Kernel.Instance.SetState(this, State.alarm, true);
                        }
                        // alarmProgram is set on every added alarm, even when State.alarm was
                        // already active.
                        Kernel.Instance.SetState(this, State.alarmProgram, true);
                    }
                    // если проблемы есть устанавливаем в сервере
                    troubleCahe.setTroubleOnServer(e.value);

                    break;
                // Logs and the server-side removal happen only for a trouble the trouble cache
                // still holds, so removing an unknown value writes nothing.
                case TroubleAction.remove:
                    if (troubleCahe.IsActive() && troubleCahe.IsActiveTrouble(e.value))
                    {
                        // Mirrors the add branch: other states log the trouble disappearing.
                        if (Others.Any(x => x == e.value))
                        {
                            DeviceLog log = new DeviceLog(LogType.InpupDeviceTroubleDisappear, this, Name, dictionary.Instance[e.value], System.DateTime.Now);
                            Kernel.Instance.AddLog(log);
                        }
                        // A cleared damage is logged as DoubleDamageClear and leaves State.damage
                        // for the check after this block.
                        if (Damages.Any(x => x == e.value))
                        {
                            DeviceLog log = null;

                            log = new DeviceLog(LogType.DoubleDamageClear, this, Name, dictionary.Instance[e.value], System.DateTime.Now);
                            if (log != null)
                            {
                                Kernel.Instance.AddLog(log);
                            }
                        }
                        // Alarm clears pick the matching clear log type. State.alarm itself
                        // follows the decoded register in SetElementLogAndState, not this handler.
                        if (Alarms.Any(x => x == e.value))
                        {
                            DeviceLog log = null;
                            LogType type = LogType.AlarmClear;
                            if (e.value == dictionary.Instance[EnumHelper.Description(CDGDamageType.SecondAlarm)])
                            {
                                type = LogType.SecondAlarmClear;
                            }
                            else if (e.value == dictionary.Instance[EnumHelper.Description(CDGDamageType.ThirdAlarm)])
                            {
                                type = LogType.ThirdAlarmClear;
                            }

                            log = new DeviceLog(type, this, Name, dictionary.Instance[e.value], System.DateTime.Now);

                            if (log != null)
                            {
                                Kernel.Instance.AddLog(log);
                            }
                        }

                        // снимаем проблему на сервере
                        troubleCahe.unsetTroubleOnServer(e.value);
                    }
                    // Runs even when nothing was removed above. State.damage is cleared only once
                    // no trouble at all remains active, so clearing one of several damages keeps
                    // the element damaged.
                    if (!troubleCahe.IsActive())
                    {
                        if (HasActive(State.damage))
                            Kernel.Instance.SetState(this, State.damage, false);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
