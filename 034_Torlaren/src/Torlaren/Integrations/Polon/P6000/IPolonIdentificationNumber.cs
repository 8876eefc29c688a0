/*
 * Exposes a settable serial number string for an identified device.
 */
namespace Torlaren.Integrations.Polon.P6000
{
    public interface IPolonIdentificationNumber
    {
        string SerialNumber { get; set; }
    }
}
