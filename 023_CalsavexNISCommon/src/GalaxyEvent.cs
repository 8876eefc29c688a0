/*
 * Represents one event reported by a Galaxy panel. It is either built directly by one of the
 * numbered constructors or filled field by field from raw byte slices through the internal set
 * methods. Each constructor stamps its own option value, and Equals and GetHashCode use that value
 * together with time, group, code, zone, user and peripheral; registerDate, the descriptions,
 * logType and state never affect equality. The two-letter shortCode drives three lookups:
 * getLongDescription and getLogtype here, and GalaxyTool.eventCode inside setEventTypeAndZone.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using Logs.Enum;
using Utilities;
namespace Calsavex.NIS.Common
{
    public class GalaxyEvent
    {
        /// <summary>
        /// Set from the local clock by the parameterless constructor, which every other constructor
        /// chains to, so it records creation time rather than the panel's event time.
        /// </summary>
        public DateTime registerDate { get; set; }
        /// <summary>
        /// Holds which constructor built the event (1 to 8), or 0 when only the parameterless
        /// constructor ran. Equals compares it, so two events with identical fields built through
        /// different constructors are not equal.
        /// </summary>
        public int option { get; set; }
        /// <summary>
        /// Hour and minute come either from a constructor or from setTime, and stay 0 when neither
        /// sets them.
        /// </summary>
        public int hour { get; set; }
        public int minute { get; set; }
        /// <summary>
        /// Stays 0 unless a constructor or setGroup supplies it; setGroup also resets it to 0 for
        /// an empty slice.
        /// </summary>
        public int group { get; set; }
        public string shortCode { get; set; }
        public string longDescription { get; set; }
        public string shortDescription { get; set; }
        public int zone { get; set; }
        public int user { get; set; }
        public int peripheralNumber { get; set; }
        public string galaxyDescription { get; set; }
        
        /// <summary>
        /// Every other constructor chains here through this(), so registerDate is stamped before
        /// the constructor's own fields are assigned.
        /// </summary>
        public GalaxyEvent()
        {
            registerDate = DateTime.Now;
        }
        
        /// <summary>
        /// Option 1 stores time, group and zone, with longDescription looked up from the code; user
        /// and peripheral stay 0.
        /// </summary>
        public GalaxyEvent(int hour, int minute, int group, string shortCode, int zone) : this()
        {
            option = 1;
            this.hour = hour;
            this.minute = minute;
            this.group = group;
            this.shortCode = shortCode;
            this.longDescription = getLongDescription(shortCode);
            this.zone = zone;
        }

        /// <summary>
        /// Option 2 stores only the code and zone; hour, minute and group stay 0.
        /// </summary>
        public GalaxyEvent(string shortCode, int zone) : this()
        {
            option = 2;
            this.shortCode = shortCode;
            this.zone = zone;
            this.longDescription = getLongDescription(shortCode);
        }

        /// <summary>
        /// Option 3 stores time, group, user (taken from id) and peripheral, but no zone.
        /// </summary>
        public GalaxyEvent(int hour, int minute, int group, int id, int peripheral, string shortCode) : this()
        {
            option = 3;
            this.hour = hour;
            this.minute = minute;
            this.group = group;
            this.user = id;
            this.peripheralNumber = peripheral;
            this.shortCode = shortCode;
            this.longDescription = getLongDescription(shortCode);
        }

        /// <summary>
        /// Option 4 stores only the user and the code, so time, group, zone and peripheral stay 0.
        /// </summary>
        public GalaxyEvent(int userId, string shortCode) : this()
        {
            option = 4;
            this.user = userId;
            this.shortCode = shortCode;
            this.longDescription = getLongDescription(shortCode);
        }
        
        /// <summary>
        /// Option 5 stores time, group and peripheral, but no user or zone.
        /// </summary>
        public GalaxyEvent(int hour, int minute, int group, int peripheral, string shortCode) : this()
        {
            option = 5;
            this.hour = hour;
            this.minute = minute;
            this.group = group;
            this.peripheralNumber = peripheral;
            this.shortCode = shortCode;
            this.longDescription = getLongDescription(shortCode);
        }

        /// <summary>
        /// The bool parameter only separates this overload from option 5, whose signature would
        /// otherwise also be (int, int, int, int, string); its value is never read.
        /// </summary>
        public GalaxyEvent(int hour, int minute, int group, int user, string shortCode, bool option7): this()
        {
            option = 7;
            this.hour = hour;
            this.minute = minute;
            this.group = group;
            this.user = user;
            this.shortCode = shortCode;
            this.longDescription = getLongDescription(shortCode);
        }
        
        /// <summary>
        /// Filled only by setEventTypeAndZone from GalaxyTool.eventCode. getLogtype computes its
        /// own result from shortCode and does not read this field.
        /// </summary>
        public LogType logType;
        
        /// <summary>
        /// Filled only by setEventTypeAndZone; otherwise it keeps the enum's default value.
        /// </summary>
        public State state;

        /// <summary>
        /// Reads the hour from bytes 0 and 1 and the minute from bytes 3 and 4, skipping byte 2.
        /// For example, the text "09:45" gives hour 9 and minute 45. An empty list leaves the time
        /// unchanged, while a non-empty list needs at least five bytes or the indexer throws.
        /// Non-digit text makes Convert.ToInt32 throw FormatException.
        /// </summary>
        internal void setTime(List<byte> setTime)
        {
            if (setTime.Count != 0)
            {
                this.hour = Convert.ToInt32(Encoding.Default.GetString(new byte[] { setTime[0], setTime[1] }));
                this.minute = Convert.ToInt32(Encoding.Default.GetString(new byte[] { setTime[3], setTime[4] }));
            }
        }

        /// <summary>
        /// Parses the whole slice as decimal text. Unlike the other setters, an empty slice resets
        /// the value to 0 instead of keeping whatever a constructor stored.
        /// </summary>
        internal void setGroup(List<byte> setGroup)
        {
            if (setGroup.Count != 0)
            {
                this.group = Convert.ToInt32(Encoding.Default.GetString(setGroup.ToArray()));
            }
            else
            {
                this.group = 0;
            }
        }

        /// <summary>
        /// An empty slice leaves user as it was; non-digit bytes throw FormatException.
        /// </summary>
        internal void setUser(List<byte> setUser)
        {
            if (setUser.Count != 0)
            {
                this.user = Convert.ToInt32(Encoding.Default.GetString(setUser.ToArray()));
            }
        }

        /// <summary>
        /// Same parsing as setUser; an empty slice keeps the current peripheralNumber.
        /// </summary>
        internal void setPeripheral(List<byte> setPeripheral)
        {
            if (setPeripheral.Count != 0)
            {
                this.peripheralNumber = Convert.ToInt32(Encoding.Default.GetString(setPeripheral.ToArray()));
            }
        }

        

        /// <summary>
        /// Maps shortCode through a fixed switch in which several codes fall through to one shared
        /// LogType. Because the result is recomputed on each call, it reflects the current
        /// shortCode.
        /// </summary>
        public LogType getLogtype()
        {
            switch(shortCode)
            {
                case "AC":
                case "AT":
                case "BT":
                case "ET":
                case "FT":
                case "HT":
                case "PT":
                case "XT":
                case "YT":
                case "LT":
                    return LogType.EvtSupervision;
                case "BA":
                case "FA":
                case "HA":
                case "MA":
                case "PA":
                case "DF":
                    return LogType.AlarmDetect;
                    case "BB":
                    case "FB":
                    case "HB":
                    case "PB":
                    case "TB":
                    return LogType.EvtBypass;
                case "BC":
                case "HR":
                case "MR":
                case "PR":
                case "OR":
                    return LogType.CancelAlarm;
                case "BJ":
                case "FJ":
                case "HJ":
                case "PJ":
                case "YR":
                case "AR":
                case "RR":
                    return LogType.RestoreTrouble;
                case "BR":
                case "FR":
                    return LogType.AlarmReset;
                case "BU":
                case "FU":
                case "HU":
                case "PU":
                    return LogType.EvtUnBypass;
                case "BV":
                case "CI":
                case "CJ":
                case "DK":
                case "JA":
                case "JL":
                case "JT":
                case "LB":
                case "LE":
                case "LF":
                case "LR":
                case "CT":
                case "LX":
                case "RC":
                case "RD":
                case "RO":
                case "RP":
                case "RS":
                case "RX":
                case "CR":
                case "XH":
                case "XQ":
                case "XR":
                case "YC":
                case "YK":
                case "OA":
                    return LogType.EvtSystem;
                case "BX":
                case "FX":
                case "TS":
                    return LogType.EvtTestAlarm;
                case "CA":
                case "CE":
                case "CG":
                case "CL":
                case "CP":
                    return LogType.EvtSet;
                case "OG":
                case "OK":
                case "OP":
                    return LogType.EvtUnset;
                case "TA":
                    return LogType.EvtWarningBit;
                
                case "TE":
                    return LogType.EvtWarningBitReturn;
                case "TR":
                    return LogType.EvtWarningBitRestore;
                case "DG":
                    return LogType.EvtAccess;
                case "DD":
                    return LogType.RefuseAcces;
                case "DT":
                    return LogType.EvtZonePropped;
                // A null or unlisted code lands here. It writes a log line and returns EvtSystem,
                // the same value as the explicit system group above, so callers cannot tell the
                // two cases apart from the result.
                default:
                    LogsTools.AddLogToFile("Galaxy, getLogtype not find log for "+this.shortCode);
                    return LogType.EvtSystem;

            }
        }

        /// <summary>
        /// Hashes the same fields that Equals compares, so equal events hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing in a
            // checked build. For example, option 2 with every other field 0 and a null code gives
            // 17*31+2 = 529, then 529*31 = 16399 after hour, and each later field multiplies by 31
            // again.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + option;
                hash = hash * 31 + hour;
                hash = hash * 31 + minute;
                hash = hash * 31 + group;
                // A null shortCode contributes 0. This matches Equals, where two null codes
                // compare equal.
                hash = hash * 31 + (shortCode == null ? 0 : shortCode.GetHashCode());
                hash = hash * 31 + zone;
                hash = hash * 31 + user;
                hash = hash * 31 + peripheralNumber;
                return hash;
            }
        }

        /// <summary>
        /// The first two bytes become shortCode, and GalaxyTool.eventCode supplies
        /// shortDescription, longDescription, logType and state for it, replacing any
        /// longDescription a constructor set. A null array throws, and a one-byte array makes
        /// GetString with count 2 throw ArgumentException.
        /// </summary>
        internal void setEventTypeAndZone(byte[] eventTypeByte)
        {
            if (eventTypeByte.Count() != 0)
            {
                shortCode = System.Text.Encoding.Default.GetString(eventTypeByte, 0, 2);
                var infoEvt = GalaxyTool.eventCode(shortCode);
                this.shortDescription = infoEvt.Item1;
                this.longDescription = infoEvt.Item2;
                // The zone sits between the two-letter code and a final byte that is left out. A
                // 6-byte array yields a zone parsed from bytes 2, 3 and 4 (6 - 3 = 3 bytes).
                // Arrays of three bytes or fewer, and code BO, leave zone unchanged.
                if (eventTypeByte.Count() > 3 && shortCode != "BO")
                {
                    zone = Convert.ToInt32(Encoding.Default.GetString(eventTypeByte, 2, eventTypeByte.Length - 3));
                }
                this.logType = infoEvt.Item3;
                this.state = infoEvt.Item4;
            }
        }

        /// <summary>
        /// Option 6 stores time and group only, with no zone, user or peripheral.
        /// </summary>
        public GalaxyEvent(int hour, int minute, int group, string shortCode) : this()
        {
            option = 6;
            this.hour = hour;
            this.minute = minute;
            this.group = group;
            this.shortCode = shortCode;
            this.longDescription = getLongDescription(shortCode);
        }

        /// <summary>
        /// The bool only separates this overload from option 6's (int, int, int, string) signature.
        /// Here the third int goes to peripheralNumber rather than group, and no longDescription is
        /// looked up, so it stays null.
        /// </summary>
        public GalaxyEvent(int hour, int minute, int peripheralNumber, string shortCode, bool option8) :this()
        {
            option = 8;
            this.hour = hour;
            this.minute = minute;
            this.peripheralNumber = peripheralNumber;
            this.shortCode = shortCode;
        }
        
        /// <summary>
        /// Serves as the display-text table used by the constructors, and its parameter receives
        /// the shortCode. A null or unlisted code writes a log line and returns an empty string
        /// rather than null.
        /// </summary>
        private string getLongDescription(string shortDescription)
        {
            switch (shortDescription)
            {
                case "AR":
                    return "AC Restoral";
                case "AC":
                    return "AC";
                case "AT":
                    return "AC Trouble";
                case "BA":
                    return "Burglary Alarm";
                case "BB":
                    return "Burglary Bypass";
                case "BC":
                    return "Burg Cancel";
                case "BJ":
                    return "Burg Troub rest";
                case "BR":
                    return "Burglary Reset";
                case "BT":
                    return "Burg. Trouble";
                case "BU":
                    return "Burg Unbypass";
                case "BV":
                    return "Burg Confirm";
                case "BX":
                    return "Burglary Test";
                case "CA":
                    return "Auto. Closing";
                case "CE":
                    return "Closing Extend";
                case "CG":
                    return "Close Area";
                case "CI":
                    return "Close Area";
                case "CJ":
                    return "Late to Set";
                case "CL":
                    return "Closing Report";
                case "CP":
                    return "Auto Closing";
                case "CR":
                    return "Recent Close";
                case "CT":
                    return "Late to Open";
                case "DD":
                    return "Acces Denied";
                case "DF":
                    return "Door Forced"; 
                case "DG":
                    return "Acces Granted";
                case "DK":
                    return "Acces Lockout";
                    case "DT":
                    return "Door propped";
                case "ET":
                    return "Expan. Trouble";
                case "FA":
                    return "Fire Alarm";
                case "FB":
                    return "Fire Bypass";
                case "FJ":
                    return "Fire Troub rest";
                case "FR":
                    return "Fire Restoral";
                case "FT":
                    return "Fire Trouble";
                case "FU":
                    return "Fire Unbypass";
                case "FX":
                    return "Fire Test";
                case "HA":
                    return "Holdup Alarm";
                case "HB":
                    return "Holdup Bypass";
                case "HJ":
                    return "Hold Troub rest";
                case "HR":
                    return "Hold Resoral";
                case "HT":
                    return "Holdup Trouble";
                case "HU":
                    return "Hold Unbypass";
                case "JA":
                    return "Code Tamper";
                case "JL":
                    return "Log Threshold";
                case "JT":
                    return "Time changed";
                case "LB":
                    return "Program begin";
                case "LE":
                    return "Listen in Ended";
                case "LF":
                    return "Listen in Begin";
                case "LR":
                    return "Line Restore";
                case "LT":
                    return "Line Trouble";
                case "LX":
                    return "Local Prog end";
                case "MA":
                    return "Medical Alarm";
                case "MR":
                    return "Medical Restral";
                case "OA":
                    return "Open port";
                case "OG":
                    return "Open Area";
                case "OK":
                    return "Early Open";
                case "OP":
                    return "Open Report";
                case "OR":
                    return "Disarm alarm";
                case "PA":
                    return "Panic Alarm";
                case "PB":
                    return "Panic Bypass";
                case "PJ":
                    return "Pan Troub rest";
                case "PR":
                    return "Panic Restoral";
                case "PT":
                    return "Panic Trouble";
                case "PU":
                    return "Panic Unbypass";
                case "RC":
                    return "Relay closed";
                case "RD":
                    return "Prog, denied";
                case "RO":
                    return "Relay open";
                case "RP":
                    return "Automatic test";
                case "RR":
                    return "Power Up";
                case "RS":
                    return "Prog, success";
                case "RX":
                    return "Manual test";
                case "TA":
                    return "Tamper Alarm";
                case "TB":
                    return "Tamper Bypass";
                case "TE":
                    return "Test End";
                case "TR":
                    return "Tamper Restor";
                case "TS":
                    return "Test Start";
                case "XH":
                    return "RF Inter. Rest";
                case "XQ":
                    return "RF Interference";
                case "XR":
                    return "RF Batt Rest";
                case "XT":
                    return "RF Battery Trob";
                case "YC":
                    return "Comms Fail";
                case "YK":
                    return "Comm Restoral";
                case "YR":
                    return "Sys Batt Rest.";
                case "YT":
                    return "Sys Batt Troub";
                default:
                    LogsTools.AddLogToFile("GALAXY EVENT, getLongDescription not found " + shortDescription);
                    return "";
            }

        }

        /// <summary>
        /// Compares option, time, group, code, zone, user and peripheral. The same panel event
        /// built twice at different moments is therefore equal even though the two registerDate
        /// values differ. A null or non-GalaxyEvent argument returns false; shortCode uses string
        /// value equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            GalaxyEvent evt = obj as GalaxyEvent;
            if (evt == null)
            {
                return false;
            }
            if (
                (evt.option != this.option) ||
                (evt.hour != this.hour) ||
                (evt.minute != this.minute) ||
                (evt.group != this.group) ||
                (evt.shortCode != this.shortCode) ||
                (evt.zone != this.zone) ||
                (evt.user != this.user) ||
                (evt.peripheralNumber != this.peripheralNumber)
                
                )
            {
                return false;
            }
            return true;
        }
    }
}
