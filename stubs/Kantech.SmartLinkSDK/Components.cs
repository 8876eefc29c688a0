// Plain stand-in for the Kantech SmartLink SDK (vendor library, not served by any registry): the
// row types of a controller's tables and the enumerations the data objects use. Only the
// members the callers name are here; no caller names a row field or an enumeration value
// except those listed.
namespace Kantech.SmartLinkSDK
{
    public class DoorItem
    {
    }

    public class InputItem
    {
    }

    public class OutputItem
    {
    }

    public class RelayItem
    {
    }

    public class ModuleItem
    {
    }

    public class LicenseDoorItem
    {
    }

    public class LicenseDoortoDelete
    {
    }
}

namespace Kantech.Enumeration
{
    public enum AlarmPriorityCalls
    {
    }

    public enum OnOffStates
    {
    }

    public enum KTTypes
    {
    }

    public enum KtSubTypes
    {
    }

    public enum KeypadTypes
    {
    }

    public enum InputResistorTypes
    {
    }

    public enum AntiPassbackTypes
    {
    }

    /// <summary>The kind of a panel component; the callers give it by number only.</summary>
    public enum PanelComponentOfTypes
    {
    }

    public enum GatewayTypes
    {
    }

    public enum CardNumberStates
    {
        Valid,
        Stolenlost
    }
}

namespace Kantech.Enumeration
{
    public enum CardStates
    {
        Valid,
        Invalid,
        Pending,
        Expired,
        StolenOrLost
    }
}

namespace Kantech.SmartLinkSDK.DataComponent
{
    /// <summary>What the host is to do with a data object that is sent to it.</summary>
    public enum DataComponentState
    {
        Unchanged,
        Added,
        Modified
    }
}
