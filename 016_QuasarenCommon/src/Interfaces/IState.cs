/*
 * Declares a single parameterless UpdateState call with no return value.
 */
namespace Quasaren.Common.Interfaces
{
    public interface IState
    {
        void UpdateState();
    }
}
