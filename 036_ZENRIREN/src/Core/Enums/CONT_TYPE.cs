/*
 * Model codes whose values match those in CONT_TYPE_IP and CONT_TYPE_RS, so casting between these
 * enums keeps the model.
 */
using System;

namespace ZENRIREN.Core.Enums
{
    public enum CONT_TYPE : Int64
    {
        KS1012IP = 65826,
        KS1024IP = 65860,
        KS2012IP = 66082,
        KS2024IP = 66116,
        KS1012RS = 65570,
        KS1024RS = 65604,
        KZ2000UIP = 66117,  
        KZ2000MIP = 66118
    }
}
