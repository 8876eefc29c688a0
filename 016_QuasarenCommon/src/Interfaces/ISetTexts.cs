/*
 * Declares a single parameterless SetTexts call with no return value.
 */
namespace Quasaren.Common.Interfaces
{
    public interface ISetTexts
    {
        void SetTexts();
    }
}
