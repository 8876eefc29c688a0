/*
 * Adds the fields shared by state replies on top of BaseRestItem: status id, unique id and result.
 * It also holds the text-to-enum and text-to-bool mappers that the controller, door, input,
 * partition, relay and application state items call from their getters.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class BaseRestItemState : BaseRestItem
    {
        private SmartLinkDataRow _currentRow;
    public BaseRestItemState(SmartLinkDataRow row) : base(row)
    {
    }

    /// <summary>
    /// Null when STATUSID is missing or not an integer.
    /// </summary>
    public int? StatusId
    {
        get
        {
            var data = GetStringValue("STATUSID");
            return GetIntValue(data);
        }
    }

    /// <summary>
    /// A missing or non-numeric UNIQUEID reads as 0, not null.
    /// </summary>
    public int UniqueId
    {
        get { return GetValue<int>("UNIQUEID"); }
    }

    public KantechRestItemResult Result
    {
        get
        {
            var data = GetStringValue("RESULT");
            return GetResult(data);
        }
    }

    /// <summary>
    /// Matches the RESULT text exactly and case-sensitively. Unknown or empty text falls back to
    /// NODATA, the same value a real "NODATA" gives.
    /// </summary>
    public KantechRestItemResult GetResult(string data)
    {
        KantechRestItemResult _val = KantechRestItemResult.NODATA;
        switch (data)
        {
            case "OK":
                _val = KantechRestItemResult.OK;
                break;
            case "NODATA":
                _val = KantechRestItemResult.NODATA;
                break;
            case "INVALIDDATA":
                _val = KantechRestItemResult.INVALIDDATA;
                break;
            case "GSIFAILED":
                _val = KantechRestItemResult.GSIFAILED;
                break;
            case "SECURITYRESTRICTED":
                _val = KantechRestItemResult.SECURITYRESTRICTED;
                break;
            default:
                _val = KantechRestItemResult.NODATA;
                break;
        }

        return _val;
    }

    /// <summary>
    /// "1" and yes in three casings give YES, and "0" and no in the same casings give NO. Anything
    /// else, such as "y" or a missing key, gives DISABLED.
    /// </summary>
    public KantechRestItemControllerState GetControllerState(string val)
    {
        KantechRestItemControllerState _state = KantechRestItemControllerState.DISABLED;
        if (val == "1" || val == "yes" || val == "Yes" || val == "YES")
        {
            _state = KantechRestItemControllerState.YES;
        }
        else if (val == "0" || val == "no" || val == "No" || val == "NO")
        {
            _state = KantechRestItemControllerState.NO;
        }
        else
        {
            _state = KantechRestItemControllerState.DISABLED;
        }
        return _state;
    }

    /// <summary>
    /// Accepts the same spellings as GetControllerState, but unrecognised text gives null. Callers
    /// can therefore tell an absent or odd value from false.
    /// </summary>
    public bool? GetPropertyBoolValue(string val)
    {
        bool? _ref = null;
        if (val == "1" || val == "yes" || val == "Yes" || val == "YES")
        {
            _ref = true;
        }
        else if (val == "0" || val == "no" || val == "No" || val == "NO")
        {
            _ref = false;
        }
        return _ref;
    }

}
}
