/*
 * Pairs a LogType with a description; both are set only through the constructor and cannot be
 * changed from outside.
 */
using Logs.Enum;
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class SleeperPacket
    {
        public LogType Log { get; private set; }

        public string Description { get; private set; }

        public SleeperPacket(LogType log, string description)
        {
            Log = log;
            Description = description;
        }
    }
}
