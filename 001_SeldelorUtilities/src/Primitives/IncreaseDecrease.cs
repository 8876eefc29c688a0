/*
 * A direction as a sign: Decrease is -1 and Increase is 1, so zero names neither.
 */
namespace Seldelor.Utilities.Primitives
{
    public enum IncreaseDecrease
    {
        Decrease = -1,
        Increase = 1,
    }
}
