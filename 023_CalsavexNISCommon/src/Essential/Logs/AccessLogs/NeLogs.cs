/*
 * Access log records for devices, operators and persons, all deriving from AccessLog. The
 * XmlInclude attributes let XmlSerializer read and write any of the derived types through an
 * AccessLog reference. The granted or denied outcome is stored only in LType. IsDenied and
 * IsGranted are read back from it, so both are false when LType holds any other value.
 */
using Logs.Enum;
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common.Essential.Logs.AccessLogs
{
    [XmlInclude(typeof(DevicePersonAccessLog))]
    [XmlInclude(typeof(OperatorPersonAccessLog))]
    [XmlInclude(typeof(PersonAccessLog))]
    [XmlInclude(typeof(OperatorAccessLog))]
    [XmlInclude(typeof(DeviceAccessLog))]
    public class AccessLog: Log
    {
        /// <summary>
        /// Parameterless constructor, as XmlSerializer requires; LType keeps whatever the base
        /// class sets.
        /// </summary>
        public AccessLog() { }
        public AccessLog(Int64 deviceId, bool isDenied):base()
        {
            DeviceId = deviceId;
            LType = isDenied ? LogType.strPersonAccessLogDenied : LogType.strPersonAccessLogGranted;
        }

        public Int64 DeviceId { get; set; }
        public bool IsDenied
        {
            get
            {
                return LType == LogType.strPersonAccessLogDenied;
            }
        }
        public bool IsGranted
        {
            get
            {
                return LType == LogType.strPersonAccessLogGranted;
            }
        }
    }
    public class DeviceAccessLog : AccessLog
    {
        public DeviceAccessLog() : base() { }
        /// <summary>
        /// Always passes false for isDenied, so every device log built here is recorded as granted.
        /// </summary>
        public DeviceAccessLog(Int64 deviceId, bool button,Int64 doorCode) : base(deviceId, false)
        {
            Button = button;
            DoorCode = doorCode;
        }
        public bool Button { get; set; }
        public Int64 DoorCode { get; set; }
    }

    public class DevicePersonAccessLog:PersonAccessLog
    {
        public DevicePersonAccessLog():base()
        {

        }
        /// <summary>
        /// Device, outcome and card fields are set by the PersonAccessLog chain; only Button is
        /// added here.
        /// </summary>
        public DevicePersonAccessLog(Int64 deviceId, bool isDenied, Int64 personId, Int64 cardId, Int64 cardNumber, Int64 cardPin, bool button):base(deviceId, isDenied, personId,cardId,cardNumber,cardPin)
        {
            Button = button;
        }

        public bool Button { get; set; }
    }
    public class OperatorAccessLog : AccessLog
    {
        public OperatorAccessLog() : base() { }
        public OperatorAccessLog(Int64 deviceId, bool isDenied, Int64 operatorId) : base(deviceId, isDenied)
        {
            OperatorId = operatorId;
        }
        public Int64 OperatorId { get; set; }
    }

    public class OperatorPersonAccessLog : PersonAccessLog
    {
        /// <summary>
        /// Calls the base parameterless constructor implicitly, leaving all fields at their
        /// defaults for deserialization.
        /// </summary>
        public OperatorPersonAccessLog()
        {

        }
        public OperatorPersonAccessLog(Int64 deviceId, bool isDenied, Int64 personId, Int64 cardId, Int64 cardNumber, Int64 cardPin, Int64 operatorId):base(deviceId, isDenied, personId,cardId,cardNumber,cardPin)
        {
            OperatorId = operatorId;
        }
        public Int64 OperatorId { get; set; }
    }
    
    public class PersonAccessLog:AccessLog
    {
        public PersonAccessLog() :base() {}
        /// <summary>
        /// The person and card identifiers are stored as given; the outcome goes through AccessLog
        /// into LType.
        /// </summary>
        public PersonAccessLog(Int64 deviceId, bool isDenied, Int64 personId, Int64 cardId, Int64 cardNumber, Int64 cardPin) : base(deviceId, isDenied)
        {
            PersonId = personId;
            CardId = cardId;
            CardNumber = cardNumber;
            CardPin = cardPin;
        }

        public Int64 PersonId { get; set; }
        public Int64 CardId { get; set; }
        public Int64 CardNumber { get; set; }
        public Int64 CardPin { get; set; }
    }
}
