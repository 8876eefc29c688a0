/*
 * Boolean OR token: left-associative, precedence 2 (And is 1, Not is 0), and true when either
 * operand is true.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class OrOperator : BinaryOperatorBase
    {
        public override bool IsLeftAssociative
        {
            get { return true; }
        }

        public override int Precedence
        {
            get { return 2; }
        }

        public override bool Calculate(bool operand0, bool operand1)
        {
            return operand0 || operand1;
        }
    }
}
