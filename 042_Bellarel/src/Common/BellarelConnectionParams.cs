using System.Security.Authentication;

namespace Bellarel.Common
{
    /// <summary>
    /// Where and how the client connects to the network manager. Each network (unit) of the
    /// manager is served on its own port, BasePort plus the unit number; Port may be set after
    /// construction. TLS is used when a protocol other than None is given.
    /// </summary>
    public class BellarelConnectionParams
    {
        private const int BasePort = 5000;

        public string IpAddress { get; set; }

        public uint NetworkUnitId { get; set; }

        public int Port { get; set; }

        public SslProtocols SslProtocol { get; set; }

        /// <summary>
        /// Client certificate; when it holds no private key, the key is read from PrivateKeyFile
        /// (PKCS#8).
        /// </summary>
        public string CertificateFile { get; set; }

        public string PrivateKeyFile { get; set; }

        public bool UseTls => SslProtocol != SslProtocols.None;

        public BellarelConnectionParams(string ipAddress, uint networkUnitId)
        {
            IpAddress = ipAddress;
            NetworkUnitId = networkUnitId;
            Port = BasePort + (int)networkUnitId;
            SslProtocol = SslProtocols.None;
        }

        public BellarelConnectionParams(string ipAddress, uint networkUnitId, SslProtocols protocol, string certificateFile, string privateKeyFile)
            : this(ipAddress, networkUnitId)
        {
            SslProtocol = protocol;
            CertificateFile = certificateFile;
            PrivateKeyFile = privateKeyFile;
        }
    }
}
