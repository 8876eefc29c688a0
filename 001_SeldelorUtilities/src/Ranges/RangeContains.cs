/*
 * OutSide shares zero with NotSpecified, so the two compare equal.
 */
namespace Seldelor.Utilities.Ranges
{
    public enum RangeContains
    {
        NotSpecified = 0,
        OutSide = NotSpecified,
        Included,
        Overlap
    }
}
