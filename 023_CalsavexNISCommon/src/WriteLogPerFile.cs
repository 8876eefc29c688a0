/*
 * Writes the logs for one date into an append-mode XML file from its own thread. AddLog queues a
 * log and records the activity time. The thread blocks on the queue and serializes each log with a
 * separator line, flushing after each one. Stop cancels the wait; the thread writes what is still
 * queued, closes the file and ends. CanRemove reports an empty queue after more than five idle
 * minutes.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Calsavex.NIS.Common.Entities;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    internal class WriteLogPerFile
    {
        public DateTime keyDate { get; private set; }
        BlockingCollection<Log> bc = new BlockingCollection<Log>();
        /// <summary>
        /// Shared by all instances. Only Log and the five listed subclasses serialize, so a new Log
        /// subclass has to be listed here.
        /// </summary>
        static XmlSerializer serializer = new XmlSerializer(typeof(Log), new Type[] { typeof(AppLog), typeof(DeviceLog), typeof(ACLog), typeof(VirtualZoneLog), typeof(VirtualVariableLog) });
        CancellationTokenSource token = new CancellationTokenSource();
        DateTime lastActivity = DateTime.Now;

        public WriteLogPerFile(DateTime time)
        {
            keyDate = time;
            new Thread(() => GetLogAndSafeToFile()).Start();
        }

        public void AddLog(Log log)
        {
            lastActivity = DateTime.Now;
            bc.Add(log);
        }

        internal void Stop()
        {
            token.Cancel();
        }

        private void GetLogAndSafeToFile()
        {
            bool running = true;
            // FileShare.ReadWrite lets others open the file while this thread keeps it open until
            // it ends.
            using (FileStream fs = System.IO.File.Open(LogsTools.LogPath + keyDate.ToString("yyyy_MM_dd") + ".xml", FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                using (StreamWriter file = new StreamWriter(fs))
                {
                    while (running)
                    {
                        Log log;
                        if (GetLog(out log))
                        {
                            SaveToFile(log, file);
                        }
                        else
                            running = false;
                    }
                }
            }
        }

        private void SaveToFile(Log log, StreamWriter fs1)
        {
            // Overwrites RegisteredDate with the time of writing.
            log.RegisteredDate = DateTime.Now;
            serializer.Serialize(fs1, log);
            fs1.WriteLine("<separator/>");
            // Flushing both the writer and the stream after each record puts it in the file right
            // away.
            fs1.Flush();
            fs1.BaseStream.Flush();
        }

        private bool GetLog(out Log log)
        {
            log = null;
            try
            {
                log = bc.Take(token.Token);
                return true;
            }
            catch (OperationCanceledException)
            {
                // After cancellation, queued logs are still taken one by one, so logs queued
                // before Stop are written.
                if (bc.TryTake(out log))
                    return true;
            }

            return false;
        }

        private bool conditionElapsedMoreThanFiveMinutes()
        {
            if (DateTime.Now.AddMinutes(-5) > lastActivity)
                return true;
            return false;
        }

        internal bool CanRemove()
        {
            if (bc.Count == 0 && conditionElapsedMoreThanFiveMinutes())
                return true;

            return false;
        }
    }
}
