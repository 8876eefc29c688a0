/*
 * Trouble states 0 to 2, with SetTrouble and UnSetTrouble as aliases for Trouble and
 * TroubleRestore.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.Bellarel
{
    public enum BellarelTroubleStatus : int
    {
        TroubleRestore = 0,
        Trouble = 1,
        TroubleInMemory = 2,
        SetTrouble = Trouble,
        UnSetTrouble = TroubleRestore
    }
}
