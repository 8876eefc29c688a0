/*
 * Holds the ten-second communication timeout, and half of it, 5000 ms, as the alive period.
 */
using System;

namespace Utilities.Communication
{
    static class TimeSpans
    {
        internal static readonly int Default = 10000;
        internal static readonly TimeSpan AlivePeriod = TimeSpan.FromMilliseconds(Default / 2);
    }
}
