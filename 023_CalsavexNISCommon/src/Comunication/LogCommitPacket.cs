/*
 * Pairs a device log with a commit message; both are set only by the constructor.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class LogCommitPacket
    {
        public DeviceLog Log { get; private set; }
        public string CommitMessage { get; private set; }

        public LogCommitPacket(DeviceLog log, string commitMsg)
        {
            Log = log;
            CommitMessage = commitMsg;
        }
    }
}
