/*
 * Turns controller event and alarm frames into log objects and records the outcome of element
 * setup. Each frame builder finds the affected element with
 * ValbeBexAppObjectsManager.SpecificElement, using the frame position and the controller id, and
 * returns a new log without storing it. TrySetupElementAndAddLog does add its log to the kernel,
 * under a shared lock, and hands back the status it was given.
 */
using Logs;
using ZENRIREN.Core.Communication;
using ZENRIREN.Entities;
using System;
using Utilities;
using Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex;

namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Helpers
{
    public static class ValbeBexLogger
    {
        private static readonly object _lock = new object();

        public static Log GetLogFromEvent<T, L>(global::Logs.Enum.LogType lt, IValbeBexResponseFrameEvent ev, IValbeBexController cont)
           where T : IValbeBexElementIdentifiable
           where L : DeviceLog
        {
            // An access log with the card number and remote-request flag is built only when L is
            // exactly ACLog. Any other L, subclasses of ACLog included, falls through to a
            // DeviceLog that carries the frame's state.
            if (typeof(L) == typeof(ACLog))
            {
                return new ACLog(lt, -1, "person", ev.CARD_NB.ToString(), DateTime.Now, ValbeBexAppObjectsManager.SpecificElement<T>(ev.POSITION, cont.Id), "", "remote aut: " + ev.REMOTE_REQUEST.ToString(), ev.DATE_TIME);
            }
            return new DeviceLog(lt, ValbeBexAppObjectsManager.SpecificElement<T>(ev.POSITION, cont.Id), "", ev.STATE.ToString(), ev.DATE_TIME);
        }

        public static Log GetLogFromAlarm<TElem, LLog>(global::Logs.Enum.LogType lt, IValbeBexResponseFrameAlarm al, IValbeBexController cont)
            where TElem : IValbeBexElementIdentifiable
            where LLog : DeviceLog
        {
                return new DeviceLog(lt, ValbeBexAppObjectsManager.SpecificElement<TElem>(al.POSITION, cont.Id), "", al.STATE.ToString(), al.DATE_TIME);
        }

        public static Log GetDoorAlarmFromAlarm(IValbeBexResponseFrameAlarm alarm, IValbeBexController cont)
        {
            // A true state means the door alarm started and gives a doorForcedOpen alarm; false
            // gives a stop log. Both use the current time rather than a time from the frame.
            if (alarm.STATE)
                return new Alarm(global::Logs.Enum.LogType.doorForcedOpen,
                    ValbeBexAppObjectsManager.SpecificElement<ValbeBexDoor>(alarm.POSITION, cont.Id),
                    cont.Name, "Alarm", DateTime.Now);
            else
                return new DeviceLog(global::Logs.Enum.LogType.DeviceDoorAlarmStop,
                    ValbeBexAppObjectsManager.SpecificElement<ValbeBexDoor>(alarm.POSITION, cont.Id),
                    cont.Name, "Alarm", DateTime.Now);
        }

        public static bool TrySetupElementAndAddLog(IValbeBexSettableElement elem, bool settingsStatus, String desc)
        {
            // The lock puts log creation and the kernel AddLog call in order across threads. The
            // return value is settingsStatus unchanged, so it reports the status passed in, not a
            // result of logging.
            lock (_lock)
            {
                DeviceLog l = new DeviceLog(global::Logs.Enum.LogType.DeviceSettingsStatus, (AppObject)elem, (elem as AppObject).Name,
                    desc, DateTime.Now, settingsStatus ? LogStatus.Information : LogStatus.Error);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(l);
                return settingsStatus;
            }
        }
    }
}
