/*
 * Condition matching an event of a given log type, optionally narrowed by damage type and person
 * name.
 */
using Logs.Enum;
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Условие, сработавшее при появлении события
    /// </summary>
    [Serializable]
    public class ScenarioEventCondition : ScenarioConditionBase
    {
        public LogType ActivateLogType { get; set; }
        public string DamageType { get; set; }
        public ScenarioEventCondition()
        {
            
        }
        /// <summary>
        /// appObjectId of 0 means all objects, as GetDescription shows.
        /// </summary>
        public ScenarioEventCondition(int appObjectId, LogType activateLogType, string damageType, string personName)
            : base(appObjectId)
        {
            ActivateLogType = activateLogType;
            DamageType = damageType;
            PersonName = personName;
        }
    }

}
