/*
 * Flag set of dialog buttons where each value is its own bit, so Ok | Save is 6.
 */
using System;

namespace Calsavex.NIS.Client.Controls
{
    [Flags]
    public enum EnumButtons
    {
        None = 0,
        Cancel = 1,
        Ok = 2,
        Save = 4,
        Exit = 8,
        Refresh = 16,
    }
}
