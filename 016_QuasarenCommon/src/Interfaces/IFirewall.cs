using System.Net;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Connection rules shared by the application's servers (Root.Firewall): which addresses may
    /// connect, and how long a connection may stay.
    /// </summary>
    public interface IFirewall
    {
        /// <summary>
        /// Seconds a connection may last; zero or less: no limit.
        /// </summary>
        int GetBreakConnectionAfter();
        /// <summary>
        /// Seconds a connection may stay silent before it is dropped.
        /// </summary>
        int GetKeepAliveConnection();
        bool TestIpAddress(IPAddress address);
        bool IsAddresExistInAllowList(IPAddress address);
        void AddAddressToAllowList(IPAddress address);
        bool IsAddresExistInDenyList(IPAddress address);
        void AddAddressToDenyList(IPAddress address);
    }
}
