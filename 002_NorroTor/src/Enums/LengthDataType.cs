/*
 * Byte width of each fixed-size type. ASCII, BINARY and COMPLEX have no entry here.
 */
namespace NorroTor.Enums
{
    public enum LengthDataType
    {
        SINT8 = 1,
        UINT8 = 1,

        SINT16 = 2,
        UINT16 = 2,

        SINT32 = 4,
        UINT32 = 4,

        SINT64 = 8,
        UINT64 = 8,

        REAL32 = 4,
        REAL64 = 8,

        IP_ADDR = 4,
        MAC_ADDR = 6,
    }
}
