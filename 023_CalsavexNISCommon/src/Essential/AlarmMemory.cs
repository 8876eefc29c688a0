using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential
{
    /// <summary>
    /// Класс используется для временного хранения тревог сработавших устройств.
    /// </summary>
    public static class AlarmMemory
    {
        /// <summary>
        /// All access goes through the dual lock, and readers only ever get copies.
        /// </summary>
        private static List<Alarm> alarmList = new List<Alarm>();

        private static readonly object dual = new object();

        /// <summary>
        /// Метод позволяет удалить тревогу по ее экземпляру.
        /// </summary>
        /// <param name="alarm">Ссылка на экземпляр тревоги.</param>
        public static void RemoveAlarm(Alarm alarm)
        {
            lock (dual)
            {
                // List.Remove drops only the first matching alarm, and AddAlarm accepts
                // duplicates.
                alarmList.Remove(alarm);
            }
        }

        /// <summary>
        /// Метод возвращает копию списка всех тревог.
        /// </summary>
        public static IEnumerable<Alarm> AsEnumarable()
        {
            // Returns a snapshot, so callers may iterate while other threads add or remove alarms.
            lock (dual) { return alarmList.ToList(); }
        }

        /// <summary>
        /// Метод позволяет добавить новую тревогу в общий список.
        /// </summary>
        /// <param name="alarm">Ссылка на экземпляр тревоги.</param>
        public static void AddAlarm(Alarm alarm)
        {
            lock (dual) { alarmList.Add(alarm); }
        }

        public static void RemoveAll(IEnumerable<long> devIds)
        {
            lock (dual)
            {
                // devIds is enumerated once per alarm while the lock is held. An empty sequence
                // removes nothing.
                alarmList.RemoveAll(x => devIds.Contains(x.DevId));
            }
        }
    }
}
