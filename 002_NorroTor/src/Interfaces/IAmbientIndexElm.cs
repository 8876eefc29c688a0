/*
 * A signed integer index of an element, so it can be negative.
 */
namespace NorroTor.Interfaces
{
    public interface IAmbientIndexElm
    {
        int IndexElem { get; set; }
    }
}
