/*
 * The name of an element plus its own id and its parent's id.
 */
namespace NorroTor.Interfaces
{
    public interface IAmbientElem
    {
        string NameAmbient { get; set; }

        uint ParentIdAmbient { get; set; }

        uint IdAmbient { get; set; }
    }
}
