/*
 * Flags for allowed spin directions; Increment | Decrement is 3, allowing both.
 */
using System;

namespace Calsavex.NIS.Client.Controls
{
    [Flags]
    public enum ValidSpinDirections
    {
        None = 0,
        Increment = 1,
        Decrement = 2
    }
}
