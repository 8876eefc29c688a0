using System;
using System.Linq;
using Calteto;
using Calteto.CaltetoDB;
using Calteto.Enums;
using Calteto.Events;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Writes the audit trail the lock server link reads into the journal: each event becomes a log
    /// of the door or locker it names (of the integration when no element has that door id), with
    /// the user it names when that user is in the person list. The id of the last event is kept in
    /// LastLogID and saved, so the link resumes after it on the next connect.
    /// </summary>
    internal class CaltetoLogsManager
    {
        private readonly Calteto calteto;

        public CaltetoLogsManager(Calteto calteto, CaltetoServer caltetoServer)
        {
            this.calteto = calteto;
            caltetoServer.IsLogsUpdated += OnLogsUpdated;
        }

        private void OnLogsUpdated(object sender, EventLogsArgs e)
        {
            var doors = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(calteto.Id).OfType<CaltetoDoor>().ToList();
            var persons = calteto.GetLocalPersons();
            foreach (CaltetoDBAuditTrailEvent ev in e.ListOfEvents)
            {
                CaltetoDoor door = doors.FirstOrDefault(d => ExtDoorId(d) == ev.DoorID);
                AppObject ob = (AppObject)door ?? calteto;
                LogType type = GetLogType((CaltetoLogOperation)ev.Operation);
                string description = Translation.dictionary.Instance[((CaltetoLogOperation)ev.Operation).Description()];
                CaltetoPerson person = persons.FirstOrDefault(p => p.ExtUserID == ev.SubjectID);
                if (person != null)
                    Kernel.Instance.AddLog(new ACLog(type, person.Id, person.Name, ob, ob.Name, description, ev.EventDateTime));
                else
                    Kernel.Instance.AddLog(new DeviceLog(type, ob, ob.Name, description, ev.EventDateTime, door != null));
            }
            calteto.LastLogID = e.LastEventID;
            SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Save();
        }

        private static string ExtDoorId(CaltetoDoor door)
        {
            if (door is CaltetoLocker locker)
                return locker.Locker == null ? null : locker.Locker.ExtDoorID;
            return door.Door == null ? null : door.Door.DBDoor.ExtDoorID;
        }

        /// <summary>
        /// Sorts an audit operation into the log types a door declares: openings with a credential
        /// are granted accesses, refusals are denied ones, and any other event is a door record read.
        /// </summary>
        private static LogType GetLogType(CaltetoLogOperation operation)
        {
            switch (operation)
            {
                case CaltetoLogOperation.DoorOpenedInsideHandle:
                case CaltetoLogOperation.DoorOpenedSwitch:
                case CaltetoLogOperation.DoorOpenedMechanicalKey:
                    return LogType.offlineOpen;
                case CaltetoLogOperation.DoorOpenedKey:
                case CaltetoLogOperation.DoorOpenedKeyAndKeyboard:
                case CaltetoLogOperation.DoorOpenedMultipleGuestKey:
                case CaltetoLogOperation.DoorOpenedUniqueOpening:
                case CaltetoLogOperation.DoorOpenedAfterSDCP:
                case CaltetoLogOperation.DoorOpenedPPD:
                case CaltetoLogOperation.DoorOpenedKeyboard:
                case CaltetoLogOperation.DoorOpenedSpareCard:
                case CaltetoLogOperation.DoorMostProbablyOpenedKeyAndPIN:
                    return LogType.offlineGranting;
                case CaltetoLogOperation.DoorOpenedOnlineCommand:
                    return LogType.offlineOrder;
                case CaltetoLogOperation.FirstDoubleCardRead:
                    return LogType.offlineValidateOpening;
                case CaltetoLogOperation.ONAKeyNotAllowedInThisDoor:
                    return LogType.offlineNoAccessGranting;
                case CaltetoLogOperation.ONAKeyNoActivated:
                case CaltetoLogOperation.ONAKeyExpired:
                case CaltetoLogOperation.ONAKeyOutOfDate:
                case CaltetoLogOperation.ONAOutOfTime:
                case CaltetoLogOperation.ONAKeyDNotOverridePrivacy:
                case CaltetoLogOperation.ONAOldHotelGuestKey:
                case CaltetoLogOperation.ONAHotelGuestKeyCancelled:
                case CaltetoLogOperation.ONAAntipassback:
                case CaltetoLogOperation.ONASecondDoubleCardNotPresented:
                case CaltetoLogOperation.ONANoAssociatedAuthorization:
                case CaltetoLogOperation.ONAInvalidPIN:
                case CaltetoLogOperation.ONADoorInEmergencyState:
                case CaltetoLogOperation.ONAKeyCancelled:
                case CaltetoLogOperation.ONAUniqueOpeningKeyAlreadyUsed:
                case CaltetoLogOperation.ONAKeyWithOldRenovationNumber:
                case CaltetoLogOperation.ONARunOutOfBattery:
                case CaltetoLogOperation.ONAUnableToAuditOnTheKey:
                case CaltetoLogOperation.ONALockerOccupancyTimeout:
                case CaltetoLogOperation.ONADeniedByHost:
                case CaltetoLogOperation.ONAKeyWithDataManipulated:
                case CaltetoLogOperation.CNADoorInEmergencyState:
                    return LogType.offlineNoGranting;
                case CaltetoLogOperation.DoorClosedKey:
                case CaltetoLogOperation.DoorClosedKeyAndKeyboard:
                case CaltetoLogOperation.DoorClosedKeyboard:
                case CaltetoLogOperation.DoorClosedSwitch:
                    return LogType.doorClosed;
                case CaltetoLogOperation.StartOfPrivacy:
                    return LogType.doorBolted;
                case CaltetoLogOperation.EndOfPrivacy:
                    return LogType.doorReleased;
                case CaltetoLogOperation.LowBatteryLevel:
                    return LogType.battery;
                case CaltetoLogOperation.StartOfForcedOpening:
                    return LogType.emergencyOpen;
                case CaltetoLogOperation.StartOfForcedClosing:
                    return LogType.emergencyClose;
                case CaltetoLogOperation.DuressAlarm:
                    return LogType.startOfEmergency;
                case CaltetoLogOperation.EndOfForcedOpening:
                case CaltetoLogOperation.EndOfForcedClosing:
                    return LogType.endOfEmergency;
                case CaltetoLogOperation.StartOfOfficeMode:
                case CaltetoLogOperation.StartOfOfficeModeOnline:
                    return LogType.startOfOfficeMode;
                case CaltetoLogOperation.EndOfOfficeMode:
                case CaltetoLogOperation.EndOfOfficeModeOnline:
                case CaltetoLogOperation.EndOfOfficeModeKeypad:
                    return LogType.endOfOfficeMode;
                case CaltetoLogOperation.AutomaticChange:
                    return LogType.officeMode;
                case CaltetoLogOperation.AlaramIntrusion:
                    return LogType.doorForced;
                default:
                    return LogType.refreshedOnline;
            }
        }
    }
}
