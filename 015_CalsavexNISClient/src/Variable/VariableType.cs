/*
 * Kinds a variable can take: boolean, long, double, or bound to a counter.
 */
namespace Calsavex.NIS.Client.Variable
{
    public enum VariableType
    {
        Bool,
        Long,
        Double,
        BindToCounter
    }
}
