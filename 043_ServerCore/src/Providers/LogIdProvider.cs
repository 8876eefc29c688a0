/*
 * Implements IIdProvider by taking each single new id from Kernel.GetNewLogId rather than
 * Kernel.GetNewId, keeping no state of its own.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Providers;
using System;

namespace Server.Core.Providers
{
    internal class LogIdProvider : IIdProvider
    {
        public long CreateId()
        {
            return Kernel.GetNewLogId();
        }

        public Range<long> CreateIds(int number)
        {
            throw new NotImplementedException();
        }
    }
}
