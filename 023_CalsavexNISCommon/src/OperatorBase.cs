/*
 * Base for operator tokens, exposing associativity, precedence and operand count to the evaluator.
 * Equals compares runtime types only, so two AndOperator instances are equal. Calculate expects an
 * array holding at least Operands values.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(UnaryOperatorBase))]
    [XmlInclude(typeof(BinaryOperatorBase))]
    public abstract class OperatorBase : ConditionToken, Evaluator<ConditionToken, bool>.IOperator
    {
        public abstract bool IsLeftAssociative { get; }
        public abstract int Precedence { get; }
        public abstract int Operands { get; }

        public override bool Equals(ConditionToken other)
        {
            return GetType() == other.GetType();
        }

        public abstract bool Calculate(bool[] operands);
    }
}
