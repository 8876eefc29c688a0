/*
 * Id, name and parent id, with each id an unsigned 32-bit integer.
 */
namespace NorroTor.Interfaces
{
    public interface IAmbientInfoElem
    {
        System.UInt32 Id { get; set; }
        string Name { get; set; }

        System.UInt32 ParentId { get; set; }
    }
}
