/*
 * Base for value tokens driven by trigger contexts. A caller checks CanUseContext, then SetContext
 * or ResetContext updates Active, which the evaluator reads through Value. Active and LastActive
 * are runtime state and are not written to XML.
 */
using System.Xml.Serialization;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(ScheduleCondition))]
    [XmlInclude(typeof(AppEventCondition))]
    [XmlInclude(typeof(AppObjectConditionBase))]
    [XmlInclude(typeof(ManualCondition))]
    [XmlInclude(typeof(VariableConditionBase))]
    [XmlInclude(typeof(VirtualZoneAppearanceCondition))]
    [XmlInclude(typeof(TriggerCondition))]
    [XmlInclude(typeof(IdleCondition))]
    public abstract class TriggerConditionBase : ConditionToken, Evaluator<ConditionToken, bool>.IValue
    {
        [XmlIgnore]
        public bool Active { get; set; }

        /// <summary>
        /// Null until a derived condition first records a value.
        /// </summary>
        [XmlIgnore]
        public bool? LastActive { get; set; }

        [XmlIgnore]
        public bool Value
        {
            get { return Active; }
        }

        public abstract bool CanUseContext(TriggerContextBase triggerContext);

        /// <summary>
        /// The default does nothing, so conditions without an override keep Active as it is.
        /// </summary>
        public virtual void ResetContext(TriggerContextBase triggerContext)
        {
        }

        public abstract void SetContext(TriggerContextBase triggerContext);
    }
}
