/*
 * The two RS model codes, valued as in CONT_TYPE.
 */
using System;

namespace ZENRIREN.Core.Enums
{
    public enum CONT_TYPE_RS : Int64
    {
        KS1012RS = 65570,
        KS1024RS = 65604
    }
}
