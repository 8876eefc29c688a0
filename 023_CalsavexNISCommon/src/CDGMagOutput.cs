using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.CDG;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс описывающий внутренний выход для контроллера CDG-90.
    /// </summary>
    [System.Serializable]
    public class CDGMagOutput : Output, ICDGElement, ICDGPossibleDamage, ICDGOutput<CDGConfigMagOutput>
    {
        /// <summary>
        /// Короткое описание (Отображаемое имя) события
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // The translated "MAG" suffix is used instead of the number, which is already in
                // the base name.
                return base.DisplayName + " " + dictionary.Instance["MAG"];
            }
        }

        /// <summary>
        /// Внутренний регистр адрес для ModBus
        /// </summary>
        public int RegisterAddress { get; set; }

        /// <summary>
        /// Число импульсов
        /// </summary>
        public int Pulses { get; set; }

        /// <summary>
        /// Задержка
        /// </summary>
        public int Delay { get; set; }

        public int Active { get; set; }

        /// <summary>
        /// Конструирует объекта класса по умолчанию.
        /// </summary>
        public CDGMagOutput()
            : base()
        {

        }

        /// <summary>
        /// Конструирует объект класса с именем, номером и родительским идентификатором.
        /// </summary>
        /// <param name="name">Имя выхода.</param>
        /// <param name="nb">Номер выхода.</param>
        /// <param name="parent">Идентификатор родительского объекта.</param>
        /// <returns>Новый экземпляр класса Calsavex.NIS.Common.CDGMagOutput</returns>
        public CDGMagOutput(string name, int nb, long parent)
            : base(name + " " + nb, nb, parent)
        {
        }

        /// <summary>
        /// Овевает строку состояний объекта System.String</summary>
        /// <returns>Строка состояний</returns>
        public override string GetStringStates()
        {
            // A license problem takes priority over the connection state, and both replace the
            // list of active states.
            if (IsLicenseExpired)
                return dictionary.Instance["noLicense"];
            if (!IsConnected)
                return dictionary.Instance["Not connected"];
            var sb = new StringBuilder();
            sb.AppendFormat("{0}, ", dictionary.Instance["Connected"]);
            // Only states whose value converts to true are listed, and the license state is never
            // shown.
            foreach (var pair in States.Where(x => Tools.IntToBool(x.Value)))
            {
                if (pair.Key != State.license)
                {
                    var s = pair.Key.ToString();
                    // The on state is shown under the SendMessage51 text, matching the journal
                    // entry this output writes.
                    if (pair.Key == State.on)
                        s = LogType.SendMessage51.ToString();
                    sb.AppendFormat("{0}, ", dictionary.Instance[s]);
                }
            }

            int length = sb.Length;
            // This drops the trailing ", " left after the last item; with no active states it
            // removes the separator after "Connected".
            if (length > 1)
                sb.Remove(length - 2, 2);
            return sb.ToString();
        }

        /// <summary>
        /// Сравнение конфигурация
        /// </summary>
        /// <param name="objectToCompare">объект для сравнения</param>
        /// <returns>Статус сравнения</returns>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            CDGMagOutput h = objectToCompare as CDGMagOutput;
            if (h != null)
                return (h.RegisterAddress == RegisterAddress) && (h.Nb == Nb);
            return base.IsTheSame(objectToCompare);
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            CDGMagOutput a = anotherAppObject as CDGMagOutput;
            if (a != null)
            {
                RegisterAddress = a.RegisterAddress;                

                Nb = a.Nb;
                Pulses = a.Pulses;
                Delay = a.Delay;
                Active = a.Active;
            }
        }

        /// <summary>
        /// Устанавливает свойства объекта из конфигурации контроллера
        /// </summary>
        /// <param name="conf">Конфигурация контроллера</param>
        public void SetConfig(CDGConfigMagOutput conf)
        {
            this.RegisterAddress = conf.ModbusRegisterAddress;
            this.Nb = conf.Nb;

            this.Pulses = conf.Pulse;
            this.Delay = conf.Delay;
            // Any configuration state other than MAG_ACTIVE is stored as 0.
            this.Active = (conf.State == CDGConfigMagOutputState.MAG_ACTIVE) ? 1 : 0;
        }


        /// <summary>
        /// Возвращает список потенциальных двойных входа
        /// </summary>
        [XmlIgnore]
        public List<CDGDamageInfo> PossibleDamages
        {
            get
            {
                // This output reports no faults, so it has no damage entries and UpdateStatusInfo
                // does nothing.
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
                logs.Add(LogType.SendMessage51);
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
                // Incoming data means the link is up, so the element is marked connected before
                // its state is applied.
                if (!IsConnected)
                    SetConnectedState(true);

                // Any nonzero value turns the state on, but an entry is journaled only for exactly
                // 1, and switching off is never journaled.
                if (HasActive(State.on) != Tools.IntToBool(data)
                    && Kernel.Instance.SetState(this, State.on, Tools.IntToBool(data)))
                {
                    if (data == 1)
                    {                        
                        LogType logType = LogType.SendMessage51;
                        Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now));
                    }
                }
                ret = true;
            }
            catch (System.Exception ex)
            {
                // Failures are written to the error file and reported as false instead of being
                // thrown to the poller.
                ret = false;
                LogsTools.AddErrorToFileWithInnerExceptions("CDG SetElementLogAndState " + Name, ex);
            }
            return ret;
        }
    }
}
