using System.Collections.Generic;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// "Transport: RTP/AVP[/TCP];unicast|multicast;param=value;..." (RFC 2326, 12.39). Port pairs
    /// are kept as written ("5000-5001") and also read as numbers.
    /// </summary>
    public class HFTransport : BaseHeader
    {
        public HFTransport()
        {
            HeaderType = HeaderFieldTypes.Transport;
            TransportProtocol = "RTP/AVP";
            Scheme = "unicast";
        }

        public string TransportProtocol { get; set; }
        public string Scheme { get; set; }
        public string Destination { get; set; }
        public string Interleaved { get; set; }
        public string ClientPort { get; set; }
        public string ServerPort { get; set; }
        public string Port { get; set; }
        public string Ssrc { get; set; }
        public string Mode { get; set; }

        public bool IsInterleaved { get { return TransportProtocol != null && TransportProtocol.ToUpperInvariant().EndsWith("/TCP"); } }

        public int InterleavedRtp { get { return First(Interleaved); } }
        public int InterleavedRtcp { get { return Second(Interleaved); } }
        public int ClientRtpPort { get { return First(ClientPort); } }

        /// <summary>
        /// server_port, or for multicast the port parameter; 0 when absent.
        /// </summary>
        public int ServerRtpPort { get { return First(ServerPort ?? Port); } }
        public int ServerRtcpPort { get { return Second(ServerPort ?? Port); } }

        private static int First(string pair)
        {
            int v;
            if (string.IsNullOrEmpty(pair) || !int.TryParse(pair.Split('-')[0].Trim(), out v))
                return 0;
            return v;
        }

        /// <summary>
        /// The second number of a pair, or the first plus one.
        /// </summary>
        private static int Second(string pair)
        {
            int v;
            if (string.IsNullOrEmpty(pair))
                return 0;
            string[] parts = pair.Split('-');
            if (parts.Length > 1 && int.TryParse(parts[1].Trim(), out v))
                return v;
            return First(pair) + 1;
        }

        public override bool Parse(string line)
        {
            // Only the first of several comma-separated alternatives is taken.
            string[] parts = line.Split(',')[0].Split(';');
            TransportProtocol = parts[0].Trim();
            for (int i = 1; i < parts.Length; i++)
            {
                string p = parts[i].Trim();
                int eq = p.IndexOf('=');
                string key = (eq < 0 ? p : p.Substring(0, eq)).ToLowerInvariant();
                string value = eq < 0 ? "" : p.Substring(eq + 1).Trim('"');
                switch (key)
                {
                    case "unicast":
                    case "multicast": Scheme = key; break;
                    case "destination": Destination = value; break;
                    case "interleaved": Interleaved = value; break;
                    case "client_port": ClientPort = value; break;
                    case "server_port": ServerPort = value; break;
                    case "port": Port = value; break;
                    case "ssrc": Ssrc = value; break;
                    case "mode": Mode = value; break;
                }
            }
            return TransportProtocol.Length > 0;
        }

        public override string ToString()
        {
            List<string> parts = new List<string> { TransportProtocol };
            if (!string.IsNullOrEmpty(Scheme)) parts.Add(Scheme);
            if (!string.IsNullOrEmpty(Destination)) parts.Add("destination=" + Destination);
            if (!string.IsNullOrEmpty(Interleaved)) parts.Add("interleaved=" + Interleaved);
            if (!string.IsNullOrEmpty(ClientPort)) parts.Add("client_port=" + ClientPort);
            if (!string.IsNullOrEmpty(ServerPort)) parts.Add("server_port=" + ServerPort);
            if (!string.IsNullOrEmpty(Port)) parts.Add("port=" + Port);
            if (!string.IsNullOrEmpty(Ssrc)) parts.Add("ssrc=" + Ssrc);
            if (!string.IsNullOrEmpty(Mode)) parts.Add("mode=\"" + Mode + "\"");
            return "Transport: " + string.Join(";", parts) + "\r\n";
        }
    }
}
