/*
 * Writes logs to the database in batches from a worker thread. AddLog puts each log into a
 * blocking queue, and the thread started by the constructor moves logs into a local batch. The
 * batch is saved with one LogContex when it reaches maxAmountOfLogsToSave, when more than
 * timeOutToWaitForSave ms have passed since the last save, or when no log arrives within
 * timeOutToGetLog ms. Stop cancels the token; the thread then drains the queue, saves the rest and
 * ends.
 */
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Utilities;

namespace Calsavex.NIS.Common
{
    internal class WriteByEF : ILogWriter
    {
        /// <summary>
        /// Keeps the batch save and AddAditionalInfo from running their LogContex writes at the
        /// same time.
        /// </summary>
        object sync = new object();
        /// <summary>
        /// Measures time since the last save and is restarted only inside saveToDB.
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();
        BlockingCollection<Log> bLogsCollection = new BlockingCollection<Log>();
        CancellationTokenSource token = new CancellationTokenSource();

        /// <summary>
        /// The fields are set before StartListenForNewLogs because the thread reads them at once.
        /// It is a foreground thread, so it keeps the process alive until its loop ends.
        /// </summary>
        public WriteByEF(int maxAmountOfLogsToSave, int timeOutToGetLog, int timeOutToWaitForSave)
        {
            this.maxAmountOfLogsToSave = maxAmountOfLogsToSave;
            this.timeOutToGetLog = timeOutToGetLog;
            this.timeOutToWaitForSave = timeOutToWaitForSave;
            StartListenForNewLogs();
        }

        private int maxAmountOfLogsToSave { get; set; }
        private int timeOutToGetLog { get; set; }
        private int timeOutToWaitForSave { get; set; }

        private void StartListenForNewLogs()
        {
            new Thread(() => GetLogAndSafeToDataBase()).Start();
        }

        /// <summary>
        /// Runs until Stop, after the queued logs are saved. An exception that leaves the loop is
        /// written to the file log and also ends the thread.
        /// </summary>
        private void GetLogAndSafeToDataBase()
        {
            stopwatch.Start();
            Queue<Log> cachce = new Queue<Log>();
            try
            {
                bool running = true;
                while (running)
                {
                    Log newLog;
                    if (GetLog(out newLog))
                    {
                        cachce.Enqueue(newLog);
                        // The time check runs only when a log arrives. With maxAmountOfLogsToSave
                        // 100, the 100th batched log saves the batch however little time has
                        // passed.
                        if (cachce.Count >= maxAmountOfLogsToSave || IsTimeOut())
                            saveToDB(cachce);
                    }
                    else
                    {
                        if (cachce.Count > 0)
                            saveToDB(cachce);
                        // A timed-out wait before Stop only flushes and keeps the loop running.
                        running = !token.IsCancellationRequested;
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("GetLogAndSafeToDataBase " + ex.ToString());
            }
        }

        private bool IsTimeOut()
        {
            bool timedOut = stopwatch.ElapsedMilliseconds > timeOutToWaitForSave;
            if (timedOut) 
                Console.WriteLine("ok");
            return timedOut;
        }

        private void saveToDB(Queue<Log> cachce)
        {
            try
            {
                lock (sync)
                {
                    stopwatch.Restart();
                    using (LogContex ctx = new LogContex())
                    {
                        ctx.logList.AddRange(cachce);
                        ctx.SaveChanges();
                    }
                }
                // Cleared only after SaveChanges succeeds; on failure the batch stays queued and
                // is written again on the next save.
                cachce.Clear();
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("saveToDB " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns false when the wait times out, and after Stop cancels the token once the queue
        /// is empty.
        /// </summary>
        private bool GetLog(out Log log)
        {
            try
            {
                if (bLogsCollection.TryTake(out log, timeOutToGetLog, token.Token))
                    return true;
            }
            catch (OperationCanceledException)
            {
                if (bLogsCollection.TryTake(out log))
                    return true;
            }
            log = null;
            return false;
        }


        /// <summary>
        /// Saved at once in the caller's thread, outside the queue. A failure goes to the file log
        /// and is not retried.
        /// </summary>
        public void AddAditionalInfo(AdditionalLogInformation information)
        {
            lock (sync)
            {
                try
                {
                    using (LogContex ctx = new LogContex())
                    {
                        ctx.additionalLogList.Add(information);
                        ctx.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("AddAditionalInfo " + ex.ToString());
                }
            }
        }


        public void AddLog(Log log)
        {
            // Back-pressure: the caller sleeps in 500 ms steps while the queue holds more than
            // maxAmountOfLogsToSave logs. With 100, once 101 are queued, each further call waits
            // until the thread takes some.
            while (bLogsCollection.Count > maxAmountOfLogsToSave)
                Thread.Sleep(500);
            bLogsCollection.Add(log);
        }

        /// <summary>
        /// Only requests the end; it does not wait for the remaining logs to be saved.
        /// </summary>
        public void Stop()
        {
            token.Cancel();
        }
    }
}
