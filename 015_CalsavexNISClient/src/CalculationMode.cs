/*
 * Names two calculation modes: a simple multiplier or linear functions.
 */
namespace Calsavex.NIS.Client
{
    public enum CalculationMode
    {
        SimpleMultiplier,
        LinearFunctions
    }


}
