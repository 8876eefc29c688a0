/*
 * Extends IObvariaElement with two settable strings, a device type and a serial number.
 */
namespace Obvaria.Interfaces
{
    public interface IObvariaDevice : IObvariaElement
    {
        string DeviceType { get; set; }
        string SerialNumber { get; set; }
    }
}
