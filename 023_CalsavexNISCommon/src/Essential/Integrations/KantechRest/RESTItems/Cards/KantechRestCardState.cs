/*
 * Card states 0 to 5, with VALID at 0 and thus the default.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards
{
    public enum KantechRestCardState : int
    {
        VALID = 0,
        INVALID = 1,
        STOLENLOST = 2,
        POSTDATED = 3,
        EXPIRED = 4,
        TOBEACTIVATED = 5
    }
}
