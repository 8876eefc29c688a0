/*
 * Parses one event record received from a Siemens panel into text fields and turns its two-letter
 * event code into a translated sentence. The byte constructor trims the record, splits it at
 * separator byte 124 into exactly seven fields and decodes each field as ASCII. The description
 * field is split again at byte 166 into suffix parts. SiaLongDescription switches on sia_code,
 * uses flags to choose between paired wordings, and looks the chosen English key up in the
 * Translation dictionary singleton. Unknown codes are logged with the raw bytes and give an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utilities.StaticClasses;
using Utilities;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Plain data holder. Its text fields stay null when it is built with the parameterless
    /// constructor, or when the byte record does not split into seven fields.
    /// </summary>
    public class SiemensEvent
    {
        /// <summary>
        /// The raw record exactly as passed in, kept so that unknown codes can be logged in full.
        /// </summary>
        public byte[] allData { get; set; }
        /// <summary>
        /// deviceId, timeStamp, sia_code and sia_address hold record fields one to four as unparsed
        /// ASCII text. sia_code selects the wording in SiaLongDescription; sia_address is appended
        /// to the text for the two user-number codes.
        /// </summary>
        public string deviceId { get; set; }
        public string timeStamp { get; set; }
        public string sia_code { get; set; }
        public string sia_address { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Pieces of description split at byte 166. It holds the whole description as one element
        /// when that byte is absent, and is empty when description is empty.
        /// </summary>
        public string [] descriptionSuffix { get; set; }
        /// <summary>
        /// ’I’ for isolate or ‘S’ for inhibit
        /// </summary>
        public string flags { get; set; }
        /// <summary>
        /// Seventh and last field of the record, kept as text.
        /// </summary>
        public string verificationId { get; set; }

        /// <summary>
        /// Splits array at every separator byte and returns the pieces between them, without the
        /// separators; a null array gives an empty list. Adjacent or leading separators give empty
        /// chunks, but a trailing separator adds no empty final chunk. Example with separator 124:
        /// bytes 65,124,66,124,124,67 give [65], [66], [], [67], and bytes 65,124 give only [65].
        /// </summary>
        private static List<byte[]> getChunkByteArray(byte[] array, byte separator)
        {
            List<byte[]> chunks = new List<byte[]>();
            if (array != null)
            {
                int startIndex = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i] == separator)
                    {
                        int length = i- startIndex;
                        if (length >= 0)
                        {
                            byte[] subarray = new byte[i - startIndex];
                            Array.Copy(array, startIndex, subarray, 0, length);
                            chunks.Add(subarray);
                            // The next chunk begins just past the separator.
                            startIndex = i + 1;
                        }
                    }
                    else if (i + 1 == array.Length)
                    {
                        // The last byte is not a separator, so the bytes from startIndex through
                        // the end form the final chunk.
                        int length = i + 1 - startIndex;
                        if (length >= 0) {
                            byte[] subarray = new byte[length];
                            Array.Copy(array, startIndex, subarray, 0, length);
                            chunks.Add(subarray);
                        }
                    }
                }
            }
            return chunks;
        }


        /// <summary>
        /// Leaves every property null; SiaLongDescription then falls to its default branch.
        /// </summary>
        public SiemensEvent()
        {
        }


        /// <summary>
        /// data must not be null, since data.Length is read. The slice takes Length - 5 bytes
        /// starting at index 4, so the first four bytes and the last byte are dropped before
        /// splitting.
        /// </summary>
        public SiemensEvent(byte[] data)
        {
            allData = data;
            List<byte[]> elements = getChunkByteArray(data.SubArray(4, (data.Length - 5)), 124);
            // Any other field count, e.g. a description that itself contains byte 124 and so
            // splits into eight, leaves every text field null and only writes a log line. allData
            // is still set.
            if (elements.Count == 7)
            {
                // Encoding.ASCII turns each byte above 127 into '?'. So description shows '?'
                // where byte 166 sat, which is why the suffix split works on the raw bytes
                // instead.
                deviceId = Encoding.ASCII.GetString(elements[0]);
                timeStamp = Encoding.ASCII.GetString(elements[1]);
                sia_code = Encoding.ASCII.GetString(elements[2]);
                sia_address = Encoding.ASCII.GetString(elements[3]);
                description = Encoding.ASCII.GetString(elements[4]);
                descriptionSuffix = getChunkByteArray(elements[4], 166).Select(xx => Encoding.ASCII.GetString(xx)).ToArray();
                flags = Encoding.ASCII.GetString(elements[5]);
                verificationId = Encoding.ASCII.GetString(elements[6]);
            }
            else
                LogsTools.AddLogToFile("SiemensEvent splitContent error");
        }


        /// <summary>
        /// Translated text for the event code. Each case passes an English key to
        /// dictionary.Instance, so editing a key's wording changes which translation is found.
        /// Where a code has paired wordings, flags picks one; the choice depends on the constructor
        /// having filled sia_code and flags.
        /// </summary>
        public string SiaLongDescription
        {
            get
            {
                // Matching is exact and case-sensitive, and the compiler rejects duplicate labels,
                // so each code maps to a single wording.
                switch (sia_code)
                {
                    case "AR": return dictionary.Instance["AC restoral"];
                    case "AT": return dictionary.Instance["AC trouble"];
                    case "BA": return dictionary.Instance["Burglary alarm"];
                    // Example: flags "I" gives the translation of "Burglary isolate", while flags
                    // "S", any other value or null gives "Burglary inhibit".
                    case "BB": if (flags == "I") return dictionary.Instance["Burglary isolate"]; else return dictionary.Instance["Burglary inhibit"];
                    case "BC": return dictionary.Instance["Burglary cancel"];
                    case "BD": return dictionary.Instance["Swinger trouble"];
                    case "BE": return dictionary.Instance["Swinger trouble restore"];
                    case "BJ": return dictionary.Instance["Burglary trouble restore"];
                    case "BR": return dictionary.Instance["Burglary restoral"];
                    case "BT": return dictionary.Instance["Burglary trouble"];
                    // The U codes mirror the B codes: "I" selects the deisolate wording, and
                    // everything else selects the deinhibit one.
                    case "BU": if (flags == "I") return dictionary.Instance["Burglary deisolate"]; else return dictionary.Instance["Burglary deinhibit"];
                    case "BV": return dictionary.Instance["Burglary verified"];
                    case "BX": return dictionary.Instance["Burglary test"];
                    case "CD": return dictionary.Instance["Closing delinquent"];
                    case "CF": return dictionary.Instance["Forced closing"];
                    case "CG": return dictionary.Instance["Close area"];//_armedPartition
                    case "CI": return dictionary.Instance["Fail to close"];
                    case "CK": return dictionary.Instance["Early to close"];
                    case "CL": return dictionary.Instance["Closing report"];
                    case "CP": return dictionary.Instance["Automatic closing"];
                    case "CQ": return dictionary.Instance["Remote closing"];
                    case "CS": return dictionary.Instance["Closing keyswitch"];
                    case "CT": return dictionary.Instance["Late to open"];
                    case "DC": return dictionary.Instance["Access closed"];//_door
                    case "DD": return dictionary.Instance["Access denied"];//_door
                    case "DF": return dictionary.Instance["Door forced"];//_door
                    case "DG": return dictionary.Instance["Access granted"];//_door
                    case "DI": return dictionary.Instance["Access denied passback"];//_door
                    case "DN": return dictionary.Instance["Door left open"];//_door
                    // DO is the only code tested against "U": that flag gives the unlocked
                    // wording, and any other value gives the normal-state wording.
                    case "DO":
                        if (flags == "U") return dictionary.Instance["Door unlocked"];
                        else return dictionary.Instance["Door normal state"];//_door
                    case "DR": return dictionary.Instance["Door restoral"];
                    case "DX": return dictionary.Instance["Request to exit"];
                    case "EA": return dictionary.Instance["Exit alarm"];
                    case "EJ": return dictionary.Instance["Expansion tamper restore"];
                    case "EM": return dictionary.Instance["Expansion missing"];
                    case "EN": return dictionary.Instance["Expansion missing restore"];
                    case "ER": return dictionary.Instance["Expansion restoral"];
                    case "ES": return dictionary.Instance["Expansion device tamper"];
                    case "ET": return dictionary.Instance["Expansion trouble"];
                    case "FA": return dictionary.Instance["Fire alarm"];
                    case "FB": if (flags == "I") return dictionary.Instance["Fire isolate"]; else return dictionary.Instance["Fire inhibit"];
                    case "FC": return dictionary.Instance["Fire cancel"];
                    case "FJ": return dictionary.Instance["Fire trouble restore"];
                    case "FR": return dictionary.Instance["Fire restoral"];
                    case "FT": return dictionary.Instance["Fire trouble"];
                    case "FU": if (flags == "I") return dictionary.Instance["Fire deisolate"]; else return dictionary.Instance["Fire deinhibit"];
                    case "HA": return dictionary.Instance["Holdup alarm"];
                    case "HB": if (flags == "I") return dictionary.Instance["Holdup isolate"]; else return dictionary.Instance["Holdup inhibit"];
                    case "HJ": return dictionary.Instance["Holdup trouble restore"];
                    case "HR": return dictionary.Instance["Holdup restoral"];
                    case "HT": return dictionary.Instance["Holdup trouble"];
                    case "HU": if (flags == "I") return dictionary.Instance["Holdup deisolate"]; else return dictionary.Instance["Holdup deinhibit"];
                    case "JA": return dictionary.Instance["User code tamper ¦WEB or ¦XBUS"];
                    case "JT": return dictionary.Instance["Time changed"];
                    case "JV": return dictionary.Instance["User code changed"];
                    case "JX": return dictionary.Instance["User code deleted"];
                    // Two translated keys are joined by a space, then the raw sia_address is
                    // appended untranslated. For address "5", the text ends with the translated
                    // "User number: " followed by 5.
                    case "JP": return dictionary.Instance["User accessing system begin."] + " " +  dictionary.Instance["User number: "] + sia_address;//_console user code
                    case "LB": return dictionary.Instance["Local programing"];//_console
                    case "LR": return dictionary.Instance["Modem restoral"];
                    case "LT": return dictionary.Instance["Modem trouble"];
                    case "LX": return dictionary.Instance["Local programming ended"];//_console
                    case "MA": return dictionary.Instance["Medical alarm"];
                    case "MB": if (flags == "I") return dictionary.Instance["Medical isolate"]; else return dictionary.Instance["Medical inhibit"];
                    case "MJ": return dictionary.Instance["Medical trouble restore"];
                    case "MR": return dictionary.Instance["Medical restoral"];
                    case "MT": return dictionary.Instance["Medical trouble"];
                    case "MU": if (flags == "I") return dictionary.Instance["Medical deisolate"]; else return dictionary.Instance["Medical deinhibit"];
                    case "NL": return dictionary.Instance["Perimeter armed"];
                    case "NR": return dictionary.Instance["Network link ip restore"];
                    case "NT": return dictionary.Instance["Network link ip fail"];
                    case "OA": return dictionary.Instance["Automatic opening"];
                    case "OG": return dictionary.Instance["Open area"];//_armedPartition
                    case "OK": return dictionary.Instance["Early open"];
                    case "OP": return dictionary.Instance["Opening report"];
                    case "OS": return dictionary.Instance["Opening keyswitch"];
                    case "OT": return dictionary.Instance["Late to close"];
                    case "OQ": return dictionary.Instance["Remote opening"];
                    case "OR": return dictionary.Instance["Disarm from alarm"];
                    case "OU": return dictionary.Instance["PSU tamper open"];
                    case "OV": return dictionary.Instance["PSU tamper close"];
                    case "PA": return dictionary.Instance["Panic alarm"];
                    case "PB": if (flags == "I") return dictionary.Instance["Panic isolate"]; else return dictionary.Instance["Panic inhibit"];
                    case "PJ": return dictionary.Instance["Panic trouble restore"];
                    case "PR": return dictionary.Instance["Panic restoral"];
                    case "PT": return dictionary.Instance["Panic trouble"];
                    case "PU": if (flags == "I") return dictionary.Instance["Panic deisolate"]; else return dictionary.Instance["Panic deinhibit"];
                    case "RC": return dictionary.Instance["Relay close"]; //_output
                    case "RN": return dictionary.Instance["Remote reset"];
                    case "RO": return dictionary.Instance["Relay open"]; //_output
                    case "RP": return dictionary.Instance["Automatic test"];
                    case "RR": return dictionary.Instance["Power up"];
                    case "RS": return dictionary.Instance["Remote program success"];
                    case "RT": return dictionary.Instance["Data lost"];
                    case "RX": return dictionary.Instance["Manual test"];
                    case "SD": return dictionary.Instance["Alert close"];
                    case "TA": return dictionary.Instance["Tamper"];
                    case "TB": if (flags == "I") return dictionary.Instance["Tamper isolate"]; else return dictionary.Instance["Tamper inhibit"];
                    case "TR": return dictionary.Instance["Tamper restoral"];
                    case "TU": if (flags == "I") return dictionary.Instance["Tamper deisolate"]; else return dictionary.Instance["Tamper deinhibit"];
                    case "TX": return dictionary.Instance["Test call"];
                    case "UA": return dictionary.Instance["Untyped alarm"];
                    case "UB": if (flags == "I") return dictionary.Instance["Untyped isolate"]; else return dictionary.Instance["Untyped inhibit"];
                    case "UJ": return dictionary.Instance["Untyped trouble restore"];
                    case "UR": return dictionary.Instance["Untyped restoral"];
                    case "UT": return dictionary.Instance["Untyped trouble"];
                    case "UU": if (flags == "I") return dictionary.Instance["Untyped deisolate"]; else return dictionary.Instance["Untyped deinhibit"];
                    case "YA": return dictionary.Instance["Bell fault"];
                    case "XH": return dictionary.Instance["RF JAM restoral"];
                    case "XJ": return dictionary.Instance["RF tamper restoral"];
                    case "XQ": return dictionary.Instance["RF JAM fault"];
                    case "XS": return dictionary.Instance["RF tamper"];
                    case "XZ": return dictionary.Instance["EDP network restoral"];
                    case "YC": return dictionary.Instance["Communication fail"];
                    case "YF": return dictionary.Instance["Checksum fault"];
                    case "YH": return dictionary.Instance["Bell restored"];
                    case "YK": return dictionary.Instance["Communication restoral"];
                    case "YM": return dictionary.Instance["Battery missing"];
                    case "YP": return dictionary.Instance["PSU trouble"];
                    case "YQ": return dictionary.Instance["PSU restoral"];
                    case "YR": return dictionary.Instance["Battery restoral"];
                    case "YS": return dictionary.Instance["Communication trouble"];
                    case "YT": return dictionary.Instance["Battery trouble"];
                    case "YW": return dictionary.Instance["Watchdog reset"];
                    case "YX": return dictionary.Instance["Service required"];
                    case "YZ": return dictionary.Instance["Service completed"];
                    case "ZC": return dictionary.Instance["Zone close"];
                    case "ZD": return dictionary.Instance["Zone discon"];
                    case "ZF": return dictionary.Instance["Zone failed"];
                    case "ZM": return dictionary.Instance["Zone masked"];
                    case "ZN": return dictionary.Instance["Zone unstable"];
                    case "ZO": return dictionary.Instance["Zone open"];
                    case "ZX": return dictionary.Instance["Zone short"];
                    case "TP": return dictionary.Instance["Zone walked"];
                    case "ZK": return dictionary.Instance["Walk test start"];
                    case "TC": return dictionary.Instance["Walk test end"];
                    case "XT": return dictionary.Instance["Zone low battery"];
                    case "XR": return dictionary.Instance["Zone low battery restoral"];
                    case "CU": return dictionary.Instance["Camera online"];
                    case "CV": return dictionary.Instance["Camera offline"];
                    case "SO": return dictionary.Instance["Alert reopen"];
                    case "NB": return dictionary.Instance["XBUS alert close"];
                    case "NO": return dictionary.Instance["Xbus alert reopen"];
                    case "AU": return dictionary.Instance["Unknown card"];
                    case "ZE": return dictionary.Instance["User accessing"];
                    // Same pattern as JP: the user number comes straight from sia_address.
                    case "ZG": return dictionary.Instance["User accessing end"] +" "+ dictionary.Instance["User number: "] + sia_address;
                    case "XD": return dictionary.Instance["Low voltage"];
                    case "XG": return dictionary.Instance["Low voltage restoral"];
                    case "XK": return dictionary.Instance["Deep charge"];
                    case "XY": return dictionary.Instance["Failure of EDP"];
                    case "WW": return dictionary.Instance["Locked out"];
                    case "ZA": return dictionary.Instance["Reader locked"];
                    case "ZB": return dictionary.Instance["Reader unlocked"];
                    case "ZL": return dictionary.Instance["Keypad unlocked"];
                    case "ZI": return dictionary.Instance["Zone Out Of Bounds"];
                    // Unknown codes and a null sia_code land here. The whole raw record is logged
                    // as decimal bytes separated by spaces, and the caller receives an empty
                    // string, not null.
                    default:
                        LogsTools.AddLogToFile("Siemens EVENT descriptio " + BitAndBytes.GetDecimalString(this.allData," "));
                        return "";
                }
            }
        }
    }
}
