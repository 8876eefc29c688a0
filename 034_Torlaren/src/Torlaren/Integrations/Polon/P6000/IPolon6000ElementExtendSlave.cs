/*
 * Block and test register addresses plus a separate extend-slave unit id.
 */
namespace Torlaren.Integrations.Polon.P6000
{
    public interface IPolon6000ElementExtendSlave
    {
        ushort BlockRegisterAddress { get; set; }
        ushort TestRegisterAddress { get; set; }
        byte ExtendSlaveUnitId { get; set; }
    }
}
