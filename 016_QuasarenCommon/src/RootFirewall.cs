using Quasaren.Common.Interfaces;

namespace Quasaren.Common
{
    public static partial class Root
    {
        /// <summary>
        /// The connection rules the servers apply; the TCP server base registers its firewall here.
        /// </summary>
        public static IFirewall Firewall { get; set; }
    }
}
