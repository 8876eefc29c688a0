/*
 * Reads an identifier of type TId from an item.
 */
namespace Calsavex.NIS.Common.Helpers
{
    public interface IIdReader<TId, TItem>
    {
        TId ReadId(TItem item);
    }
}
