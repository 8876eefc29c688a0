/*
 * A card with a number and a code, both long and both settable.
 */
namespace Calsavex.NIS.Common.Cards
{
    public interface ICard
    {
        long Number { get; set; }
        long Code { get; set; }
    }
}
