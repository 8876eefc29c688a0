using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Phone class.
    /// </summary>
    public class SdpPhone : BaseField
    {
        #region Variables

        /// <summary>
        /// A p= line. The whole text after "p=" is kept as the number, spaces and punctuation
        /// included.
        /// </summary>
        private string phoneNumber;

        #endregion

        #region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SdpPhone" /> class.
		/// </summary>
        public SdpPhone()
        {
            FieldType = FieldTypes.Phone;
        }

        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the phone number.
		/// </summary>
		/// <value>The phone number.</value>
        public string PhoneNumber
        {
            get
            {
                return this.phoneNumber;
            }

            set
            {
                phoneNumber = value;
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
            // Only the line ending is removed. No format check is made, and the method always
            // returns true.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            PhoneNumber = s;

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP phone.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            // A null number writes "p=" and the CRLF alone.
            ltmpString.AppendFormat("p={0}{1}",
                PhoneNumber,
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
            SdpPhone sdpp = new SdpPhone();
            sdpp.PhoneNumber = this.phoneNumber;

            return sdpp;
        }
        #endregion

    }
}
