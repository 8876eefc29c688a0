/*
 * Abstract base for conditions tied to one application object through AppObjectId. The XmlInclude
 * list lets XmlSerializer read and write the listed derived condition types through this base
 * type.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(AppObjectStateCondition))]
    [XmlInclude(typeof(AppObjectEventCondition))]
    [XmlInclude(typeof(Calsavex.NIS.Common.Essential.Actions.Conditions.LogsConditions.DeviceLogConditionBase))]
    [XmlInclude(typeof(Calsavex.NIS.Common.Essential.Actions.Conditions.LogsConditions.TextReaderLogCondition))]
    [XmlInclude(typeof(LogCategoryCondition))]
    public abstract class AppObjectConditionBase : TriggerConditionBase
    {
        public AppObjectConditionBase()
        {
        }

        public AppObjectConditionBase(long appObjectId)
        {
            AppObjectId = appObjectId;
        }

        /// <summary>
        /// Identifier of the watched object. AppObjectEventCondition treats 0 as matching any
        /// object.
        /// </summary>
        public long AppObjectId { get; set; }

        public void UpdateAppObjectCondition(long id)
        {
            // For changiung AppObject's Id in Copy Settings of our device interface
            AppObjectId = id;
        }
    }
}
