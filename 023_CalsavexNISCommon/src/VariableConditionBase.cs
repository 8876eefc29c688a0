using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(BoolVariableCondition))]
    [XmlInclude(typeof(LongVariableCondition))]
    [XmlInclude(typeof(DoubleVariableCondition))]
    [XmlInclude(typeof(CounterVariableCondition))]
    public abstract class VariableConditionBase : TriggerConditionBase
    {
        public enum ValueComparison
        {
            Equal,
            NotEqual,
            Less,
            LessEqual,
            Greater,
            GreaterEqual
        }

        public VariableConditionBase()
        {
        }

        public VariableConditionBase(long variableId)
        {
            VariableId = variableId;
        }

        /// <summary>
        /// Identifies which variable's contexts this condition reacts to.
        /// </summary>
        public long VariableId { get; set; }

        public ValueComparison Comparison { get; set; }
    }
}
