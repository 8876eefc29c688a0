/*
 * Converts between two types in both directions. Overload resolution on the argument's type picks
 * the direction.
 */
namespace Calsavex.NIS.Common.DataConverters
{
    public interface IDataConverter<TSource, TTarget>
    {
        TTarget Convert(TSource source);
        TSource Convert(TTarget target);
    }
}
