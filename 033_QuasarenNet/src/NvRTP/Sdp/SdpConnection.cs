using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Connection field. 
    /// </summary>
    public class SdpConnection : BaseField
    {
        #region Variables

        /// <summary>
        /// These defaults let a new field write a complete c= line before any parse.
        /// </summary>
        private string address = "0.0.0.0";
        private string addressType = "IP4";
        private string networkType = "IN";

        #endregion

        #region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SdpConnection" /> class.
		/// </summary>
        public SdpConnection()
        {
            FieldType = FieldTypes.Connection;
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
        #endregion

        #region Overrides

		/// <summary>
		/// Parses the specified string to parse.
		/// </summary>
		/// <param name="stringToParse">The string to parse.</param>
		/// <returns>Always <c>true</c>.</returns>
        public override bool Parse(string stringToParse)
        {
            // Reads three space-separated tokens in this order: network type, address type,
            // address. Parsing always overwrites the defaults, so a missing token becomes an empty
            // string rather than the default. The address token keeps everything up to the next
            // space, so a suffix joined with '/' stays part of it.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            int offset = 0;

            NetworkType = ParserHelper.NextStringByToken(s, ref offset, " ");

            AddressType = ParserHelper.NextStringByToken(s, ref offset, " ");

            Address = ParserHelper.NextStringByToken(s, ref offset, " ");

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP connection field.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            ltmpString.AppendFormat("c={0} {1} {2}{3}",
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
            SdpConnection sdpc = new SdpConnection();
            // Copies all three values, including any still at their defaults.
            sdpc.Address = this.Address;
            sdpc.AddressType = this.AddressType;
            sdpc.NetworkType = this.NetworkType;

            return sdpc;
        }
        #endregion
    }
}
