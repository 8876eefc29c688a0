/*
 * Hands out single ids from Kernel.GetNewId. Requests for a batch through CreateIds throw
 * NotSupportedException.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Providers;
using System;


namespace Client.Core.Providers
{
    internal class IdProvider : IIdProvider
    {
        public long CreateId()
        {
            return Kernel.GetNewId();
        }

        public Range<long> CreateIds(int number)
        {
            throw new NotSupportedException();
        }
    }
}
