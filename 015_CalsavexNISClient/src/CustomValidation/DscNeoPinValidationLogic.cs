/*
 * Accepts a null or empty PIN, or one whose length is a multiple of 4 or 6 (for example 4, 6, 8 or
 * 12). Lengths such as 5 or 10 get a translated error.
 */
namespace Calsavex.NIS.Client.CustomValidation
{
    public class DscNeoPinValidationLogic: BasicValidationLogic
    {
        public DscNeoPinValidationLogic()
        {
        }

        public override string Validate(string text)
        {
            if (text != null)
            {
                if (text.Length == 0 || text.Length % 4 == 0 || text.Length % 6 == 0 || text.Length % 8 == 0)
                {
                    return "";
                }
                return Translation.dictionary.Instance["WrongPasswordLength"];
            }
            return "";
        }
    }
}
