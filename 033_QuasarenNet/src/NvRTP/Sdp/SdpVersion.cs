using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP versions class.
    /// </summary>
    public class SdpVersion : BaseField
    {
        #region Variables

        /// <summary>
        /// A v= line. The default "0" lets a new message write a version line before any parse.
        /// </summary>
        private string version = "0";

        #endregion

        #region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SdpVersion" /> class.
		/// </summary>
        public SdpVersion()
        {
            FieldType = FieldTypes.Version;
        }
        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the version of the protocol.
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
            // The whole text after "v=" is stored, even if it is not numeric. The method always
            // returns true.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            Version = s;

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP version.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            // The value is written back exactly as stored.
            ltmpString.AppendFormat("v={0}{1}",
                Version,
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
            SdpVersion sdpv = new SdpVersion();
            sdpv.Version = this.Version;

            return sdpv;

        }
        #endregion

    }
}
