/*
 * Compares a variable's reported value with TargetValue. CanUseContext accepts a
 * VariableContext<T> with exactly the same T and VariableId. SetContext passes its value to
 * ChangeVariableValue, which sets Active according to Comparison.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public abstract class VariableCondition<T> : VariableConditionBase
    {
        public VariableCondition()
        {
        }

        public VariableCondition(long variableId, T targetValue)
            : base(variableId)
        {
            TargetValue = targetValue;
        }

        public T TargetValue { get; set; }

        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            var variableContext = triggerContext as VariableContext<T>;
            return variableContext != null && VariableId == variableContext.Id;
        }

        public override void SetContext(TriggerContextBase triggerContext)
        {
            // The cast assumes CanUseContext has already accepted this context.
            var variableContext = (VariableContext<T>)triggerContext;
            ChangeVariableValue(variableContext.Value);
        }

        public void ChangeVariableValue(T newValue)
        {
            // The sign of Compare(newValue, TargetValue) drives the switch. With Comparison
            // Greater, TargetValue 10 and newValue 12, the result is positive, so Active becomes
            // true; alias members share values with these cases.
            var comparisonResult = Comparer<T>.Default.Compare(newValue, TargetValue);
            // A Comparison outside the six values leaves Active unchanged.
            switch (Comparison)
            {
                case ValueComparison.Equal:
                    Active = comparisonResult == 0;
                    break;
                case ValueComparison.NotEqual:
                    Active = comparisonResult != 0;
                    break;
                case ValueComparison.Less:
                    Active = comparisonResult < 0;
                    break;
                case ValueComparison.LessEqual:
                    Active = comparisonResult <= 0;
                    break;
                case ValueComparison.Greater:
                    Active = comparisonResult > 0;
                    break;
                case ValueComparison.GreaterEqual:
                    Active = comparisonResult >= 0;
                    break;
            }
        }

        public override bool Equals(ConditionToken other)
        {
            if (!(other is VariableCondition<T>))
            {
                return false;
            }
            var val = ((VariableCondition<T>) other);
            // Equality uses VariableId, Comparison and TargetValue; the current Active state is
            // not compared.
            return VariableId == val.VariableId
                   && Comparison == val.Comparison
                   && EqualityComparer<T>.Default.Equals(val.TargetValue, TargetValue);
        }
    }
}
