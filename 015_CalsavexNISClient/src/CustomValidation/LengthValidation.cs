/*
 * Requires the text to have exactly the configured length. Null or empty text gets its own
 * message, any other length gets a wrong-length message, and a match returns empty.
 */
namespace Calsavex.NIS.Client.CustomValidation
{
    public class LengthValidation : BasicValidationLogic
    {   
        private int Length { get; set; }

        public LengthValidation(int length)
        {
            Length = length;
        }
                
        public override string Validate(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Translation.dictionary.Instance["Number can not be empty"];
            if (text.Length == Length)
                return "";
            else
                return Translation.dictionary.Instance["Wrong length number"];
        }
    }
}
