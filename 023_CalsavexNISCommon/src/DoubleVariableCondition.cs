/*
 * Variable condition for double values. Comparer<double> treats NaN as less than every number and
 * equal to NaN.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DoubleVariableCondition : VariableCondition<double>
    {
        public DoubleVariableCondition()
        {
        }

        public DoubleVariableCondition(long variableId, double targetValue)
            : base(variableId, targetValue)
        {
        }
    }
}
