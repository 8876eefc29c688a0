/*
 * State, damage and block register addresses with a slave unit id, but no test register.
 */
namespace Torlaren.Integrations.Polon.P6000
{
    public interface IPolon6000SuperviseLine
    {
        ushort RegisterAddress { get; set; }
        ushort DamageRegisterAddress { get; set; }
        ushort BlockRegisterAddress { get; set; }
        byte SlaveUnitId { get; set; }
    }
}
