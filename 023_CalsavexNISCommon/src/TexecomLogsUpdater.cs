/*
 * Polls a Texecom panel's current event-log pointer and requests each log entry written since the
 * previous poll. Initialize seeds the pointer fields. Each UpdateWork then reads the pointer again
 * and asks for the addresses between the old and new values, wrapping at maxLogsNumber. Replies
 * arrive in ReadLogDataCallback, which drops entries below startLogPointer. It then logs each
 * remaining entry and maps it to NIS states through TexecomStatesHelper's event checks.
 */
using System.Linq;
using Logs.Enum;
using Translation;
using IntegrationsCommunication.Texecom;

namespace Calsavex.NIS.Common
{
    public class TexecomLogsUpdater : TexecomUpdaterTemplate
    {
        /// <summary>
        /// Size of the panel's log ring; after a wrap, addresses run from 0 to maxLogsNumber - 1.
        /// </summary>
        private readonly int maxLogsNumber;
        private int currentLogPointer;
        /// <summary>
        /// Lowest address accepted in callbacks, so entries older than the first pointer read are
        /// ignored; it is reset to 0 after a wrap.
        /// </summary>
        private int startLogPointer;

        public TexecomLogsUpdater(Texecom texecom, TexecomCommands texecomCommands, double seconds, int logsNumber) : base(texecom, texecomCommands, seconds)
        {
            maxLogsNumber = logsNumber;
        }
        protected override void Initialize()
        {
            SetStartLogPointer();
        }
        protected override void UpdateWork()
        {
            // Saved before the read because ReadAndSetCurrentLogPointer overwrites
            // currentLogPointer.
            int lastLogPointer = currentLogPointer;
            if (ReadAndSetCurrentLogPointer())
            {
                SendCommandsForAwaitingLogs(lastLogPointer);
            }
        }
        private void SetStartLogPointer()
        {
            // Repeats the read with no delay until the panel returns a nonzero pointer.
            do { } while (!ReadAndSetCurrentLogPointer());
            startLogPointer = currentLogPointer;
        }
        private bool ReadAndSetCurrentLogPointer()
        {
            int answer = texecomCommands.ReadCurrentLogPointer();
            // A zero reply counts as a failed read and leaves currentLogPointer at its previous
            // value, so UpdateWork then requests nothing.
            bool isReloaded = (answer != 0);
            currentLogPointer = isReloaded ? answer : currentLogPointer;
            return isReloaded;
        }
        private void SendCommandsForAwaitingLogs(int lastLogPointer)
        {
            // Example with maxLogsNumber 500: last 10 and current 13 read addresses 10, 11 and 12,
            // while last 495 and current 3 give a negative count and take the wrap branch.
            int numberOfLogsToRead = currentLogPointer - lastLogPointer;
            if (numberOfLogsToRead > 0)
            {
                SendCommands(lastLogPointer, numberOfLogsToRead);
            }
            else if (numberOfLogsToRead < 0)
            {
                // Cleared so entries at the low, wrapped addresses pass the filter in
                // ReadLogDataCallback.
                startLogPointer = 0;
                // For last 495 and max 500 this requests 495 to 499, then the next call requests 0
                // to 2.
                SendCommands(lastLogPointer, maxLogsNumber - lastLogPointer);
                SendCommands(0, currentLogPointer);
            }
        }
        private void SendCommands(int startAddress, int numberOfLogsToRead)
        {
            // The upper bound is exclusive, so a count of zero sends nothing.
            for (int a = startAddress; a < startAddress + numberOfLogsToRead; a++)
            {
                texecomCommands.ReadLogEventsAsData(a, true, ReadLogDataCallback);
            }
        }
        private void ReadLogDataCallback(TexecomRequestReplyResultAndStatus reqResult)
        {
            EventLogData logData = reqResult.GetResult<EventLogData>();
            if (logData != null && logData.LogAddress >= startLogPointer)
            {
                GenerateLog(logData);
                UpdateState(logData);
            }
        }
        private void GenerateLog(EventLogData logData)
        {
            // The timestamp is the local time the reply is handled, not a time taken from the
            // entry.
            Kernel.Instance.AddLog(new DeviceLog(LogType.LogTexecom, texecom, texecom.Name, logData.ToString(), System.DateTime.Now));
        }
        private void UpdateState(EventLogData logData)
        {
            // Checks run in order and only the first match acts; zone and ZoneTAMPER events not
            // caught earlier fall through to IsAnyReportedAlarm.
            if (logData.IsZoneAlarm())
            {
                TexecomStatesHelper.SetState(texecom.Zones.FirstOrDefault(x => x.DetectorNb == logData.ParameterID), State.alarm, true);
            }
            else if (logData.IsZoneBypassed())
            {
                // Bypass changes go straight to the kernel, skipping the follow-up logs that
                // TexecomStatesHelper.SetState adds.
                TexecomZone zone = texecom.Zones.FirstOrDefault(x => x.DetectorNb == logData.ParameterID);
                Kernel.Instance.SetState(zone, State.bypass, true);
            }
            else if (logData.IsZoneUnbypassed())
            {
                TexecomZone zone = texecom.Zones.FirstOrDefault(x => x.DetectorNb == logData.ParameterID);
                Kernel.Instance.SetState(zone, State.bypass, false);
            }
            else if (logData.IsZoneSabotage())
            {
                TexecomStatesHelper.SetState(texecom.Zones.FirstOrDefault(x => x.DetectorNb == logData.ParameterID), State.sabotage, true);
            }
            else if (logData.IsZoneSabotageRestore())
            {
                TexecomStatesHelper.SetState(texecom.Zones.FirstOrDefault(x => x.DetectorNb == logData.ParameterID), State.sabotage, false);
            }
            else if (logData.IsSystemSabotage())
            {
                Kernel.Instance.AddLog(new Alarm(LogType.LogTamper, texecom, texecom.Name, logData.EventType.ToString(), System.DateTime.Now));
            }
            else if (logData.IsAnyReportedAlarm())
            {
                Kernel.Instance.AddLog(new Alarm(LogType.LogReportedAlarm, texecom, texecom.Name, logData.EventType.ToString(), System.DateTime.Now));
            }
        }
    }
}
