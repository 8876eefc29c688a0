using System;
using System.Collections.Generic;
using System.Linq;
using Logs.Enum;

namespace Calsavex.NIS.Common.Essential.Logs.Categories
{
    /// <summary>
    /// The event types that belong to each system category before any user setting. The server
    /// builds the table from the names of the event types; a client receives it from the server.
    /// </summary>
    public class SystemCategoryEventsDictionary
    {
        /// <summary>
        /// The first rule whose word is in the event type's name gives its category; the order
        /// settles names with several words (a "DoorAlarm" is an alarm, a "TamperAlarm" a
        /// sabotage). A name with none of the words is Other.
        /// </summary>
        private static readonly Tuple<SystemCategoryType, string[]>[] s_rules =
        {
            Tuple.Create(SystemCategoryType.SabotagesCategory, new[] { "sabotage", "tamper" }),
            Tuple.Create(SystemCategoryType.VirtualZonesCategory, new[] { "virtualzone", "virtualvariable" }),
            Tuple.Create(SystemCategoryType.DamagesCategory, new[] { "damage", "trouble", "fault", "failure", "battery", "mains" }),
            Tuple.Create(SystemCategoryType.AlarmsCategory, new[] { "alarm", "panic", "fire", "duress" }),
            Tuple.Create(SystemCategoryType.ViolationsCategory, new[] { "violation", "forced", "opentolong", "breach", "intrusion" }),
            Tuple.Create(SystemCategoryType.ErrorsCategory, new[] { "error", "notsend", "notgenerated", "fail" }),
            Tuple.Create(SystemCategoryType.OperatorCategory, new[] { "login", "logout", "operator", "user" }),
            Tuple.Create(SystemCategoryType.DevicesCategory, new[] { "connect", "connection", "device" }),
            Tuple.Create(SystemCategoryType.VideoCategory, new[] { "camera", "video", "stream", "motion" }),
            Tuple.Create(SystemCategoryType.AccessControllCategory, new[] { "access", "card", "door", "reader", "pin" }),
            Tuple.Create(SystemCategoryType.ServiceCategory, new[] { "service", "test", "maintenance" }),
            Tuple.Create(SystemCategoryType.ZonesCategory, new[] { "zone", "partition", "detector" }),
            Tuple.Create(SystemCategoryType.OperationsCategory, new[] { "arm", "bypass", "lock", "command", "order", "output", "relay" }),
            Tuple.Create(SystemCategoryType.ApplicationCategory, new[] { "backup", "report", "application", "configuration", "license", "mail", "sms", "server" }),
        };

        private readonly object _syncRoot = new object();
        private Dictionary<SystemCategoryType, List<LogCategoryEventItem>> _events = new Dictionary<SystemCategoryType, List<LogCategoryEventItem>>();

        private SystemCategoryEventsDictionary()
        {
        }

        public static SystemCategoryEventsDictionary Instance { get; } = new SystemCategoryEventsDictionary();

        public void InitAllSystemEvents()
        {
            var events = Enum.GetValues(typeof(SystemCategoryType)).Cast<SystemCategoryType>()
                .ToDictionary(type => type, type => new List<LogCategoryEventItem>());
            foreach (LogType kind in Enum.GetValues(typeof(LogType)).Cast<LogType>().Distinct())
            {
                events[CategoryOf(kind)].Add(new LogCategoryEventItem(kind));
            }
            ReplaceData(events);
        }

        private static SystemCategoryType CategoryOf(LogType kind)
        {
            var name = kind.ToString().ToLowerInvariant();
            var rule = s_rules.FirstOrDefault(r => r.Item2.Any(name.Contains));
            return rule != null ? rule.Item1 : SystemCategoryType.OtherCategory;
        }

        /// <summary>
        /// The base events of the category; empty when there are none.
        /// </summary>
        public List<LogCategoryEventItem> GetValues(SystemCategoryType type)
        {
            lock (_syncRoot)
            {
                List<LogCategoryEventItem> events;
                return _events.TryGetValue(type, out events) ? events.ToList() : new List<LogCategoryEventItem>();
            }
        }

        public void ReplaceData(Dictionary<SystemCategoryType, List<LogCategoryEventItem>> events)
        {
            lock (_syncRoot)
            {
                _events = events ?? new Dictionary<SystemCategoryType, List<LogCategoryEventItem>>();
            }
        }
    }
}
