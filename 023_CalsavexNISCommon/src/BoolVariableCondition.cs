/*
 * Variable condition for bool values. Comparer<bool> orders false before true, so Less and Greater
 * also work.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BoolVariableCondition : VariableCondition<bool>
    {
        public BoolVariableCondition()
        {
        }

        public BoolVariableCondition(long variableId, bool targetValue)
            : base(variableId, targetValue)
        {
        }
    }
}
