/*
 * Five serializable central types, valued 0 to 4 in declaration order.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public enum PolonCentralType
    {
        Polon4100,
        Polon4200,
        Polon4500,
        Polon4800, 
        Polon4900
    }
}
