using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Origin class.
    /// </summary>
    public class SdpOrigin : BaseField
    {
        #region Variables

        /// <summary>
        /// An o= line of six space-separated tokens. Session ID and version are kept as strings, so
        /// values of any length pass through unchanged.
        /// </summary>
        private string sessionID;
        private string version;

		/// <summary>
		/// These defaults let a new field write a complete o= line. "-" is the username written
		/// when none is set.
		/// </summary>
		private string address = "0.0.0.0";

        private string addressType = "IP4";

		private string networkType = "IN";

		private string username = "-";

        #endregion

        #region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SdpOrigin" /> class.
		/// </summary>
        public SdpOrigin()
        {
            FieldType = FieldTypes.Origin;
        }
        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the address of the SDP record.
		/// </summary>
		/// <value>The address.</value>
        public string Address
        {
            get
            {
                return this.address;
            }

            set
            {
                address = value;
            }
        }

		/// <summary>
		/// Gets or sets the type of the address.
		/// </summary>
		/// <value>The type of the address.</value>
        public string AddressType
        {
            get
            {
                return this.addressType;
            }

            set
            {
                addressType = value;
            }
        }

		/// <summary>
		/// Gets or sets the type of the network.
		/// </summary>
		/// <value>The type of the network.</value>
        public string NetworkType
        {
            get
            {
                return this.networkType;
            }

            set
            {
                networkType = value;
            }
        }

		/// <summary>
		/// Gets or sets the session ID.
		/// </summary>
		/// <value>The session ID.</value>
        public string SessionID
        {
            get
            {
                return this.sessionID;
            }

            set
            {
                sessionID = value;
            }
        }

		/// <summary>
		/// Gets or sets the username.
		/// </summary>
		/// <value>The username.</value>
        public string Username
        {
            get
            {
                return this.username;
            }

            set
            {
                username = value;
            }
        }

		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		/// <value>The version.</value>
        public string Version
        {
            get
            {
                return this.version;
            }

            set
            {
                version = value;
            }
        }
        #endregion

        #region Overrides

		/// <summary>
		/// Parses the specified string to parse.
		/// </summary>
		/// <param name="stringToParse">The string to parse.</param>
		/// <returns>Always <c>true</c>.</returns>
        public override bool Parse(string stringToParse)
        {
            // For "- 42 1 IN IP4 host", Username is "-", SessionID is "42", Version is "1",
            // NetworkType is "IN", AddressType is "IP4" and Address is "host". Every token is
            // overwritten, so a short line leaves empty strings rather than the defaults. Anything
            // after the sixth token is dropped.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            int offset = 0;

            Username = ParserHelper.NextStringByToken(s, ref offset, " ");

            SessionID = ParserHelper.NextStringByToken(s, ref offset, " ");

            Version = ParserHelper.NextStringByToken(s, ref offset, " ");

            NetworkType = ParserHelper.NextStringByToken(s, ref offset, " ");

            AddressType = ParserHelper.NextStringByToken(s, ref offset, " ");

            Address = ParserHelper.NextStringByToken(s, ref offset, " ");

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP origin.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            // Written in the same order Parse reads, so a parsed line writes back in the same
            // form.
            ltmpString.AppendFormat("o={0} {1} {2} {3} {4} {5}{6}",
                Username,
                SessionID,
                Version,
                NetworkType,
                AddressType,
                Address,
                ParserHelper.CarriageReturnLineFeed);

            return ltmpString.ToString();
        }

        /// <summary>
        /// Clone this portion.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Clone this portion
            SdpOrigin sdpo = new SdpOrigin();

            // All six values are strings, so the copy is independent.
            sdpo.Address = this.Address;
            sdpo.AddressType = this.AddressType;
            sdpo.NetworkType = this.NetworkType;
            sdpo.SessionID = this.SessionID;
            sdpo.Username = this.Username;
            sdpo.Version = this.Version;

            return sdpo;
        }

        #endregion
    }
}
