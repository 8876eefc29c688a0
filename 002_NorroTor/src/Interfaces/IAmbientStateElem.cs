/*
 * An unsigned id paired with an unsigned state; ZoneState implements this.
 */
namespace NorroTor.Interfaces
{
    public interface IAmbientStateElem
    {
        System.UInt32 Id { get; set; }
        System.UInt32 State { get; set; }

    }
}
