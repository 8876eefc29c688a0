using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// The device type codes of the key cabinet server's device list (SaikJsonDeviceItem.DeviceType).
    /// </summary>
    public enum SaikDeviceType : long
    {
        DISPENSER = 1,
        DEPOSITOR = 2,
        RELAY_DEVICE = 3,
        TV_SIGNAL_DEVICE = 4,
        SOFT = 5,
        KEYS_CONTROLLERS = 6,
        OMNIMASTER = 7,
        TOUCH_SCREEN = 8
    }

    /// <summary>
    /// The key (slot) type codes of the server's key list (SaikJsonKeyItem.KeyType), under the
    /// names the configuration uses; the ones SaikKeyType knows take its values. RFID_WIEGAND,
    /// CODE_SCREEN and INTELLIREGISTER are reader and register slots that SaikKeyType does not
    /// list.
    /// </summary>
    public enum enSaikKeyType : long
    {
        KEY = SaikKeyType.Key,
        TRANSPORT_TUBE = SaikKeyType.Tube,
        BOX = SaikKeyType.Locker,
        INSERT = SaikKeyType.Insert,
        DOORS = SaikKeyType.Door,
        BOX_CONTAINER = SaikKeyType.BoxInBox,
        RELAY = SaikKeyType.Output,
        BOX_KEY = SaikKeyType.PairedKey,
        TAG = SaikKeyType.RfidTag,
        CONTAINER = SaikKeyType.Containder,
        INTELLIREGISTER = 5,
        RFID_WIEGAND = 12,
        CODE_SCREEN = 13
    }
}
