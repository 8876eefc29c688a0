namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс для сообщении состояния объекта
    /// </summary>
    public class CDGDetectorState : ICDGAlarmingElemState
    {
        /// <summary>
        /// Состояние тревоги, если происходит пожар
        /// </summary>
        public bool IsAlarm
        {
            get
            {
                if (IsFirstAlarm || IsSecondAlarm || IsThirdAlarm)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Состояние тревоги первого уровня 
        /// </summary>
        public bool IsFirstAlarm { get; private set; }
        /// <summary>
        /// Состояние тревоги второго уровня 
        /// </summary>
        public bool IsSecondAlarm { get; private set; }
        /// <summary>
        /// Состояние тревоги третьего уровня 
        /// </summary>
        public bool IsThirdAlarm { get; private set; }
        /// <summary>
        /// Состояние соединения
        /// </summary>
        public bool CanConnect { get; private set; }

        public CDGDetectorState()
        { }

        /// <summary>
        /// CanConnect is always true because an unsigned value is never negative.
        /// </summary>
        public CDGDetectorState(ushort val)
        {
            CanConnect = val >= 0;
            // Bits 13, 14 and 15 (8192, 16384, 32768) are the three alarm levels; several can be
            // set at once, for example 24576 sets the first and second.
            IsFirstAlarm = (val & 8192) == 8192;
            IsSecondAlarm = (val & 16384) == 16384;
            IsThirdAlarm = (val & 32768) == 32768;
        }
    }
}
