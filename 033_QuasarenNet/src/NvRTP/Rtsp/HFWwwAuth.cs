using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// "WWW-Authenticate: Basic realm=..." or "Digest realm=..., nonce=..." (RFC 2617), the
    /// challenge of a 401 answer.
    /// </summary>
    public class HFWwwAuth : BaseHeader
    {
        public HFWwwAuth()
        {
            HeaderType = HeaderFieldTypes.WWWAuthenticate;
            Scheme = "Basic";
        }

        public string Scheme { get; set; }
        public string Realm { get; set; }
        public string Nonce { get; set; }
        public string Opaque { get; set; }
        public string Algorithm { get; set; }
        public string Qop { get; set; }

        public bool IsDigest { get { return string.Equals(Scheme, "Digest", StringComparison.OrdinalIgnoreCase); } }

        public override bool Parse(string line)
        {
            string v = line.Trim();
            int space = v.IndexOf(' ');
            Scheme = space < 0 ? v : v.Substring(0, space);
            Dictionary<string, string> p = ParseParameters(space < 0 ? "" : v.Substring(space + 1));
            string s;
            Realm = p.TryGetValue("realm", out s) ? s : null;
            Nonce = p.TryGetValue("nonce", out s) ? s : null;
            Opaque = p.TryGetValue("opaque", out s) ? s : null;
            Algorithm = p.TryGetValue("algorithm", out s) ? s : null;
            Qop = p.TryGetValue("qop", out s) ? s : null;
            return Scheme.Length > 0;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("WWW-Authenticate: " + Scheme);
            sb.AppendFormat(" realm=\"{0}\"", Realm);
            if (Nonce != null) sb.AppendFormat(", nonce=\"{0}\"", Nonce);
            if (Opaque != null) sb.AppendFormat(", opaque=\"{0}\"", Opaque);
            if (Qop != null) sb.AppendFormat(", qop=\"{0}\"", Qop);
            return sb.Append("\r\n").ToString();
        }

        /// <summary>
        /// key=value or key="value" pairs separated by commas (commas inside quotes kept).
        /// </summary>
        internal static Dictionary<string, string> ParseParameters(string text)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            while (i < text.Length)
            {
                int eq = text.IndexOf('=', i);
                if (eq < 0)
                    break;
                string key = text.Substring(i, eq - i).Trim(' ', ',');
                i = eq + 1;
                string value;
                if (i < text.Length && text[i] == '"')
                {
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0) end = text.Length;
                    value = text.Substring(i + 1, end - i - 1);
                    i = end + 1;
                }
                else
                {
                    int end = text.IndexOf(',', i);
                    if (end < 0) end = text.Length;
                    value = text.Substring(i, end - i).Trim();
                    i = end;
                }
                result[key] = value;
                while (i < text.Length && (text[i] == ',' || text[i] == ' '))
                    i++;
            }
            return result;
        }

        internal static string MD5Hex(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// The credentials answering a challenge: Basic (base64 user:password) or Digest (RFC 2617
    /// MD5 response over the request's method and URI).
    /// </summary>
    public class HFAuthorization : BaseHeader
    {
        private static readonly Random random = new Random();

        public HFAuthorization()
        {
            HeaderType = HeaderFieldTypes.Authorization;
        }

        public HFAuthorization(HFWwwAuth challenge, HFRequest requestLine, string username, string password) : this()
        {
            Scheme = challenge.Scheme;
            Username = username;
            Password = password;
            if (!challenge.IsDigest)
                return;
            Realm = challenge.Realm;
            Nonce = challenge.Nonce;
            Opaque = challenge.Opaque;
            Uri = requestLine.RequestURL != null ? requestLine.RequestURL.ToString() : "*";
            string ha1 = HFWwwAuth.MD5Hex(username + ":" + Realm + ":" + password);
            string ha2 = HFWwwAuth.MD5Hex(requestLine.MethodName + ":" + Uri);
            if (challenge.Qop != null && challenge.Qop.Contains("auth"))
            {
                Qop = "auth";
                NonceCount = "00000001";
                lock (random)
                    CNonce = random.Next().ToString("x8");
                Response = HFWwwAuth.MD5Hex(ha1 + ":" + Nonce + ":" + NonceCount + ":" + CNonce + ":" + Qop + ":" + ha2);
            }
            else
                Response = HFWwwAuth.MD5Hex(ha1 + ":" + Nonce + ":" + ha2);
        }

        public string Scheme { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// Known only for Basic credentials.
        /// </summary>
        public string Password { get; set; }
        public string Realm { get; set; }
        public string Nonce { get; set; }
        public string Opaque { get; set; }
        public string Uri { get; set; }
        public string Qop { get; set; }
        public string NonceCount { get; set; }
        public string CNonce { get; set; }
        public string Response { get; set; }

        public override bool Parse(string line)
        {
            string v = line.Trim();
            int space = v.IndexOf(' ');
            if (space < 0)
                return false;
            Scheme = v.Substring(0, space);
            string rest = v.Substring(space + 1).Trim();
            if (string.Equals(Scheme, "Basic", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(rest));
                    int colon = decoded.IndexOf(':');
                    Username = colon < 0 ? decoded : decoded.Substring(0, colon);
                    Password = colon < 0 ? "" : decoded.Substring(colon + 1);
                    return true;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            Dictionary<string, string> p = HFWwwAuth.ParseParameters(rest);
            string s;
            Username = p.TryGetValue("username", out s) ? s : null;
            Realm = p.TryGetValue("realm", out s) ? s : null;
            Nonce = p.TryGetValue("nonce", out s) ? s : null;
            Uri = p.TryGetValue("uri", out s) ? s : null;
            Response = p.TryGetValue("response", out s) ? s : null;
            Opaque = p.TryGetValue("opaque", out s) ? s : null;
            Qop = p.TryGetValue("qop", out s) ? s : null;
            NonceCount = p.TryGetValue("nc", out s) ? s : null;
            CNonce = p.TryGetValue("cnonce", out s) ? s : null;
            return true;
        }

        public override string ToString()
        {
            if (!string.Equals(Scheme, "Digest", StringComparison.OrdinalIgnoreCase))
                return string.Format("Authorization: Basic {0}\r\n", Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password)));
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Authorization: Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", response=\"{4}\"", Username, Realm, Nonce, Uri, Response);
            if (Opaque != null) sb.AppendFormat(", opaque=\"{0}\"", Opaque);
            if (Qop != null) sb.AppendFormat(", qop={0}, nc={1}, cnonce=\"{2}\"", Qop, NonceCount, CNonce);
            return sb.Append("\r\n").ToString();
        }
    }
}
