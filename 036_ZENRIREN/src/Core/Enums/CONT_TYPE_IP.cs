/*
 * Codes for the IP models only, with the same values as the matching CONT_TYPE members.
 */
using System;

namespace ZENRIREN.Core.Enums
{
    public enum CONT_TYPE_IP : Int64
    {
        KS1012IP = 65826,
        KS1024IP = 65860,
        KS2012IP = 66082,
        KS2024IP = 66116,
        KZ2000UIP = 66117,
        KZ2000MIP = 66118
    }
}
