/*
 * Card parameters for one cardholder, extending CardParameters with picture flags, email,
 * access-group and GoPass options, an error message, and two lists of hex-related card number
 * texts.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A card owner's card parameters
    /// </summary>
    [Serializable]
    public partial class KantechRestCardParameters : CardParameters
    {
        public bool IsPictureDefined { get; set; }
        public bool IsPictureDeleted { get; set; }
        public string Email { get; set; }
        public bool HasCardAccesGroupEnabled { get; set; }
        public bool? SendEmailNotification { get; set; }
        public bool? TurnGoPass { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Filled with hex card-number texts; the constructor guarantees the lists exist, so
        /// readers need no null check.
        /// </summary>
        public List<string> CardNumber2HEX { get; set; }
        public List<string> CardNumber2CanConvertHex { get; set; }

        /// <summary>
        /// Fills gaps left by the base constructor: PictureVersion becomes "0" when empty, the
        /// three lists are created when null, and ErrorMessage starts empty.
        /// </summary>
        public KantechRestCardParameters() : base()
        {
            if (String.IsNullOrEmpty(PictureVersion))
                PictureVersion = "0";
            if (CardInformation == null)
                CardInformation = new List<string>();
            if (CardNumber2CanConvertHex == null)
                CardNumber2CanConvertHex = new List<string>();
            if (CardNumber2HEX == null)
                CardNumber2HEX = new List<string>();
            ErrorMessage = "";
        }
    }
}
