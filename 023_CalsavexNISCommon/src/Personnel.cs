using System;
using System.Linq;
using Utilities;
using Utilities.ExtensionMethods;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    #region Personnel
    /// <summary>
    /// Класс работника.
    /// </summary>
    [Serializable]
    public class Personnel : Person, IComparable
    {
        /// <summary>
        /// Lower-case numeric card number and device id, separate from the string CardNumber below;
        /// CompareTo checks cardNumber and ignores CardNumber.
        /// </summary>
        public long cardNumber { get; set; }
        public long deviceId { get; set; }
        /// <summary>
        /// номер карты
        /// </summary>
        public string CardNumber { get ; set; }
        public Personnel() { }
        /// <summary>
        /// Номер
        /// </summary>
        public Int32 number { get; set; }
        /// <summary>
        /// Пользовательские разделы
        /// </summary>
        public byte[] UserPartitions { get; set; }
        /// <summary>
        /// Тип записи
        /// </summary>
        public byte typePerson { get; set; }
        /// <summary>
        /// Время
        /// </summary>
        public byte time { get; set; }
        /// <summary>
        /// Время временной карты
        /// </summary>
        public byte temptime { get; set; }

        /// <summary>
        /// Выполняемые операции
        /// </summary>
        public byte[] UserRights { get; set; }
        /// <summary>
        /// Операция "Постановка на охрану" разрешена
        /// </summary>
        public bool armingRights
        {
            // Rights byte 0 holds eight flags, bit 0 to bit 7: arming, disarming, clearing alarms
            // in own partitions, in own object, in the whole system, deferred arming, code
            // changing, user editing. A null or empty array reads as false.
            get { return UserRights == null || UserRights.Count() <= 0 || !UserRights[0].IsBitSet(0) ? false : true; }
            set
            {
                // With a null or empty UserRights the setter does nothing, so a value assigned
                // before the array exists is lost without an error. The array is changed in place,
                // so anyone else holding the same array sees the change.
                if (UserRights != null)
                    if (UserRights.Count() > 0)
                    {
                        if (value)
                            UserRights[0] = UserRights[0].setBitOnPosition(0);//устанавливаем первый бит в 1
                        else
                            UserRights[0] = UserRights[0].unSetBitOnPosition(0);//устанавливаем первый бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Снятие с охраны" разрешена
        /// </summary>
        public bool disarmingRights
        {
            get { return UserRights == null || UserRights.Count() <= 0 || !UserRights[0].IsBitSet(1) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 0)
                    {
                        if (value)
                            UserRights[0] = UserRights[0].setBitOnPosition(1);//устанавливаем второй бит в 1
                        else
                            UserRights[0] = UserRights[0].unSetBitOnPosition(1);//устанавливаем второй бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Сброс тревоги только в своих разделах" разрешена
        /// </summary>
        public bool alarmClearingInOwnPartitionsRights
        {
            get { return UserRights == null || UserRights.Count() <= 0 || !UserRights[0].IsBitSet(2) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 0)
                    {
                        if (value)
                            UserRights[0] = UserRights[0].setBitOnPosition(2);//устанавливаем третий бит в 1
                        else
                            UserRights[0] = UserRights[0].unSetBitOnPosition(2);//устанавливаем третий бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Сброс тревоги только в своем объекте" разрешена
        /// </summary>
        public bool alarmClearingInOwnObjectRights
        {
            get { return UserRights == null || UserRights.Count() <= 0 || !UserRights[0].IsBitSet(3) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 0)
                    {
                        if (value)
                            UserRights[0] = UserRights[0].setBitOnPosition(3);//устанавливаем четвертый бит в 1
                        else
                            UserRights[0] = UserRights[0].unSetBitOnPosition(3);//устанавливаем четвертый бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Сброс тревоги во всей системе" разрешена
        /// </summary>
        public bool alarmClearingInWholeSystemRights
        {
            get { return UserRights == null || UserRights.Count() <= 0 || !UserRights[0].IsBitSet(4) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 0)
                    {
                        if (value)
                            UserRights[0] = UserRights[0].setBitOnPosition(4);//устанавливаем пятый бит в 1
                        else
                            UserRights[0] = UserRights[0].unSetBitOnPosition(4);//устанавливаем пятый бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Отложенное снятие с охраны" разрешена
        /// </summary>
        public bool armDeferringRights
        {
            get { return UserRights == null || UserRights.Count() <= 0 || !UserRights[0].IsBitSet(5) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 0)
                    {
                        if (value)
                            UserRights[0] = UserRights[0].setBitOnPosition(5);//устанавливаем 6-й бит в 1
                        else
                            UserRights[0] = UserRights[0].unSetBitOnPosition(5);//устанавливаем 6-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Смена кодов" разрешена
        /// </summary>
        public bool codeChangingRights
        {
            get { return UserRights == null || UserRights.Count() <= 0 || !UserRights[0].IsBitSet(6) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 0)
                    {
                        if (value)
                            UserRights[0] = UserRights[0].setBitOnPosition(6);//устанавливаем 7-й бит в 1
                        else
                            UserRights[0] = UserRights[0].unSetBitOnPosition(6);//устанавливаем 7-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Редактирование пользователей" разрешена
        /// </summary>
        public bool usersEditingRights
        {
            get { return UserRights == null || UserRights.Count() <= 0 || !UserRights[0].IsBitSet(7) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 0)
                    {
                        if (value)
                            UserRights[0] = UserRights[0].setBitOnPosition(7);//устанавливаем 8-й бит в 1
                        else
                            UserRights[0] = UserRights[0].unSetBitOnPosition(7);//устанавливаем 8-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Перевод разделов в режим блокировки" разрешена
        /// </summary>
        public bool zonesBypassingRights
        {
            // Byte 1 holds the second group of eight flags: bypassing, clock setting, viewing
            // troubles, viewing events, resetting zones, changing options, tests, downloading. It
            // needs a length of at least 2, otherwise reads give false and writes do nothing.
            get { return UserRights == null || UserRights.Count() <= 1 || !UserRights[1].IsBitSet(0) ? false : true; }
            set
            {
                // Byte 0 is never touched here. For example, with UserRights = {0x01} this setter
                // does nothing, because the array is shorter than 2.
                if (UserRights != null)
                    if (UserRights.Count() > 1)
                    {
                        if (value)
                            UserRights[1] = UserRights[1].setBitOnPosition(0);//устанавливаем 1-й бит в 1
                        else
                            UserRights[1] = UserRights[1].unSetBitOnPosition(0);//устанавливаем 1-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Установка часов" разрешена
        /// </summary>
        public bool clockSettingRights
        {
            get { return UserRights == null || UserRights.Count() <= 1 || !UserRights[1].IsBitSet(1) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 1)
                    {
                        if (value)
                            UserRights[1] = UserRights[1].setBitOnPosition(1);//устанавливаем 2-й бит в 1
                        else
                            UserRights[1] = UserRights[1].unSetBitOnPosition(1);//устанавливаем 2-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Просмотр неисправностей" разрешена
        /// </summary>
        public bool troublesViewingRights
        {
            get { return UserRights == null || UserRights.Count() <= 1 || !UserRights[1].IsBitSet(2) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 1)
                    {
                        if (value)
                            UserRights[1] = UserRights[1].setBitOnPosition(2);//устанавливаем 3-й бит в 1
                        else
                            UserRights[1] = UserRights[1].unSetBitOnPosition(2);//устанавливаем 3-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Просмотр событий" разрешена
        /// </summary>
        public bool eventsViewingRights
        {
            get { return UserRights == null || UserRights.Count() <= 1 || !UserRights[1].IsBitSet(3) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 1)
                    {
                        if (value)
                            UserRights[1] = UserRights[1].setBitOnPosition(3);//устанавливаем 4-й бит в 1
                        else
                            UserRights[1] = UserRights[1].unSetBitOnPosition(3);//устанавливаем 4-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Сброс разделов"
        /// </summary>
        public bool zonesResettingRights
        {
            get { return UserRights == null || UserRights.Count() <= 1 || !UserRights[1].IsBitSet(4) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 1)
                    {
                        if (value)
                            UserRights[1] = UserRights[1].setBitOnPosition(4);//устанавливаем 5-й бит в 1
                        else
                            UserRights[1] = UserRights[1].unSetBitOnPosition(4);//устанавливаем 5-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Изменение опций" разрешена
        /// </summary>
        public bool optionsChangingRights
        {
            get { return UserRights == null || UserRights.Count() <= 1 || !UserRights[1].IsBitSet(5) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 1)
                    {
                        if (value)
                            UserRights[1] = UserRights[1].setBitOnPosition(5);//устанавливаем 6-й бит в 1
                        else
                            UserRights[1] = UserRights[1].unSetBitOnPosition(5);//устанавливаем 6-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Выполнение тестов" разрешена
        /// </summary>
        public bool testsRights
        {
            get { return UserRights == null || UserRights.Count() <= 1 || !UserRights[1].IsBitSet(6) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 1)
                    {
                        if (value)
                            UserRights[1] = UserRights[1].setBitOnPosition(6);//устанавливаем 7-й бит в 1
                        else
                            UserRights[1] = UserRights[1].unSetBitOnPosition(6);//устанавливаем 7-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Выполнение загрузки" разрешена
        /// </summary>
        public bool downloadingRights
        {
            get { return UserRights == null || UserRights.Count() <= 1 || !UserRights[1].IsBitSet(7) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 1)
                    {
                        if (value)
                            UserRights[1] = UserRights[1].setBitOnPosition(7);//устанавливаем 8-й бит в 1
                        else
                            UserRights[1] = UserRights[1].unSetBitOnPosition(7);//устанавливаем 8-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Разрешено всегда снимать с охраны" разрешена
        /// </summary>
        public bool canAlwaysDisarmRights
        {
            // Byte 2 holds the third group: always disarm, clearing voice messages, Guard X clock
            // group, temporarily blocked partitions, first code, second code, controlling outputs,
            // clearing latched outputs. It needs a length of at least 3.
            get { return UserRights == null || UserRights.Count() <= 2 || !UserRights[2].IsBitSet(0) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 2)
                    {
                        if (value)
                            UserRights[2] = UserRights[2].setBitOnPosition(0);//устанавливаем 1-й бит в 1
                        else
                            UserRights[2] = UserRights[2].unSetBitOnPosition(0);//устанавливаем 1-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Возможность сброса голосового сообщения" разрешена
        /// </summary>
        public bool voiceMessagingClearingRights
        {
            get { return UserRights == null || UserRights.Count() <= 2 || !UserRights[2].IsBitSet(1) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 2)
                    {
                        if (value)
                            UserRights[2] = UserRights[2].setBitOnPosition(1);//устанавливаем 2-й бит в 1
                        else
                            UserRights[2] = UserRights[2].unSetBitOnPosition(1);//устанавливаем 2-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "ссылка на Guard X для пользования 1 или 2 группы часов" разрешена
        /// </summary>
        public bool guardXusingRights
        {
            get { return UserRights == null || UserRights.Count() <= 2 || !UserRights[2].IsBitSet(2) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 2)
                    {
                        if (value)
                            UserRights[2] = UserRights[2].setBitOnPosition(2);//устанавливаем 3-й бит в 1
                        else
                            UserRights[2] = UserRights[2].unSetBitOnPosition(2);//устанавливаем 3-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "доступ к временно заблокированным разделам" разрешена
        /// </summary>
        public bool accessToTemporaryBlockedPartitionsRights
        {
            get { return UserRights == null || UserRights.Count() <= 2 || !UserRights[2].IsBitSet(3) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 2)
                    {
                        if (value)
                            UserRights[2] = UserRights[2].setBitOnPosition(3);//устанавливаем 4-й бит в 1
                        else
                            UserRights[2] = UserRights[2].unSetBitOnPosition(3);//устанавливаем 4-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Проверка 1 кода" разрешена
        /// </summary>
        public bool entering1stCodeRights
        {
            get { return UserRights == null || UserRights.Count() <= 2 || !UserRights[2].IsBitSet(4) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 2)
                    {
                        if (value)
                            UserRights[2] = UserRights[2].setBitOnPosition(4);//устанавливаем 5-й бит в 1
                        else
                            UserRights[2] = UserRights[2].unSetBitOnPosition(4);//устанавливаем 5-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Вход по 2 коду" разрешена
        /// </summary>
        public bool entering2ndCodeRights
        {
            get { return UserRights == null || UserRights.Count() <= 2 || !UserRights[2].IsBitSet(5) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 2)
                    {
                        if (value)
                            UserRights[2] = UserRights[2].setBitOnPosition(5);//устанавливаем 6-й бит в 1
                        else
                            UserRights[2] = UserRights[2].unSetBitOnPosition(5);//устанавливаем 6-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Управление выходами" разрешена
        /// </summary>
        public bool outputsControlRights
        {
            get { return UserRights == null || UserRights.Count() <= 2 || !UserRights[2].IsBitSet(6) ? false : true; }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 2)
                    {
                        if (value)
                            UserRights[2] = UserRights[2].setBitOnPosition(6);//устанавливаем 7-й бит в 1
                        else
                            UserRights[2] = UserRights[2].unSetBitOnPosition(6);//устанавливаем 7-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Операция "Очистка латчированных выходов" разрешена
        /// </summary>
        public bool clearingLatchedOutputsRights
        {
            get
            {
                // Written out in long form, but it follows the same rule as the other getters:
                // false when the array is missing or too short, otherwise bit 7 of byte 2.
                if (UserRights == null || UserRights.Count() <= 2)
                    return false;
                if (UserRights[2].IsBitSet(7))
                    return true;
                return false;
            }
            set
            {
                if (UserRights != null)
                    if (UserRights.Count() > 2)
                    {
                        if (value)
                            UserRights[2] = UserRights[2].setBitOnPosition(7);//устанавливаем 8-й бит в 1
                        else
                            UserRights[2] = UserRights[2].unSetBitOnPosition(7);//устанавливаем 8-й бит в 0
                    }
            }
        }
        /// <summary>
        /// Новый пароль
        /// </summary>
        private string newPassword { get; set; }
        /// <summary>
        /// The new password sits in a private property and is reached only through these two
        /// methods. CompareTo includes it, so a pending password change makes two otherwise equal
        /// users compare as different.
        /// </summary>
        public void setNewPassword(string pass)
        {
            newPassword = pass;
        }
        public string getNewPassword()
        {
            return newPassword;
        }
        /// <summary>
        /// Блокировки пользователей
        /// </summary>
        public Byte[] UserLocks { get; set; }
        /// <summary>
        /// Изоляция разделов
        /// </summary>
        public bool zoneIsolating { get; set; }
        /// <summary>
        /// Простой пользователь
        /// </summary>
        public bool simpleUser { get; set; }
        /// <summary>
        /// Главный пользователь
        /// </summary>
        public bool masterUser { get; set; }

        /// <summary>
        /// Used only as an equality test: it returns 0 when equal and 1 otherwise, never a negative
        /// value, so it gives no ordering for sorting. A non-Personnel or null argument gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Personnel)
            {
                Personnel compare = obj as Personnel;
                // Fields are checked from the top down, so any mismatch falls through to return 1.
                // UserRights, UserPartitions and UserLocks count as equal when both are null,
                // and as different when only one side is null.
                if (Name == compare.Name)
                    if (number == compare.number)
                        if (cardNumber == compare.cardNumber)
                            if (SameBytes(UserPartitions, compare.UserPartitions))
                                if (typePerson == compare.typePerson)
                                    if (SameBytes(UserRights, compare.UserRights))
                                        if (getNewPassword() == compare.getNewPassword())
                                            if (SameBytes(UserLocks, compare.UserLocks))
                                                if (zoneIsolating == compare.zoneIsolating)
                                                    if (simpleUser == compare.simpleUser)
                                                        if (masterUser == compare.masterUser)
                                                        {
                                                            // Record types 2, 3 and 7 also compare time, and
                                                            // type 10 also compares temptime. A mismatch in
                                                            // those nested checks falls through and the
                                                            // users compare as different.
                                                            if (typePerson == 2 || typePerson == 3 || typePerson == 7)
                                                            {
                                                                if (time == compare.time)
                                                                    return 0;
                                                            }
                                                            else if (typePerson == 10)
                                                            {
                                                                if (time == compare.time)
                                                                    if (temptime == compare.temptime)
                                                                        return 0;
                                                            }
                                                            else
                                                                return 0;
                                                            return 1;
                                                        }
            }
            return 1;
        }

        private static bool SameBytes(byte[] a, byte[] b)
        {
            if (a == null || b == null)
                return a == b;
            return a.SequenceEqual(b);
        }
    }
    #endregion
}
