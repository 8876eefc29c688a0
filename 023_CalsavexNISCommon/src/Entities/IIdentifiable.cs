/*
 * Two id contracts, one with a long id and one generic. IIdentifiable<long> does not derive from
 * IIdentifiable.
 */
namespace Calsavex.NIS.Common.Entities
{
    public interface IIdentifiable
    {
        long Id { get; }
    }
    public interface IIdentifiable<T>
    {
        T Id { get; }
    }
}
