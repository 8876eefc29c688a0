/*
 * Tags for the types of a value. ZoneState writes UINT32 in front of the zone id it sends.
 */
namespace NorroTor.Enums
{
    public enum DataType
    {
        SINT8 = 1,
        UINT8 = 2,
        SINT16 = 3,
        UINT16 = 4,
        SINT32 = 5,
        UINT32 = 6,
        SINT64 = 7,
        UINT64 = 8,
        REAL32 = 9,
        REAL64 = 10,
        ASCII = 11,
        BINARY = 12,
        IP_ADDR = 13,
        MAC_ADDR = 14,
        COMPLEX = 15
    }
}
