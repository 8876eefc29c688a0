using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Uri class.
    /// </summary>
    public class SdpUri : BaseField
    {
        #region Variables

        /// <summary>
        /// A u= line. The whole text after "u=" is stored as given, with no check that it forms a
        /// valid URI.
        /// </summary>
        private string uri;

        #endregion

        #region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SdpUri" /> class.
		/// </summary>
        public SdpUri()
        {
            FieldType = FieldTypes.Uri;
        }

        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the URI.
		/// </summary>
		/// <value>The URI.</value>
        public string Uri
        {
            get
            {
                return this.uri;
            }

            set
            {
                uri = value;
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
            // Only the line ending is removed, and the method always returns true.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            Uri = s;

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP URI.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            // A null value formats as empty text, giving "u=" and the CRLF.
            ltmpString.AppendFormat("u={0}{1}",
                Uri,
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
            SdpUri sdpu = new SdpUri();
            sdpu.Uri = this.uri;

            return sdpu;
        }
        #endregion

    }
}
