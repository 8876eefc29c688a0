/*
 * Parenthesis token in a condition expression. IsOpening tells opening from closing, and Equals
 * compares only that flag, so all opening brackets are equal.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Bracket : ConditionToken, Evaluator<ConditionToken, bool>.IBracket
    {
        public Bracket()
        {
        }
        public Bracket(bool isOpening)
        {
            IsOpening = isOpening;
        }

        public bool IsOpening { get; set; }

        public override bool Equals(ConditionToken other)
        {
            if (!(other is Bracket))
            {
                return false;
            }
            return IsOpening == ((Bracket)other).IsOpening;
        }
    }
}
