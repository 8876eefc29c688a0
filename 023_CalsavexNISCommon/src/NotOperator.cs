/*
 * Unary NOT token: right-associative, precedence 0, and returns the negation of its single
 * operand.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class NotOperator : UnaryOperatorBase
    {
        public override bool IsLeftAssociative
        {
            get { return false; }
        }

        public override int Precedence
        {
            get { return 0; }
        }

        public override bool Calculate(bool operand)
        {
            return !operand;
        }
    }
}
