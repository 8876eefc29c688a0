/*
 * Carries a read-only mode flag and a number of seconds that defaults to 0; the parameterless
 * constructor leaves them at false and 0.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class ReadOnlyModeMessageTimeoutPacket
    {
        public bool ReadOnlyMode { get; set; }
        public int Seconds { get; set; }
        public ReadOnlyModeMessageTimeoutPacket(bool val, int seconds = 0)
        {
            ReadOnlyMode = val;
            Seconds = seconds;
        }

        public ReadOnlyModeMessageTimeoutPacket()
        {
        }
    }
}
