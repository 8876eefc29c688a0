using System.Text;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP bandwidth class.
    /// </summary>
    public class SdpBandwidth : BaseField
    {
        #region Variables

        /// <summary>
        /// Reads and writes a b= line as modifier:value. Both stay null until parsed or set, and
        /// null formats as empty text.
        /// </summary>
        private string modifier;
        private string value;

        #endregion

        #region Constructor

        /// <summary>
        /// The SDP bandwidth constructor.
        /// </summary>
        public SdpBandwidth()
        {
            FieldType = FieldTypes.Bandwidth;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the bandwidth modifier.
        /// </summary>
        public string Modifier
        {
            get
            {
                return this.modifier;
            }

            set
            {
                modifier = value;
            }
        }

        /// <summary>
        /// Gets or sets the bandwidth value.
        /// </summary>
        public string Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Parse the the bandwidth field string.
        /// </summary>
        /// <param name="stringToParse">The string to parse.</param>
        /// <returns>True if the string is in the correct format.</returns>
        public override bool Parse(string stringToParse)
        {
            // For "AS:512", Modifier is "AS" and Value is "512". The value stops at the first
            // space, so anything after it is dropped. The method always returns true.
            string s = ParserHelper.StripStringFromTerminationCharacters(stringToParse);

            int offset = 0;

            Modifier = ParserHelper.NextStringByToken(s, ref offset, ":");

            Value = ParserHelper.NextStringByToken(s, ref offset, " ");

            return true;

        }

        /// <summary>
        /// Gets the string of the bandwidth.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder ltmpString = new StringBuilder("");

            ltmpString.AppendFormat("b={0}:{1}{2}",
                Modifier,
                Value,
                ParserHelper.CarriageReturnLineFeed);

            return ltmpString.ToString();
        }

        /// <summary>
        /// Clone the parent.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Clone this portion
            SdpBandwidth sdpb = new SdpBandwidth();
            // Both values are strings, so copying them gives an independent field.
            sdpb.Modifier = this.Modifier;
            sdpb.Value = this.value;

            return sdpb;
        }
        #endregion
    }
}
