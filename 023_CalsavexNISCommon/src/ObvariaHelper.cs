/*
 * Turns raw numeric codes from Obvaria devices and SNMP failures into translated, readable text.
 * Every method is static and works the same way: it maps an integer, a device object or an
 * exception to an English key and returns what Translation.dictionary.Instance gives for that key.
 * GetDeviceType builds labels by calling GetDetectorTypeText or GetExpanderTypeText. Both
 * exception-message methods share the private SNMP error-status lookup. The only shared state is a
 * set of public static integer fields that any caller can change. All but one of them are
 * event-type codes that match cases in GetEventDescription.
 */
using System;
using Obvaria.Interfaces;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Has only static members, so callers use it without creating an instance.
    /// </summary>
    public class ObvariaHelper
    {
        /// <summary>
        /// Builds the device label from the runtime type. ObvariaCentralUnitFlu and
        /// ObvariaCentralUnit both get the FLU suffix. A device that matches none of the branches
        /// yields an empty string, not an error.
        /// </summary>
        public static string GetDeviceType(IObvariaDevice el)
        {
            // Branches are tested in order, so a device that passes more than one type test gets
            // the first matching label. Detector and expander labels join the translated base word
            // and the model text with no separator. For example, a detector whose DetectorType is
            // 30 yields the "Detector" text directly followed by the "FLA-05 - detector perimeter"
            // text.
            string data = "";
            //Central unit
            if(el is ObvariaCentralUnitFlu || el is ObvariaCentralUnit)
                data = Translation.dictionary.Instance["Central unit"] + " FLU";
            //Central unit
            else if (el is ObvariaCentralUnitRlu)
                data = Translation.dictionary.Instance["Central unit"] + " RLU";
            //Detector
            else if (el is ObvariaDetector)
                data = Translation.dictionary.Instance["Detector"] + GetDetectorTypeText(((ObvariaDetector)el).DetectorType);
            //Monitoring unit
            else if (el is ObvariaMonitoringUnit)
                data = Translation.dictionary.Instance["Monitoring unit"] + " FLM";
            //Expander
            else if (el is ObvariaExpander)
                data = Translation.dictionary.Instance["Expander"] + GetExpanderTypeText(((ObvariaExpander)el).ExpanderType);
            // A null device fails every is-test, so null also returns the empty string instead of
            // throwing.
            return data;
        }


        /// <summary>
        /// Maps an FLM mode number from 1 through 7 to translated text. Unlike GetDetectorTypeText,
        /// any other value (0, a negative number or 8 and above) returns an empty string rather
        /// than a fallback label.
        /// </summary>
        public static string GetFLMModeText(int data)
        {
            string result = "";
            // Each mode value is checked once, so the order of these tests does not change the
            // result.
            if (data == 1)
            {
                result = Translation.dictionary.Instance["Dual"];
            }
            else if (data == 2)
            {
                result = Translation.dictionary.Instance["Transmitting FLM"];
            }
            else if (data == 3)
            {
                result = Translation.dictionary.Instance["Receiving FLM"];
            }
            else if (data == 4)
            {
                result = Translation.dictionary.Instance["Pager"];
            }
            else if (data == 5)
            {
                result = Translation.dictionary.Instance["Object protection"];
            }
            else if (data == 6)
            {
                result = Translation.dictionary.Instance["Wire perimeter"];
            }
            else if (data == 7)
            {
                result = Translation.dictionary.Instance["RTLS"];
            }
            return result;
        }
        /// <summary>
        /// Only the value 2 selects RS-485. Every other value, including 0 and unrecognised codes,
        /// is reported as Ethernet, so the text cannot separate an unknown setting from a real
        /// Ethernet one.
        /// </summary>
        public static string GetPreferedComText(int data)
        {
            string result = "";
            // For example, 2 gives the RS-485 text, while 1 or 3 both give the Ethernet text.
            if (data == 2)
            {
                result = Translation.dictionary.Instance["RS-485"];
            }
            else
            {
                result = Translation.dictionary.Instance["Ethernet"];
            }
            return result;
        }

        //Текст ошибок данного класса
        private static string getErrorStatusDescription(ErrorCode code)
        {
            // Shared by both exception-message methods. It only ever receives the ErrorStatus of a
            // ResponseMessage body, never the exception itself.
            string result = "";
            // Each named ErrorCode gets its own explanatory key. NoError also has text, so an
            // error response that reports NoError still gets a status phrase appended by the
            // callers.
            switch (code)
            {
                case ErrorCode.AuthorizationError:
                    result = Translation.dictionary.Instance["An authorization error occurred"];
                    break;
                case ErrorCode.BadValue:
                    result = Translation.dictionary.Instance["The requested SNMP operation tried to change a variable but it specified either a syntax or value erro"];
                    break;
                case ErrorCode.CommitFailed:
                    result = Translation.dictionary.Instance["No validation errors occurred, but no variables were updated"];
                    break;
                case ErrorCode.GenError:
                    result = Translation.dictionary.Instance["An error other than one of those listed here occurred during the requested SNMP operation"];
                    break;
                case ErrorCode.InconsistentName:
                    result = Translation.dictionary.Instance["The variable does not exist; the agent cannot create it because the named object instance is inconsistent with the values of other managed objects"];
                    break;
                case ErrorCode.InconsistentValue:
                    result = Translation.dictionary.Instance["The value is inconsistent with values of other managed objects"];
                    break;
                case ErrorCode.NoAccess:
                    result = Translation.dictionary.Instance["The specified SNMP variable is not accessible"];
                    break;
                case ErrorCode.NoCreation:
                    result = Translation.dictionary.Instance["The variable does not exist, and the agent cannot create it"];
                    break;
                case ErrorCode.NoError:
                    result = Translation.dictionary.Instance["No error has occured"];
                    break;
                case ErrorCode.NoSuchName:
                    result = Translation.dictionary.Instance["The requested SNMP operation identified an unknown variable"];
                    break;
                case ErrorCode.NotWritable:
                    result = Translation.dictionary.Instance["The variable exists but the agent cannot modify it"];
                    break;
                case ErrorCode.ReadOnly:
                    result = Translation.dictionary.Instance["The requested SNMP operation tried to change a variable that was not allowed to change, according to the community profile of the variable."];
                    break;
                case ErrorCode.ResourceUnavailable:
                    result = Translation.dictionary.Instance["Assigning the value to the variable requires allocation of resources that are currently unavailable."];
                    break;
                case ErrorCode.TooBig:
                    result = Translation.dictionary.Instance["The agent could not place the results of the requested SNMP operation in a single SNMP message"];
                    break;
                case ErrorCode.UndoFailed:
                    result = Translation.dictionary.Instance["No validation errors occurred. Some variables were updated because it was not possible to undo their assignment."];
                    break;
                case ErrorCode.WrongEncoding:
                    result = Translation.dictionary.Instance["The value contains an Abstract Syntax Notation One (ASN.1) encoding that is inconsistent with the ASN.1 tag of the field"];
                    break;
                case ErrorCode.WrongLength:
                    result = Translation.dictionary.Instance["The value specifies a length that is inconsistent with the length required for the variable"];
                    break;
                case ErrorCode.WrongType:
                    result = Translation.dictionary.Instance["The value specifies a type that is inconsistent with the type required for the variable."];
                    break;
                case ErrorCode.WrongValue:
                    result = Translation.dictionary.Instance["The value cannot be assigned to the variable."];
                    break;
                // Any status with no case above, including an integer cast to ErrorCode that
                // matches no named member, gets the generic unknown-error text.
                default:
                    result = Translation.dictionary.Instance["Uknown error"];
                    break;
            }
            return result;
        }

        //Ошибки SNMP
        public static string GetFullExceptionMessage(Exception exc)
        {
            // Reads exc.Message first, so exc must not be null here, unlike in the short variant.
            // For example, an ErrorException whose response status is NoSuchName yields its
            // Message, a space, then the unknown-variable text.
            string result = exc.Message + " ";
            // When the agent answered with an error, the body's ErrorStatus is translated. If the
            // body is some other message type, nothing is appended, because the else-if below is
            // skipped, and the result is just Message plus a space.
            if (exc is ErrorException) //Вернули сообщение об ошибке 
            {
                ISnmpMessage msg = ((ErrorException)exc).Body;
                if (msg is ResponseMessage)
                {
                    // The body is cast to ResponseMessage only after the is-check above, so the
                    // cast cannot fail here.
                    result += getErrorStatusDescription(((ResponseMessage)msg).ErrorStatus);
                }
            }
            else if (exc is SnmpException)
            {
                // Any other SNMP exception has its ToString output appended after its Message.
                result += ((SnmpException)exc).ToString();
            }
            // A non-SNMP exception returns only its Message followed by a trailing space.
            return result;
        }

        //Краткий текст ошибки SNMP
        public static string GetShortExceptionMessage(Exception exc)
        {
            // Leaves out exc.Message and never dereferences exc, so a null exception or any
            // non-SNMP exception returns a single space.
            string result = " ";
            if (exc is ErrorException)//Вернули сообщение об ошибке 
            {
                // Same body test as the full variant: an ErrorException whose body is not a
                // ResponseMessage also returns just the single space.
                ISnmpMessage msg = ((ErrorException)exc).Body;
                if (msg is ResponseMessage)
                {
                    // The result is a leading space followed by the status text. For example, a
                    // NoAccess response gives " " plus the variable-not-accessible text.
                    result += getErrorStatusDescription(((ResponseMessage)msg).ErrorStatus);
                }
            }
            else if (exc is SnmpException)
            {
                // Other SNMP exceptions contribute their ToString output after the leading space.
                result += ((SnmpException)exc).ToString();
            }
            return result;
        }

        //Возвращает тип детектора в текстовом представлении по значению из SNMP
        public static string GetDetectorTypeText(int data)
        {
            // Maps a detector type code, as read over SNMP, to its model text. GetDeviceType
            // appends this text directly after the translated "Detector" word.
            string result = "";
            // Codes are tested in a fixed sequence that is not numeric order, but each code
            // appears only once, so the order never changes the outcome. Any code not listed,
            // including 0 and negative numbers, gets the "Other detector type" text instead of an
            // empty string.
            if (data == 30)
                result = Translation.dictionary.Instance["FLA-05 - detector perimeter"];
            else if (data == 33)
                result = Translation.dictionary.Instance["FLA-06 - detector object protection"];
            else if (data == 34)
                result = Translation.dictionary.Instance["FLG-06 - detector for gate"];
            else if (data == 35)
                result = Translation.dictionary.Instance["FLG-06 - detector object protection"];
            else if (data == 38)
                result = Translation.dictionary.Instance["FLA-07 detector perimeter"];
            else if (data == 39)
                result = Translation.dictionary.Instance["FLA-07 - detector on wall"];
            else if (data == 40)
                result = Translation.dictionary.Instance["FLC-06 - detector object protection"];
            else if (data == 64)
                result = Translation.dictionary.Instance["FLG-07 - detector for gate"];
            else if (data == 65)
                result = Translation.dictionary.Instance["FLA-07i detector with logical input"];
            else if (data == 66)
                result = Translation.dictionary.Instance["FLA-07i - detector with EOL input"];
            else if (data == 67)
                result = Translation.dictionary.Instance["FLA-07i - detector for object protection with logical input"];
            else if (data == 68)
                result = Translation.dictionary.Instance["FLA-07i - detector for object protection with EOL input"];
            else if (data == 69)
                result = Translation.dictionary.Instance["FLA-07n - detector for object protection with inclinometer"];
            else if (data == 31)
                result = Translation.dictionary.Instance["FLA-06 - detector perimeter"];
            else if (data == 44)
                result = Translation.dictionary.Instance["RLS-03 - detector RTLS"];
            else if (data == 45)
                result = Translation.dictionary.Instance["RLT-03 - detector RTLS repeater"];
            else if (data == 50)
                result = Translation.dictionary.Instance["RLD-03 - detector RTLS bar"];
            else if (data == 51)
                result = Translation.dictionary.Instance["RLW-03 - detector RTLS wiegand"];
            else if (data == 52)
                result = Translation.dictionary.Instance["RLR-02 - detector RTLS reader"];
            else if (data == 56)
                result = Translation.dictionary.Instance["RBT-01 - beacon RTLS BT"];
            else if (data == 58)
                result = Translation.dictionary.Instance["RLS-05 - detector RTLS"];
            else if (data == 59)
                result = Translation.dictionary.Instance["RLS-05a - detector RTLS SMA"];
            else if (data == 60)
                result = Translation.dictionary.Instance["RLS-05b - detector RTLS big"];
            else if (data == 61)
                result = Translation.dictionary.Instance["RLS-05ba - detector RTLS big, SMA"];
            else if (data == 62)
                result = Translation.dictionary.Instance["RLS-05w - detector RTLS wiegand"];
            else if (data == 63)
                result = Translation.dictionary.Instance["VIR-00 - detector virtual"];
            else if (data == 70)
                result = Translation.dictionary.Instance["RBT-02 - beacon BT, wired power"];
            else if (data == 71)
                result = Translation.dictionary.Instance["RBT-03 - beacon BT, battery power"];
            else if (data == 72)
                result = Translation.dictionary.Instance["NFC-00 - tag NFC"];
            else
                result = Translation.dictionary.Instance["Other detector type"];
            return result;
        }


        /// <summary>
        /// Declared as a mutable static field rather than a constant, so a change made by any
        /// caller affects every later reader in the process.
        /// </summary>
        public static int MaxAttempts = 2; // максимальное число итераций запросов "Почемучка"

        //События входа/выхода
        //События
        public static int SabotageViolationInput = 85; // 'Sabotage on logical input : 85,
        /// <summary>
        /// These output-event codes, together with SabotageViolationInput above, each have a
        /// two-state case in GetEventDescription. There, eventValue 1 gives the start text and any
        /// other value gives the end or restored text. For example, GeneralAlarm (19) with value 0
        /// describes the end of the alarm, and ArmedOutput (107) with value 0 gives "unarmed".
        /// </summary>
        public static int GeneralSabotage = 39; // 'General Sabotage : 39,
        public static int AlarmViolationInput = 81; // 'Violation on logical input : 81,
        public static int AlarmViolation = 10; //'Violation : 10,
        public static int GeneralAlarm = 19; //'General Alarm : 19,
        public static int GeneralDamage = 79; //'General Error : 79,
        public static int DamageFailure = 142; //'Module doesn't answer : 142,
        public static int ArmedOutput = 107; // 'armed : 107 

        /// <summary>
        /// The input-event codes differ from their output counterparts (84 and 85, 80 and 81, 141
        /// and 142, 1 and 107). Each maps to a single-text case in GetEventDescription that ignores
        /// eventValue, so these codes have no end or restored text.
        /// </summary>
        public static int InputEventSabotageViolation = 84; // 'Sabotage on logical input : 84,
        public static int InputEventAlarmViolation = 80; // 'Violation on logical input : 80,
        public static int InputEventDamage = 141; // 'Module doesn't answer : 141,
        public static int InputEventArmed = 1; // 'armed : 1,

        //Текстовое описание события по его типу и значению
        public static string GetEventDescription(int evType, int eventValue, string other = "")
        {
            // Starts empty because codes 118 and 6 set text only when eventValue is 1. With any
            // other value those two codes return an empty string rather than an end text.
            string result = "";
            // Cases come in two shapes. In a two-state case, exactly eventValue 1 means the
            // condition began and every other value (0, 2 or -1) means it ended. In a single-text
            // case further down, eventValue is ignored.
            switch (evType)
            {
                // Code 62 shares its normal-state text with codes 142 and 143, so "Module in
                // normal" alone does not show which event ended.
                case 62:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Module replacement"];
                    else
                        result = Translation.dictionary.Instance["Module in normal"];
                    break;
                case 73:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Detector tamper"];
                    else
                        result = Translation.dictionary.Instance["End of detector tamper"];
                    break;
                // Code 74 and code 43 share the "Detector in normal" end text.
                case 74:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Detector's case schock"];
                    else
                        result = Translation.dictionary.Instance["Detector in normal"];
                    break;
                case 149:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["RF distribuance"];
                    else
                        result = Translation.dictionary.Instance["RF distribuance restored"];
                    break;
                case 85:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Sabotage on logical input"];
                    else
                        result = Translation.dictionary.Instance["End of sabotage on logical input"];
                    break;
                case 25:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Tamper ESS activated"];
                    else
                        result = Translation.dictionary.Instance["Tamper ESS normal"];
                    break;
                case 24:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Tag removal"];
                    else
                        result = Translation.dictionary.Instance["Tag restored"];
                    break;
                case 23:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Magnet sabotage"];
                    else
                        result = Translation.dictionary.Instance["End of Magnet sabotage"];
                    break;
                case 39:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["General Sabotage"];
                    else
                        result = Translation.dictionary.Instance["End of General Sabotage"];
                    break;
                case 22:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Case schock"];
                    else
                        result = Translation.dictionary.Instance["Case in normal"];
                    break;
                case 20:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Tag inclined"];
                    else
                        result = Translation.dictionary.Instance["Tag in normal position"];
                    break;
                case 21:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Tamper"];
                    else
                        result = Translation.dictionary.Instance["Tamper restored"];
                    break;
                case 79:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["General Error"];
                    else
                        result = Translation.dictionary.Instance["End of General Error"];
                    break;
                case 53:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Tag ACC sensor not work"];
                    else
                        result = Translation.dictionary.Instance["Tag ACC sensor in normal"];
                    break;
                // Codes 143 and 142 produce identical text in both states, so the description
                // alone cannot tell them apart.
                case 143:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Module doesn't answer"];
                    else
                        result = Translation.dictionary.Instance["Module in normal"];
                    break;
                case 119:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["SNMP module communication failure"];
                    else
                        result = Translation.dictionary.Instance["SNMP module communication restored"];
                    break;
                case 142:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Module doesn't answer"];
                    else
                        result = Translation.dictionary.Instance["Module in normal"];
                    break;
                case 12:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Tag out of range in ARM mode"];
                    else
                        result = Translation.dictionary.Instance["Tag in range in ARM mode"];
                    break;
                case 47:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["FLM radio failure"];
                    else
                        result = Translation.dictionary.Instance["FLM radio restored"];
                    break;
                case 46:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["High module voltage"];
                    else
                        result = Translation.dictionary.Instance["Module voltage in normal"];
                    break;
                case 54:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Perimeter synchronization lost"];
                    else
                        result = Translation.dictionary.Instance["Perimeter synchronization restored"];
                    break;
                // Codes 45 and 46 share the restored text, so a return to normal voltage reads the
                // same after a low-voltage event and after a high-voltage event.
                case 45:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Low module voltage"];
                    else
                        result = Translation.dictionary.Instance["Module voltage in normal"];
                    break;
                case 44:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["low battery"];
                    else
                        result = Translation.dictionary.Instance["low battery restore"];
                    break;
                case 43:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Tag jumps >70%"];
                    else
                        result = Translation.dictionary.Instance["Detector in normal"];
                    break;
                case 42:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["FLU-FLE communication lost"];
                    else
                        result = Translation.dictionary.Instance["FLU-FLE communication restored"];
                    break;
                case 41:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["FLU-FLM communication lost"];
                    else
                        result = Translation.dictionary.Instance["FLU-FLM communication restored"];
                    break;
                // Codes 18 and 13 give the same activated and deactivated texts.
                case 18:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Detector ESS activated"];
                    else
                        result = Translation.dictionary.Instance["Detector ESS deactivated"];
                    break;
                case 107:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["armed"];
                    else
                        result = Translation.dictionary.Instance["unarmed"];
                    break;
                // Only a start text exists, so 118 with any value other than 1 leaves result
                // empty.
                case 118:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["System is alive"];
                    break;
                case 101:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["GateOpened"];
                    else
                        result = Translation.dictionary.Instance["GateClosed"];
                    break;
                case 103:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Tag out of range in DISARM mode"];
                    else
                        result = Translation.dictionary.Instance["Tag in range in DISARM mode"];
                    break;
                case 81:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Violation on logical input"];
                    else
                        result = Translation.dictionary.Instance["End of violation on logical input"];
                    break;
                case 10:
                    if (eventValue == 1)
                    {
                        result = Translation.dictionary.Instance["Violation"];
                    }
                    else
                    {
                        result = Translation.dictionary.Instance["EndOfViolationInAlarm"];
                    }
                    break;
                case 19:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["General Alarm"];
                    else
                        result = Translation.dictionary.Instance["End of alarm"];
                    break;
                case 13:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["Detector ESS activated"];
                    else
                        result = Translation.dictionary.Instance["Detector ESS deactivated"];
                    break;
                // As with 118, a value other than 1 returns an empty string.
                case 6:
                    if (eventValue == 1)
                        result = Translation.dictionary.Instance["ConfigurationChanged"];
                    break;
                // From here to the default, each case ignores eventValue, so the same text comes
                // back whether the value is 1, 0 or anything else.
                case 1:
                    result = Translation.dictionary.Instance["armed"];
                    break;

                case 83:
                    result = Translation.dictionary.Instance["Go to camera preset"];
                    break;
                case 80:
                    result = Translation.dictionary.Instance["Violation on logical input"];
                    break;
                case 84:
                    result = Translation.dictionary.Instance["Sabotage on logical input"];
                    break;
                case 141:
                    result = Translation.dictionary.Instance["Module doesn't answer"];
                    break;
                case 139:
                    result = Translation.dictionary.Instance["Reset of endles outputs"];
                    break;
                case 88:
                    result = Translation.dictionary.Instance["Dead man button"];
                    break;
                case 124:
                    result = Translation.dictionary.Instance["Exit button"];
                    break;
                case 123:
                    result = Translation.dictionary.Instance["Locked"];
                    break;
                case 122:
                    result = Translation.dictionary.Instance["Infrabar"];
                    break;
                case 121:
                    result = Translation.dictionary.Instance["Stop safety bypass"];
                    break;
                case 120:
                    result = Translation.dictionary.Instance["Start safety bypass"];
                    break;
                case 82:
                    result = Translation.dictionary.Instance["Unauthorized tag in area"];
                    break;
                case 76:
                    result = Translation.dictionary.Instance["New unauthorized tag in area"];
                    break;
                case 65:
                    result = Translation.dictionary.Instance["SOS Call"];
                    break;
                case 66:
                    result = Translation.dictionary.Instance["Free call"];
                    break;
                case 67:
                    result = Translation.dictionary.Instance["Safety alarm"];
                    break;
                case 68:
                    result = Translation.dictionary.Instance["Safety aviso"];
                    break;
                case 72:
                    result = Translation.dictionary.Instance["Tag is unreachable"];
                    break;
                case 71:
                    result = Translation.dictionary.Instance["Tag is out of authorized areas"];
                    break;
                case 17:
                    result = Translation.dictionary.Instance["Not moving"];
                    break;
                case 148:
                    result = Translation.dictionary.Instance["Safety alarm on GPS position"];
                    break;
                case 16:
                    result = Translation.dictionary.Instance["lying"];
                    break;
                case 15:
                    result = Translation.dictionary.Instance["aviso not moving"];
                    break;
                case 14:
                    result = Translation.dictionary.Instance["aviso lying"];
                    break;
                case 151:
                    result = Translation.dictionary.Instance["Tag batery low"];
                    break;
                case 131:
                    result = Translation.dictionary.Instance["Hooter safety alarm"];
                    break;
                case 133:
                    result = Translation.dictionary.Instance["Unlocked out of system"];
                    break;
                case 136:
                    result = Translation.dictionary.Instance["Hooter incognito or unauthorized pass"];
                    break;
                case 132:
                    result = Translation.dictionary.Instance["Unlock"];
                    break;
                case 147:
                    result = Translation.dictionary.Instance["RBT Detector not heared for long time"];
                    break;
                case 144:
                    result = Translation.dictionary.Instance["Radio tag communication lost"];
                    break;
                case 145:
                    result = Translation.dictionary.Instance["Mobile tag communication lost"];
                    break;
                case 130:
                    result = Translation.dictionary.Instance["Hooter safety aviso"];
                    break;
                case 129:
                    result = Translation.dictionary.Instance["Hooter authorized pass"];
                    break;
                case 70:
                    result = Translation.dictionary.Instance["Authorized tag in area"];
                    break;
                case 89:
                    result = Translation.dictionary.Instance["Dead man siren"];
                    break;
                case 77:
                    result = Translation.dictionary.Instance["New tag in area"];
                    break;
                case 63:
                    result = Translation.dictionary.Instance["Tag's presence in area"];
                    break;
                case 75:
                    result = Translation.dictionary.Instance["New authorized tag in area"];
                    break;
                case 64:
                    result = Translation.dictionary.Instance["Tag passage detected"];
                    break;
                case 128:
                    result = Translation.dictionary.Instance["Hooter unauthorized pass"];
                    break;
                case 127:
                    result = Translation.dictionary.Instance["Hooter incognito pass"];
                    break;
                case 126:
                    result = Translation.dictionary.Instance["Tag mode armed"];
                    break;
                case 125:
                    result = Translation.dictionary.Instance["Tag mode safety bypass"];
                    break;
                case 69:
                    result = Translation.dictionary.Instance["Tag in motion"];
                    break;
                // Unknown codes return the translated "Other" text, a space, then the caller's
                // other string. For example, code 999 with other set to "x" gives the Other text
                // followed by " x". With the default argument, the result ends in a trailing
                // space.
                default:
                    result = Translation.dictionary.Instance["Other"] + " " + other;
                    break;
            }
            return result;
        }

        //Функция возвращает тип расширения из данных по SNMP
        public static string GetExpanderTypeText(int data)
        {
            // Recognises only the expander codes 3, 6, 7 and 8. Every other value, including 0, 1,
            // 2, 4 and 5, takes the final else lookup. GetDeviceType appends whichever text
            // results directly after the translated "Expander" word.
            string result = "";
            if (data == 8)
                result = Translation.dictionary.Instance["FLE-08"];
            else if (data == 7)
                result = Translation.dictionary.Instance["FLE-07"];
            else if (data == 6)
                result = Translation.dictionary.Instance["FLE-06"];
            else if (data == 3)
                result = Translation.dictionary.Instance["FLE-03"];
            else
                result = Translation.dictionary.Instance[""];
            return result;
        }


    }
}
