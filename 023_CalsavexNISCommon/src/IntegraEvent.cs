/*
 * Turns one event record from an IntegraEthn device into display text, a log category and a log
 * entry for the application. GetLog is the entry point. It picks a builder by EventCode, and the
 * builders call GetEventDescription for the translated text and GetLogType for the category. The
 * Restore flag switches many codes between their start and end forms. Builders look up the target
 * zone, partition, door or output among the objects registered under the device's Id. Some
 * builders also change object state through Kernel, or pass the event back to the device when a
 * user changes. EvDateTime gives the timestamp of every log built here.
 */
using Logs;
using System;
using System.Linq;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Data record for one event. Its members only read the integer and flag fields and never write
    /// them. Being marked Serializable, instances can pass through .NET serialization.
    /// </summary>
    [Serializable]
    public class IntegraEvent
    {
        public int Idx { get; set; }
        public int EventClass { get; set; }
        /// <summary>
        /// Date and time parts of the event. Only EvDateTime combines them. There is no seconds
        /// field, so event times have minute resolution.
        /// </summary>
        public int Year { get; set; }
        public int Day { get; set; }
        public int Month { get; set; }
        public int Hour { get; set; }
        public int Minute { get; set; }
        /// <summary>
        /// Partition or door index. GetPartitionEvent looks up partition PartitionNb + 1, and
        /// GetACLog uses it as the door number, adding 32 when Restore is set.
        /// </summary>
        public int PartitionNb { get; set; }
        public int EventCode { get; set; }
        /// <summary>
        /// Its meaning depends on the code. It is the detector number for zone events, the output
        /// number for output events, the person number for user lookups, and the door number plus
        /// 129 for door events.
        /// </summary>
        public int SourceNb { get; set; }
        public int ObjectNb { get; set; }
        /// <summary>
        /// Only compared with 1, in GetZoneEvent, where it shifts the detector number by 128.
        /// </summary>
        public int UserNb { get; set; }
        /// <summary>
        /// Selects the second text of two-form codes in GetEventDescription. In GetLogType and the
        /// builders it separates alarms from restores. For arm and disarm codes, true means arming.
        /// </summary>
        public bool Restore { get; set; }

        /// <summary>
        /// Builds the text shown for this event: a translated description chosen by EventCode and
        /// Restore, then a new line with the IntegrationTime label and the time from
        /// integra.GetIntegraTime(). The integra argument is used only for that time, but it is
        /// dereferenced unconditionally, so a null integra throws NullReferenceException.
        /// </summary>
        public string GetEventDescription(IntegraEthn integra)
        {
            // Codes with no case below keep this text, for example 102 to 109 or anything above
            // 1023. The English strings are keys into Translation.dictionary, so changing the
            // wording of a key changes which dictionary entry is looked up.
            string descrpition = Translation.dictionary.Instance["Unknown"];
            // Codes are not contiguous. Some texts repeat under several codes (1 and 38, 2 and 3,
            // 14 and 27, 1007 and 1008). For codes 462, 995, 996 and 1019 both branches give the
            // same text, so Restore does not change their description.
            switch (EventCode)
            {
                case 1: descrpition = Translation.dictionary.Instance["Voice messaging aborted"]; break;
                case 2: descrpition = Translation.dictionary.Instance["Change of user access code"]; break;
                case 3: descrpition = Translation.dictionary.Instance["Change of user access code"]; break;
                case 4: descrpition = Translation.dictionary.Instance["Zones bypasses"]; break;
                case 5: descrpition = Translation.dictionary.Instance["Zones reset"]; break;
                case 6: descrpition = Translation.dictionary.Instance["Change of options "]; break;
                // Where a case tests Restore, the first text belongs to the starting or alarm form
                // and the second to the ending or restore form. Cases without the test give the
                // same text whatever Restore holds.
                case 7: descrpition = !Restore ? Translation.dictionary.Instance["Permission for service access"] : Translation.dictionary.Instance["Permission for service access removed"]; break;
                case 8: descrpition = Translation.dictionary.Instance["Addition of user"]; break;
                case 9: descrpition = Translation.dictionary.Instance["New user"]; break;
                case 10: descrpition = Translation.dictionary.Instance["Edition of user"]; break;
                case 11: descrpition = Translation.dictionary.Instance["User changed"]; break;
                case 12: descrpition = Translation.dictionary.Instance["Removal of user"]; break;
                case 13: descrpition = Translation.dictionary.Instance["User removed"]; break;
                case 14: descrpition = Translation.dictionary.Instance["Recognition of user access code"]; break;
                case 15: descrpition = Translation.dictionary.Instance["User access code recognized"]; break;
                case 16: descrpition = Translation.dictionary.Instance["Addition of master"]; break;
                case 17: descrpition = Translation.dictionary.Instance["Edition of master"]; break;
                case 18: descrpition = Translation.dictionary.Instance["Removal of master"]; break;
                case 19: descrpition = !Restore ? Translation.dictionary.Instance["RS-downloading started"] : Translation.dictionary.Instance["RS-downloading finished"]; break;
                case 20: descrpition = Translation.dictionary.Instance["TEL-downloading started"]; break;
                case 21: descrpition = Translation.dictionary.Instance["Monitoring station 1A test"]; break;
                case 22: descrpition = Translation.dictionary.Instance["Monitoring station 1B test"]; break;
                case 23: descrpition = Translation.dictionary.Instance["Monitoring station 2A test"]; break;
                case 24: descrpition = Translation.dictionary.Instance["Monitoring station 2B test"]; break;
                case 25: descrpition = Translation.dictionary.Instance["Service mode taken over"]; break;
                case 26: descrpition = Translation.dictionary.Instance["Access to cash machine granted"]; break;
                case 27: descrpition = Translation.dictionary.Instance["Recognition of user access code"]; break;
                case 28: descrpition = Translation.dictionary.Instance["User access code recognized"]; break;
                case 29: descrpition = Translation.dictionary.Instance["Automatically removed temporal user"]; break;
                case 30: descrpition = Translation.dictionary.Instance["Service access automatically blocked"]; break;
                case 31: descrpition = Translation.dictionary.Instance["Main panel software updated"]; break;
                case 32: descrpition = Translation.dictionary.Instance["System settings stored in FLASH memory"]; break;
                case 33: descrpition = Translation.dictionary.Instance["Starter started"]; break;
                case 34: descrpition = Translation.dictionary.Instance["Starter started from RESET jumper"]; break;
                case 35: descrpition = Translation.dictionary.Instance["Zones test function started"]; break;
                case 36: descrpition = Translation.dictionary.Instance["Removal of single user"]; break;
                case 37: descrpition = Translation.dictionary.Instance["First access code entered"]; break;
                case 38: descrpition = Translation.dictionary.Instance["Voice messaging aborted"]; break;
                case 39: descrpition = Translation.dictionary.Instance["Vibration sensors test ok"]; break;
                case 40: descrpition = Translation.dictionary.Instance["Change of prefix"]; break;
                case 41: descrpition = Translation.dictionary.Instance["Change of winter time to summer time"]; break;
                case 42: descrpition = Translation.dictionary.Instance["Change of summer time to winter time"]; break;
                case 43: descrpition = Translation.dictionary.Instance["Guard round"]; break;
                case 44: descrpition = Translation.dictionary.Instance["First access code expired"]; break;
                case 45: descrpition = Translation.dictionary.Instance["First access code cancelled"]; break;
                case 46: descrpition = !Restore ? Translation.dictionary.Instance["Remote (telephone) control started"] : Translation.dictionary.Instance["Remote (telephone) control finished"]; break;
                case 47: descrpition = !Restore ? Translation.dictionary.Instance["Remote switch turned on"] : Translation.dictionary.Instance["Remote switch turned off"]; break;
                case 48: descrpition = !Restore ? Translation.dictionary.Instance["TCP/IP connection started (Internet)"] : Translation.dictionary.Instance["TCP/IP connection finished (Internet)"]; break;
                case 49: descrpition = Translation.dictionary.Instance["TCP/IP connection failed (Internet)"]; break;
                case 50: descrpition = Translation.dictionary.Instance["IP address"]; break;
                case 51: descrpition = Translation.dictionary.Instance["Invalidation of system settings in FLASH"]; break;
                case 52: descrpition = Translation.dictionary.Instance["Service note cleared"]; break;
                case 53: descrpition = Translation.dictionary.Instance["Vibration sensors test interrupted"]; break;
                case 54: descrpition = !Restore ? Translation.dictionary.Instance["TCP/IP connection started (DloadX)"] : Translation.dictionary.Instance["TCP/IP connection finished (DloadX)"]; break;
                case 55: descrpition = Translation.dictionary.Instance["TCP/IP connection failed (DloadX)"]; break;
                case 56: descrpition = !Restore ? Translation.dictionary.Instance["TCP/IP connection started (GuardX)"] : Translation.dictionary.Instance["TCP/IP connection finished (GuardX)"]; break;
                case 57: descrpition = Translation.dictionary.Instance["TCP/IP connection failed (GuardX)"]; break;
                case 58: descrpition = !Restore ? Translation.dictionary.Instance["TCP/IP connection started (GSM socket)"] : Translation.dictionary.Instance["TCP/IP connection finished (GSM socket)"]; break;
                case 59: descrpition = Translation.dictionary.Instance["TCP/IP connection failed (GSM socket)"]; break;
                case 60: descrpition = !Restore ? Translation.dictionary.Instance["TCP/IP connection started (GSM http)"] : Translation.dictionary.Instance["TCP/IP connection finished (GSM http)"]; break;
                case 61: descrpition = Translation.dictionary.Instance["TCP/IP connection failed (GSM http)"]; break;
                case 62: descrpition = Translation.dictionary.Instance["User access"]; break;
                case 63: descrpition = Translation.dictionary.Instance["User exit"]; break;
                case 64: descrpition = Translation.dictionary.Instance["Keypad temporary blocked"]; break;
                case 65: descrpition = Translation.dictionary.Instance["Reader temporary blocked"]; break;
                case 66: descrpition = Translation.dictionary.Instance["Arming in \"Stay\" mode"]; break;
                case 67: descrpition = Translation.dictionary.Instance["Armin in \"Stay, delay=0\" mode"]; break;
                case 68: descrpition = Translation.dictionary.Instance["System real-time clock set"]; break;
                case 69: descrpition = Translation.dictionary.Instance["Troubles memory cleared"]; break;
                case 70: descrpition = Translation.dictionary.Instance["User logged in"]; break;
                case 71: descrpition = Translation.dictionary.Instance["User logged out"]; break;
                case 72: descrpition = Translation.dictionary.Instance["Door opened from LCD keypad"]; break;
                case 73: descrpition = Translation.dictionary.Instance["Door opened"]; break;
                case 74: descrpition = Translation.dictionary.Instance["System restored"]; break;
                case 75: descrpition = Translation.dictionary.Instance["ETHM/GPRS key changed"]; break;
                case 76: descrpition = Translation.dictionary.Instance["Messaging test started"]; break;
                case 77: descrpition = Translation.dictionary.Instance["Alarm monitoring delay"]; break;
                case 78: descrpition = !Restore ? Translation.dictionary.Instance["Network cable unplugged"] : Translation.dictionary.Instance["Network cable ok"]; break;
                case 79: descrpition = Translation.dictionary.Instance["Messaging trouble"]; break;
                case 80: descrpition = Translation.dictionary.Instance["Messaging doubtful"]; break;
                case 81: descrpition = Translation.dictionary.Instance["Messaging ok"]; break;
                case 82: descrpition = Translation.dictionary.Instance["Messaging confirmed"]; break;
                case 83: descrpition = Translation.dictionary.Instance["3 wrong access codes"]; break;
                case 84: descrpition = !Restore ? Translation.dictionary.Instance["Alarm - proximity card reader tamper"] : Translation.dictionary.Instance["Proximity card reader restore"]; break;
                case 85: descrpition = Translation.dictionary.Instance["Unauthorised door opening"]; break;
                case 86: descrpition = Translation.dictionary.Instance["User exit"]; break;
                case 87: descrpition = Translation.dictionary.Instance["Partition temporary blocked"]; break;
                case 88: descrpition = !Restore ? Translation.dictionary.Instance["GSM module trouble"] : Translation.dictionary.Instance["GSM module ok"]; break;
                case 89: descrpition = !Restore ? Translation.dictionary.Instance["Long opened door"] : Translation.dictionary.Instance["Long opened door closed"]; break;
                case 90: descrpition = Translation.dictionary.Instance["Download suspended"]; break;
                case 91: descrpition = Translation.dictionary.Instance["Download started"]; break;
                case 92: descrpition = !Restore ? Translation.dictionary.Instance["Alarm - module tamper (verification error)"] : Translation.dictionary.Instance["Module tamper restore (verification ok)"]; break;
                case 93: descrpition = !Restore ? Translation.dictionary.Instance["Alarm - module tamper (lack of presence)"] : Translation.dictionary.Instance["Module tamper restore (presence ok)"]; break;
                case 94: descrpition = !Restore ? Translation.dictionary.Instance["Alarm - module tamper (TMP input)"] : Translation.dictionary.Instance["Module tamper restore (TMP input)"]; break;
                case 95: descrpition = !Restore ? Translation.dictionary.Instance["Output overload"] : Translation.dictionary.Instance["Output overload restore"]; break;
                case 96: descrpition = !Restore ? Translation.dictionary.Instance["No output load"] : Translation.dictionary.Instance["Output load present"]; break;
                case 97: descrpition = !Restore ? Translation.dictionary.Instance["Long zone violation"] : Translation.dictionary.Instance["Long zone violation restore"]; break;
                case 98: descrpition = !Restore ? Translation.dictionary.Instance["No zone violation"] : Translation.dictionary.Instance["No zone violation restore"]; break;
                case 99: descrpition = !Restore ? Translation.dictionary.Instance["Zone violation"] : Translation.dictionary.Instance["Zone restore"]; break;
                case 100: descrpition = !Restore ? Translation.dictionary.Instance["Medical request (button)"] : Translation.dictionary.Instance["Release of medical request button"]; break;
                case 101: descrpition = !Restore ? Translation.dictionary.Instance["Medical request (remote)"] : Translation.dictionary.Instance["Remote medical request restore"]; break;
                // Gaps in the numbering, such as 102 to 109 before this case, fall through to the
                // Unknown text set above.
                case 110: descrpition = !Restore ? Translation.dictionary.Instance["Fire alarm"] : Translation.dictionary.Instance["Fire alarm zone restore"]; break;
                case 111: descrpition = !Restore ? Translation.dictionary.Instance["Fire alarm (smoke detector)"] : Translation.dictionary.Instance["Smoke detector zone restore"]; break;
                case 112: descrpition = !Restore ? Translation.dictionary.Instance["Fire alarm (combustion)"] : Translation.dictionary.Instance["Combustion zone restore"]; break;
                case 113: descrpition = !Restore ? Translation.dictionary.Instance["Fire alarm (water flow)"] : Translation.dictionary.Instance["Water flow detection restore"]; break;
                case 114: descrpition = !Restore ? Translation.dictionary.Instance["Fire alarm (temperature sensor)"] : Translation.dictionary.Instance["Temperature sensor zone restore"]; break;
                case 115: descrpition = !Restore ? Translation.dictionary.Instance["Fire alarm (button)"] : Translation.dictionary.Instance["Release of fire alarm button"]; break;
                case 116: descrpition = !Restore ? Translation.dictionary.Instance["Fire alarm (duct)"] : Translation.dictionary.Instance["Duct zone restore"]; break;
                case 117: descrpition = !Restore ? Translation.dictionary.Instance["Fire alarm (flames detected)"] : Translation.dictionary.Instance["Flames detection zone restore"]; break;
                case 120: descrpition = Translation.dictionary.Instance["PANIC alarm (keypad)"]; break;
                case 121: descrpition = Translation.dictionary.Instance["DURESS alarm"]; break;
                case 122: descrpition = !Restore ? Translation.dictionary.Instance["Silent PANIC alarm"] : Translation.dictionary.Instance["Silent panic alarm zone restore"]; break;
                case 123: descrpition = !Restore ? Translation.dictionary.Instance["Audible PANIC alarm"] : Translation.dictionary.Instance["Audible panic alarm zone restore"]; break;
                case 126: descrpition = Translation.dictionary.Instance["Alarm - no guard"]; break;
                case 130: descrpition = !Restore ? Translation.dictionary.Instance["Burglary alarm"] : Translation.dictionary.Instance["Zone restore"]; break;
                case 131: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (perimeter zone)"] : Translation.dictionary.Instance["Perimeter zone restore"]; break;
                case 132: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (interior zone)"] : Translation.dictionary.Instance["Interior zone restore"]; break;
                case 133: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (24h burglary zone)"] : Translation.dictionary.Instance["24h burglary zone restore"]; break;
                case 134: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (entry/exit zone)"] : Translation.dictionary.Instance["Entry/exit zone restore"]; break;
                case 135: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (day/night zone)"] : Translation.dictionary.Instance["Day/night zone restore"]; break;
                case 136: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (exterior zone)"] : Translation.dictionary.Instance["Exterior zone restore"]; break;
                case 137: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (tamper perimeter)"] : Translation.dictionary.Instance["Tamper perimeter zone restore"]; break;
                case 139: descrpition = Translation.dictionary.Instance["Verified alarm"]; break;
                case 143: descrpition = !Restore ? Translation.dictionary.Instance["Alarm - communication bus trouble"] : Translation.dictionary.Instance["Communication bus ok"]; break;
                case 144: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (zone tamper)"] : Translation.dictionary.Instance["Zone tamper restore"]; break;
                case 145: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (module tamper)"] : Translation.dictionary.Instance["Module tamper restore"]; break;
                case 150: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (24h no burglary zone)"] : Translation.dictionary.Instance["24h no burglary zone restore"]; break;
                case 151: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (gas detector)"] : Translation.dictionary.Instance["Gas detection zone restore"]; break;
                case 152: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (refrigeration)"] : Translation.dictionary.Instance["Refrigeration zone restore"]; break;
                case 153: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (heat loss)"] : Translation.dictionary.Instance["Heat loss zone restore"]; break;
                case 154: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (water leak)"] : Translation.dictionary.Instance["Water leak zone restore"]; break;
                case 155: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (protection loop break)"] : Translation.dictionary.Instance["Protection loop break zone restore"]; break;
                case 156: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (day/night zone tamper)"] : Translation.dictionary.Instance["Day/night zone tamper restore"]; break;
                case 157: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (low gas level)"] : Translation.dictionary.Instance["Low gas level zone restore"]; break;
                case 158: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (high temperature)"] : Translation.dictionary.Instance["High temperature zone restore"]; break;
                case 159: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (low temperature)"] : Translation.dictionary.Instance["Low temperature zone restore"]; break;
                case 161: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (no air flow)"] : Translation.dictionary.Instance["No air flow zone restore"]; break;
                case 162: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (carbon monoxide detected)"] : Translation.dictionary.Instance["Restore of carbon monoxide (CO) detection"]; break;
                case 163: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (tank level)"] : Translation.dictionary.Instance["Restore of tank level"]; break;
                case 200: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (fire protection loop)"] : Translation.dictionary.Instance["Fire protection loop zone restore"]; break;
                case 201: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (low water pressure)"] : Translation.dictionary.Instance["Low water pressure zone restore"]; break;
                case 202: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (low CO2 pressure)"] : Translation.dictionary.Instance["Low CO2 pressure zone restore"]; break;
                case 203: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (valve sensor)"] : Translation.dictionary.Instance["Valve sensor zone restore"]; break;
                case 204: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (low water level)"] : Translation.dictionary.Instance["Low water level zone restore"]; break;
                case 205: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (pump activated)"] : Translation.dictionary.Instance["Pump stopped"]; break;
                case 206: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (pump trouble)"] : Translation.dictionary.Instance["Pump ok"]; break;
                case 220: descrpition = !Restore ? Translation.dictionary.Instance["Keybox open"] : Translation.dictionary.Instance["Keybox restore"]; break;
                case 301: descrpition = !Restore ? Translation.dictionary.Instance["AC supply trouble"] : Translation.dictionary.Instance["AC supply ok"]; break;
                case 302: descrpition = !Restore ? Translation.dictionary.Instance["Low battery voltage"] : Translation.dictionary.Instance["Battery ok"]; break;
                case 303: descrpition = Translation.dictionary.Instance["RAM memory error"]; break;
                case 305: descrpition = Translation.dictionary.Instance["Main panel restart"]; break;
                case 306: descrpition = !Restore ? Translation.dictionary.Instance["Main panel settings reset"] : Translation.dictionary.Instance["System settings restored from FLASH memory"]; break;
                case 312: descrpition = !Restore ? Translation.dictionary.Instance["Supply output overload"] : Translation.dictionary.Instance["Supply output overload restore"]; break;
                case 330: descrpition = !Restore ? Translation.dictionary.Instance["Proximity card reader trouble"] : Translation.dictionary.Instance["Proximity card reader ok"]; break;
                case 333: descrpition = !Restore ? Translation.dictionary.Instance["Communication bus trouble"] : Translation.dictionary.Instance["Communication bus ok"]; break;
                case 339: descrpition = Translation.dictionary.Instance["Module restart"]; break;
                case 344: descrpition = !Restore ? Translation.dictionary.Instance["Receiver jam detected"] : Translation.dictionary.Instance["Receiver jam ended"]; break;
                case 350: descrpition = !Restore ? Translation.dictionary.Instance["Transmission to monitoring station trouble"] : Translation.dictionary.Instance["Transmission to monitoring station ok"]; break;
                case 351: descrpition = !Restore ? Translation.dictionary.Instance["Telephone line troubles"] : Translation.dictionary.Instance["Telephone line ok"]; break;
                case 370: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (auxiliary zone perimeter tamper)"] : Translation.dictionary.Instance["Auxiliary zone perimeter tamper restore"]; break;
                case 373: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (fire sensor tamper)"] : Translation.dictionary.Instance["Fire sensor tamper restore"]; break;
                case 380: descrpition = !Restore ? Translation.dictionary.Instance["Zone trouble (masking)"] : Translation.dictionary.Instance["Zone ok (masking)"]; break;
                case 381: descrpition = !Restore ? Translation.dictionary.Instance["Radio connection troubles"] : Translation.dictionary.Instance["Radio connection ok"]; break;
                case 383: descrpition = !Restore ? Translation.dictionary.Instance["Alarm (zone tamper)"] : Translation.dictionary.Instance["Zone tamper restore"]; break;
                case 384: descrpition = !Restore ? Translation.dictionary.Instance["Low voltage on radio zone battery"] : Translation.dictionary.Instance["Voltage on radio zone battery ok"]; break;
                case 388: descrpition = !Restore ? Translation.dictionary.Instance["Zone trouble (masking)"] : Translation.dictionary.Instance["Zone ok (masking)"]; break;
                // For the codes in 400 to 409 that test Restore, the Restore form is the arming
                // text, so true means Arm. GetLogType follows the same rule and returns
                // ArmPartition only when Restore is set.
                case 400: descrpition = !Restore ? Translation.dictionary.Instance["Disarm"] : Translation.dictionary.Instance["Arm"]; break;
                case 401: descrpition = !Restore ? Translation.dictionary.Instance["Disarm by user"] : Translation.dictionary.Instance["Arm by user"]; break;
                case 402: descrpition = !Restore ? Translation.dictionary.Instance["Group disarm"] : Translation.dictionary.Instance["Group arm"]; break;
                case 403: descrpition = !Restore ? Translation.dictionary.Instance["Auto-disarm"] : Translation.dictionary.Instance["Auto-arm"]; break;
                case 404: descrpition = !Restore ? Translation.dictionary.Instance["Late disarm by user"] : Translation.dictionary.Instance["Late arm by user"]; break;
                case 405: descrpition = !Restore ? Translation.dictionary.Instance["Deferred disarm by user"] : Translation.dictionary.Instance["Deferred arm by user"]; break;
                case 406: descrpition = Translation.dictionary.Instance["Alarm cleared"]; break;
                case 407: descrpition = !Restore ? Translation.dictionary.Instance["Remote disarm"] : Translation.dictionary.Instance["Remote arm"]; break;
                case 408: descrpition = Translation.dictionary.Instance["Quick arm"]; break;
                case 409: descrpition = !Restore ? Translation.dictionary.Instance["Disarm by zone"] : Translation.dictionary.Instance["Arm by zone"]; break;
                case 411: descrpition = Translation.dictionary.Instance["Callback made"]; break;
                case 412: descrpition = Translation.dictionary.Instance["Download successfully finished"]; break;
                case 413: descrpition = Translation.dictionary.Instance["Unsuccessful remote download attempt"]; break;
                case 421: descrpition = Translation.dictionary.Instance["Access denied"]; break;
                case 422: descrpition = Translation.dictionary.Instance["User access"]; break;
                case 423: descrpition = Translation.dictionary.Instance["Alarm - armed partition door opened"]; break;
                case 441: descrpition = Translation.dictionary.Instance["Arm (STAY mode)"]; break;
                case 442: descrpition = Translation.dictionary.Instance["Arm by zone (STAY mode)"]; break;
                case 454: descrpition = Translation.dictionary.Instance["Arming failed"]; break;
                case 458: descrpition = Translation.dictionary.Instance["Delay activation time started"]; break;
                case 461: descrpition = Translation.dictionary.Instance["Alarm (3 wrong access codes)"]; break;
                case 462: descrpition = !Restore ? Translation.dictionary.Instance["Guard round"] : Translation.dictionary.Instance["Guard round"]; break;
                case 570: descrpition = !Restore ? Translation.dictionary.Instance["Zone bypass"] : Translation.dictionary.Instance["Zone unbypass"]; break;
                case 571: descrpition = !Restore ? Translation.dictionary.Instance["Fire zone bypass"] : Translation.dictionary.Instance["Fire zone unbypass"]; break;
                case 572: descrpition = !Restore ? Translation.dictionary.Instance["24h zone bypass"] : Translation.dictionary.Instance["24h zone unbypass"]; break;
                case 573: descrpition = !Restore ? Translation.dictionary.Instance["Burglary zone bypass"] : Translation.dictionary.Instance["Burglary zone unbypass"]; break;
                case 574: descrpition = !Restore ? Translation.dictionary.Instance["Group zone bypass"] : Translation.dictionary.Instance["Group zone unbypass"]; break;
                case 575: descrpition = !Restore ? Translation.dictionary.Instance["Zone auto-bypassed (violations)"] : Translation.dictionary.Instance["Zone auto-unbypassed (violations)"]; break;
                case 601: descrpition = Translation.dictionary.Instance["Manual transmission test"]; break;
                case 602: descrpition = Translation.dictionary.Instance["Transmission test"]; break;
                case 604: descrpition = !Restore ? Translation.dictionary.Instance["Fire/technical zones test"] : Translation.dictionary.Instance["End of fire/technical zones test"]; break;
                case 607: descrpition = !Restore ? Translation.dictionary.Instance["Burglary zones test"] : Translation.dictionary.Instance["End of burglary zones test"]; break;
                case 611: descrpition = Translation.dictionary.Instance["Zone test ok"]; break;
                case 612: descrpition = Translation.dictionary.Instance["Zone not tested"]; break;
                case 613: descrpition = Translation.dictionary.Instance["Burglary zone test ok"]; break;
                case 614: descrpition = Translation.dictionary.Instance["Fire zone test ok"]; break;
                case 615: descrpition = Translation.dictionary.Instance["Panic zone test ok"]; break;
                case 621: descrpition = Translation.dictionary.Instance["Reset of event log"]; break;
                case 622: descrpition = Translation.dictionary.Instance["Event log 50% full"]; break;
                case 623: descrpition = Translation.dictionary.Instance["Event log 90% full"]; break;
                case 625: descrpition = !Restore ? Translation.dictionary.Instance["Setting system real-time clock"] : Translation.dictionary.Instance["System real-time clock trouble"]; break;
                case 627: descrpition = Translation.dictionary.Instance["Service mode started"]; break;
                case 628: descrpition = Translation.dictionary.Instance["Service mode finished"]; break;
                case 985: descrpition = Translation.dictionary.Instance["Exit time started"]; break;
                case 986: descrpition = Translation.dictionary.Instance["Warning alarm"]; break;
                case 987: descrpition = Translation.dictionary.Instance["Warning alarm cleared"]; break;
                case 988: descrpition = Translation.dictionary.Instance["Arming aborted"]; break;
                case 989: descrpition = !Restore ? Translation.dictionary.Instance["User logged in (INT-VG)"] : Translation.dictionary.Instance["User logged out (INT-VG)"]; break;
                case 990: descrpition = !Restore ? Translation.dictionary.Instance["No connection with KNX system"] : Translation.dictionary.Instance["Connection with KNX system ok"]; break;
                case 991: descrpition = !Restore ? Translation.dictionary.Instance["Zone auto-bypassed (tamper violations)"] : Translation.dictionary.Instance["Zone auto-unbypassed (tamper violations)"]; break;
                case 992: descrpition = Translation.dictionary.Instance["Confirmed troubles"]; break;
                case 993: descrpition = Translation.dictionary.Instance["Confirmed use of RX key fob with low battery"]; break;
                case 994: descrpition = Translation.dictionary.Instance["Confirmed use of ABAX key fob with low battery"]; break;
                case 995: descrpition = !Restore ? Translation.dictionary.Instance["Remote RX key fob with low battery used"] : Translation.dictionary.Instance["Remote RX key fob with low battery used"]; break;
                case 996: descrpition = !Restore ? Translation.dictionary.Instance["Remote ABAX key fob with low battery used"] : Translation.dictionary.Instance["Remote ABAX key fob with low battery used"]; break;
                case 997: descrpition = !Restore ? Translation.dictionary.Instance["Long transmitter busy state"] : Translation.dictionary.Instance["Restore of long transmitter busy state"]; break;
                case 998: descrpition = Translation.dictionary.Instance["Transmission test (station 1)"]; break;
                case 999: descrpition = Translation.dictionary.Instance["Transmission test (station 2)"]; break;
                case 1000: descrpition = !Restore ? Translation.dictionary.Instance["Trouble (zone)"] : Translation.dictionary.Instance["Trouble restore (zone)"]; break;
                case 1001: descrpition = Translation.dictionary.Instance["Forced arming"]; break;
                case 1002: descrpition = !Restore ? Translation.dictionary.Instance["No network (PING test)"] : Translation.dictionary.Instance["Network ok (PING test)"]; break;
                case 1003: descrpition = Translation.dictionary.Instance["Arming aborted"]; break;
                case 1005: descrpition = Translation.dictionary.Instance["ETHM-1-downloading started"]; break;
                case 1006: descrpition = !Restore ? Translation.dictionary.Instance["Current battery test - absent/low voltage"] : Translation.dictionary.Instance["Current battery test - ok"]; break;
                case 1007: descrpition = Translation.dictionary.Instance["Exit time started"]; break;
                case 1008: descrpition = Translation.dictionary.Instance["Exit time started"]; break;
                case 1009: descrpition = !Restore ? Translation.dictionary.Instance["SMS control - begin"] : Translation.dictionary.Instance["SMS control - end"]; break;
                case 1010: descrpition = Translation.dictionary.Instance["SMS with no control received"]; break;
                case 1011: descrpition = Translation.dictionary.Instance["SMS from unauthorized telephone received"]; break;
                case 1012: descrpition = Translation.dictionary.Instance["CSD-downloading started"]; break;
                case 1013: descrpition = Translation.dictionary.Instance["GPRS-downloading started"]; break;
                case 1014: descrpition = !Restore ? Translation.dictionary.Instance["No signal on DSR input"] : Translation.dictionary.Instance["Signal on DSR input ok"]; break;
                case 1015: descrpition = !Restore ? Translation.dictionary.Instance["Time server error"] : Translation.dictionary.Instance["Time server ok"]; break;
                case 1016: descrpition = Translation.dictionary.Instance["Time synchronization started"]; break;
                case 1017: descrpition = Translation.dictionary.Instance["SMS messaging ok"]; break;
                case 1018: descrpition = Translation.dictionary.Instance["SMS messaging failed"]; break;
                case 1019: descrpition = !Restore ? Translation.dictionary.Instance["Remote key fob used"] : Translation.dictionary.Instance["Remote key fob used"]; break;
                case 1020: descrpition = Translation.dictionary.Instance["LCD/PTSA/ETHM-1 initiation error"]; break;
                case 1021: descrpition = Translation.dictionary.Instance["LCD/PTSA/ETHM-1 initiation ok"]; break;
                case 1022: descrpition = Translation.dictionary.Instance["DOWNLOAD request from ETHM-1 module"]; break;
                case 1023: descrpition = Translation.dictionary.Instance["Tamper info cleared"]; break;
            }
            // The appended time is the value integra.GetIntegraTime() returns when this call runs,
            // formatted with the pattern HH:mm:ss. It is not EvDateTime. Because the builders all
            // use this method, every log text they produce carries this second line.
            return descrpition + "\n" + Translation.Texts.IntegrationTime + ": " + integra.GetIntegraTime().ToString("HH:mm:ss");
        }
        /// <summary>
        /// Returns the event time built from the Year, Month, Day, Hour and Minute fields. Fields
        /// that form no valid date (for example month 0) give the local time at reading.
        /// </summary>
        public DateTime EvDateTime
        {
            get
            {
                try
                {
                    // Seconds are fixed at 0 because the record has no seconds field. Any part out
                    // of range, such as Month 13 or Day 31 in a 30-day month, makes the
                    // constructor throw ArgumentOutOfRangeException and sends control to the
                    // catch.
                    return new DateTime(Year, Month, Day, Hour, Minute, 0);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Falling back to the current time makes an unbuildable timestamp look new.
                    // This matters in GetZoneEvent, where only recent events set the detector's
                    // alarm state.
                    return DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Maps EventCode, and Restore for some codes, to the category that every log built here
        /// carries. It is a computed property, so each read runs the switch again. The builders
        /// read it several times per event; each read is only a switch over the unchanged fields.
        /// </summary>
        public Logs.Enum.LogType GetLogType
        {
            get
            {
                switch (EventCode)
                {
                    // Clock events (summer and winter time changes, clock set, code 625) map to
                    // SystemInfo.
                    case 41:
                    case 42:
                    case 68:
                    case 625: return Logs.Enum.LogType.SystemInfo;
                    case 37: return Logs.Enum.LogType.Info;
                    case 39:
                    case 611:
                    case 612:
                    case 613:
                    case 614:
                    // Zone test results and the vibration test result are logged under the Disarm
                    // category.
                    case 615: return Logs.Enum.LogType.Disarm;
                    // Code 47 is the output switched remotely. GetOutputEvent builds its log, and
                    // this category is what distinguishes switch-on from switch-off there.
                    case 47: return Restore ? Logs.Enum.LogType.RemoteDisabled : Logs.Enum.LogType.RemoteActivated;

                    // Every code in this list gives SpecialEvents whatever Restore holds.
                    // GetZoneEvent, GetACLog and GetDoorEvent treat SpecialEvents with Restore
                    // false as an alarm and build an Alarm instead of a plain log, so adding a
                    // code here can turn its events into alarms.
                    case 84:
                    case 85:
                    case 92:
                    case 93:
                    case 94:
                    case 110:
                    case 111:
                    case 112:
                    case 113:
                    case 114:
                    case 115:
                    case 116:
                    case 117:
                    case 120:
                    case 126:
                    case 131:
                    case 132:
                    case 133:
                    case 134:
                    case 135:
                    case 136:
                    case 137:
                    case 139:
                    case 143:
                    case 151:
                    case 152:
                    case 153:
                    case 154://Alarm (water leak)
                    case 155:
                    case 156:
                    case 157:
                    case 158:
                    case 159:
                    case 161:
                    case 162:
                    case 163:
                    case 200:
                    case 201:
                    case 202:
                    case 203:
                    case 204:
                    case 205:
                    case 206:
                    case 423://Alarm - armed partition door opened
                    case 461:// Alarm (3 wrong access codes)
                        return Logs.Enum.LogType.SpecialEvents;
                    case 122:
                    case 123:
                    // For example, code 130 with Restore false gives SpecialEvents, which the
                    // builders turn into an alarm. With Restore true it gives
                    // SpecialEventPanelStatusChange, which no builder here treats as an alarm.
                    case 130: return Restore ? Logs.Enum.LogType.SpecialEventPanelStatusChange : Logs.Enum.LogType.SpecialEvents;
                    // Duress gets its own category. GetLog sends code 121 straight to a
                    // device-level Alarm unless Restore is set.
                    case 121: return Logs.Enum.LogType.SpecialEventPanic;

                    // Authorizations
                    case 421: return Logs.Enum.LogType.UnauthorizedKeyAccess;
                    case 73:
                    case 86:
                    case 422: return Logs.Enum.LogType.AuthorizedKeyAccess;

                    // Troubles
                    case 145:
                    case 370://Alarm (auxiliary zone perimeter tamper)
                    case 373:// Alarm (fire sensor tamper)
                    case 380://Zone trouble (masking)
                    case 383://Alarm (zone tamper)
                        return Logs.Enum.LogType.TamperPartitionTrouble;
                    // Code 144 leaves the alarm categories on restore, so GetZoneEvent writes a
                    // plain DeviceLog for it. The codes just above stay TamperPartitionTrouble
                    // even on restore, but their builders still test Restore before building an
                    // Alarm.
                    case 144: return Restore ? Logs.Enum.LogType.TamperPartitionRestore : Logs.Enum.LogType.TamperPartitionTrouble;
                    case 388: return Restore ? Logs.Enum.LogType.ZoneMaskingRestore : Logs.Enum.LogType.ZoneMaskingTrouble;

                    //ARM & DISARM
                    case 400:
                    case 401:
                    case 402:
                    case 403:
                    case 404:
                    case 405:
                    case 407:
                    case 408:
                    case 409:
                    case 441:
                    case 442:
                    // For every code in this list, the category depends on the Restore flag alone:
                    // true gives ArmPartition, false gives DisarmPartition.
                    case 1001: return Restore ? Logs.Enum.LogType.ArmPartition : Logs.Enum.LogType.DisarmPartition;

                    //Bypass and Unbypass
                    case 571:
                    case 572:
                    case 573:
                    case 574:
                    case 575: return Logs.Enum.LogType.BypassTrouble;
                    // Only code 570 can report BypassRestore. Codes 571 to 575 stay BypassTrouble
                    // even when Restore is set.
                    case 570: return Restore ? Logs.Enum.LogType.BypassRestore : Logs.Enum.LogType.BypassTrouble;

                    // Door left open. Its restore maps to the Restored variant, and GetDoorEvent
                    // writes both as DeviceLogs because neither is SpecialEvents.
                    case 89: return Restore ? Logs.Enum.LogType.DoorCloseAfterAlarmRestored : Logs.Enum.LogType.DoorCloseAfterAlarm;
                    case 44: return Logs.Enum.LogType.DoorCloseManual;
                    case 45:
                        return Logs.Enum.LogType.PasswordOrKeypad;
                    // Any unlisted code falls to NonHardDefined, including many codes that have a
                    // description above.
                    default: return Logs.Enum.LogType.NonHardDefined;
                }
            }
        }

        /// <summary>
        /// Picks a builder by EventCode. It reports through isPartitionOrZone whether the event
        /// went to a zone or partition builder (true) or elsewhere (false). The result can be null:
        /// the zone, partition, output and door builders return null when no matching object is
        /// registered under the device. Only codes 84, 110 and 111 fall back when that happens.
        /// </summary>
        public Log GetLog(IntegraEthn integra,out bool isPartitionOrZone)
        {
            // Every branch below assigns both log and isPartitionOrZone before its break, which
            // the out parameter requires.
            Log log = null;
            switch (EventCode)
            {
                // Zone group: violations, tampers, bypasses and tests tied to one detector.
                // GetZoneEvent finds the detector from SourceNb and UserNb and returns null if
                // none matches, so these events are not logged when the detector is not
                // registered.
                case 4:
                case 5:
                case 39:
                case 97:
                case 98:
                case 99:
                case 122:
                case 123:
                case 130:
                case 131:
                case 132:
                case 133:
                case 134:
                case 135:
                case 136:
                case 137:
                case 144:
                case 151:
                case 152:
                case 153:
                case 154:
                case 155:
                case 156:
                case 157:
                case 158:
                case 159:
                case 161:
                case 162:
                case 163:
                case 380:
                case 383://tamper
                case 388:
                case 570:
                case 571:
                case 572:
                case 573:
                case 574:
                case 575:
                case 611:
                case 612:
                case 613:
                case 614:
                case 615:
                    // For alarm categories without Restore, this call also sets Kernel states and
                    // may add a partition alarm before returning.
                    log = GetZoneEvent(integra);
                    isPartitionOrZone = true;
                    break;
                // Partition group: first-code, blocking, arming and disarming events.
                // GetPartitionEvent finds the partition with number PartitionNb + 1.
                case 37:
                case 44:
                case 45:
                case 87:// Partition temporary blocked
                case 400:
                case 401:
                case 402:
                case 403:
                case 404:
                case 405:
                case 407:
                case 408:
                case 409:
                case 441:
                case 442:
                case 454:
                case 1001:
                case 1007:
                case 1008:
                    log = GetPartitionEvent(integra);
                    isPartitionOrZone = true;
                    break;
                // Output group: codes 47, 95 and 96 name an output by SourceNb.
                case 47:
                case 95:
                case 96:
                    log = GetOutputEvent(integra);
                    isPartitionOrZone = false;
                    break;
                // Codes 84 and 110 try the detector first. If no detector matches, the event is
                // still logged against the device itself: as an Alarm named after integra, or as a
                // DeviceLog when Restore is set.
                case 84:
                case 110:
                    log = GetZoneEvent(integra);
                    if (log == null)
                    {
                        log = Restore ? GetDefault(integra) : new Alarm(GetLogType, integra, integra.Name, GetEventDescription(integra), EvDateTime);
                    }
                    isPartitionOrZone = true;
                    break;
                // Code 111 uses the same zone-first rule as 84 and 110, in a case of its own.
                case 111:
                    log = GetZoneEvent(integra);
                    if (log == null)
                    {
                        log = Restore ? GetDefault(integra) : new Alarm(GetLogType, integra, integra.Name, GetEventDescription(integra), EvDateTime);

                    }
                    isPartitionOrZone = true;
                    break;
                // These codes never look up a zone or door. Restore alone decides the log kind
                // here, not GetLogType. For example, code 205 with Restore false gives a
                // device-level Alarm for pump activated; with Restore true it gives a DeviceLog
                // with the pump stopped text.
                case 112:
                case 113:
                case 114:
                case 115:
                case 116:
                case 117:
                case 120:
                case 121:
                case 126:
                case 139:
                case 143:
                case 201:
                case 202:
                case 203:
                case 204:
                case 205:
                case 206:
                case 370:
                case 373:
                case 461:// Alarm (3 wrong access codes)
                    log = Restore ? GetDefault(integra) : new Alarm(GetLogType, integra, integra.Name, GetEventDescription(integra), EvDateTime);
                    isPartitionOrZone = false;
                    break;
                // Access-control group: door and module codes handled by GetACLog, which attaches
                // the user found by SourceNb and picks the door from PartitionNb.
                case 72:
                case 86:
                case 92:
                case 93:
                case 94:
                case 145:
                case 421:
                case 422:
                    log = GetACLog(integra);
                    isPartitionOrZone = false;
                    break;
                // A user was added or changed. The event is first logged against the device, then
                // this event is passed to integra.AskForNewUser. The log is already built, so it
                // does not depend on that call.
                case 9:
                case 11:
                    log = GetDefault(integra);
                    integra.AskForNewUser(this);
                    isPartitionOrZone = false;
                    break;
                // A user was removed. The order is the same: first the device log, then
                // integra.AskForRemoveUser with this event.
                case 13:
                    log = GetDefault(integra);
                    integra.AskForRemoveUser(this);
                    isPartitionOrZone = false;
                    break;
                // Code 10 goes to AskForChangeOfUser, while 11 above goes to AskForNewUser. Each
                // is logged against the device before the call.
                case 10:
                    log = GetDefault(integra);
                    integra.AskForChangeOfUser(this);
                    isPartitionOrZone = false;
                    break;
                // Door group: codes 73, 85 and 89 name a door through SourceNb minus 129, as
                // resolved in GetDoorEvent.
                case 73:
                case 85:
                case 89:
                    log = GetDoorEvent(integra);
                    isPartitionOrZone = false;
                    break;
                // Any other code is logged against the device with its description and GetLogType
                // category. The value this builder returns is never null.
                default:
                    log = GetDefault(integra);
                    isPartitionOrZone = false;
                    break;
            }
            // The result can be null for the zone, partition, output and door groups, as noted
            // above.
            return log;
        }

        /// <summary>
        /// Builds an access-control entry for a door or module event. The door is found by number
        /// and the user by SourceNb. The entry is an Alarm only for alarm categories without
        /// Restore; otherwise it is an ACLog that carries the user's id, name and number.
        /// </summary>
        private Log GetACLog(IntegraEthn integra)
        {
            int doorNumber = PartitionNb;
            if(Restore)
            {
                // Restore events use door numbers shifted by 32. For example, PartitionNb 3 looks
                // up door 3, or door 35 when Restore is set.
                doorNumber =  PartitionNb + 32;
            }
            AppObject source = integra;
            // Takes the first IntegraDoor under the device with that DoorNb. When none matches,
            // the entry stays on the device object itself.
            var door = AppObjects.Instance.GetAppObjectsForParentId(integra.Id).Where(d => d is IntegraDoor && (d as IntegraDoor).DoorNb == doorNumber ).Select(d=>d as IntegraDoor).FirstOrDefault();
            if(door !=null)
            {
                source = door;
            }
            // The user is looked up through integra.getPersonel. When nobody is found, id stays 0
            // and name stays empty, and the entry is still written.
            var person = integra.getPersonel(SourceNb);
            long id = 0;
            string name = string.Empty;
            if (person != null)
            {
                id = person.Id;
                name = person.Name;
            }
            // Among the codes routed here, only 92, 93 and 94 (SpecialEvents) and 145
            // (TamperPartitionTrouble) pass this test. When Restore is false they return an Alarm
            // without the user fields.
            if (GetLogType == Logs.Enum.LogType.SpecialEvents || GetLogType == Logs.Enum.LogType.TamperPartitionTrouble)
            {
                if (!Restore)
                {
                    return new Alarm(GetLogType, source, source.Name, GetEventDescription(integra), EvDateTime);
                }
            }
            // For example, code 421 with SourceNb 7 gives an UnauthorizedKeyAccess ACLog whose
            // text ends with the translated user-number label followed by 7.
            return new ACLog(GetLogType, id, name, source, source.Name, GetEventDescription(integra) + " " + Translation.dictionary.Instance["User number: "] + SourceNb.ToString(), EvDateTime);
        }

        /// <summary>
        /// Fallback log against the device itself, with the event's text and category. The
        /// description call casts dev to IntegraEthn, and every caller in this class passes its
        /// IntegraEthn argument.
        /// </summary>
        private Log GetDefault(CommonSystem dev)
        {
            return new DeviceLog(GetLogType, dev, dev.Name, GetEventDescription(dev as IntegraEthn), EvDateTime, true);
        }

        /// <summary>
        /// Finds the detector for the event and builds its log. For alarm categories without
        /// Restore, it also raises alarm states on the detector and on its partition. Returns null
        /// when no detector matches, so no state is changed in that case.
        /// </summary>
        private Log GetZoneEvent(IntegraEthn integra)
        {
            int number = SourceNb;
            if (UserNb == 1)
            {
                // UserNb 1 shifts the detector number by 128. For example, SourceNb 5 gives
                // detector 5, or 133 when UserNb is 1. Any other UserNb value leaves the number
                // unchanged.
                number +=128;
            }
            Log log = null;
            // Takes the first IntegraDetector under the device whose DetectorNb equals the
            // computed number.
            var zone = AppObjects.Instance.GetAppObjectsForParentId(integra.Id).Where(d => d is IntegraDetector && (d as IntegraDetector).DetectorNb == number).Select(d => d as IntegraDetector).FirstOrDefault();
            if (zone != null)
            {
                // SpecialEvents or TamperPartitionTrouble with Restore false is the alarm path.
                // Every other case falls to the DeviceLog below.
                if (GetLogType == Logs.Enum.LogType.SpecialEvents || GetLogType == Logs.Enum.LogType.TamperPartitionTrouble)
                {
                    if (!Restore)
                    {
                        log = new Alarm(GetLogType, zone, zone.Name, GetEventDescription(integra), EvDateTime);
                        // alarmProgram is set on every alarm whatever the event's age, unlike the
                        // alarm state set further down.
                        Kernel.Instance.SetState(zone, State.alarmProgram, true);

                        // The partition is matched by the detector's own PartitionNb, not by the
                        // event's PartitionNb + 1 that GetPartitionEvent uses.
                        var part = AppObjects.Instance.GetAppObjectsForParentId(integra.Id).Where(ob => ob is IntegraPartition && (ob as IntegraPartition).PartitionNb == zone.PartitionNb).Select(ob=>ob as IntegraPartition).FirstOrDefault();
                        if(part !=null)
                        {
                            // The partition alarm is added to Kernel here and is not part of the
                            // return value. So one zone alarm can produce two Alarm entries: this
                            // one for the partition and the returned one for the detector.
                            Kernel.Instance.AddLog(new Alarm(GetLogType, part, part.Name, GetEventDescription(integra), EvDateTime));
                            Kernel.Instance.SetState(part, State.alarmProgram, true);
                        }

                        //Only alarms newer than 10 minutes set the alarm state
                        if (EvDateTime > DateTime.Now.AddMinutes(-10))
                        {
                            // For example, an event stamped 15 minutes before processing still
                            // returns the detector Alarm and sets alarmProgram, but not alarm. A
                            // timestamp EvDateTime cannot build is replaced by the current time,
                            // so it always counts as recent.
                            Kernel.Instance.SetState(zone, State.alarm, true);
                        }
                        // Returns before the DeviceLog below, so an alarm produces no extra device
                        // log for the detector.
                        return log;
                    }
                }
                var m_LogType = GetLogType;
                // Non-alarm path: restores and all other categories get a plain DeviceLog on the
                // detector.
                log = new DeviceLog(m_LogType, zone, zone.Name, GetEventDescription(integra), EvDateTime, true);
                if (m_LogType == Logs.Enum.LogType.SpecialEvents || m_LogType == Logs.Enum.LogType.TamperPartitionTrouble)
                {
                    if (!Restore)
                    {
                        Kernel.Instance.SetState(zone, State.alarmProgram, true);
                    }
                }
            }
            return log;
        }

        /// <summary>
        /// Logs an event on a partition, adding the name of the person behind it when one is found.
        /// Returns null when no partition with the computed number is registered under the device.
        /// </summary>
        private Log GetPartitionEvent(IntegraEthn integra)
        {
            Log log = null;
            // The partition number is the event's PartitionNb plus 1. For example, PartitionNb 0
            // targets partition 1.
            var part = AppObjects.Instance.GetAppObjectsForParentId(integra.Id).Where(p => p is IntegraPartition && (p as IntegraPartition).PartitionNb == PartitionNb + 1).Select(p => p as IntegraPartition).FirstOrDefault();
            if (part != null)
            {
                string description = GetEventDescription(integra);

                // This person search differs from the one in GetACLog. It scans
                // Persons.Instance.LPersons for objects whose runtime type is exactly Personnel
                // (subclasses do not match), with number equal to SourceNb and deviceId equal to
                // this device's Id. Users of other devices with the same number are therefore
                // skipped.
                var person = Persons.Instance.LPersons.Where(xx => xx.GetType() == typeof(Personnel) && (xx as Personnel).number == SourceNb && (xx as Personnel).deviceId == integra.Id).FirstOrDefault();
                if (person != null)
                {
                    // The name goes after the whole description, including its time line. For
                    // example, "Disarm by user", a new line and the time line, then " - " and the
                    // name.
                    description += " - " + person.Name;
                }

                // Always a DeviceLog, even for an alarm category, so partition events never create
                // Alarm entries in this method.
                log = new DeviceLog(GetLogType, part, part.Name, description, EvDateTime, true);
            }
            return log;
        }

        /// <summary>
        /// Logs door events on the IntegraDoor found through SourceNb. It builds an Alarm or a
        /// DeviceLog depending on category and Restore, and returns null when no door applies.
        /// </summary>
        private Log GetDoorEvent(IntegraEthn integra)
        {
            Log log = null;
            // For example, SourceNb 131 gives door 2. SourceNb 129 or less gives 0 or a negative
            // number, and the method returns null without a lookup.
            var nb = SourceNb - 129;
            if (nb > 0)
            {
                var door = AppObjects.Instance.GetAppObjectsForParentId(integra.Id).Where(p => p is IntegraDoor && (p as IntegraDoor).DoorNb == nb).Select(p => p as IntegraDoor).FirstOrDefault();
                if (door != null)
                {
                    string description = GetEventDescription(integra);
                    // Of the codes routed here, only 85 maps to SpecialEvents, so only an
                    // unauthorised opening without Restore becomes an Alarm. Codes 73 and 89
                    // always become DeviceLogs.
                    if (GetLogType == Logs.Enum.LogType.SpecialEvents && !Restore)
                    {
                        log = new Alarm(GetLogType, door, door.Name, description, EvDateTime);
                    }
                    else
                    {
                        log = new DeviceLog(GetLogType, door, door.Name, description, EvDateTime, true);
                    }
                }
            }
            return log;
        }

        /// <summary>
        /// Logs output events (codes 47, 95 and 96) as a DeviceLog on the IntegraOutput whose Nb
        /// equals SourceNb. Unlike doors and zones, the number is used with no offset. Returns null
        /// when no output matches.
        /// </summary>
        private Log GetOutputEvent(IntegraEthn integra)
        {
            Log log = null;
            var output = AppObjects.Instance.GetAppObjectsForParentId(integra.Id).Where(d => d is IntegraOutput && (d as IntegraOutput).Nb == SourceNb).Select(d => d as IntegraOutput).FirstOrDefault();
            if (output != null)
            {
                log = new DeviceLog(GetLogType, output, output.Name, GetEventDescription(integra), EvDateTime, true);
            }
            return log;
        }
    }
}
