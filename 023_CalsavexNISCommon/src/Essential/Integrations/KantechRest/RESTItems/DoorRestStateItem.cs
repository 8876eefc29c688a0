/*
 * Reads a door's state row. Controller existence and failure map through GetControllerState. The
 * door's yes/no flags map through GetPropertyBoolValue, including the second reader and second
 * door flags, whose keys end in 2. The three mappers at the end turn the contact supervision, lock
 * and open keywords into enums. Each mapper matches exact, case-sensitive text and falls back to a
 * fixed default when nothing matches.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class DoorRestStateItem : BaseRestItemState
{
    public DoorRestStateItem(SmartLinkDataRow row) : base(row)
    {
    }

    
    /// <summary>
    /// Uses the CONTROLLEREXIST key. Any text other than the accepted yes/no spellings gives
    /// DISABLED.
    /// </summary>
    public KantechRestItemControllerState ControllerExists
    {
        get
        {
            var data = GetStringValue("CONTROLLEREXIST");
            return GetControllerState(data);
        }
    }
    /// <summary>
    /// Reads CONTROLLERFAILURE, where "1" gives YES and "0" gives NO.
    /// </summary>
    public KantechRestItemControllerState ControllerFailure
    {
            get
            {
                var data = GetStringValue("CONTROLLERFAILURE");
                return GetControllerState(data);
            }
        }
    /// <summary>
    /// Null when DOOREXIST is absent, so a row without that key reads as unknown rather than as
    /// false.
    /// </summary>
    public bool? DoorExist
    {
        get
        {
            var data = GetStringValue("DOOREXIST");
            return GetPropertyBoolValue(data);
        }
    }
    public bool? HasElevator
    {
        get
        {
            var data = GetStringValue("ELEVATOR");
            return GetPropertyBoolValue(data);
        }
    }
    public bool? IsUnlockTempo
    {
        get
        {
            var data = GetStringValue("UNLOCKTEMPO");
            return GetPropertyBoolValue(data);
        }
    }
    /// <summary>
    /// The key EXTERALDOOR is looked up exactly as written; InputRestItemState reads the same key.
    /// </summary>
    public bool? ExternalDoor
    {
        get
        {
            var data = GetStringValue("EXTERALDOOR");
            return GetPropertyBoolValue(data);
        }
    }
    public bool? IsReaderDisabled
    {
        get
        {
            var data = GetStringValue("READERDISABLE");
            return GetPropertyBoolValue(data);
        }
    }
    public bool? IsArmed
    {
        get
        {
            var data = GetStringValue("ARMED");
            return GetPropertyBoolValue(data);
        }
    }
    /// <summary>
    /// The keys ending in 2 (READERDISABLE2, ARMED2, READERARMED2) hold the second reader or door's
    /// flags and parse with the same yes/no rules as the first-door flags.
    /// </summary>
    public bool? IsSecondReaderDisabled
    {
        get
        {
            var data = GetStringValue("READERDISABLE2");
            return GetPropertyBoolValue(data);
        }
    }
    public bool? IsSecondDoorArmed
    {
        get
        {
            var data = GetStringValue("ARMED2");
            return GetPropertyBoolValue(data);
        }
    }
    public bool? IsSecondDoorReaderArmed
    {
        get
        {
            var data = GetStringValue("READERARMED2");
            return GetPropertyBoolValue(data);
        }
    }
    /// <summary>
    /// Each of these three getters passes the raw row text straight to its mapper below. The
    /// mappers can also be called directly with text from elsewhere.
    /// </summary>
    public KantechRestDoorContactSupervision ContactSupervision
    {
        get
        {
            var data = GetStringValue("CONTACTSUPERVISION");
                return GetDoorContactSupervision(data);
        }
    }
    public KantechRestDoorLockState LockState
    {
        get
        {
            var data = GetStringValue("LOCKSTATE");
                return GetLockState(data);
        }
    }
    public KantechRestDoorOpenState OpenState
    {
        get
        {
            var data = GetStringValue("OPENSTATE");
                return GetOpenState(data);
        }
    }

    /// <summary>
    /// Unknown or empty text returns Open, the same value "OPEN" gives, so a missing OPENSTATE key
    /// reads as an open door. Every keyword is upper case except "PreAlarmOpenTooLong". Because
    /// matching is case-sensitive, "PREALARMOPENTOOLONG" falls through to Open.
    /// </summary>
    public KantechRestDoorOpenState GetOpenState(string val)
    {
        KantechRestDoorOpenState _state = KantechRestDoorOpenState.Open;
        switch (val)
        {
            case "CLOSE":
                _state = KantechRestDoorOpenState.Close;
                break;
            case "FORCED":
                _state = KantechRestDoorOpenState.Forced;
                break;
            case "OPEN":
                _state = KantechRestDoorOpenState.Open;
                break;
            case "OPENTOOLONG":
                _state = KantechRestDoorOpenState.OpenTooLong;
                break;
            case "PreAlarmOpenTooLong":
                _state = KantechRestDoorOpenState.PreAlarmOpenTooLong;
                break;
            case "STILLOPEN":
                _state = KantechRestDoorOpenState.StillOpen;
                break;
            default:
                break;
        }
        return _state;
    }
    /// <summary>
    /// Falls back to Lock for unknown or empty text. "ONTIMEACCESS" is the keyword that maps to
    /// OneTimeAccess, so the incoming text must use that exact spelling.
    /// </summary>
    public KantechRestDoorLockState GetLockState(string val)
    {
        KantechRestDoorLockState _state = KantechRestDoorLockState.Lock;
        switch (val)
        {
            case "LOCK":
                    _state = KantechRestDoorLockState.Lock;
                    break;
            case "LOCKFIRSTMANIN":
                    _state = KantechRestDoorLockState.LockFirstManIn;
                    break;
            case "UNLOCKOPERATOR":
                    _state = KantechRestDoorLockState.UnlockOperator;
                    break;
            case "UNLOCKSCHEDULE":
                    _state = KantechRestDoorLockState.UnlockSchedule;
                    break;
            case "UNLOCKINPUT":
                    _state = KantechRestDoorLockState.UnlockInput;
                    break;
            case "ONTIMEACCESS":
                    _state = KantechRestDoorLockState.OneTimeAccess;
                    break;
            case "UNLOCKONACCESS":
                    _state = KantechRestDoorLockState.UnlockOnAccess;
                    break;
            case "UNLOCKTRIPLESWIPE":
                    _state = KantechRestDoorLockState.UnlockTripleSwipe;
                    break;
            case "UNLOCKDOUBLESWIPE":
                    _state = KantechRestDoorLockState.UnlockDoubleSwipe;
                    break;
            default:
                break;
        }
        return _state;
    }
    /// <summary>
    /// Only the three DISABLE keywords are mapped. Any other text stays Empty, including the empty
    /// value from a missing key.
    /// </summary>
    public KantechRestDoorContactSupervision GetDoorContactSupervision(string val)
    {
        KantechRestDoorContactSupervision _state = KantechRestDoorContactSupervision.Empty;
        switch (val)
        {
            case "DISABLEMANUALLY":
                _state = KantechRestDoorContactSupervision.DisableManually;
                break;
            case "DISABLESCHEDULE":
                _state = KantechRestDoorContactSupervision.DisableSchedule;
                break;
            case "DISABLEEVENT":
                _state = KantechRestDoorContactSupervision.DisableEvent;
                break;
            default:
            break;
        }

        return _state;
    }
}
}
