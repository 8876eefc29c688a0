using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Email class.
    /// </summary>
    public class SdpEmail : BaseField
    {
        #region Variables

        /// <summary>
        /// An e= line. The text after "e=" is kept whole as the address, spaces included.
        /// </summary>
        private string emailAddress;

        #endregion

        #region Constructor

        /// <summary>
        /// The SDP Email constructor.
        /// </summary>
        public SdpEmail()
        {
            FieldType = FieldTypes.Email;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                return this.emailAddress;
            }

            set
            {
                emailAddress = value;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Parse the the Email field string.
        /// </summary>
        /// <param name="stringToParse">The string to parse.</param>
        /// <returns>True if the string is in the correct format.</returns>
        public override bool Parse(string stringToParse)
        {
            // Only the line ending is cut off. No check is made on the address format, and the
            // method always returns true.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            EmailAddress = s;

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP email.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            // A null address is written as "e=" followed by the CRLF.
            ltmpString.AppendFormat("e={0}{1}",
                EmailAddress,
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
            SdpEmail sde = new SdpEmail();

            sde.EmailAddress = this.EmailAddress;

            return sde;
        }
        #endregion

    }
}
