/*
 * Context carrying a variable's id and its current value of type T.
 */
namespace Calsavex.NIS.Common
{
    public class VariableContext<T> : TriggerContext<T>
    {
        public VariableContext(long variableId, T variableValue) : base(null, variableId, variableValue)
        {
        }
    }
}
