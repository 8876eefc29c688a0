using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(AndOperator))]
    [XmlInclude(typeof(OrOperator))]
    public abstract class BinaryOperatorBase : OperatorBase
    {
        /// <summary>
        /// Возвращает результат логической операции над парой значений.
        /// </summary>
        public abstract bool Calculate(bool operand0, bool operand1);

        /// <summary>
        /// Бинарный оператор всегда принимает 2 операнда.
        /// </summary>
        public override int Operands
        {
            // The evaluator uses this count to decide how many values go into Calculate(bool[]).
            get { return 2; }
        }

        /// <summary>
        /// Возвращает результат логической операции над массивом элементов.
        /// Бинарный оператор принимает первые два операнда и вызывает виртуальную реализацию Calculate(bool, bool).
        /// </summary>
        public override bool Calculate(bool[] operands)
        {
            // Expects at least two elements. Any extra ones are ignored.
            return Calculate(operands[0], operands[1]);
        }
    }
}
