/*
 * Flags a card number that is already assigned to another Galaxy user; the caller sets personel
 * and number before validating.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.CustomValidation
{
    public class GalaxyCardNumberValidationLogic : BasicValidationLogic
    {
        public List<GalaxyPersonel> personel { get; set; }
        public int number { get; set; }

        public GalaxyCardNumberValidationLogic()
        {   
        }

        public override string Validate(string text)
        {
            if (checkIfCardIsRepeated(text))
                return Translation.dictionary.Instance["Card number is already in use by other user"];
            return "";
        }


        private bool checkIfCardIsRepeated(string cardNumber)
        {
           
            long newCardNumber = 0;
            // Text that does not parse as a long, or a missing personel list, is never reported as
            // repeated.
            if (long.TryParse(cardNumber, out newCardNumber) && personel != null)
            {
                foreach (GalaxyPersonel galpers in personel)
                {
                    // A match needs a different user number and the same card number; while number
                    // is 0, no card counts as repeated.
                    if (galpers.number != number && galpers.cardNumber == newCardNumber && number != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
