/*
 * Implements IIdProvider by taking each single new id from Kernel.GetNewId, keeping no state of
 * its own.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Providers;
using System;

namespace Server.Core.Providers
{
    internal class IdProvider : IIdProvider
    {
        public long CreateId()
        {
            return Kernel.GetNewId();
        }

        public Range<long> CreateIds(int number)
        {
            throw new NotImplementedException();
        }
    }
}
