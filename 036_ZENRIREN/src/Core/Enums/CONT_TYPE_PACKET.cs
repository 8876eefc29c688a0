using System;

namespace ZENRIREN.Core.Enums
{
    /// <summary>
    /// Single-byte model codes from a version packet, numbered differently from CONT_TYPE, so a
    /// cast between the two changes the model.
    /// </summary>
    public enum CONT_TYPE_PACKET : Int64
    {
        KS1012RS = 3,
        KS1024RS = 6,
        KS1012IP = 131,
        KS1024IP = 134,
        KS2012IP = 140,
        KS2024IP = 141,
        KZ2000MIP = 142,
        KZ2000UIP = 143,
    }
}
