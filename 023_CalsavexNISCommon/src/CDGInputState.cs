/*
 * Reads an input's status register as a single code rather than bit flags, so at most one flag is
 * set per value. Codes 6, 7 and 8 give the first, second and third alarm, and 2 and 3 give device
 * on and off. Code 4 is a change of state, 5 is supervision, and 9 to 11 set StateX to StateZ.
 * IsAlarm combines the three alarm codes, and values such as 0 or 1 set no code flag.
 */
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс для сообщении состояния объекта
    /// </summary>
    public class CDGInputState : ICDGAlarmingElemState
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

        public bool IsFirstAlarm { get; private set; }
        public bool IsSecondAlarm { get; private set; }
        public bool IsThirdAlarm { get; private set; }
        public bool CanConnect { get; private set; }
        public bool DeviceOn { get; private set; }
        public bool DeviceOff { get; private set; }
        public bool ChangeState { get; private set; }
        public bool Supervision { get; private set; }
        public bool StateX { get; private set; }
        public bool StateY { get; private set; }
        public bool StateZ { get; private set; }

        public CDGInputState(ushort val)
        {
            CanConnect = val >= 0;
            IsFirstAlarm = val == 6;
            IsSecondAlarm = val == 7;
            IsThirdAlarm = val == 8;
            DeviceOn = val == 2;
            DeviceOff = val == 3;
            ChangeState = val == 4;
            Supervision = val == 5;
            StateX = val== 9;
            StateY = val == 10;
            StateZ = val== 11;
        }
    }
}
