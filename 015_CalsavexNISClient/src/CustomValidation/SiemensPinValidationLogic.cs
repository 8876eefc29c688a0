/*
 * Accepts null or empty PINs and PINs of at least pinLenght characters; shorter ones get a
 * translated message. For example, with pinLenght 4 the text 12 is reported, while 1234 and 12345
 * pass.
 */
namespace Calsavex.NIS.Client.CustomValidation
{
    public class SiemensPinValidationLogic : BasicValidationLogic
    {
        public SiemensPinValidationLogic(int pinLenght)
        {
            this.pinLenght = pinLenght;
        }

        public int pinLenght { get; set; }

        public override string Validate(string text)
        {
            if (text != null )
            {
                if (text.Length == 0 || text.Length >= pinLenght)
                {
                    return "";
                }
                return Translation.dictionary.Instance["Too short pin. Pin will be filled with zeros on the left side to the required length."];
            }
            return "";
        }
    }
}
