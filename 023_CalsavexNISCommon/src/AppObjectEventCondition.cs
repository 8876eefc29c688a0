/*
 * Matches device log events against a log type, an object and optional details. CanUseContext
 * first requires an AppObjectEventContext whose log type equals ActivateLogType. It then applies
 * the first rule that fits: a Processor if set, device-specific alarm or Galaxy rules,
 * access-control name matching, or a plain device id match.
 */
using System;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common.BaseClasses;
using Calsavex.NIS.Common.Essential.Actions.Conditions.LogsConditions;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(AccessEventCondition))]
    public class AppObjectEventCondition : AppObjectConditionBase
    {
        public AppObjectEventCondition()
        {
        }

        public AppObjectEventCondition(long appObjectId, LogType activateLogType, string damageType, string personName)
            : base(appObjectId)
        {
            ActivateLogType = activateLogType;
            DamageType = damageType;
            PersonName = personName;
        }

        public LogType ActivateLogType { get; set; }

        public string DamageType { get; set; }

        public string PersonName { get; set; }

        /// <summary>
        /// Optional delegated check. When it is set, it alone decides the match after the log type
        /// check, and the other fields are ignored.
        /// </summary>
        public DeviceLogConditionBase Processor { get; set; }

        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            AppObjectEventContext appObjectEventContext = triggerContext as AppObjectEventContext;
            if (appObjectEventContext == null 
                || ActivateLogType != appObjectEventContext.Log.LType)
            {
                return false;
            }
            if (Processor != null)
            {
                return Processor.ConditionIsFulfilled(appObjectEventContext);
            }
            // For Polon and BellarelDevice alarms, the log description must equal the dictionary
            // entry for DamageType, and a null DamageType never matches. Other log types from
            // these devices fall through to the checks below.
            if ((appObjectEventContext.Device is Polon) || (appObjectEventContext.Device is BellarelDevice))
            {
                if (appObjectEventContext.Log.LType == LogType.Alarm)
                {
                    return DamageType != null && Translation.dictionary.Instance[DamageType] ==
                           appObjectEventContext.Log.Description &&
                           (AppObjectId == 0 || AppObjectId == appObjectEventContext .Log.DevId);
                }
            }
            // For access-control logs, the object id must be 0 or equal the ACLog's DevId.
            // PersonName, when set, must map through the dictionary to the ACLog's person name.
            // Example: AppObjectId 0 with PersonName null accepts every access-control log.
            if (appObjectEventContext.Log.LType == LogType.AccessControl)
            {
                return (AppObjectId == 0 || (appObjectEventContext.Log is ACLog && AppObjectId == appObjectEventContext.Log.DevId)) &&
                        (PersonName != null && appObjectEventContext.Log is ACLog && Translation.dictionary.Instance[PersonName]
                    == ((ACLog)appObjectEventContext.Log).PersonName ||
                       PersonName == null);
            }
            // For Galaxy devices, noise logs compare the device's last short code with a fixed
            // code. Other logs ask the device whether AppObjectId is one of its children.
            // AppObjectId 0 accepts either case.
            if(appObjectEventContext.Device is Galaxy)
            {
                if (appObjectEventContext.Log.LType == LogType.PIRCortina_Noise)
                {
                    return (AppObjectId == 0 || ((Galaxy)appObjectEventContext.Device).GetLastLogShortCode() == "YR");
                }
                else
                {
                    return (AppObjectId == 0 || ((Galaxy)appObjectEventContext.Device).checkIsChildren(AppObjectId));

                }
            }

            // Default rule: 0 acts as a wildcard; otherwise the log's DevId must equal
            // AppObjectId.
            return AppObjectId == 0 || AppObjectId == appObjectEventContext.Log.DevId;
        }

        public override void SetContext(TriggerContextBase triggerContext)
        {
            Active = true;
        }

        public override void ResetContext(TriggerContextBase triggerContext)
        {
            Active = false;
        }

        /// <summary>
        /// Processors are compared with their own Equals, and two null processors count as equal.
        /// </summary>
        public override bool Equals(ConditionToken other)
        {
            if (!(other is AppObjectEventCondition))
            {
                return false;
            }
            var au = ((AppObjectEventCondition) other);
            return AppObjectId == au.AppObjectId
                   && ActivateLogType == au.ActivateLogType
                   && DamageType == au.DamageType && PersonName == au.PersonName
                   && (Processor != null ? Processor.Equals(au.Processor) : au.Processor == null);
        }
    }
}
