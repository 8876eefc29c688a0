/*
 * Validates a Galaxy user PIN. Null or empty passes, one to three characters is too short, and
 * four or more characters must not match the master manager code, the engineer code or another
 * user's password.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.CustomValidation
{
    public class GalaxyPinValidationLogic: BasicValidationLogic
    {
        public List<GalaxyPersonel> personel { get; set; }
        public int number { get; set; }
        public string masterManagerCode { get; set; }
        public string EngineerCode { get; set; }

        public GalaxyPinValidationLogic()
        { 
        }

        public GalaxyPinValidationLogic(string masterManagerCode, string EngineerCode)
        {
            this.masterManagerCode = masterManagerCode;
            this.EngineerCode = EngineerCode;
        }

        public override string Validate(string text)
        {
            if (text == null) return "";
            // Example: "123" falls to the else branch and gets the too-short message, while "1234"
            // goes on to the repeat check.
            if (text.Length == 0 || text.Length >= 4)
            {
                if (text.Length == 0)
                {
                    return "";
                }
                if (checkIfPinIsRepeated(text))
                {
                    return Translation.dictionary.Instance["Pin code is already in use by another user"];
                }
                return "";
            }
            else return Translation.dictionary.Instance["Too short pin."];
        }

        private bool checkIfPinIsRepeated(string code)
        {
            // The reserved codes are checked first, whatever user is being edited, so no user may
            // take either of them.
            if (code == EngineerCode || code == masterManagerCode) 
            {
                if (code != "")
                {
                    return true;
                }
            }
            if (personel != null)
            { 
                foreach (GalaxyPersonel galpers in personel)
                {
                    // Users with the same number as the one being edited are skipped, so keeping
                    // one's own PIN is not a repeat.
                    if (galpers.number != number && galpers.Password == code && code != "")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
