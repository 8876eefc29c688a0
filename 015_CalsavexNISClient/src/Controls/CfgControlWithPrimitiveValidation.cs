/*
 * Stores the given message and marks the control error-free exactly when that message is null or
 * empty.
 */
namespace Calsavex.NIS.Client.Controls
{
    public class CfgControlWithPrimitiveValidation: CfgControl
    {
        public void Validate(string text)
        {
            ValidationError = text;
            NoValidationError = string.IsNullOrEmpty(text);
        }
    }
}
