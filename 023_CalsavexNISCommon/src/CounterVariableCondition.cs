using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Condition of a variable wich type is <c>long</c>.
    /// </summary>
    [Serializable]
    public class CounterVariableCondition : VariableCondition<long>
    {
        public CounterVariableCondition() { }
        public CounterVariableCondition(long variableId, long targetValue) : base(variableId, targetValue) { }
    }
}
