/*
 * Base for every expression token. Clone makes a shallow MemberwiseClone, so reference fields such
 * as a Processor are shared between the copy and the original.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof (Bracket))]
    [XmlInclude(typeof (OperatorBase))]
    [XmlInclude(typeof (TriggerConditionBase))]
    public abstract class ConditionToken : IEquatable<ConditionToken>
    {
        public abstract bool Equals(ConditionToken other);

        public virtual ConditionToken Clone()
        {
            return (ConditionToken)MemberwiseClone();
        }
    }
}
