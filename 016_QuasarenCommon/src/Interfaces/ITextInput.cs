/*
 * Declares one call that hands a text string to the receiver.
 */
namespace Quasaren.Common.Interfaces
{
    public interface ITextInput
    {
        void AddText(string text);
    }
}
