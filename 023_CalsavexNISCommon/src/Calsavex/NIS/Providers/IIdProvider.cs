/*
 * Issues long identifiers, singly or as a Range<long> sized by a count.
 */
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Providers
{
    public interface IIdProvider
    {
        long CreateId();
        Calsavex.NIS.Common.Range<long> CreateIds(int number);
    }
}
