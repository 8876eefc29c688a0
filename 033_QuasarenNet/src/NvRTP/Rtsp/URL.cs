using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// An RTSP or HTTP URL: scheme://[user[:password]@]host[:port]/path[?query]. A URL without
    /// scheme and host keeps only its path, as on an HTTP request line.
    /// </summary>
    public class URL
    {
        private readonly bool any;

        public URL(string url)
        {
            Port = -1;
            Path = "";
            if (string.IsNullOrEmpty(url) || url == "*")
            {
                any = true;
                return;
            }
            string rest = url.Trim();
            int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd > 0)
            {
                UriScheme = rest.Substring(0, schemeEnd).ToLowerInvariant();
                rest = rest.Substring(schemeEnd + 3);
                int pathStart = rest.IndexOfAny(new[] { '/', '?' });
                string authority = pathStart < 0 ? rest : rest.Substring(0, pathStart);
                rest = pathStart < 0 ? "" : rest.Substring(pathStart);
                int at = authority.LastIndexOf('@');
                if (at >= 0)
                    authority = authority.Substring(at + 1);
                int colon = authority.LastIndexOf(':');
                int port;
                if (colon >= 0 && authority.IndexOf(']') < colon && int.TryParse(authority.Substring(colon + 1), out port))
                {
                    Port = port;
                    authority = authority.Substring(0, colon);
                }
                Host = authority.Trim('[', ']');
            }
            int query = rest.IndexOf('?');
            if (query >= 0)
            {
                Query = rest.Substring(query + 1);
                rest = rest.Substring(0, query);
            }
            Path = rest.TrimStart('/');
        }

        public string UriScheme { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }

        /// <summary>
        /// The path without its leading '/'.
        /// </summary>
        public string Path { get; set; }
        public string Query { get; set; }

        /// <summary>
        /// The host as an address; a host name is resolved to its first IPv4 address. Null when
        /// there is no host or it does not resolve.
        /// </summary>
        public IPAddress AddressIP
        {
            get
            {
                if (string.IsNullOrEmpty(Host))
                    return null;
                IPAddress address;
                if (IPAddress.TryParse(Host, out address))
                    return address;
                try
                {
                    return Dns.GetHostAddresses(Host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public URL Clone()
        {
            return (URL)MemberwiseClone();
        }

        /// <summary>
        /// Appends one path element: "base/" or "base" with "track1" gives "base/track1".
        /// </summary>
        public void AddPathElement(string element)
        {
            if (string.IsNullOrEmpty(element))
                return;
            string path = (Path ?? "").TrimEnd('/');
            Path = (path.Length > 0 ? path + "/" : "") + element.TrimStart('/');
        }

        public override string ToString()
        {
            string path = "/" + Path + (string.IsNullOrEmpty(Query) ? "" : "?" + Query);
            if (string.IsNullOrEmpty(Host))
                return any ? "*" : path;
            string host = Host.Contains(":") ? "[" + Host + "]" : Host;
            return string.Format("{0}://{1}{2}{3}", UriScheme ?? "rtsp", host, Port > 0 ? ":" + Port : "", path);
        }
    }
}
