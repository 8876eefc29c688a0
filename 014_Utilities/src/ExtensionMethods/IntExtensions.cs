/*
 * Tests whether the int bit at a zero-based position from the low end is set.
 */
namespace Utilities.ExtensionMethods
{
    public static class IntExtensions
    {
        public static bool IsBitSet(this int b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }
    }
}
