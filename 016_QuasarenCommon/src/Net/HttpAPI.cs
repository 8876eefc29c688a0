using System.Net;

namespace Quasaren.Common.Net
{
    /// <summary>
    /// Addresses of the web pages of devices.
    /// </summary>
    public static partial class HttpAPI
    {
        /// <summary>
        /// "http://ip", or "http://ip:port" when the port is not 80 (0 stands for the default).
        /// </summary>
        public static string MakeAddressUrl(IPAddress ip, uint port)
        {
            if (port == 0 || port == 80)
                return string.Format("http://{0}", ip);
            return string.Format("http://{0}:{1}", ip, port);
        }
    }
}
