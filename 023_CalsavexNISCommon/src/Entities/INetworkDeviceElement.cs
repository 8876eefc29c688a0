/*
 * A named, identified element reached at a string IP and an int port.
 */
namespace Calsavex.NIS.Common.Entities
{
    public interface INetworkDeviceElement : IElement, IIdentifiable, INameable
    {
        string IP { get; set; }
        int Port { get; set; }
    }
}
