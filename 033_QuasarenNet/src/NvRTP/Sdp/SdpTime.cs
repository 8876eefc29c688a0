using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP Time class.
    /// </summary>
    public class SdpTime : BaseField
    {
        #region Variables

        /// <summary>
        /// A t= line of start and stop values, kept as strings. "0 0" is written until they are
        /// set.
        /// </summary>
        private string startTime = "0";
        private string stopTime = "0";

        #endregion

        #region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SdpTime" /> class.
		/// </summary>
        public SdpTime()
        {
            FieldType = FieldTypes.Time;
        }

        #endregion

        #region properties

		/// <summary>
		/// Gets or sets the start time.
		/// </summary>
		/// <value>The start time.</value>
        public string StartTime
        {
            get
            {
                return this.startTime;
            }

            set
            {
                startTime = value;
            }
        }

		/// <summary>
		/// Gets or sets the stop time.
		/// </summary>
		/// <value>The stop time.</value>
        public string StopTime
        {
            get
            {
                return this.stopTime;
            }

            set
            {
                stopTime = value;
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
            // For "0 0", both values are "0". The stop value ends at the next space, so extra
            // tokens are dropped. A missing stop value becomes an empty string rather than "0".
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            int offset = 0;

            StartTime = ParserHelper.NextStringByToken(s, ref offset, " ");

            StopTime = ParserHelper.NextStringByToken(s, ref offset, " ");

            return true;
        }

        /// <summary>
        /// Gets the string of the SDP time.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            ltmpString.AppendFormat("t={0} {1}{2}",
                StartTime,
                StopTime,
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
            SdpTime sdpt = new SdpTime();
            // Writes the fields directly. The setters do nothing else, so the effect is the same
            // as going through the properties.
            sdpt.startTime = this.startTime;
            sdpt.stopTime = this.stopTime;
            return sdpt;

        }
        #endregion
    }
}
