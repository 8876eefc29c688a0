/*
 * Builds an alarm log entry from the configured Name, Message and Priority, stamped with the local
 * time at execution, and hands it to the kernel. The entry goes to the kernel's general log unless
 * a specific target other than All is configured. Desc builds a short translated label summarising
 * the alarm.
 */
using Logs.Enum;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AddAlarmReaction : CommandReaction
    {
        public string Name { get; set; }
        public string Message { get; set; }
        public string Priority { get; set; }
        public CommandTargetItem TargetItem { get; set; }

        /// <summary>
        /// A null TargetItem and a target of All take the same route, AddLog with no target. Any
        /// other target passes the item and the caller's source to AddLogForTarget. The alarm's
        /// second argument is always null.
        /// </summary>
        public override void Execute(Object source)
        {
            if (TargetItem != null)
            {
                if (TargetItem.Target != OperatorTarget.All)
                {
                    Kernel.Instance.AddLogForTarget(new Alarm(LogType.AddAlarm, null, Name, Message, DateTime.Now, Priority), TargetItem, source);
                }
                else
                {
                    Kernel.Instance.AddLog(new Alarm(LogType.AddAlarm, null, Name, Message, DateTime.Now, Priority));
                }
            }
            else
            {
                Kernel.Instance.AddLog(new Alarm(LogType.AddAlarm, null, Name, Message, DateTime.Now, Priority));
            }
        }

        public override string Desc
        {
            get
            {
                // Without a name only the translated word is shown. A name without a message adds
                // priority and name. A 45-character message is cut to its first 30 characters plus
                // "...", while one of exactly 30 is shown whole.
                if(string.IsNullOrEmpty(Name))
                {
                    return dictionary.Instance["Alarm"];
                }
                else if(string.IsNullOrEmpty(Message))
                {
                    return string.Format("{0} ({1}: {2} | {3})", dictionary.Instance["Alarm"], dictionary.Instance["Priority"], Priority, Name);
                }
                else
                {
                    var maxLenght = 30;
                    if (Message.Length > maxLenght)
                        return string.Format("{0} ({1}: {2} | {3} | {4}...)", dictionary.Instance["Alarm"], dictionary.Instance["Priority"], Priority, Name, Message.Substring(0, maxLenght));
                    else
                        return string.Format("{0} ({1}: {2} | {3} | {4})", dictionary.Instance["Alarm"], dictionary.Instance["Priority"], Priority, Name, Message);
                }
            }
        }
    }
}
