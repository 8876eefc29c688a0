using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.CDG;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс описывающий внутренние выходы для контроллера CDG-90.
    /// </summary>
    [System.Serializable]
    public class CDGOutput : Output, ICDGElement, ICDGPossibleDamage, ICDGOutput<CDGConfigOutput>
    {
        /// <summary>
        /// Короткое описание (Отображаемое имя) события
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // The number is added to a base name that already contains it, as with inputs.
                return base.DisplayName + " " + this.Nb;
            }
        }

        /// <summary>
        /// Режим работы ПК
        /// </summary>
        public PKMode_Typedef Mode { get; set; }

        /// <summary>
        /// Назначение ПК
        /// </summary>
        public PK_LK_Usage_Typedef LKUsage { get; set; }

        /// <summary>
        /// Время до включения
        /// </summary>
        public int TimeToOn { get; set; }

        /// <summary>
        /// Время до выключения
        /// </summary>
        public int TimeToOff { get; set; }

        /// <summary>
        /// Время включения
        /// </summary>
        public int TimeOn { get; set; }

        /// <summary>
        /// Время выключения
        /// </summary>
        public int TimeOff { get; set; }

        /// <summary>
        /// Внутренний регистр адрес для ModBus
        /// </summary>
        public int RegisterAddress { get; set; }

        /// <summary>
        /// Число импульсов
        /// </summary>
        public int Pulses { get; set; }

        /// <summary>
        /// Конструирует объекта класса по умолчанию.
        /// </summary>
        public CDGOutput()
            : base()
        {
        }

        public override bool SetConnectedState(bool value)
        {
            // Outputs hold no trouble cache, so nothing has to be cleared on disconnect.
            return base.SetConnectedState(value);
        }

        /// <summary>
        /// Конструирует объект класса с именем, номером и родительским идентификатором.
        /// </summary>
        /// <param name="name">Имя выхода.</param>
        /// <param name="nb">Номер выхода.</param>
        /// <param name="parent">Идентификатор родительского объекта.</param>
        public CDGOutput(string name, int nb, long parent)
            : base(name + " " + nb, nb, parent)
        {

        }

        /// <summary>
        /// Сравнение конфигурация
        /// </summary>
        /// <param name="objectToCompare">объект для сравнения</param>
        /// <returns>Статус сравнения</returns>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            CDGOutput h = objectToCompare as CDGOutput;
            if (h != null)
                return (h.RegisterAddress == RegisterAddress) && (h.Nb == Nb);
            return base.IsTheSame(objectToCompare);
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            CDGOutput a = anotherAppObject as CDGOutput;
            if (a != null)
            {
                // Base properties are copied first; the timing and mode fields follow only when
                // the source is a CDGOutput.
                RegisterAddress = a.RegisterAddress;                

                Nb = a.Nb;
                Pulses = a.Pulses;
                Mode = a.Mode;
                LKUsage = a.LKUsage;
                TimeOff = a.TimeOff;
                TimeOn = a.TimeOn;
                TimeToOff = a.TimeToOff;
                TimeToOn = a.TimeToOn;
            }
        }

        /// <summary>
        /// Устанавливает свойства объекта из конфигурации контроллера
        /// </summary>
        /// <param name="conf">Конфигурация контроллера</param>
        public virtual void SetConfig(CDGConfigOutput conf)
        {
            this.RegisterAddress = conf.ModbusRegisterAddress;
            this.Nb = conf.Nb;

            this.Pulses = conf.Pulses;
            this.Mode = conf.Mode;
            this.LKUsage = conf.LKUsage;
            this.TimeToOff = conf.TimeToOff;
            this.TimeToOn = conf.TimeToOn;
            this.TimeOff = conf.TimeOff;
            this.TimeOn = conf.TimeOn;
        }      

        /// <summary>
        /// Возвращает список потенциальных двойных входа
        /// </summary>
        [XmlIgnore]
        public List<CDGDamageInfo> PossibleDamages
        {
            get
            {
                // Plain outputs report no faults, so this list is always empty.
                return new List<CDGDamageInfo>();
            }
        }

        /// <summary>
        /// Список возможных типов лога.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logs = new List<LogType>();
                logs.AddRange(base.PossibleLogTypes);
                logs.Add(LogType.On);
                logs.Add(LogType.Off);
                logs.Add(LogType.ChangeByOperator);
                return logs;
            }
        }

        /// <summary>
        /// Тип элемента контроллера CDG-90
        /// </summary>
        public CDGElemType ElemType { get { return CDGElemType.Output; } }

        /// <summary>
        /// Обновляет состояние входа CDG-90 в соответствии пришедшими данными от управляющего сервера.
        /// </summary>
        /// <param name="ts"></param>
        public void UpdateStatusInfo(CDGTroubleStatus ts)
        {
        }

        /// <summary>
        /// Устанавливает состояние элемента.
        /// </summary>
        /// <param name="data">Состояние входа CDG.</param>
        /// <returns></returns>
        public bool SetElementLogAndState(ushort data)
        {
            bool ret = false;
            try
            {
                if (!IsConnected)
                    SetConnectedState(true);

                // The state is compared first so that repeated readings write nothing; the entry
                // follows only when the kernel accepts the change.
                if (HasActive(State.on) != Tools.IntToBool(data) 
                    && Kernel.Instance.SetState(this, State.on, Tools.IntToBool(data)))
                {                    
                    // The journal entry follows the state that was just set.
                    LogType logType = Tools.IntToBool(data) ? LogType.On : LogType.Off;                    
                    Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now));
                }
                ret = true;
            }
            catch (System.Exception ex)
            {
                // Failures are written to the error file and reported as false instead of being
                // thrown.
                ret = false;
                LogsTools.AddErrorToFileWithInnerExceptions("CDG SetElementLogAndState " + Name, ex);
            }
            return ret;
        }
    }
}
