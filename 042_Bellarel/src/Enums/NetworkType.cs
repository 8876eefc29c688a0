using Bellarel.Enums;

namespace Bellarel.Nodes
{
    /// <summary>
    /// How a device family is linked to the manager, under the names the server's device models
    /// use; the values are those of BellarelNetworkTypes.
    /// </summary>
    public enum NetworkType
    {
        Serial = (int)BellarelNetworkTypes.CCC,
        Ethernet = (int)BellarelNetworkTypes.FiberPatrol
    }
}
