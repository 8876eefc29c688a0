/*
 * Writes logs to one XML file per day by keeping a WriteLogPerFile for each trimmed execution
 * date. AddLog routes each log to the writer for its day, creating it on first use, then stops and
 * drops idle writers for earlier days. Additional information goes to a separate per-day _add.xml
 * file under a mutex, with one asynchronous retry on failure.
 */
using System.Threading;
using Calsavex.NIS.Common.Entities;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;
using Seldelor.Utilities.Date;
using Utilities;

namespace Calsavex.NIS.Common
{
    internal class WriteByOpenFilePerDay : ILogWriter
    {
        List<WriteLogPerFile> actualLogWriters = new List<WriteLogPerFile>();
        XmlSerializer additionalSerializer = new XmlSerializer(typeof(AdditionalLogInformation));
        System.Threading.Mutex additionalLogMutex = new Mutex(false);

        public void AddLog(Log log)
        {

            getLogWriter(log.ExecutionDate).AddLog(log);
            CloseAndRemoveNotActiveLogWriters();
        }

        private WriteLogPerFile getLogWriter(DateTime executionDate)
        {
            DateTime t = executionDate.TrimToDay();
            WriteLogPerFile testLogWriter = getFromList(t);
            if (testLogWriter == null)
            {
                testLogWriter = new WriteLogPerFile(t);
                actualLogWriters.Add(testLogWriter);
            }
            return testLogWriter;
        }

        private WriteLogPerFile getFromList(DateTime executionDate)
        {
            // Dates match only on exact equality, so every lookup relies on the same TrimToDay
            // key.
            return actualLogWriters.Where(xx => DateTime.Compare(executionDate, xx.keyDate) == 0).FirstOrDefault();
        }

        private void CloseAndRemoveNotActiveLogWriters()
        {
            // A writer is removed only for a date before the current trimmed date, and only when
            // CanRemove sees an empty queue and five idle minutes. Yesterday's writer stays while
            // it still has queued logs.
            DateTime yesterday = DateTime.Now.TrimToDay();
            List<WriteLogPerFile> itemsToRemove = new List<WriteLogPerFile>();
            foreach (var item in actualLogWriters)
            {
                if (item.keyDate < yesterday && item.CanRemove())
                {
                    item.Stop();
                    itemsToRemove.Add(item);
                }
            }
            RemoveLogWriters(itemsToRemove);
        }

        private void RemoveLogWriters(List<WriteLogPerFile> itemsToRemove)
        {
            foreach (var item in itemsToRemove)
            {
                actualLogWriters.Remove(item);
            }
        }


        public void AddAditionalInfo(AdditionalLogInformation information)
        {
            SaveAdditionalEventInformation(information, true);
        }

        private void AddALogAsync(AdditionalLogInformation aLog, bool tryAgainOnError)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                return SaveAdditionalEventInformation(aLog, tryAgainOnError);
            });
        }

        private bool SaveAdditionalEventInformation(AdditionalLogInformation aLog, bool tryAgainOnError)
        {
            try
            {
                additionalLogMutex.WaitOne();

                // Appends the record and a separator line to LogPath plus the record's yyyy_MM_dd
                // date and _add.xml, so the file is a series of XML fragments.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(LogsTools.LogPath + aLog.DateOfRegisterLog.ToString("yyyy_MM_dd") + "_add.xml", true))
                {
                    additionalSerializer.Serialize(file, aLog);
                    file.WriteLine("<separator/>");
                }
            }
            catch (Exception ex)
            {
                // The first failure schedules one retry on a thread-pool task with tryAgainOnError
                // false. A second failure is only written to the file log.
                if (tryAgainOnError)
                    AddALogAsync(aLog, false);
                else
                    LogsTools.AddLogToFile("Common.SaveAdditionalEventInformation: " + ex.Message);
            }
            additionalLogMutex.ReleaseMutex();
            return true;
        }

        /// <summary>
        /// Stops every writer but leaves each one in the list.
        /// </summary>
        public void Stop()
        {
            foreach (var item in actualLogWriters)
            {
                item.Stop();
            }
        }
    }
}
