/*
 * The four IP codes from KS2012IP upward, with the same values as in CONT_TYPE.
 */
namespace ZENRIREN.Core.Enums
{
    public enum CONT_TYPE_IP_D : long
    {
        KS2012IP = 66082,
        KS2024IP = 66116,
        KZ2000UIP = 66117,
        KZ2000MIP = 66118
    }
}
