/*
 * Variable condition for long values. It is matched only by VariableContext<long>, not by contexts
 * of other numeric types.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LongVariableCondition : VariableCondition<long>
    {
        public LongVariableCondition()
        {
        }

        public LongVariableCondition(long variableId, long targetValue)
            : base(variableId, targetValue)
        {
        }
    }
}
