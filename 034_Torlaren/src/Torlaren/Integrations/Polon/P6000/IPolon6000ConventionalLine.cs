/*
 * Register addresses for state, damage, block and test, plus the slave unit id that holds them.
 */
namespace Torlaren.Integrations.Polon.P6000
{
    public interface IPolon6000ConventionalLine
    {
        ushort RegisterAddress { get; set; }
        ushort DamageRegisterAddress { get; set; }
        ushort BlockRegisterAddress { get; set; }
        ushort TestRegisterAddress { get; set; }
        byte SlaveUnitId { get; set; }
    }
}
