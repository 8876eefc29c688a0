/*
 * Builds a log report on demand and can mail it. Execute runs under a static lock, so only one
 * report is built at a time across all instances. It picks the output folder, refuses to run with
 * less than 1 GiB free on that drive, and collects logs through getLogs into logList. It writes
 * PDF and/or CSV files, whose paths collect in paths, mails them when addressees exist, and logs
 * the outcome. getLogs resolves the stored filter, time filter and category ids; askForOtherLogs
 * pages through further result fragments. SMTP credentials are persisted only in encrypted form
 * through the Decrypted* properties.
 */
using Seldelor.Utilities;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DorsaTor.Essential;
using Calsavex.NIS.Common.Comunication;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GenerateRaportReaction : CommandReaction
    {
        public Filter Filter { get; set; }
        public long FilterId { get; set; }
        public int Days { get; set; }
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public SetTimeFilter TimeFilter { get; set; }
        public long TimeFilterId { get; set; }
        public long CategoryId { get; set; }
        public DateTime TimeInterval { get; set; }
        public bool? PdfInclude { get; set; }
        public bool? CsvInclude { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// stop, logList and paths are shared between Execute, getLogs and askForOtherLogs; each
        /// run overwrites them.
        /// </summary>
        private volatile bool stop;
        private volatile List<Log> logList;
        private volatile List<string> paths;

        public bool Email { get; set; }
        public string SMTP { get; set; }
        public int SMTPPort { get; set; }
        public string From { get; set; }

        public bool SSL { get; set; }
        private List<String> addresseList;
        public List<string> AddresseList
        {
            // The list is created on first access, so callers and the XML serializer always get a
            // list to read or add to, never null.
            get
            {
                if (addresseList == null)
                {
                    addresseList = new List<string>();
                }
                return addresseList;
            }
        }
        public string Subject { get; set; }
        public string Text { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }

        public string EncryptedUsername { get; set; }
        public string EncryptedPassword { get; set; }

        [XmlIgnore]
        public string DecryptedUsername
        {
            get
            {
                // A plain Username, if present, takes priority over the encrypted copy. Decryption
                // failure yields an empty string instead of an exception.
                if (!string.IsNullOrEmpty(Username)) return Username;
                if (string.IsNullOrEmpty(EncryptedUsername)) return "";

                try
                {
                    return SimpleEncryptor.DecryptFromString(EncryptedUsername);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.EncryptedUsername = "";
                else
                {
                    try
                    {
                        this.EncryptedUsername = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        this.EncryptedUsername = "";
                    }
                }

                // Setting this property always clears the plain Username, so afterwards only
                // EncryptedUsername carries the value.
                this.Username = "";
            }
        }

        [XmlIgnore]
        public string DecryptedPassword
        {
            get
            {
                // This works the same way as DecryptedUsername: a plain Password wins, otherwise
                // the decrypted EncryptedPassword is used, and any failure yields an empty string.
                if (!string.IsNullOrEmpty(this.Password)) return this.Password;
                if (string.IsNullOrEmpty(EncryptedPassword)) return "";

                try
                {
                    return SimpleEncryptor.DecryptFromString(EncryptedPassword);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.EncryptedPassword = "";
                else
                {
                    try
                    {
                        this.EncryptedPassword = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        this.EncryptedPassword = "";
                    }
                }

                // The plain Password is cleared on every set, leaving only the encrypted form to
                // be stored.
                this.Password = "";
            }
        }


        #region ctor

        public GenerateRaportReaction()
        {

        }

        #endregion

        /// <summary>
        /// This static lock object serializes Execute across every instance, so concurrent
        /// reactions queue instead of writing reports or sharing LogEngine queries at the same
        /// time.
        /// </summary>
        public static object dual = new object();
        public override void Execute(object source)
        {
            lock (dual)
            {
                try
                {
                    string additionalInfo = "";
                    // PdfInclude and CsvInclude must hold values; Value on a null nullable throws,
                    // and the catch below turns that into an "Unknown error" log.
                    if (PdfInclude.Value)
                        additionalInfo += " PDF";
                    if (CsvInclude.Value)
                        additionalInfo += " CSV";

                    string path = SingletonServerSetting.Instance.ReportsPath;
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // If the configured folder still does not exist after trying to create it,
                    // reports go to the application's base directory.
                    if (!Directory.Exists(path))
                    {
                        path = AppDomain.CurrentDomain.BaseDirectory;
                    }

                    foreach (DriveInfo d in DriveInfo.GetDrives())
                    {
                        // The drive is matched only by the first character of its name and of the
                        // path. A path whose first character matches no drive skips the free-space
                        // check.
                        if (d.Name[0] == path[0])
                        {
                            // 1 << 30 bytes is 1 GiB. With less free space, the report is not
                            // generated and only a "not generated" log is written.
                            if (d.AvailableFreeSpace >= 1 << 30)
                            {
                                break;
                            }
                            else
                            {
                                Kernel.KernelFactory.Instance.AddLog(new AppLog(Logs.Enum.LogType.Report_NotGenerated, Translation.dictionary.Instance["Report"] + additionalInfo + ": " + Name + " " + Translation.dictionary.Instance["not generated"] + "!"));
                                return;
                            }
                        }
                    }

                    if (paths == null)
                    {
                        paths = new List<string>();
                    }
                    else
                    {
                        paths.Clear();
                    }

                    DateTime currentTime = DateTime.Now;
                    // getLogs returns an empty string on success, and a translated explanation
                    // when a stored filter or time filter can no longer be found.
                    string log = getLogs(currentTime);

                    if (string.IsNullOrEmpty(log))
                    {
                        // Both files share one timestamp in the "yyyy_MM_dd HH-mm-ss-fff" format,
                        // so the PDF and CSV of one run pair up by name and milliseconds keep
                        // repeated runs apart.
                        string name = path + "\\" + Name + "_" + currentTime.ToString("yyyy_MM_dd HH-mm-ss-fff") + ".pdf";
                        string nameCsv = path + "\\" + Name + "_" + currentTime.ToString("yyyy_MM_dd HH-mm-ss-fff") + ".csv";


                        if (logList != null)
                        {
                            if (PdfInclude.Value)
                            {
                                ReportGenerator.RaportExportPdf(logList, name, currentTime);
                                paths?.Add(name);
                            }

                            if (CsvInclude.Value)
                            {
                                ReportGenerator.RaportExportCsv(logList, nameCsv, currentTime);
                                paths?.Add(nameCsv);
                            }
                        }

                        // Mail goes out only when there is at least one addressee and at least one
                        // file was written. Setting paths to null afterwards makes the next run
                        // start a new list.
                        if (AddresseList.Count > 0 && paths.Count > 0)
                        {
                            Tools.SendMail(SMTP, SMTPPort, From, AddresseList, Subject, Text, DecryptedUsername, DecryptedPassword, SSL, paths);
                            paths = null;
                        }


                        Kernel.KernelFactory.Instance.AddLog(new AppLog(Logs.Enum.LogType.Report_Execute, additionalInfo + ": " + Name));
                    }
                    else
                    {
                        Kernel.KernelFactory.Instance.AddLog(new AppLog(Logs.Enum.LogType.Report_Error, log));
                    }

                    return;
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddLogToFile("Generate report failed: " + ex.Message);
                    Kernel.KernelFactory.Instance.AddLog(new AppLog(Logs.Enum.LogType.Report_Error, Translation.dictionary.Instance["Unknown error"] + " - " + Name));
                }
            }
        }

        public override string Desc
        {
            get
            {
                string additionalInfo = "";
                // Desc reads the same nullable flags as Execute, so it also needs both to have
                // values.
                if (PdfInclude.Value)
                    additionalInfo += " PDF";
                if (CsvInclude.Value)
                    additionalInfo += " CSV";

                return Translation.dictionary.Instance["Report"] + additionalInfo + ": " + Name;
            }
        }

        //Sends a query to the log engine concerning logs within a certain period of time
        private string getLogs(DateTime currentTime)
        {
            // A missing category is not an error here; the query runs with a null Category when
            // the filter and the time filter both exist.
            SetTimeFilter timeFilter = SetTimeFilters.Instance.Items.FirstOrDefault(x => x.Id == TimeFilterId);
            Filter filter = Filters.Instance.Obtain(FilterId);
            LogCategory logCategory = LogCategories.Instance.LCategories.FirstOrDefault(x => x.Id == CategoryId);

            if (filter != null && timeFilter != null)
            {
                // The query window is computed from the run's timestamp and the time filter, so
                // the same reaction covers a moving period.
                DateTime timeFrom = CountDateTime.Instance.Begin(currentTime, timeFilter, false);
                DateTime timeTo = CountDateTime.Instance.End(currentTime, timeFilter, false);

                stop = false;
                logList = new List<Log>();

                LogsPacket logsPacket = new LogsPacket();
                logsPacket.TimeFilter = timeFilter;
                logsPacket.Filter = filter;
                logsPacket.From = timeFrom;
                logsPacket.To = timeTo;
                logsPacket.Category = logCategory;

                // The first query returns the first batch. An AdditionalLogsPacketShort result
                // means more fragments are waiting on the server.
                LogsPacketShort a = LogEngine.Instance.findEventFirstTime(logsPacket);

                if (a != null)
                {
                    foreach (var item in a.logs)
                    {
                        logList.Add(item);
                    }
                }

                if (a is AdditionalLogsPacketShort)
                {
                    askForOtherLogs(a as AdditionalLogsPacketShort, timeFrom, timeTo, filter, timeFilter, logCategory);
                }

                return "";
            }
            else
            {
                string log = string.Empty;
                // With all three ids unresolved, every deletion message is joined. Otherwise the
                // first missing item, filter before time filter, is reported alone.
                if (filter == null && timeFilter == null && logCategory == null)
                    log = Translation.dictionary.Instance["WasDeleteFilter"] + ". " + Translation.dictionary.Instance["WasDeleteTimeFilter"] + ". " + Translation.dictionary.Instance["WasDeleteCategory"];
                else if (filter == null)
                {
                    log = Translation.dictionary.Instance["WasDeleteFilter"];
                }
                else if (timeFilter == null)
                {
                    log = Translation.dictionary.Instance["WasDeleteTimeFilter"];
                }
                else if (logCategory == null)
                {
                    log = Translation.dictionary.Instance["WasDeleteCategory"];
                }

                return log;
            }
        }

        //Receives the result of a previous query, if it contains more results than it could serve in one packet, proceed to query the server for the additional events
        private void askForOtherLogs(AdditionalLogsPacketShort a, DateTime timeFrom, DateTime timeTo, Filter filter, SetTimeFilter timeFilter, LogCategory cat)
        {
            LogsPacketShort logsPacketShort = a;
            // Each request passes back the indexFileInfo from the previous response, so the server
            // continues where it stopped. The loop ends on a plain LogsPacketShort, on a null
            // reply, or when stop is set.
            while (logsPacketShort is AdditionalLogsPacketShort && !stop)
            {
                AdditionalLogsPacket packet = new AdditionalLogsPacket();
                packet.indexFileInfo = (logsPacketShort as AdditionalLogsPacketShort).indexFileInfo;
                packet.TimeFilter = timeFilter;
                packet.Category = cat;
                packet.Filter = filter;
                packet.From = timeFrom;
                packet.To = timeTo;
                logsPacketShort = LogEngine.Instance.findEventInFragment(packet);
                if (logsPacketShort != null)
                {
                    foreach (var item in logsPacketShort.logs)
                    {
                        logList.Add(item);
                    }
                }
                else
                {
                    stop = true;
                }
            }
        }
    }
}
