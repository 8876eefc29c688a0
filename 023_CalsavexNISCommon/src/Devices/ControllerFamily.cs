using System;

namespace Calsavex.NIS.Common.Devices
{
    /// <summary>
    /// Serializable and positional: ValbeBex is 0 and Carea is 1. Append new families at the end.
    /// </summary>
    [Serializable]
    public enum ControllerFamily
    {
        ValbeBex,
        Carea
    }
}
