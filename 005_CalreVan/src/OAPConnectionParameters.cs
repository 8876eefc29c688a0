using CalreVan.Common;
using CalreVan.Encryption;

namespace CalreVan
{
    /// <summary>
    /// Zbiór parametrów użytych w połączeniu z serwerem OAP
    /// </summary>
    public class OAPConnectionParameters
    {
        /// <summary>
        /// Ip serwera Unite
        /// </summary>
        public string ServerIp { get; set; }
        /// <summary>
        /// Czas supervision
        /// </summary>
        public int SupervisionTime { get; set; }
        /// <summary>
        /// Port do połączenia z serwerem Unite
        /// </summary>
        public int ServerPort { get; set; }
        public OAPProtocolVersion OAPVersion { get; set; }
        public IAlgorithmPacket Algorithm { get; set; }
        public int ReceiveTimeout { get; set; }
        public int SendTimeout { get; set; }
        public string ClientName { get; set; }
        public int ClientPort { get; set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ip">IP servera Unite</param>
        /// <param name="port">Port do połączenia</param>
        /// <param name="supervTime">Czas supervision</param>
        public OAPConnectionParameters(string ip, int port, int supervTime = 10)
        {
            // Defaults: receive timeout 15000 ms, send timeout 5000 ms, protocol V4, no
            // encryption; ClientPort stays 0.
            this.ServerIp = ip;
            ClientName = null;
            this.ServerPort = port;
            this.SupervisionTime = supervTime;
            ReceiveTimeout = 15000;
            SendTimeout = 5000;
            OAPVersion = OAPProtocolVersion.V4;
            Algorithm = new OAPAlgorithmPacket(OAPEncryptionType.None,"");
        }
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ip">Ip serwera Unite</param>
        /// <param name="port">Port na który serwer ma przyjąć połączenie</param>
        /// <param name="supervTime">Odstęp czasu supervision</param>
        /// <param name="version">Protokół agenta</param>
        public OAPConnectionParameters(string ip, int port, OAPProtocolVersion version, int supervTime = 10)
        {
            // Same defaults as above except the protocol version, which is given.
            this.ServerIp = ip;
            this.ServerPort = port;
            ClientName = null;
            this.SupervisionTime = supervTime;
            ReceiveTimeout = 15000;
            SendTimeout = 5000;
            OAPVersion = version;
            Algorithm = new OAPAlgorithmPacket(OAPEncryptionType.None, "");
        }
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ip">Ip serwera Unite</param>
        /// <param name="port">Port na który serwer ma przyjąć połączenie</param>
        /// <param name="supervTime">Odstęp czasu supervision</param>
        /// <param name="version">Protokół agenta</param>
        /// <param name="algorithm">Obiekt od szyfrowania</param>
        /// <param name="clientName">Nazwa klienta</param>
        public OAPConnectionParameters(string ip, int port, OAPProtocolVersion version, IAlgorithmPacket algorithm, string clientName, int supervTime = 10)
        {
            // The algorithm is taken as given, so a null here leaves Algorithm null, unlike the
            // other constructors.
            this.ServerIp = ip;
            this.ClientName = clientName;
            this.ServerPort = port;
            ReceiveTimeout = 15000;
            SendTimeout = 5000;
            this.SupervisionTime = supervTime;
            this.OAPVersion = version;
            Algorithm = algorithm;
        }
    }
}
