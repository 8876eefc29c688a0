/*
 * Door state codes 0 to 3; a default value reads as doorNormal.
 */
namespace ZENRIREN.Core.Enums
{
    public enum VALBEBEX_DOOR_STATE
    {
        doorNormal = 0x00,
        doorOpenToLong = 0x01,
        breakInto = 0x02,
        doorOpen = 0x03
    }
}
