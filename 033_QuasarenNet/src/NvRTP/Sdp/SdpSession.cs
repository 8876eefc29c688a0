using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Session class.
    /// </summary>
    public class SdpSession : BaseField
    {

        #region Variables

        /// <summary>
        /// An s= line. The whole text after "s=" is the name, spaces included.
        /// </summary>
        private string name;

        #endregion

        #region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SdpSession" /> class.
		/// </summary>
        public SdpSession()
        {
            FieldType = FieldTypes.Session;
        }

        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the name of the SDP session.
		/// </summary>
		/// <value>The name.</value>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                name = value;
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
            // Only the line ending is cut off. Any text is accepted, and the method always returns
            // true.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            Name = s;

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP session.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            // A null name formats as empty text, giving "s=" and the CRLF.
            ltmpString.AppendFormat("s={0}{1}",
                Name,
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
            SdpSession sdps = new SdpSession();
            sdps.Name = this.Name;

            return sdps;
        }
        #endregion

    }
}
