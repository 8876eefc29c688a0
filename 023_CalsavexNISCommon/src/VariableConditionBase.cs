/*
 * Shared id and comparison settings for variable conditions. The XmlInclude list registers the
 * concrete typed conditions with XmlSerializer.
 */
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
            GreaterEqual,
            /// <summary>
            /// These aliases carry the same numeric values as the members above, so code using
            /// either name behaves the same.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore] GreaterThan = Greater,
            [System.Xml.Serialization.XmlIgnore] GreaterThanEqual = GreaterEqual,
            [System.Xml.Serialization.XmlIgnore] LessThan = Less,
            [System.Xml.Serialization.XmlIgnore] LessThanEqual = LessEqual
        }

        public VariableConditionBase()
        {
        }

        public VariableConditionBase(long variableId)
        {
            VariableId = variableId;
        }

        public long VariableId { get; set; }

        /// <summary>
        /// Defaults to Equal, the enum's zero value, when not set.
        /// </summary>
        public ValueComparison Comparison { get; set; }
    }
}
