using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(NotOperator))]
    public abstract class UnaryOperatorBase : OperatorBase
    {
        /// <summary>
        /// Возвращает результат логической операции над операндом.
        /// </summary>
        public abstract bool Calculate(bool operand);

        /// <summary>
        /// Унарный оператор всегда принимает 1 операнд.
        /// </summary>
        public override int Operands
        {
            // Only the first element of the operand array is used.
            get { return 1; }
        }

        /// <summary>
        /// Возвращает результат логической операции над массивом элементов.
        /// Унарный оператор принимает первый операнд и вызывает виртуальную реализацию Calculate(bool).
        /// </summary>
        public override bool Calculate(bool[] operands)
        {
            return Calculate(operands[0]);
        }
    }
}
