using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Info class.
    /// </summary>
    public class SdpInfo : BaseField
    {
        #region Variables

        /// <summary>
        /// An i= line whose whole text, spaces included, is kept as Title.
        /// </summary>
        private string title;

        #endregion

        #region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SdpInfo" /> class.
		/// </summary>
        public SdpInfo()
        {
            FieldType = FieldTypes.Info;
        }
        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the title of the SDP record.
		/// </summary>
		/// <value>The title.</value>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                title = value;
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
            // Only the line ending is removed. Any text is accepted, and the method always returns
            // true.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            Title = s;

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP info.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            // A null title formats as empty text, giving "i=" and the CRLF.
            ltmpString.AppendFormat("i={0}{1}",
                Title,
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
            SdpInfo sdpi = new SdpInfo();
            sdpi.Title = this.title;
            return sdpi;
        }
        #endregion
    }
}
