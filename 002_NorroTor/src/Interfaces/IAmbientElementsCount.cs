/*
 * A single unsigned element count that implementers can read and set.
 */
namespace NorroTor.Interfaces
{
    public interface IAmbientElementsCount
    {
        uint Count { get; set; }
    }
}
