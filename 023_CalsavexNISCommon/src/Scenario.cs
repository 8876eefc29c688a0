/*
 * Links a list of conditions to a reaction id and a schedule id. ConditionsList is created on
 * first read and has no setter.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// XmlInclude entries let XmlSerializer read and write the derived condition types held in
    /// ConditionsList.
    /// </summary>
    [XmlInclude(typeof(ScenarioConditionBase))]
    [XmlInclude(typeof(ScenarioCondition))]
    [XmlInclude(typeof(ScenarioEventCondition))]
    [Serializable]
    public class Scenario
    {
        private List<ScenarioConditionBase> conditionsList;

        public long Id { get; set; }
        public string Name { get; set; }
        public bool CheckCondition { get; set; }

        /// <summary>
        /// Список условий выполнения данного сценария
        /// </summary>
        public List<ScenarioConditionBase> ConditionsList
        {
            get
            {
                // Created on first read, so the getter never returns null.
                if (conditionsList == null)
                {
                    conditionsList = new List<ScenarioConditionBase>();
                }
                return conditionsList;
            }
        }

        #region Сериализуемые свойства

        public long ReactionId { get; set; }
        public long ScheduleId { get; set; }

        #endregion
    }
}
