using System;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// One event record read from a KaDe controller. The base holds the decoded fields; the
    /// controller series differ only in the record layout (KaDeEvent, KaDeEventD). The last
    /// processed event is kept in an XML file, so the fields are plain read/write properties.
    /// Times are BCD bytes, lowest unit first, the year counted from 2000.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(KaDeEvent))]
    [XmlInclude(typeof(KaDeEventD))]
    public class KaDeEventBase
    {
        /// <summary>
        /// Event type codes besides StaticToolsProtocol.KaDeEventType, for the series D door
        /// events.
        /// </summary>
        public static class Type
        {
            public const int DoorMovement = (int)StaticToolsProtocol.KaDeEventType.doorState;
            public const int DoorLock = 0x0C;
        }

        public KaDeEventBase()
        {
            AppType = LogType.none;
        }

        /// <summary>
        /// Position in the reply, counted across the pages of one read.
        /// </summary>
        public int Id { get; set; }

        public int eventType { get; set; }

        /// <summary>
        /// Reader bit, door, or relay number, by event type.
        /// </summary>
        public int EventPosition { get; set; }

        /// <summary>
        /// For door, lock and relay events: open, locked or on.
        /// </summary>
        public bool eventState { get; set; }

        public long CardNb { get; set; }

        public DateTime EventTime { get; set; }

        public LogType AppType { get; set; }

        [XmlIgnore]
        public StaticToolsProtocol.KaDeEventType GetKaDeType
        {
            get { return (StaticToolsProtocol.KaDeEventType)eventType; }
        }

        [XmlIgnore]
        public string Description
        {
            get { return Log.GetTypeDescription(AppType); }
        }

        /// <summary>
        /// True when no record starts at index: the data ends there (the checksum and the 45 0D
        /// trailer follow it) or the record is an erased one, starting with 0xFF.
        /// </summary>
        public static bool IsThisPacketEmpty(byte[] answer, int index)
        {
            return answer == null || index >= answer.Length - 3 || answer[index] == 0xFF;
        }

        /// <summary>
        /// The log type an event code gives; codes that are not logged give LogType.none.
        /// </summary>
        protected LogType GetAppType()
        {
            switch (eventType)
            {
                case (int)StaticToolsProtocol.KaDeEventType.cardIsAntipassback:
                    return LogType.AccessDenied;
                case (int)StaticToolsProtocol.KaDeEventType.illegalCard:
                    return LogType.notListedACCard;
                case (int)StaticToolsProtocol.KaDeEventType.legalCard:
                    return LogType.AccessGranted;
                case (int)StaticToolsProtocol.KaDeEventType.openByPassword:
                    return LogType.PasswordOrKeypad;
                case (int)StaticToolsProtocol.KaDeEventType.illegalPassword:
                    return LogType.PinCodeViolation;
                case (int)StaticToolsProtocol.KaDeEventType.openByExitButton:
                    return LogType.TimedReleasedByButtonOpen;
                case (int)StaticToolsProtocol.KaDeEventType.openByThreatenCode:
                    return LogType.OpenByThreatenCode;
                case Type.DoorMovement:
                    return eventState ? LogType.doorOpenned : LogType.doorClosed;
                case (int)StaticToolsProtocol.KaDeEventType.relay:
                case (int)StaticToolsProtocol.KaDeEventType.relayEx:
                    return eventState ? LogType.OutputOn : LogType.OutputOff;
                case (int)StaticToolsProtocol.KaDeEventType.disarm:
                    return LogType.PartitionDisarmed;
                case (int)StaticToolsProtocol.KaDeEventType.arm:
                    return LogType.PartitionArmed;
                default:
                    return LogType.none;
            }
        }

        protected static long ReadNumber(byte[] data, int index, int length)
        {
            long result = 0;
            for (int i = 0; i < length; i++)
                result = (result << 8) | data[index + i];
            return result;
        }

        /// <summary>
        /// Reads the BCD time at index: second (only when withSeconds), minute, hour, day, month,
        /// year. An impossible date gives DateTime.MinValue.
        /// </summary>
        internal static DateTime ReadTime(byte[] data, int index, bool withSeconds)
        {
            int[] t = new int[6];
            int start = withSeconds ? 0 : 1;
            for (int i = start; i < t.Length; i++)
                t[i] = FromBcd(data[index + i - start]);
            try
            {
                return new DateTime(2000 + t[5], t[4], t[3], t[2], t[1], t[0]);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        private static int FromBcd(byte value)
        {
            return (value >> 4) * 10 + (value & 0x0F);
        }
    }

    /// <summary>
    /// Event record of the KS10xx/KS20xx controllers, 10 bytes: type, reader bit, card number
    /// (3 bytes, high byte first), time without seconds (5 bytes).
    /// </summary>
    [Serializable]
    public class KaDeEvent : KaDeEventBase
    {
        public KaDeEvent()
        {
        }

        public KaDeEvent(byte[] answer, int index, int evId)
        {
            Id = evId;
            eventType = answer[index];
            EventPosition = answer[index + 1];
            CardNb = ReadNumber(answer, index + 2, 3);
            EventTime = ReadTime(answer, index + 5, false);
            AppType = GetAppType();
        }
    }

    /// <summary>
    /// Event record of the series D controllers, 12 bytes: type, door or relay number, state
    /// (0 or 1), card number (3 bytes, high byte first), time with seconds (6 bytes).
    /// </summary>
    [Serializable]
    public class KaDeEventD : KaDeEventBase
    {
        public KaDeEventD()
        {
        }

        public KaDeEventD(byte[] answer, int index, int evId)
        {
            Id = evId;
            eventType = answer[index];
            EventPosition = answer[index + 1];
            eventState = answer[index + 2] != 0;
            CardNb = ReadNumber(answer, index + 3, 3);
            EventTime = ReadTime(answer, index + 6, true);
            AppType = GetAppType();
        }
    }

    /// <summary>
    /// One alarm record read from a KaDe controller, 8 bytes in both series: alarm type
    /// (StaticToolsProtocol.KaDeAlarmType), door or input number, state (1 while the alarm lasts),
    /// time without seconds (5 bytes). Kept in an XML file like KaDeEventBase.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(KaDeAlarm))]
    [XmlInclude(typeof(KaDeAlarmD))]
    public class KaDeAlarmBase
    {
        public KaDeAlarmBase()
        {
        }

        protected KaDeAlarmBase(byte[] answer, int index, int evId)
        {
            Id = evId;
            AlarmType = answer[index];
            AlarmPosition = answer[index + 1];
            AlarmState = answer[index + 2] != 0;
            EventTime = KaDeEventBase.ReadTime(answer, index + 3, false);
        }

        public int Id { get; set; }

        public int AlarmType { get; set; }

        public int AlarmPosition { get; set; }

        public bool AlarmState { get; set; }

        /// <summary>
        /// Alarm records carry no card; kept for the comparison with the last alarm.
        /// </summary>
        public long CardNb { get; set; }

        public DateTime EventTime { get; set; }

        public static bool IsThisPacketEmpty(byte[] answer, int index)
        {
            return KaDeEventBase.IsThisPacketEmpty(answer, index);
        }
    }

    [Serializable]
    public class KaDeAlarm : KaDeAlarmBase
    {
        public KaDeAlarm()
        {
        }

        public KaDeAlarm(byte[] answer, int index, int evId) : base(answer, index, evId)
        {
        }
    }

    [Serializable]
    public class KaDeAlarmD : KaDeAlarmBase
    {
        public KaDeAlarmD()
        {
        }

        public KaDeAlarmD(byte[] answer, int index, int evId) : base(answer, index, evId)
        {
        }
    }
}
