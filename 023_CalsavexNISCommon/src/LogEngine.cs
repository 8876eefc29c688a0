/*
 * Writes logs through a writer from LogWrittingFactory, enriching each with priority, font color,
 * alarm voice and category, and reads them back in pages from per-day XML files. A day's entries
 * live in a file named by its date in yyyy_MM_dd form under LogsTools.LogPath, with a matching
 * "_add.xml" file of additional information, and each serialized entry ends at a "<separator/>"
 * marker. Paging runs backwards: findEventFirstTime reads the newest fragment of the newest day in
 * range, and each result carries index information that the caller hands back to
 * findEventInFragment for the next older fragment. Reads hold both mutexes while touching the
 * files.
 */
using System;
using System.Collections.Generic;
// File needed for xml serialization:
using System.Xml.Serialization;
using Utilities;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Text;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.AccessEvents;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    public class LogEngine
    {
        /// <summary>
        /// Set once by the Instance getter, which checks it again inside the lock on rob so that
        /// concurrent first calls run Load only once.
        /// </summary>
        private static LogEngine singleton = null;
        private static object rob = new object();
        public static LogEngine Instance
        {
            get
            {
                if(singleton == null)
                {
                    lock(rob)
                    {
                        if(singleton == null)
                        {
                            singleton = LogEngine.Load();
                        }
                    }
                }
                return singleton;
            }
        }

        /// <summary>
        /// Obtained in Load from LogWrittingFactory; AddLog, Stop and
        /// SaveAdditionalEventInformation all delegate to it.
        /// </summary>
        private ILogWriter logWriter;
        /// <summary>
        /// Taken together with additionalLogMutex around each read of the day files, always log
        /// first and additional second, and released in the same order.
        /// </summary>
        private Mutex logMutex = null;
        private Mutex additionalLogMutex = null;


        /// <summary>
        /// Builds the engine with two new mutexes that no thread owns yet and fetches its writer;
        /// only the Instance getter calls it.
        /// </summary>
        private static LogEngine Load()
        {
            LogEngine instance = null;
            if(instance == null)
            {
                instance = new LogEngine();
            }
            if(instance.logMutex == null)
            {
                instance.logMutex = new Mutex();
            }
            if (instance.additionalLogMutex == null)
            {
                instance.additionalLogMutex = new Mutex();
            }
            instance.setLogWriter();
            return instance;
        }

        private void setLogWriter()
        {
            logWriter = LogWrittingFactory.Instance.getLogWritter();
        }
        /// <summary>
        /// Runs under a lock on the engine. Priority, color, voice and category are set after the
        /// writer call and on the caller's object itself; for an AccessEvent that object is the
        /// event, while the writer received its ToLog result.
        /// </summary>
        public void AddLog(Log log)
        {
            lock(this)
            {
                if (log is AccessEvent)
                {
                    logWriter.AddLog((log as AccessEvent).ToLog());
                }
                else
                {
                    logWriter.AddLog(log);
                }

                AddPriorityAndColor(log);

                AddLogCategory(log);
            }
        }

        /// <summary>
        /// Uses only the first category that LogCategories returns for the log type, storing its id
        /// and translated name; if the type has no category, CategoryId and Category keep their
        /// previous values.
        /// </summary>
        public void AddLogCategory(Log log)
        {
            foreach (var cat in LogCategories.Instance.GetCategoriesByLogType(log.LType))
            {
                log.CategoryId = cat.Id;

                log.Category = Translation.dictionary.Instance[cat.Name];

                break;
            }
        }

        /// <summary>
        /// Only forwards to the writer's Stop.
        /// </summary>
        internal void Stop()
        {
            logWriter.Stop();
        }

        /// <summary>
        /// Only device logs are looked up: the first entry in AppObjectsPriorities whose ElementID
        /// equals DevId is searched for an element priority with the same LType, and later entries
        /// with that id are tried only while no type has matched. An Alarm takes the voice of each
        /// matching-id entry visited, so with entries A and B both for device 7 where only B lists
        /// the log's type, voice, priority and color all come from B.
        /// </summary>
        private void AddPriorityAndColor(Log log)
        {
            if (log is DeviceLog)
            {
                foreach (var el in AppObjectsPriorities.Instance.LAppObjectsPriorities)
                {
                    if ((log as DeviceLog).DevId == el.ElementID)
                    {
                        if (log is Alarm)
                            (log as Alarm).AlarmVoice = el.Voice;

                        bool found = false;
                        foreach (var priority in el.ElementPriorities)
                        {
                            if (priority.Ltype == log.LType)
                            {
                                log.Priority = priority.Priority;
                                log.FontColorString = priority.FontColorString;
                                found = true;
                                break;
                            }
                        }
                        if (found)
                            break;
                    }
                }
            }
            // Fallback for non-device logs and for device logs without a matching entry, so
            // Priority is never left null or empty after this method.
            if (String.IsNullOrEmpty(log.Priority))
            {
                log.Priority = "5";
            }
        }

        /// <summary>
        /// Returns bytes up to and including the pair 13, 10, or up to end of stream, decoding them
        /// as UTF-8 only once the whole line is collected so multi-byte characters stay intact. pos
        /// counts how much of the pair has matched; e.g. bytes 65 13 65 13 10 reset after the first
        /// 13 and stop after the fifth byte. At end of stream it returns an empty string.
        /// </summary>
        private string readLine(FileStream fs)
        {
            List<byte> bList = new List<byte>();
            int[] compareAgenst = { 13, 10 };
            int c = 0;
            int pos = 0;

            while ((c = fs.ReadByte()) > -1)
            {
                bList.Add((byte)c);
                if (compareAgenst[pos] == c)
                {
                    pos++;
                }
                else
                {
                    pos = 0;
                }
                if (pos == 2)
                {
                    pos = 0;
                    return Encoding.UTF8.GetString(bList.ToArray());
                }
            }
            return Encoding.UTF8.GetString(bList.ToArray());
        }

        /// <summary>
        /// Gives the file offset of the first XML declaration within the window ending at
        /// startPoint: the last 524288 bytes when startPoint exceeds that, otherwise everything
        /// from offset 0. E.g. startPoint 600000 scans offsets 75712 to 600000, while startPoint
        /// 1000 scans 0 to 1000. A result of 0 means either a declaration at the very start or none
        /// found.
        /// </summary>
        private long determineJump(FileStream fs, long startPoint)
        {
            long toJump = 0;
            long result = 0;
            if (startPoint - 524288 > 0)
            {
                toJump = startPoint - 524288;
                result = findFirstApperenceOfXmlTag(fs, 524288, startPoint - 524288);
            }
            else
            {
                toJump = startPoint;
                result = findFirstApperenceOfXmlTag(fs, toJump, 0);
            }
            return result;
        }
        /// <summary>
        /// Reads arrayLenght bytes from startIndex into one buffer and compares the declaration's
        /// UTF-8 bytes at each position, returning startIndex plus the first matching position.
        /// </summary>
        private long findFirstApperenceOfXmlTag(FileStream fs, long arrayLenght, long startIndex)
        {
            String toFind = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            byte[] compareArray = Encoding.UTF8.GetBytes(toFind);
            fs.Position = startIndex;
            byte[] array = new byte[arrayLenght];
            fs.Read(array, 0, (int)arrayLenght);
            for (int i = 0; i < (array.Length - compareArray.Length); i++)
            {
                bool same = true;
                for (int j = 0; j < compareArray.Length; j++)
                {
                    if (compareArray[j] != array[i + j])
                    {
                        same = false;
                        break;
                    }
                }
                if (same)
                {
                    return startIndex + i;
                }
            }
            LogsTools.AddLogToFile("Error log, not found beginnig of log");
            return 0;
        }
        private Boolean checkIFBeginning(String text)
        {
            String toFind = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            if (text.IndexOf(toFind) > -1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Steps forward one line at a time from position while the stream is before limit and
        /// returns where the first line containing the XML declaration starts, turning the byte
        /// match from determineJump into an entry start; 0 when none is found.
        /// </summary>
        private long findIndexOfBeginningXmlLog(FileStream fs, long position, long limit)
        {

            fs.Position = position;
            while (fs.Position < limit)
            {
                long beginIndex = fs.Position;
                String firstLine = readLine(fs);
                if (checkIFBeginning(firstLine))
                {
                    return beginIndex;
                }
            }
            LogsTools.AddLogToFile("Error log, not found index");
            return 0;
        }
        /// <summary>
        /// Walks back one day at a time from lp.To to lp.From until a day file exists, reads that
        /// file's newest fragment, from the first entry found in its last 524288 bytes to its end,
        /// and returns those logs. The returned AdditionalLogsPacketShort points at the next older
        /// fragment: the window before this one in the same file, or the last window of the next
        /// older existing file in range. A plain LogsPacketShort means nothing older is left.
        /// </summary>
        public LogsPacketShort findEventFirstTime(LogsPacket lp)
        {
            List<Log> array = null;
            long jumpTo = 0;
            long locateXmlTagStart = 0;
            long stopIndex = 0;
            LogsPacketShort lps = null;
            Boolean found = false;
            try
            {
                DateTime day = lp.To.Date;

                // found ends the walk at the first existing day file, so this loop reads at most
                // one file; missing days are only noted in the log file.
                while (day.Date >= lp.From.Date && !found)
                {

                    String filename = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + ".xml";
                    String additionalInfofilename = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + "_add.xml";

                    if (System.IO.File.Exists(filename))
                    {
                        found = true;

                        logMutex.WaitOne();
                        additionalLogMutex.WaitOne();
                        using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // The first fragment spans from the first entry start in the file's
                            // last window up to the file's end; stopIndex and locateXmlTagStart
                            // bound the read below.
                            stopIndex = fs.Length;
                            jumpTo = determineJump(fs, stopIndex);
                            locateXmlTagStart = findIndexOfBeginningXmlLog(fs, jumpTo, stopIndex);
                        }
                        logMutex.ReleaseMutex();
                        additionalLogMutex.ReleaseMutex();

                    }
                    else
                    {
                        LogsTools.AddLogToFile("Log file doesn't exists: " + filename);
                    }
                    if (!found)
                    {
                        day = day.AddDays(-1);
                    }
                    else
                    {

                        logMutex.WaitOne();
                        additionalLogMutex.WaitOne();
                        try
                        {
                            array = AddLogsFromFileNewVersionWithPacket(filename
                                , lp.From, lp.To, lp.Filter, lp.TimeFilter, additionalInfofilename, stopIndex, locateXmlTagStart, lp.Category);
                        }
                        finally
                        {
                            logMutex.ReleaseMutex();
                            additionalLogMutex.ReleaseMutex();
                        }
                    }

                }
                // A positive start means older entries remain earlier in this file, so the next
                // window is computed to end where this fragment begins. Zero is taken to mean the
                // file is exhausted, which includes a file whose first entry sits at offset 0.
                if (locateXmlTagStart > 0)
                {
                    String filename = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + ".xml";
                    logMutex.WaitOne();
                    additionalLogMutex.WaitOne();
                    using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        fs.Position = locateXmlTagStart;
                        stopIndex = locateXmlTagStart;
                        jumpTo = determineJump(fs, stopIndex);
                        locateXmlTagStart = findIndexOfBeginningXmlLog(fs, jumpTo, stopIndex);
                    }
                    logMutex.ReleaseMutex();
                    additionalLogMutex.ReleaseMutex();
                    IndexLogFileInformation fileInformation = new IndexLogFileInformation();
                    fileInformation.dayFile = day;
                    fileInformation.startIndex = locateXmlTagStart;
                    fileInformation.stopIndex = stopIndex;
                    lps = new AdditionalLogsPacketShort();
                    lps.logs = array;
                    (lps as AdditionalLogsPacketShort).indexFileInfo = fileInformation;
                }
                else
                {
                    // Searches older days in range for the next existing file and records its last
                    // window as the next fragment; its logs are not read now but on the following
                    // findEventInFragment call.
                    Boolean foundCheck = false;
                    while (day.AddDays(-1).Date >= lp.From.Date && !foundCheck)
                    {
                        day = day.AddDays(-1);
                        String filename = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + ".xml";
                        filename = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + ".xml";
                        String additionalInfofilename = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + "_add.xml";
                        if (System.IO.File.Exists(filename))
                        {

                            logMutex.WaitOne();
                            additionalLogMutex.WaitOne();
                            using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                stopIndex = fs.Length;
                                jumpTo = determineJump(fs, stopIndex);
                                locateXmlTagStart = findIndexOfBeginningXmlLog(fs, jumpTo, stopIndex);
                            }
                            logMutex.ReleaseMutex();
                            additionalLogMutex.ReleaseMutex();
                            foundCheck = true;
                            IndexLogFileInformation fileInformation = new IndexLogFileInformation();
                            fileInformation.dayFile = day;
                            fileInformation.startIndex = locateXmlTagStart;
                            fileInformation.stopIndex = stopIndex;
                            lps = new AdditionalLogsPacketShort();
                            lps.logs = array;
                            (lps as AdditionalLogsPacketShort).indexFileInfo = fileInformation;
                        }
                        else
                        {
                            LogsTools.AddLogToFile("AdditionalLog file doesn't exists: " + filename);
                        }
                    }
                    // No further file: a plain LogsPacketShort without index information tells the
                    // caller paging is done; its logs are null when no day file existed in the
                    // range at all.
                    if (!foundCheck)
                    {
                        lps = new LogsPacketShort();
                        lps.logs = array;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception yields a plain packet holding the logs read so far, or an empty
                // list, and the error goes to the error file.
                lps = new LogsPacketShort();
                lps.logs = new System.Collections.Generic.List<Log>();
                if (array != null)
                {
                    lps.logs = array;
                }
                LogsTools.AddErrorToFileWithInnerExceptions("findEventFirstTime Error ", ex);
            }
            return lps;
        }

        /// <summary>
        /// Reads the fragment described by alp.indexFileInfo, between startIndex and stopIndex of
        /// that day's file, then works out the next fragment by the same rules as
        /// findEventFirstTime: the preceding window of the same file when startIndex is positive,
        /// otherwise the last window of the next older existing file not before alp.From.
        /// </summary>
        public LogsPacketShort findEventInFragment(AdditionalLogsPacket alp)
        {
            LogsPacketShort logsPacketShort = null;
            List<Log> array = null;
            try
            {
                long jumpTo = 0;
                long locateXmlTagStart = alp.indexFileInfo.startIndex;
                long stopIndex = 0;
                logMutex.WaitOne();
                additionalLogMutex.WaitOne();

                String filename = LogsTools.LogPath + alp.indexFileInfo.dayFile.ToString("yyyy_MM_dd") + ".xml";
                String additionalInfofilename = LogsTools.LogPath + alp.indexFileInfo.dayFile.ToString("yyyy_MM_dd") + "_add.xml";
                try
                {
                    array = AddLogsFromFileNewVersionWithPacket(filename, alp.From, alp.To, alp.Filter, alp.TimeFilter, additionalInfofilename, alp.indexFileInfo.stopIndex, alp.indexFileInfo.startIndex, alp.Category);
                }
                finally
                {
                    logMutex.ReleaseMutex();
                    additionalLogMutex.ReleaseMutex();
                }
                if (alp.indexFileInfo.startIndex > 0)
                {
                    String tempFilename = LogsTools.LogPath + alp.indexFileInfo.dayFile.Date.ToString("yyyy_MM_dd") + ".xml";
                    logMutex.WaitOne();
                    additionalLogMutex.WaitOne();
                    using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        fs.Position = locateXmlTagStart;
                        stopIndex = locateXmlTagStart;
                        jumpTo = determineJump(fs, stopIndex);
                        locateXmlTagStart = findIndexOfBeginningXmlLog(fs, jumpTo, stopIndex);
                    }
                    logMutex.ReleaseMutex();
                    additionalLogMutex.ReleaseMutex();
                    IndexLogFileInformation fileInformation = new IndexLogFileInformation();
                    fileInformation.dayFile = alp.indexFileInfo.dayFile.Date;
                    fileInformation.startIndex = locateXmlTagStart;
                    fileInformation.stopIndex = stopIndex;
                    logsPacketShort = new AdditionalLogsPacketShort();
                    logsPacketShort.logs = array;
                    (logsPacketShort as AdditionalLogsPacketShort).indexFileInfo = fileInformation;
                }
                else
                {
                    DateTime day = alp.indexFileInfo.dayFile;
                    Boolean found = false;
                    while (day.AddDays(-1).Date >= alp.From.Date && !found)
                    {
                        day = day.AddDays(-1);
                        filename = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + ".xml";
                        filename = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + ".xml";
                        String additionalInfofile = LogsTools.LogPath + day.ToString("yyyy_MM_dd") + "_add.xml";
                        if (System.IO.File.Exists(filename))
                        {
                            logMutex.WaitOne();
                            additionalLogMutex.WaitOne();
                            using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                stopIndex = fs.Length;
                                jumpTo = determineJump(fs, stopIndex);
                                locateXmlTagStart = findIndexOfBeginningXmlLog(fs, jumpTo, stopIndex);
                            }
                            logMutex.ReleaseMutex();
                            additionalLogMutex.ReleaseMutex();
                            found = true;
                            Calsavex.NIS.Common.Comunication.IndexLogFileInformation fileInformation = new Calsavex.NIS.Common.Comunication.IndexLogFileInformation();
                            fileInformation.dayFile = day;
                            fileInformation.startIndex = locateXmlTagStart;
                            fileInformation.stopIndex = stopIndex;
                            logsPacketShort = new Calsavex.NIS.Common.Comunication.AdditionalLogsPacketShort();
                            logsPacketShort.logs = array;
                            (logsPacketShort as Calsavex.NIS.Common.Comunication.AdditionalLogsPacketShort).indexFileInfo = fileInformation;
                        }
                        else
                        {
                            LogsTools.AddLogToFile("findEventInFragment AdditionalLog file doesn't exists: " + filename);
                        }

                        // Stops the backward day search at a fixed earliest date even when
                        // alp.From is older, bounding how many days are probed.
                        if (day.Date <= new DateTime(2010, 01, 01))
                            break;
                    }
                    if (!found)
                    {
                        logsPacketShort = new Calsavex.NIS.Common.Comunication.LogsPacketShort();
                        logsPacketShort.logs = array;
                    }
                }
            }
            catch (Exception ex)
            {
                logsPacketShort = new Calsavex.NIS.Common.Comunication.LogsPacketShort();
                logsPacketShort.logs = new System.Collections.Generic.List<Log>();
                if (array != null)
                {
                    logsPacketShort.logs = array;
                }
                LogsTools.AddErrorToFileWithInnerExceptions("findEventInFragment Error ", ex);
            }
            return logsPacketShort;
        }
        /// <summary>
        /// Reads entries between startIndex and stopIndex: lines are gathered until one contains
        /// "&lt;separator/&gt;", whose preceding text completes one serialized Log; text after the
        /// marker on that line is dropped and the buffer starts afresh. A parsed log is kept when
        /// it falls strictly between from and to, passes the optional filter, time filter and
        /// category, and its device is still known. Kept logs are enriched as in AddLog, linked to
        /// their additional information by Id, and returned newest first by reversing file order.
        /// </summary>
        private List<Log> AddLogsFromFileNewVersionWithPacket(String filename
            , DateTime from, DateTime to, Filter filter
            , SetTimeFilter timeFilter
            , String additionalInfoFilename
            , long stopIndex
            , long startIndex
            , LogCategory category
            )
        {
            // Loaded in full on each call and searched linearly for every kept log.
            List<AdditionalLogInformation> addLogList = this.GetAdditionLogInformation(additionalInfoFilename);

            List<Log> ret = new List<Log>();
            StringBuilder sb = new StringBuilder();

            using (FileStream fs = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Position = startIndex;
                while (fs.Position < stopIndex)
                {
                    String vrstica = readLine(fs);
                    if (vrstica.IndexOf("<separator/>") > -1)
                    {
                        sb.AppendLine(vrstica.Substring(0, vrstica.IndexOf("<separator/>")));
                        System.IO.StringReader sr = new System.IO.StringReader(sb.ToString());

                        Log log = this.ToLog(sr);

                        bool add = true;

                        // Logs whose device, by nonzero DevId or by UserLog.Device, is no longer
                        // in AppObjects are dropped. StreamIds is copied from the current device
                        // because XmlSerializer skips the XmlIgnore-marked property.
                        if (log is DeviceLog && (log as DeviceLog).DevId != 0)
                        {
                            var devId = (log as DeviceLog).DevId;
                            var appObject = AppObjects.Instance.GetAppObjectById((log as DeviceLog).DevId);

                            if (appObject == null)
                            {
                                add = false;
                            }
                            else
                            {
                                (log as DeviceLog).StreamIds = appObject.StreamIds;
                            }
                        }
                        else if (log is UserLog && (log as UserLog).Device != null && AppObjects.Instance.GetAppObjectById((log as UserLog).Device.Id) == null)
                        {
                            add = false;
                        }

                        // A to value earlier than the fixed cutoff, such as DateTime.MinValue, is
                        // treated as no upper bound and replaced by the current time.
                        if (to < new DateTime(1900, 1, 1))
                            to = DateTime.Now;

                        // Both date bounds are exclusive; an entry that failed to deserialize is
                        // null here and is skipped.
                        if (log != null && log.ExecutionDate > from && log.ExecutionDate < to && (filter == null || filter.InFilter(log)) && (timeFilter==null || DorsaTor.Essential.CountDateTime.Instance.FilterDate(timeFilter, log.ExecutionDate)) 
                            && (category==null || category.IfEventExists(log.LType))                       
                            && add)
                        {
                            AddPriorityAndColor(log);

                            AddLogCategory(log);
                            ret.Add(log);

                            // Find yields null when no additional entry shares the log's Id.
                            log.AdditionalInfo = addLogList.Find(addLog => addLog != null && addLog.LogId == log.Id);
                        }

                        sb = new StringBuilder();
                    }
                    else
                    {
                        sb.Append(vrstica);
                    }
                }
            }
            ret.Reverse();
            return ret;
        }

        /// <summary>
        /// Parses the "_add.xml" file with the same separator scheme but reads it with ReadLine,
        /// which strips line ends; reading stops at the first empty line or end of file. A missing
        /// file or blank name gives an empty list, and an entry that fails to deserialize is stored
        /// as null, which the lookup by LogId tolerates.
        /// </summary>
        private List<AdditionalLogInformation> GetAdditionLogInformation(String filename)
        {
            List<AdditionalLogInformation> ret = new List<AdditionalLogInformation>();

            if (!String.IsNullOrWhiteSpace(filename))
            {
                if (System.IO.File.Exists(filename))
                {
                    System.IO.TextReader reader = new System.IO.StreamReader(filename);
                    StringBuilder sb = new StringBuilder();
                    String vrstica = reader.ReadLine();

                    while (!String.IsNullOrEmpty(vrstica))
                    {
                        if (vrstica.IndexOf("<separator/>") > -1)
                        {
                            sb.AppendLine(vrstica.Substring(0, vrstica.IndexOf("<separator/>")));
                            System.IO.StringReader sr = new System.IO.StringReader(sb.ToString());
                            ret.Add(this.ToAdditionalLogInformation(sr));
                            sb = new StringBuilder();
                        }
                        else
                        {
                            sb.Append(vrstica);
                        }
                        vrstica = reader.ReadLine();
                    }
                    reader.Close();
                }
            }

            return ret;

        }

        /// <summary>
        /// Built once per engine and reused for every entry parsed.
        /// </summary>
        private XmlSerializer additionaLogDeserializer = new XmlSerializer(typeof(AdditionalLogInformation));
        private XmlSerializer eventDeserializer = new XmlSerializer(typeof(Log));

        private AdditionalLogInformation ToAdditionalLogInformation(System.IO.StringReader sr)
        {
            AdditionalLogInformation aLogInfo = null;
            try
            {
                object obj = additionaLogDeserializer.Deserialize(sr);
                aLogInfo = obj as AdditionalLogInformation;
                
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("ToAdditionalLogInformation: " + sr.ToString(), ex);
            }
            return aLogInfo;
        }
        /// <summary>
        /// Errors are written to the error file and give null, so a single malformed entry is
        /// skipped rather than ending the whole read.
        /// </summary>
        private Log ToLog(System.IO.StringReader sr)
        {            
            Log ret = null;
            try
            {
                object obj = eventDeserializer.Deserialize(sr);
                ret = obj as Log;

            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("ToLog: " + sr.ToString(), ex);
            }
            return ret;
        }
            
        /// <summary>
        /// Delegates to the writer directly, without the lock that AddLog takes.
        /// </summary>
        public void SaveAdditionalEventInformation(AdditionalLogInformation aLog)
        {
            this.logWriter.AddAditionalInfo(aLog);
        }
    }
}
