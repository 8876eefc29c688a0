/*
 * Turns numeric device, event and SNMP error codes into translated display text, and holds shared
 * event numbers for other code. GetDeviceType picks a label from the runtime type of a device. For
 * detectors and expanders it appends the text from GetDetectorTypeText or GetExpanderTypeText. The
 * two exception-message methods look at SharpSnmpLib exceptions and, for error responses, append
 * the text from the private error-status lookup. GetEventDescription maps an event number and its
 * value to text; most codes give one text for value 1 and another for any other value. All text
 * goes through Translation.dictionary.Instance, and apart from its public static fields the class
 * holds no state.
 */
using System;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// common getting of device type for Varya
    /// </summary>
    public class VaryaHelper
    {
        /// <summary>
        /// Tests el against the device classes in order, and the first match decides the label.
        /// VaryaCentralUnitFlu and VaryaCentralUnit both get the FLU label. A device of none of
        /// these types gets an empty string, and so does a null el, because `is` is false for null.
        /// Example: a VaryaDetector whose DetectorType is 30 gives the translated "Detector"
        /// followed at once by the translated "FLA-05 - detector perimeter".
        /// </summary>
        public static string GetDeviceType(IObvariaDevice el)
        {
            // Returned unchanged when no branch matches, so callers must expect an empty label for
            // unknown device types.
            string deviceType = "";

            if (el is VaryaCentralUnitFlu || el is VaryaCentralUnit)
            {
                // Only the word before the suffix is translated; " FLU" is appended as a literal,
                // and " RLU" and " FLM" below work the same way.
                deviceType = Translation.dictionary.Instance["Central unit"] + " FLU";
            }
            else if (el is VaryaCentralUnitRlu)
            {
                deviceType = Translation.dictionary.Instance["Central unit"] + " RLU";
            }
            else if (el is VaryaDetector)
            {
                // The cast is safe after the `is` test. The type text is concatenated with no
                // separator, so any space between the two parts has to come from the translations
                // themselves.
                deviceType = Translation.dictionary.Instance["Detector"] + GetDetectorTypeText(((VaryaDetector)el).DetectorType);
            }
            else if (el is VaryaMonitoringUnit)
            {
                deviceType = Translation.dictionary.Instance["Monitoring unit"] + " FLM";
            }
            else if (el is VaryaExpander)
            {
                // For expander types other than 8, 7, 6 and 3, the suffix is whatever the
                // dictionary returns for the empty key.
                deviceType = Translation.dictionary.Instance["Expander"] + GetExpanderTypeText(((VaryaExpander)el).ExpanderType);
            }
            return deviceType;
        }

        /// <summary>
        /// Maps the FLM mode numbers 1 to 7 to translated names. Every other value, including 0 and
        /// negatives, falls through all branches and returns an empty string, so an empty result
        /// means the mode was not recognised.
        /// </summary>
        public static string GetFLMModeText(int data)
        {
            string res="";
            if (data == 1)
                res = Translation.dictionary.Instance["Dual"];
            else if (data == 2)
                res = Translation.dictionary.Instance["Transmitting FLM"];
            else if (data == 3)
                res = Translation.dictionary.Instance["Receiving FLM"];
            else if (data == 4)
                res = Translation.dictionary.Instance["Pager"];
            else if (data == 5)
                res = Translation.dictionary.Instance["Object protection"];
            else if (data == 6)
                res = Translation.dictionary.Instance["Wire perimeter"];
            else if (data == 7)
                res = Translation.dictionary.Instance["RTLS"];

            return res;
        }

        /// <summary>
        /// Only 2 selects RS-485. Every other value, including 0 and negatives, selects Ethernet,
        /// so this method never returns an empty string because no branch matched.
        /// </summary>
        public static string GetPreferedComText(int data)
        {
            string res = "";
            if (data == 2)
                res = Translation.dictionary.Instance["RS-485"];
            else
                res = Translation.dictionary.Instance["Ethernet"];
            return res;
        }


        /// <summary>
        /// Maps each SharpSnmpLib ErrorCode to a translated sentence; it is private and called only
        /// by the two exception-message methods below. The long literals are dictionary keys, not
        /// display text, so editing one without changing the matching translation entry changes
        /// what the lookup finds.
        /// </summary>
        private static string getErrorStatusDescription(ErrorCode code)
        {
            string errStatus = "";

            // NoError is mapped as well, so a response whose status is NoError still adds a
            // description rather than nothing.
            switch(code)
            {
                case ErrorCode.AuthorizationError:
                    errStatus = Translation.dictionary.Instance["An authorization error occurred"];
                            break;
                case ErrorCode.BadValue:
                    errStatus = Translation.dictionary.Instance["The requested SNMP operation tried to change a variable but it specified either a syntax or value erro"];
                            break;
                case ErrorCode.CommitFailed:
                    errStatus = Translation.dictionary.Instance["No validation errors occurred, but no variables were updated"];
                            break;
                        case ErrorCode.GenError:
                    errStatus = Translation.dictionary.Instance["An error other than one of those listed here occurred during the requested SNMP operation"];
                            break;
                        case ErrorCode.InconsistentName:
                    errStatus = Translation.dictionary.Instance["The variable does not exist; the agent cannot create it because the named object instance is inconsistent with the values of other managed objects"];
                            break;
                        case ErrorCode.InconsistentValue:
                    errStatus = Translation.dictionary.Instance["The value is inconsistent with values of other managed objects"];
                            break;
                        case ErrorCode.NoAccess:
                    errStatus = Translation.dictionary.Instance["The specified SNMP variable is not accessible"];
                            break;
                        case ErrorCode.NoCreation:
                    errStatus = Translation.dictionary.Instance["The variable does not exist, and the agent cannot create it"];
                            break;
                        case ErrorCode.NoError:
                    errStatus = Translation.dictionary.Instance["No error has occured"];
                            break;
                        case ErrorCode.NoSuchName:
                    errStatus = Translation.dictionary.Instance["The requested SNMP operation identified an unknown variable"];
                            break;
                        case ErrorCode.NotWritable:
                    errStatus = Translation.dictionary.Instance["The variable exists but the agent cannot modify it"];
                            break;
                        case ErrorCode.ReadOnly:
                    errStatus = Translation.dictionary.Instance["The requested SNMP operation tried to change a variable that was not allowed to change, according to the community profile of the variable."];
                            break;
                        case ErrorCode.ResourceUnavailable:
                    errStatus = Translation.dictionary.Instance["Assigning the value to the variable requires allocation of resources that are currently unavailable."];
                            break;
                        case ErrorCode.TooBig:
                    errStatus = Translation.dictionary.Instance["The agent could not place the results of the requested SNMP operation in a single SNMP message"];
                            break;
                        case ErrorCode.UndoFailed:
                    errStatus = Translation.dictionary.Instance["No validation errors occurred. Some variables were updated because it was not possible to undo their assignment."];
                            break;
                        case ErrorCode.WrongLength:
                    errStatus = Translation.dictionary.Instance["The value specifies a length that is inconsistent with the length required for the variable"];
                            break;
                        case ErrorCode.WrongType:
                    errStatus = Translation.dictionary.Instance["The value specifies a type that is inconsistent with the type required for the variable."];
                            break;
                        case ErrorCode.WrongEncoding:
                    errStatus = Translation.dictionary.Instance["The value contains an Abstract Syntax Notation One (ASN.1) encoding that is inconsistent with the ASN.1 tag of the field"];
                            break;
                        case ErrorCode.WrongValue:
                    errStatus = Translation.dictionary.Instance["The value cannot be assigned to the variable."];
                            break;
                        // Catches any ErrorCode value not named above, such as an integer cast to
                        // the enum, so the method always returns a looked-up text.
                        default:
                    errStatus = Translation.dictionary.Instance["Uknown error"];
                            break;
            }
            return errStatus;
        }
        
        /// <summary>
        /// Builds a message from exc.Message plus one space, then adds SNMP detail. exc must not be
        /// null, because Message is read before any type test. ErrorException is tested first, so
        /// an exception of that type never reaches the SnmpException branch, even if its body is
        /// not a response. Any other exception type gets only its message and the trailing space.
        /// </summary>
        public static string GetFullExceptionMessage(Exception exc)
        {
            string msg = exc.Message + " ";

            if (exc is ErrorException)
            {
                // Only a ResponseMessage body carries the error status used here; a null body or
                // any other message type fails the `is` test and adds nothing.
                ISnmpMessage body = ((ErrorException)exc).Body;

                if (body is ResponseMessage)
                {
                    // Example: an ErrorException whose response has status NoSuchName gives the
                    // exception message, a space, and the translated "The requested SNMP operation
                    // identified an unknown variable".
                    msg += getErrorStatusDescription(((ResponseMessage)body).ErrorStatus);
                }
            }
            else if (exc is SnmpException)
            {                
                // Appends the whole ToString text of the exception after the message, so this
                // branch repeats the message inside the detail.
                msg += ((SnmpException)exc).ToString();
            }

            return msg;
        }

        /// <summary>
        /// Same type tests as GetFullExceptionMessage, but leaves out exc.Message, so the result
        /// always starts with a single space. An exception that is neither an ErrorException nor an
        /// SnmpException returns just " ", and so does an ErrorException whose body is not a
        /// ResponseMessage. This method reads no property before the type tests, so a null exc
        /// fails both tests and also returns " ".
        /// </summary>
        public static string GetShortExceptionMessage(Exception exc)
        {
            string msg = " ";

            if (exc is ErrorException)
            {
                ISnmpMessage body = ((ErrorException)exc).Body;

                if (body is ResponseMessage)
                {
                    msg += getErrorStatusDescription(((ResponseMessage)body).ErrorStatus);
                }
            }
            else if (exc is SnmpException)
            {
                msg += ((SnmpException)exc).ToString();
            }

            return msg;
        }

        /// <summary>
        /// Maps a detector type number to a translated model description. The tests are not in
        /// numeric order (31 comes after 69), but no number appears twice, so the order does not
        /// change any result. Unlisted numbers give "Other detector type" rather than an empty
        /// string. Example: 45 gives "RLT-03 - detector RTLS repeater", and 0 gives "Other detector
        /// type".
        /// </summary>
        public static string GetDetectorTypeText(int data)
        {
            string res = "";
            if (data == 30)
                res = Translation.dictionary.Instance["FLA-05 - detector perimeter"];
            else if (data == 33)
                res = Translation.dictionary.Instance["FLA-06 - detector object protection"];
            else if (data == 34)
                res = Translation.dictionary.Instance["FLG-06 - detector for gate"];
            else if (data == 35)
                res = Translation.dictionary.Instance["FLG-06 - detector object protection"];
            else if (data == 38)
                res = Translation.dictionary.Instance["FLA-07 detector perimeter"];
            else if (data == 39)
                res = Translation.dictionary.Instance["FLA-07 - detector on wall"];
            else if (data == 40)
                res = Translation.dictionary.Instance["FLC-06 - detector object protection"];
            else if (data == 64)
                res = Translation.dictionary.Instance["FLG-07 - detector for gate"];
            else if (data == 65)
                res = Translation.dictionary.Instance["FLA-07i detector with logical input"];
            else if (data == 66)
                res = Translation.dictionary.Instance["FLA-07i - detector with EOL input"];
            else if (data == 67)
                res = Translation.dictionary.Instance["FLA-07i - detector for object protection with logical input"];
            else if (data == 68)
                res = Translation.dictionary.Instance["FLA-07i - detector for object protection with EOL input"];
            else if (data == 69)
                res = Translation.dictionary.Instance["FLA-07n - detector for object protection with inclinometer"];
            else if (data == 31)
                res = Translation.dictionary.Instance["FLA-06 - detector perimeter"];
            else if (data == 44)
                res = Translation.dictionary.Instance["RLS-03 - detector RTLS"];
            else if (data == 45)
                res = Translation.dictionary.Instance["RLT-03 - detector RTLS repeater"];
            else if (data == 50)
                res = Translation.dictionary.Instance["RLD-03 - detector RTLS bar"];
            else if (data == 51)
                res = Translation.dictionary.Instance["RLW-03 - detector RTLS wiegand"];
            else if (data == 52)
                res = Translation.dictionary.Instance["RLR-02 - detector RTLS reader"];
            else if (data == 56)
                res = Translation.dictionary.Instance["RBT-01 - beacon RTLS BT"];
            else if (data == 58)
                res = Translation.dictionary.Instance["RLS-05 - detector RTLS"];
            else if (data == 59)
                res = Translation.dictionary.Instance["RLS-05a - detector RTLS SMA"];
            else if (data == 60)
                res = Translation.dictionary.Instance["RLS-05b - detector RTLS big"];
            else if (data == 61)
                res = Translation.dictionary.Instance["RLS-05ba - detector RTLS big, SMA"];
            else if (data == 62)
                res = Translation.dictionary.Instance["RLS-05w - detector RTLS wiegand"];
            else if (data == 63)
                res = Translation.dictionary.Instance["VIR-00 - detector virtual"];
            else if (data == 70)
                res = Translation.dictionary.Instance["RBT-02 - beacon BT, wired power"];
            else if (data == 71)
                res = Translation.dictionary.Instance["RBT-03 - beacon BT, battery power"];
            else if (data == 72)
                res = Translation.dictionary.Instance["NFC-00 - tag NFC"];
            else
                res = Translation.dictionary.Instance["Other detector type"];
            return res;
        }

        /// <summary>
        /// A static field rather than a constant, so an assignment anywhere in the process changes
        /// the value for every reader.
        /// </summary>
        public static int MaxAttempts = 2;

        /// <summary>
        /// Event numbers as mutable statics. Each equals a two-state case of GetEventDescription:
        /// SabotageViolationInput 85 with value 1 gives "Sabotage on logical input", and with 0
        /// gives "End of sabotage on logical input". GeneralSabotage 39, AlarmViolationInput 81,
        /// AlarmViolation 10, GeneralAlarm 19, GeneralDamage 79 and DamageFailure 142 match their
        /// cases the same way.
        /// </summary>
        public static int SabotageViolationInput = 85;
        public static int GeneralSabotage = 39;
        public static int AlarmViolationInput = 81;
        public static int AlarmViolation = 10;
        public static int GeneralAlarm = 19;
        public static int GeneralDamage = 79;
        public static int DamageFailure = 142;

        /// <summary>
        /// 107 is the GetEventDescription case that gives "armed" for value 1 and "unarmed"
        /// otherwise.
        /// </summary>
        public static int ArmedOutput = 107;

        /// <summary>
        /// These four numbers (84, 80, 141, 1) hit GetEventDescription cases that ignore
        /// eventValue, unlike their paired counterparts 85, 81, 142 and 107. For example, 84 always
        /// gives "Sabotage on logical input" and 1 always gives "armed".
        /// </summary>
        public static int InputEventSabotageViolation = 84;
        public static int InputEventAlarmViolation = 80;
        public static int InputEventDamage = 141;
        public static int InputEventArmed = 1;

        /// <summary>
        /// Trap event numbers that VaryaCentralUnit.AddEvent dispatches on; each is the code of
        /// the same event in GetEventDescription (the central unit of the Obvaria line handles the
        /// same numbers).
        /// </summary>
        public const int SabotageMagnetDetected = 62;
        /// <summary>
        /// Unlike the static fields above, these are const values, so C# copies them into any
        /// assembly that uses them; a changed value reaches other assemblies only after they are
        /// recompiled.
        /// </summary>
        public const int IRTamperOpen = 73;
        public const int IRMagnetTamperOpen = 74;
        public const int FLC_GeneralSbotage = 149;
        /// <summary>
        /// Same value as SabotageViolationInput and as case 85, so code that tests either name
        /// matches the same events.
        /// </summary>
        public const int SabotageFalseAlarmDetectedByExpander = 85;
        public const int AccelSensorStatus = 25;
        public const int IRTamperOpenPort3 = 24;
        public const int SabotageMagnetOpenDetected = 23;
        /// <summary>
        /// Equal to GeneralSabotage; both resolve to case 39 ("General Sabotage" / "End of General
        /// Sabotage").
        /// </summary>
        public const int ExpanderGeneralSabotage = 39;
        public const int GeneralTamper = 22;
        public const int TamperSensorModuleOpen = 20;
        public const int TamperSensorGeneralOpen = 21;
        /// <summary>
        /// Equal to GeneralDamage (79); with value 1 it gives "General Error".
        /// </summary>
        public const int DetectorCommunicationLost = 79;
        public const int DetectorSyncLost = 53;
        public const int PerimeterSynchronizationLost = 143;
        public const int DetectorUnSyncLost = 119;
        /// <summary>
        /// Equal to DamageFailure (142), the case that gives "Module doesn't answer" or "Module in
        /// normal".
        /// </summary>
        public const int DetectorRadioBreak = 142;
        public const int PerimeterFLECommunicationLost = 47;
        public const int CoutAram = 46;
        public const int PerimeterSyncLost = 54;
        public const int CounUnderVoltage = 45;
        public const int DeviceSabotageActivated = 44;
        public const int ExpanderCommunicationLost = 43;
        public const int PerimeterFLECommunicationLostDetected = 42;
        public const int PerimeterFLMCommunicationLost = 41;
        /// <summary>
        /// Same number as ArmedOutput, so it resolves to the armed/unarmed case.
        /// </summary>
        public const int PartArmingMode = 107;
        public const int FLUACTIVEINPUT = 101;
        public const int ALARMViolation = 18;
        public const int MagnetViolation = 103;
        /// <summary>
        /// 81, 10 and 19 here are the same numbers as AlarmViolationInput, AlarmViolation and
        /// GeneralAlarm above.
        /// </summary>
        public const int OpenSignalDevice = 81;
        public const int FlcInput = 10;
        public const int DevInt = 19;
        public const int OpenTamperSensorDevice = 13;
        /// <summary>
        /// Case 6 gives "ConfigurationChanged" only for value 1; any other value gives an empty
        /// string.
        /// </summary>
        public const int NewVaryaMessageReceived = 6;

        /// <summary>
        /// Returns translated text for an event number. Two-state cases return one text for
        /// eventValue 1 and another for any other value, including 0 and negatives. Single-text
        /// cases ignore eventValue. Cases 118 and 6 set text only for value 1 and return an empty
        /// string otherwise. Some numbers share texts (142 and 143, 18 and 13), so a text cannot be
        /// mapped back to a unique number. Unknown numbers get the translated "Other", a space, and
        /// other; with the default empty other, the result ends in that space.
        /// </summary>
        public static string GetEventDescription(int evType, int eventValue, string other = "")
        {
            string res = "";
            switch (evType)
            {
                // Two-state pattern: only exactly 1 counts as active. Example: (62, 1) gives
                // "Module replacement", while (62, 0) or (62, 2) give "Module in normal".
                case 62:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Module replacement"];
                    else
                        res = Translation.dictionary.Instance["Module in normal"];
                    break;
                case 73:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Detector tamper"];
                    else
                        res = Translation.dictionary.Instance["End of detector tamper"];
                    break;
                case 74:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Detector's case schock"];
                    else
                        res = Translation.dictionary.Instance["Detector in normal"];
                    break;
                case 149:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["RF distribuance"];
                    else
                        res = Translation.dictionary.Instance["RF distribuance restored"];
                    break;
                case 85:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Sabotage on logical input"];
                    else
                        res = Translation.dictionary.Instance["End of sabotage on logical input"];
                    break;
                case 25:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Tamper ESS activated"];
                    else
                        res = Translation.dictionary.Instance["Tamper ESS normal"];
                    break;
                case 24:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Tag removal"];
                    else
                        res = Translation.dictionary.Instance["Tag restored"];
                    break;
                case 23:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Magnet sabotage"];
                    else
                        res = Translation.dictionary.Instance["End of Magnet sabotage"];
                    break;
                case 39:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["General Sabotage"];
                    else
                        res = Translation.dictionary.Instance["End of General Sabotage"];
                    break;
                case 22:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Case schock"];
                    else
                        res = Translation.dictionary.Instance["Case in normal"];
                    break;
                case 20:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Tag inclined"];
                    else
                        res = Translation.dictionary.Instance["Tag in normal position"];
                    break;
                case 21:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Tamper"];
                    else
                        res = Translation.dictionary.Instance["Tamper restored"];
                    break;
                case 79:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["General Error"];
                    else
                        res = Translation.dictionary.Instance["End of General Error"];
                    break;
                case 53:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Tag ACC sensor not work"];
                    else
                        res = Translation.dictionary.Instance["Tag ACC sensor in normal"];
                    break;
                case 143:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Module doesn't answer"];
                    else
                        res = Translation.dictionary.Instance["Module in normal"];
                    break;
                case 119:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["SNMP module communication failure"];
                    else
                        res = Translation.dictionary.Instance["SNMP module communication restored"];
                    break;
                case 142:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Module doesn't answer"];
                    else
                        res = Translation.dictionary.Instance["Module in normal"];
                    break;
                case 12:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Tag out of range in ARM mode"];
                    else
                        res = Translation.dictionary.Instance["Tag in range in ARM mode"];
                    break;
                case 47:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["FLM radio failure"];
                    else
                        res = Translation.dictionary.Instance["FLM radio restored"];
                    break;
                case 46:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["High module voltage"];
                    else
                        res = Translation.dictionary.Instance["Module voltage in normal"];
                    break;
                case 54:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Perimeter synchronization lost"];
                    else
                        res = Translation.dictionary.Instance["Perimeter synchronization restored"];
                    break;
                case 45:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Low module voltage"];
                    else
                        res = Translation.dictionary.Instance["Module voltage in normal"];
                    break;
                case 44:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["low battery"];
                    else
                        res = Translation.dictionary.Instance["low battery restore"];
                    break;
                case 43:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Tag jumps >70%"];
                    else
                        res = Translation.dictionary.Instance["Detector in normal"];
                    break;
                case 42:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["FLU-FLE communication lost"];
                    else
                        res = Translation.dictionary.Instance["FLU-FLE communication restored"];
                    break;
                case 41:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["FLU-FLM communication lost"];
                    else
                        res = Translation.dictionary.Instance["FLU-FLM communication restored"];
                    break;
                case 18:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Detector ESS activated"];
                    else
                        res = Translation.dictionary.Instance["Detector ESS deactivated"];
                    break;
                case 107:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["armed"];
                    else
                        res = Translation.dictionary.Instance["unarmed"];
                    break;
                // Value 1 only. Any other value leaves res empty, so callers get an empty string
                // for (118, 0).
                case 118:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["System is alive"];
                    break;
                case 101:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["GateOpened"];
                    else
                        res = Translation.dictionary.Instance["GateClosed"];
                    break;
                case 103:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Tag out of range in DISARM mode"];
                    else
                        res = Translation.dictionary.Instance["Tag in range in DISARM mode"];
                    break;
                case 81:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Violation on logical input"];
                    else
                        res = Translation.dictionary.Instance["End of violation on logical input"];
                    break;
                case 10:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Violation"];
                    else
                        res = Translation.dictionary.Instance["EndOfViolationInAlarm"];
                    break;
                case 19:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["General Alarm"];
                    else
                        res = Translation.dictionary.Instance["End of alarm"];
                    break;
                case 13:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["Detector ESS activated"];
                    else
                        res = Translation.dictionary.Instance["Detector ESS deactivated"];
                    break;
                case 6:
                    if (eventValue == 1)
                        res = Translation.dictionary.Instance["ConfigurationChanged"];
                    break;
                // From here to the default, each case returns a fixed text and eventValue is never
                // read; for example, (80, 0) still gives "Violation on logical input".
                case 1:
                    res = Translation.dictionary.Instance["armed"];
                    break;
                case 83:
                    res = Translation.dictionary.Instance["Go to camera preset"];
                    break;
                case 80:
                    res = Translation.dictionary.Instance["Violation on logical input"];
                    break;
                case 84:
                    res = Translation.dictionary.Instance["Sabotage on logical input"];
                    break;
                case 141:
                    res = Translation.dictionary.Instance["Module doesn't answer"];
                    break;
                case 139:
                    res = Translation.dictionary.Instance["Reset of endles outputs"];
                    break;
                case 88:
                    res = Translation.dictionary.Instance["Dead man button"];
                    break;
                case 124:
                    res = Translation.dictionary.Instance["Exit button"];
                    break;
                case 123:
                    res = Translation.dictionary.Instance["Locked"];
                    break;
                case 122:
                    res = Translation.dictionary.Instance["Infrabar"];
                    break;
                case 121:
                    res = Translation.dictionary.Instance["Stop safety bypass"];
                    break;
                case 120:
                    res = Translation.dictionary.Instance["Start safety bypass"];
                    break;
                case 82:
                    res = Translation.dictionary.Instance["Unauthorized tag in area"];
                    break;
                case 76:
                    res = Translation.dictionary.Instance["New unauthorized tag in area"];
                    break;
                case 65:
                    res = Translation.dictionary.Instance["SOS Call"];
                    break;
                case 66:
                    res = Translation.dictionary.Instance["Free call"];
                    break;
                case 67:
                    res = Translation.dictionary.Instance["Safety alarm"];
                    break;
                case 68:
                    res = Translation.dictionary.Instance["Safety aviso"];
                    break;
                case 72:
                    res = Translation.dictionary.Instance["Tag is unreachable"];
                    break;
                case 71:
                    res = Translation.dictionary.Instance["Tag is out of authorized areas"];
                    break;
                case 17:
                    res = Translation.dictionary.Instance["Not moving"];
                    break;
                case 148:
                    res = Translation.dictionary.Instance["Safety alarm on GPS position"];
                    break;
                case 16:
                    res = Translation.dictionary.Instance["lying"];
                    break;
                case 15:
                    res = Translation.dictionary.Instance["aviso not moving"];
                    break;
                case 14:
                    res = Translation.dictionary.Instance["aviso lying"];
                    break;
                case 151:
                    res = Translation.dictionary.Instance["Tag batery low"];
                    break;
                case 131:
                    res = Translation.dictionary.Instance["Hooter safety alarm"];
                    break;
                case 133:
                    res = Translation.dictionary.Instance["Unlocked out of system"];
                    break;
                case 136:
                    res = Translation.dictionary.Instance["Hooter incognito or unauthorized pass"];
                    break;
                case 132:
                    res = Translation.dictionary.Instance["Unlock"];
                    break;
                case 147:
                    res = Translation.dictionary.Instance["RBT Detector not heared for long time"];
                    break;
                case 144:
                    res = Translation.dictionary.Instance["Radio tag communication lost"];
                    break;
                case 145:
                    res = Translation.dictionary.Instance["Mobile tag communication lost"];
                    break;
                case 130:
                    res = Translation.dictionary.Instance["Hooter safety aviso"];
                    break;
                case 129:
                    res = Translation.dictionary.Instance["Hooter authorized pass"];
                    break;
                case 70:
                    res = Translation.dictionary.Instance["Authorized tag in area"];
                    break;
                case 89:
                    res = Translation.dictionary.Instance["Dead man siren"];
                    break;
                case 77:
                    res = Translation.dictionary.Instance["New tag in area"];
                    break;
                case 63:
                    res = Translation.dictionary.Instance["Tag's presence in area"];
                    break;
                case 75:
                    res = Translation.dictionary.Instance["New authorized tag in area"];
                    break;
                case 64:
                    res = Translation.dictionary.Instance["Tag passage detected"];
                    break;
                case 128:
                    res = Translation.dictionary.Instance["Hooter unauthorized pass"];
                    break;
                case 127:
                    res = Translation.dictionary.Instance["Hooter incognito pass"];
                    break;
                case 126:
                    res = Translation.dictionary.Instance["Tag mode armed"];
                    break;
                case 125:
                    res = Translation.dictionary.Instance["Tag mode safety bypass"];
                    break;
                case 69:
                    res = Translation.dictionary.Instance["Tag in motion"];
                    break;
                // Example: GetEventDescription(999, 1, "x") gives the translated "Other" followed
                // by " x". The other argument is used only in this branch.
                default:
                    res = Translation.dictionary.Instance["Other"] + " " + other;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Maps the expander numbers 8, 7, 6 and 3 to model names through the dictionary. Any other
        /// number looks up the empty key, so its result depends on how the dictionary handles that
        /// key. GetDeviceType appends this result directly after the translated "Expander".
        /// </summary>
        public static string GetExpanderTypeText(int data)
        {
            string res = "";
            if (data == 8)
                res = Translation.dictionary.Instance["FLE-08"];
            else if (data == 7)
                res = Translation.dictionary.Instance["FLE-07"];
            else if (data == 6)
                res = Translation.dictionary.Instance["FLE-06"];
            else if (data == 3)
                res = Translation.dictionary.Instance["FLE-03"];
            else
                res = Translation.dictionary.Instance[""];
            return res;
        }
    }
}
