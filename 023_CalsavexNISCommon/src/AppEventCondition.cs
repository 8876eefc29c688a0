/*
 * Trigger condition that fires on application log events. CanUseContext accepts an AppEventContext
 * whose log type equals ActivateLogType, then checks either the user or the kind of event.
 * SetContext marks the condition Active and ResetContext clears it. Equals compares only IdUser
 * and ActivateLogType.
 */
using System;
using Calsavex.NIS.Common.BaseClasses;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AppEventCondition : TriggerConditionBase
    {
        public AppEventCondition()
        {
        }

        public AppEventCondition(long idUser, LogType activateLogType)
        {
            IdUser = idUser;
            ActivateLogType = activateLogType;
        }

        public long IdUser { get; set; }

        public LogType ActivateLogType { get; set; }

        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            var appEventContext = triggerContext as AppEventContext;
            if (appEventContext == null || ActivateLogType != appEventContext.Log.LType)
            {
                return false;
            }
            // User logs must come from the configured user. With IdUser 5, an AppEventContext
            // built with user id 7 is rejected.
            var userLog = appEventContext.Log as UserLog;
            if (userLog != null)
            {
                return IdUser == appEventContext.UserId;
            }
            // Logs that are not user logs pass only for these three types. LType already equals
            // ActivateLogType at this point, so such logs can match only when ActivateLogType is
            // one of the three.
            return appEventContext.Log.LType == LogType.ANY_EVENT
                   || appEventContext.Log.LType == LogType.Guard
                   || appEventContext.Log.LType == LogType.Disguard;
        }

        public override void SetContext(TriggerContextBase triggerContext)
        {
            Active = true;
        }

        public override void ResetContext(TriggerContextBase triggerContext)
        {
            Active = false;
        }

        public override bool Equals(ConditionToken other)
        {
            if (other == null)
            {
                return false;
            }
            if (!(other is AppEventCondition))
            {
                return false;
            }
            AppEventCondition appEventCondition = (AppEventCondition)other;
            return IdUser == appEventCondition.IdUser && ActivateLogType == appEventCondition.ActivateLogType;
        }
    }
}
