/*
 * Raises a program alarm on an application object when the reaction runs. Execute first looks the
 * object up again by the stored AppObj's Id. Only if it is still found does it set the object's
 * alarmProgram state and log an Alarm with the message and priority. Desc builds a translated
 * label that names the element unless the element is still the "Choose" placeholder.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AddProgramAlarmReaction : CommandReaction
    {
        public AppObject AppObj { get; set; }
        public string Message { get; set; }
        public string Priority { get; set; }

        public AddProgramAlarmReaction()
        {
        }
        public override void Execute(object source)
        {
            // The stored AppObj is only used for its Id here; the live object from the registry is
            // what gets its state changed, while the log entry below still carries the stored
            // AppObj and its Name.
            var appObject = AppObjects.Instance.GetAppObjectById(AppObj.Id);
            if (appObject != null)
            {
                Kernel.KernelFactory.Instance.SetState(appObject, State.alarmProgram, true);
                Kernel.KernelFactory.Instance.AddLog(new Alarm(Logs.Enum.LogType.AddProgramAlarmReaction_Execute,
                    AppObj, AppObj.Name, Message, System.DateTime.Now, Priority));
            }
        }

        public override string Desc
        {
            get
            {
                // An element whose name equals the translated "Choose" text counts as not yet
                // picked, so the label is only the alarm title, without an element part.
                if (AppObj.Name != Translation.dictionary.Instance["Choose"])
                {
                    return (Translation.dictionary.Instance["ProgramAlarm"] + ". " + Translation.dictionary.Instance["Element"] + ": " + AppObj.Name);
                }
                else return (Translation.dictionary.Instance["ProgramAlarm"]);
            }
        }
    }
}
