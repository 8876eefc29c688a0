/*
 * Boolean AND token for condition expressions: left-associative, precedence 1, and true only when
 * both operands are true.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AndOperator : BinaryOperatorBase
    {
        public override bool IsLeftAssociative
        {
            get { return true; }
        }

        public override int Precedence
        {
            get { return 1; }
        }

        public override bool Calculate(bool operand0, bool operand1)
        {
            return operand0 && operand1;
        }
    }
}
