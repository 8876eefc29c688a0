/*
 * Holds a network endpoint as scheme, host, port and path, where the host is either four numeric
 * parts or a domain name that DNS resolves into those parts. Text comes in through Parse, reached
 * from the string constructor, Create, SetAddress(string) and the URL setter, and goes out through
 * ToString, which rebuilds the same layout. The numeric parts can also come from an IPAddress, a
 * long or another instance. Setting a domain, directly or while parsing, runs a blocking DNS
 * lookup at once, and that lookup overwrites the four parts. URL is the only member not marked
 * XmlIgnore, so XML serialization stores and restores the address as that string.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Net;
using System.Text;
using Quasaren.Common.Static;

namespace Quasaren.Common.Base
{
    [System.Serializable]
    [Editor(typeof(Quasaren.Common.CtrlsProperty.AddressIPUIEditor), typeof(UITypeEditor))]
    public class AddressIP
    {
        #region Fields.
        private string domain;
        private string path;
        /// <summary>
        /// The four parts in dotted order, with index 0 as the first part. They are kept as ints,
        /// and EFields.Addr0 to Addr3 map to indexes 0 to 3.
        /// </summary>
        private int[] addr = new int[4];
        /// <summary>
        /// Parse stores the scheme without "://". ToString strips any "://" the scheme still
        /// contains before adding one back.
        /// </summary>
        private string typeUrl = "";
        /// <summary>
        /// Zero means no port, and ToString then leaves out the ":port" suffix.
        /// </summary>
        private int port = 0;
        #endregion

        #region Constructor
        public AddressIP(string url)
        {
            SetAddress(url);
        }
        public AddressIP(long adr)
        {
            FromLong(adr);
        }
        public AddressIP(IPAddress adr)
        {
            SetAddress(adr);
        }
        #endregion
        /// <summary>
        /// All four parts start at zero and the domain at null, so IsEmpty is true and ToString
        /// returns an empty string until something is set.
        /// </summary>
        public AddressIP() { }
        /// <summary>
        /// The string constructor ignores a failed parse, but this returns null when Parse
        /// recognised nothing.
        /// </summary>
        public static AddressIP Create(string url)
        {
            AddressIP adr = new AddressIP();
            if (adr.Parse(url))
                return adr;
            return null;
        }
        #region public properties
        [XmlIgnore]
        public string Domain
        {
            get { return domain; }
            // Assigning a domain runs ResolveIP right away. That blocking DNS lookup replaces the
            // four parts with the first IPv4 address found, or with zeros if the lookup fails.
            set 
            {
                domain = value;
                ResolveIP(); 
            }
        }
        [XmlIgnore]
        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        [XmlIgnore]
        public int[] AddrTbl
        {
            get { return addr; }
            set { addr = value; }
        }
        [XmlIgnore]
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        [XmlIgnore]
        public string TypeUrl
        {
            get { return typeUrl; }
            set { typeUrl = value; }
        }
        /// <summary>
        /// This is the only member XML serialization sees: it writes ToString output and reads it
        /// back through Parse. The setter discards Parse's result.
        /// </summary>
        public string URL
        {
            get
            {
                return ToString();
            }
            set
            {
                Parse(value);
            }
        }
        #endregion
        public bool SetAddress(string url)
        {
            return Parse(url);
        }
        /// <summary>
        /// The byte casts keep only the low 8 bits of each part, so 256 becomes 0. The scheme and
        /// port are replaced as well.
        /// </summary>
        private bool SetAddress(string urlType, int part0, int part1,
            int part2, int part3, int port)
        {
            typeUrl = urlType;
            addr[(int)EFields.Addr0 - 1] = (byte)part0;
            addr[(int)EFields.Addr1 - 1] = (byte)part1;
            addr[(int)EFields.Addr2 - 1] = (byte)part2;
            addr[(int)EFields.Addr3 - 1] = (byte)part3;
            this.port = port;
            return true;
        }
        /// <summary>
        /// Array.Copy widens each byte into the int table. Only the four parts change; the array
        /// must hold at least four bytes.
        /// </summary>
        private bool SetAddress(byte[] array)
        {
            System.Array.Copy(array, addr, 4);
            return true;
        }
        /// <summary>
        /// Reads the first four bytes of the address and passes the current scheme and port back
        /// in, so only the four parts change.
        /// </summary>
        public bool SetAddress(IPAddress adr)
        {
            byte[] _address = adr.GetAddressBytes();
            return SetAddress(typeUrl, (int)_address[0], (int)_address[1],
            (int)_address[2], (int)_address[3], port);
        }
        public bool SetAddress(IPAddress adr, int port)
        {
            this.port = port;
            return SetAddress(adr);
        }
        /// <summary>
        /// Assigns the domain field rather than the Domain property, so copying runs no DNS lookup.
        /// Returns false only when the source is null.
        /// </summary>
        public bool CopyFrom(AddressIP adr)
        {
            if (adr == null) return false;
            System.Array.Copy(adr.AddrTbl, addr, adr.addr.Length);
            port = adr.Port;
            domain = adr.Domain;
            typeUrl = adr.TypeUrl;
            path = adr.Path;
            return true;
        }
        /// <summary>
        /// A non-empty domain takes precedence over the numeric parts, which may hold its resolved
        /// address.
        /// </summary>
        public string GetAddress()
        {
            if (string.IsNullOrEmpty(Domain) == false)
                return Domain;
            string s = "";
            s += addr[0].ToString() + ".";
            s += addr[1].ToString() + ".";
            s += addr[2].ToString() + ".";
            s += addr[3].ToString();
            return s;
        }

        public string ToStringNoTypeUrl()
        {
            StringBuilder sb = new StringBuilder();
            if (domain != null && domain != "")
            {
                sb.Append(string.Format("{0}", domain));
            }
            else
            {
                sb.Append(string.Format("{0}.{1}.{2}.{3}", addr[0], addr[1], addr[2], addr[3]));
            }
            if (port > 0)
            {
                sb.Append(string.Format(":{0}", port));
            }
            if (!string.IsNullOrEmpty(path))
            {
                // When Parse found a port, the path is stored without its leading slash, so one is
                // added here; port 554 with path "live" gives ":554/live".
                if (path[0] != '/') sb.Append("/");
                sb.Append(path);
            }
            return sb.ToString();
        }

        public bool IsEmpty()
        {
            // The domain is not considered. With non-negative parts, the sum is zero only when
            // every part and the port are zero.
            if (addr[0] + addr[1] + addr[2] + addr[3] + port == 0) return true;
            return false;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // An address that has only a domain still prints, because the empty result also
            // requires the domain to be blank.
            if (IsEmpty() && string.IsNullOrEmpty(domain)) return "";

            if (!string.IsNullOrEmpty(typeUrl))
            {
                sb.Append(string.Format("{0}://", typeUrl.Replace("://", "")));
            }
            if (domain != null && domain != "")
            {
                sb.Append(string.Format("{0}", domain));
            }
            else
            {
                sb.Append(string.Format("{0}.{1}.{2}.{3}", addr[0], addr[1], addr[2], addr[3]));
            }
            if (port > 0)
            {
                sb.Append(string.Format(":{0}", port));
            }
            if (!string.IsNullOrEmpty(path))
            {
                if (path[0] != '/') sb.Append("/");
                sb.Append(path);
            }
            return sb.ToString();
        }
        public long ToLong()
        {
            long result = 0;
            for (int i = 0; i < 4; i++)
            {
                result >>= 8;
                result |= (System.Int64)AddrTbl[i] << 24;
            }
            return result;
        }
        /// <summary>
        /// Reverses ToLong by putting the lowest byte into AddrTbl[0], so 167880896 gives back
        /// 192.168.1.10. Bits above the lowest 32 are ignored.
        /// </summary>
        protected void FromLong(long adr)
        {
            long temp = adr;
            for (int i = 0; i < 4; i++)
            {
                AddrTbl[i] = (byte)(255 & temp);
                temp >>= 8;
            }
        }
        #region AddressIP fields.
        public enum EFields : int
        {
            Type = 0,
            Addr0 = 1,
            Addr1 = 2,
            Addr2 = 3,
            Addr3 = 4,
            Port = 5
        }
        #endregion
        /// <summary>
        /// Returns the scheme as a string, a part or the port as a boxed int, or null for a value
        /// that is not one of the six members.
        /// </summary>
        public object GetPartAddres(EFields part)
        {
            switch (part)
            {
                case EFields.Type: return typeUrl;
                case EFields.Addr0: return addr[0];
                case EFields.Addr1: return addr[1];
                case EFields.Addr2: return addr[2];
                case EFields.Addr3: return addr[3];
                case EFields.Port: return port;
            }
            return null;
        }

        /// <summary>
        /// Copies the part values into the new instance's own table and sets its domain field
        /// directly. The copy shares no array with the original and runs no DNS lookup.
        /// </summary>
        public AddressIP Clone()
        {
            AddressIP newAdr = new AddressIP();
            for (int i = 0; i < addr.Length; i++)
                newAdr.AddrTbl[i] = this.addr[i];
            newAdr.TypeUrl = this.typeUrl;
            newAdr.Port = this.Port;
            newAdr.domain = this.domain;
            newAdr.path = this.Path;
            return newAdr;
        }
        /// <summary>
        /// Reads the text in this order: the scheme before "://", then a port after the last colon,
        /// then the host between them, then the path. Null or empty input returns false and changes
        /// nothing. Otherwise the domain, port and scheme are cleared first, but the four parts are
        /// replaced only when a host is read.
        /// </summary>
        private bool Parse(string url)
        {
            if (url == null)
                return false;
            if (url.Length > 0)
            {
                bool type = false;
                bool stringAdr = false;
                bool numericAdr = false;
                bool port = false;
                bool path = false;
                this.domain = "";
                this.port = 0;

                typeUrl = "";
                int pos = 0;
                int uriBegin = 0;
                string[] partsIP = url.Split(new []{ '.','/',':'});
                int end = 0;
                pos = 0;

                pos = url.IndexOf("://");
                if (pos > -1)
                {
                    typeUrl = url.Substring(0, pos);
                    uriBegin = pos + 3;
                    type = true;
                }

                pos = url.LastIndexOf(":");
                // The uriBegin < pos test stops the colon of "://" from being taken as the port
                // separator when no port follows.
                if (pos > -1 && uriBegin < pos)
                {
                    end = pos;
                    pos++;
                    int posTmp = pos;
                    while (posTmp < url.Length && url[posTmp] >= '0' && url[posTmp] <= '9')
                    {
                        posTmp++;
                        if (posTmp >= url.Length) 
                        {
                            break;
                        }
                    }

                    // At least one digit must follow the colon; otherwise no port is taken, and
                    // the host end is recomputed below from the first slash. After a port, pos
                    // skips the character right after the digits, usually the slash.
                    if (posTmp > pos)
                    {
                        string strPort = url.Substring(pos, posTmp - pos);
                        int.TryParse(strPort, out this.port);
                        port = true;
                        pos = posTmp + 1;
                    }
                }
                if (port == false)
                {
                    //URI bez numeru portu,
                    pos = url.IndexOf('/', uriBegin);
                    if (pos < 0)
                        pos = url.Length;
                    end = pos;
                }

                // end is 0 only for input without a scheme that starts with "/"; the host step is
                // then skipped and the parts keep their values.
                if (end > 0)
                {
                    string strIP = url.Substring(uriBegin, end - uriBegin);
                    partsIP = strIP.Split(new []{'.'});
                    if (partsIP != null && partsIP.Length == 4)
                    {
                        int i = 0;
                        foreach (string str in partsIP)
                        {
                            if (int.TryParse(str, out addr[i]) == false)
                                break;
                            i++;
                        }
                        if (i == 4)
                            numericAdr = true;
                    }
                    if (numericAdr == false)
                    {
                        // A host without any dot, such as a single-label name, ends parsing here
                        // with false, after the scheme and port have already been stored.
                        if (strIP.Contains(".") == false)
                            return false;
                        // Goes through the Domain property, so parsing a name performs a DNS
                        // lookup.
                        Domain = strIP;
                        stringAdr = true;
                    }
                }
                end++;

                this.path = "";
                if (pos < url.Length)
                {
                    this.path = url.Substring(pos);
                    path = true;
                }
                // Only the exact lowercase scheme "rtsp" gets the default port 554 when no port
                // was given.
                if (Port == 0)
                {
                    if (TypeUrl == "rtsp")
                    {
                        Port = 554;
                    }
                }
                // This OR does not short-circuit. The result is true if any element was
                // recognised, even just a scheme or a path.
                return (type | stringAdr | numericAdr | port | path);
            }
            else return false;
        }
        /// <summary>
        /// Returns instance of class <b>IPAddress</b> for this address, resolving the domain if it is set.
        /// </summary>
        /// <returns>Instance of class <b>IPAddress</b>.</returns>
        public IPAddress GetIP()
        {
            // A set domain is resolved again on every call, so each such call waits on DNS.
            if (string.IsNullOrEmpty(Domain) == false)
                ResolveIP();
            IPAddress retAddress = new IPAddress(new byte[]{(byte)addr[0],
                (byte)addr[1],(byte)addr[2],
                (byte)addr[3]});
            return retAddress;
        }
        /// <summary>
        /// Exceptions from the lookup, including the one for a null domain, are swallowed. Any
        /// failure, or a result with no IPv4 address, zeroes the four parts and returns false; the
        /// scheme, port, domain and path stay as they were.
        /// </summary>
        public bool ResolveIP()
        {
            IPHostEntry hostEntry = null;
            try
            {
                hostEntry = Dns.GetHostEntry(domain);
            }
            catch
            {
            }
            if (hostEntry != null)
            {
                // Only the first resolved IPv4 address is used.
                foreach (IPAddress ip in hostEntry.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        SetAddress(ip.GetAddressBytes());
                        return true;
                    }
                }
                SetAddress(new byte[4]);
                return false;
            }
            else
            {
                SetAddress(new byte[4]);
                return false;
            }
        }

        /// <summary>
        /// Compares only the four parts, so two addresses that differ only in domain, port, scheme
        /// or path are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            AddressIP adr = obj as AddressIP;
            if (adr != null)
            {
                for (int i = 0; i < this.addr.Length; i++)
                {
                    if (!this.addr[i].Equals(adr.addr[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// comparing object by numbers
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public bool IsHigerOrEqualsFromParam(AddressIP ip)
        {
            if (ip != null)
            {
                for (int i = 0; i < this.addr.Length; i++)
                {
                    if (addr[i] < ip.addr[i])
                    {
                        return false;
                    }
                    else if (addr[i] > ip.addr[i])
                    {
                        return true; 
                    }
                }
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Class for passing arguments by event: <b>AddressIPEventArgs </b>.
    /// </summary>
    public class AddressIPEventArgs : System.EventArgs
    {
        #region Protected fields-members.
        /// <summary>
        /// Instance of: <b>AddressIP</b>.Address of the server.
        /// </summary>
        protected AddressIP address;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="adr">Instance of: <b>AddressIP</b>. Address of the server.</param>
        public AddressIPEventArgs(AddressIP adr)
        {
            address = adr;
        }
        #endregion
        #region Public Properties.
        /// <summary>
        /// Property returns address of the server.
        /// </summary>
        public AddressIP Address { get { return address; } }
        #endregion
    }
}
