/*
 * Base validator that returns an empty string, meaning the text is valid.
 */
namespace Calsavex.NIS.Client.CustomValidation
{
    public class BasicValidationLogic
    {
        public virtual string Validate(string text)
        {
            return "";
        }
    }
}
