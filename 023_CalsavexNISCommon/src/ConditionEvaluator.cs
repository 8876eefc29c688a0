/*
 * Evaluator closed over ConditionToken tokens and bool results; it adds no members.
 */
namespace Calsavex.NIS.Common
{
    public class ConditionEvaluator : Evaluator<ConditionToken, bool>
    {
    }
}
