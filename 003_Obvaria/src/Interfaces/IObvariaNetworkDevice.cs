/*
 * Describes a network address as a settable IP string and an integer Port.
 */
namespace Obvaria.Interfaces
{
    public interface IObvariaNetworkDevice
    {
        string IP { get; set; }
        int Port { get; set; }
    }
}
