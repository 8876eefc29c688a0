/*
 * Confirms every in-memory alarm whose device ID is listed in ElementIDs. Each match is marked
 * confirmed and stamped with the supplied text. It is then broadcast to all connections, saved,
 * and reflected in its application object's state and log. Once the loop ends, the matched alarms
 * are dropped from memory.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using Logs.Enum;
using Utilities.Communication;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CommitAlarmReaction : CommandReaction
    {
        public List<long> ElementIDs { get; set; }
        public string AdditionalInfo { get; set; }

        public CommitAlarmReaction() : base()
        {

        }


        public override void Execute(object source)
        {
            foreach (var alarm in Essential.AlarmMemory.AsEnumarable())
            {
                // Alarms match on their device ID, so a repeated ID in ElementIDs changes nothing.
                // If alarms exist while ElementIDs is null, this Contains call throws.
                if (ElementIDs.Contains(alarm.DevId))
                {
                    alarm.Confirmed = true;
                    alarm.AdditionalInfo = new AdditionalLogInformation(alarm.Id, DateTime.Now, this.AdditionalInfo, DateTime.Now);
                    Kernel.Instance.Connections.SendToAll(MessageType.AlarmCommit, alarm);
                    LogEngine.Instance.SaveAdditionalEventInformation(alarm.AdditionalInfo);
                    AppObject appObj = AppObjects.Instance.GetAppObjectById(alarm.DevId);
                    if (appObj != null)
                    {
                        // Alarms of type DeviceStateCheckConfigured skip the object-level commit
                        // but still get the state change and the log entry.
                        if (alarm.LType != LogType.DeviceStateCheckConfigured)
                        {
                            AppObjects.Instance.CommitAlarm(appObj);
                        }
                        Kernel.Instance.SetState(appObj, State.alarmProgram);
                        if (alarm.Confirmed)
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.AlarmCommitted, appObj, appObj.Name, " by: Server", DateTime.Now, true));
                        }
                    }
                }
            }
            // Matched alarms are removed only after every one of them has been processed.
            Essential.AlarmMemory.RemoveAll(ElementIDs);
        }

        public string Name => "test";

        public override string Desc => Translation.dictionary.Instance["Commit"] + " " + Translation.dictionary.Instance["Alarm"];
    }
}
