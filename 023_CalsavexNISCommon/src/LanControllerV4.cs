/*
 * Drives a networked controller through its HTTP or HTTPS API and mirrors its channels onto child
 * application objects. ForceConnect checks the controller by reading "generalConfig". On success
 * it marks the children connected, which also loads the shared children list, and starts a
 * background thread that keeps polling static and dynamic data. Each reply is a flat JSON object
 * whose keys are matched by substring and routed by counters to children by channel number. Orders
 * and the public setters go the other way, building "/api/v1/save/" requests. A report order logs
 * the current measures and then writes recent logs to a CSV file.
 */
using Seldelor.Utilities;
using Logs;
using Logs.Enum;
using Newtonsoft.Json;
using System;
using System.IO;
using Utilities;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using Calsavex.NIS.Common.Essential.MeasureData;
using Calsavex.NIS.Common.Comunication;
using System.Linq;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Globalization;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Converters;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The XmlInclude list lets XmlSerializer write and read objects of these derived channel types
    /// when they appear where a base type is declared.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(LanControllerV4Output))]
    [XmlInclude(typeof(LanControllerV4PWMOutput))]
    [XmlInclude(typeof(LanControllerV4InputDigital))]
    [XmlInclude(typeof(LanControllerV4DsSensor))]
    [XmlInclude(typeof(LanControllerV4SimpleMultiplier))]
    [XmlInclude(typeof(LanControllerV4CalculateOutput))]
    [XmlInclude(typeof(LanControllerV4AnalogInput))]
    [XmlInclude(typeof(LanControllerV4I2CSensor))]
    public class LanControllerV4 : SystemIP, IMeasurment
    {

        public string Login { get; set; }
        /// <summary>
        /// Plain-text password. When it is not empty it takes precedence in DecryptedPassword, and
        /// ForceConnect moves it into PasswordEncrypted and then clears it.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// SimpleEncryptor output holding the stored password. It is serialized, unlike
        /// DecryptedPassword.
        /// </summary>
        public string PasswordEncrypted { get; set; }
        /// <summary>
        /// Filled from the "pwmFrequency" key of each dynamic-data reply.
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// Not serialized, so only Password and PasswordEncrypted reach the XML. Every request
        /// builder reads the credentials through this property.
        /// </summary>
        [XmlIgnore]
        public string DecryptedPassword
        {
            // Order of precedence: a non-empty Password, then the decrypted PasswordEncrypted,
            // then an empty string.
            get
            {
                if (!string.IsNullOrEmpty(Password))
                {
                    return Password;
                }
                else if (string.IsNullOrEmpty(PasswordEncrypted))
                    return "";
                else
                {
                    try
                    {
                        return SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                    }
                    catch
                    {
                        // A value that cannot be decrypted yields an empty password rather than an
                        // exception, so requests then go out with empty credentials.
                        return "";
                    }
                }
            }
            // Stores the value only in encrypted form. For example, setting "abc" makes
            // PasswordEncrypted the encryption of "abc" and Password "".
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    PasswordEncrypted = "";
                }
                else
                {
                    try
                    {
                        PasswordEncrypted = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        // If encryption fails the stored password is emptied rather than keeping a
                        // stale one.
                        PasswordEncrypted = "";
                    }
                }

                // Without this the getter would keep returning the old plain Password and ignore
                // the newly encrypted value.
                Password = "";
            }
        }
        /// <summary>
        /// A value of 0 selects http and 1 selects https. With any other value the save builders
        /// add no scheme or credentials, and Type and DeviceIsAnswering fetch nothing, so the
        /// connection never succeeds.
        /// </summary>
        public int IsHttps { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the object.
        /// </summary>
        public LanControllerV4() { }

        public LanControllerV4(string name, string ip, int port, string login, string password) : base(name, ip, port)
        {
            Login = login;

            // Goes through the setter so the password is kept only in encrypted form.
            DecryptedPassword = password;
        }

        /// <summary>
        /// Filled by SetAllChildren each time the connected state is set. The static-data helpers
        /// and SetRawValue search it, so it must be loaded before polling starts.
        /// </summary>
        protected List<AppObject> children;
        /// <summary>
        /// Resets the failure counter before the poll loop begins. The thread is a background
        /// thread, so it does not keep the process alive.
        /// </summary>
        protected void StartThread()
        {
            var th = new Thread(Worker);
            connectAttempts = 0;
            th.IsBackground = true;
            th.Start();
        }

        protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
        {
            base.OnConfigurationHasChangedEvent(sender, e);
        }


        /// <summary>
        /// Polls while IsConnected holds, with no pause other than the 300 ms sleeps inside
        /// DeviceIsAnswering. Failures are counted only while the last connection log is
        /// DeviceConnected. The count reaches exactly 5 only once per run of failures, so the
        /// unreachable log fires once. For example, four failures followed by a success log nothing
        /// and reset the count to 0.
        /// </summary>
        protected void Worker()
        {
            while (IsConnected)
            {
                if (DeviceIsAnswering())
                {
                    connectAttempts = 0;
                }
                else
                {
                    if (lastConnectionLogType == LogType.DeviceConnected)
                    {
                        connectAttempts++;
                        if (connectAttempts == 5)
                        {
                            AddLogAndSetDeviceState(LogType.DeviceUnreachable);
                            SetChildrenDefaultState(false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Succeeds only when Type recognises the controller from its generalConfig reply.
        /// </summary>
        protected bool CanConnect()
        {
            if (Type() == DeviceTypes.LK4)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Clears this device's connected state and every child's before the base disconnect runs.
        /// Worker's loop condition reads IsConnected.
        /// </summary>
        public override bool Disconnect()
        {
            KernelFactory.Instance.SetState(this, State.connected, false);
            SetChildrenDefaultState(false);
            return base.Disconnect();
        }

        /// <summary>
        /// Orders are ignored while disconnected, as are kinds not listed here. The handlers run
        /// synchronously, so the output orders take about six seconds because of their pauses.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (IsConnected)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOnOutputs:
                        SetAllOutputsOnDevice(true);
                        break;
                    case OrderKind.turnOffOutputs:
                        SetAllOutputsOnDevice(false);
                        break;
                    case OrderKind.switchOutputs:
                        SwitchAllOutputsOnDevice();
                        break;
                    case OrderKind.generateDeviceReport:
                        MeasurmentsOrder();
                        break;
                }
            }
        }

        /// <summary>
        /// Channels 1 to 6 are addressed one request at a time, with a one-second pause after each.
        /// </summary>
        private void SetAllOutputsOnDevice(bool state)
        {
            for (int i = 1; i <= 6; i++)
            {
                SetOutputOnDevice(i, state);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Builds a save request such as "/api/v1/save/?out3=1" for nb 3 and state true. Only nb 8
        /// is sent as channel 7 ("out7"); every other nb is sent unchanged.
        /// </summary>
        public void SetOutputOnDevice(int nb, bool state)
        {
            var sb = new StringBuilder();
            if (IsHttps == 0)
            {
                // The login and password go both into the URL authority and into the
                // NetworkCredential passed to SendRequest.
                sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            }
            else if (IsHttps == 1)
            {
                sb.Append(string.Format("https://{0}:{1}@", Login, DecryptedPassword));
            }
            sb.Append(string.Format("{0}:{1}", IP, Port));
            if ((nb - 1) == 7)
            {
                sb.Append(string.Format("/api/v1/save/?out{0}={1}", (nb - 1), state ? 1 : 0));
            }
            else
            {
                sb.Append(string.Format("/api/v1/save/?out{0}={1}", nb, state ? 1 : 0));
            }
            // The reply is not read, so the device's answer to a save request has no effect here.
            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword));
        }

        /// <summary>
        /// Looks up the registered application object with this Id and logs each of its current
        /// measures. It then waits one second and writes the report. GenerateReport reads the logs
        /// of the last five seconds, so the entries added here fall inside that window.
        /// </summary>
        private void MeasurmentsOrder()
        {
            AppObject ao = Singleton<AppObjects>.Instance.GetAppObjectById(Id);
            if (ao != null)
            {
                var deviceWithMeasure = ao as IMeasurment;
                if (deviceWithMeasure != null)
                {
                    var measureData = deviceWithMeasure.ActualMeasureData;
                    if (measureData != null)
                    {
                        foreach (var measure in measureData)
                        {
                            InsertLog(ao, measure.Unit, measure.Value, measure.Name);
                        }
                    }
                }
            }
            Thread.Sleep(1000);
            GenerateReport();
        }

        /// <summary>
        /// Builds text such as "T1: Temperature: 21.5°C", with the middle word translated, for
        /// measure "T1", unit "°C" and value 21.5. The number is formatted with the current
        /// culture. An unknown unit keeps only the measure-name prefix. A disconnected object gets
        /// a communication-fault message instead of a value.
        /// </summary>
        private void InsertLog(AppObject ao, string unit, double value, string measureName = "")
        {
            string sensor = "";
            if (!string.IsNullOrEmpty(measureName))
            {
                sensor = measureName + ": ";
            }
            if (ao.IsConnected)
            {
                switch (unit)
                {
                    case "°C":
                        sensor += Translation.dictionary.Instance["Temperature"] + ": ";
                        break;
                    case "%":
                        sensor += Translation.dictionary.Instance["Humidity"] + ": ";
                        break;
                    case "A":
                        sensor += Translation.dictionary.Instance["Amperage"] + ": ";
                        break;
                    case "V":
                        sensor += Translation.dictionary.Instance["Voltage"] + ": ";
                        break;
                    case "D":
                        sensor += Translation.dictionary.Instance["Dew point"] + ": ";
                        break;
                    case "hPa":
                        sensor += Translation.dictionary.Instance["Pressure"] + ": ";
                        break;
                    default:
                        // sensor is never null at this point, so an unrecognised unit leaves the
                        // text unchanged.
                        sensor = sensor ?? "";
                        break;
                }
                // Uses the same numeric log type that PossibleLogTypes adds for this device.
                KernelFactory.Instance.AddLog(new DeviceLog((LogType)175, ao, ao.Name, sensor + value.ToString() + unit, DateTime.Now, true));
            }
            else
            {
                sensor = Translation.dictionary.Instance["Communication fault (disconnected)"];
                KernelFactory.Instance.AddLog(new DeviceLog((LogType)175, ao, ao.Name, sensor, DateTime.Now, true));
            }
        }

        /// <summary>
        /// Picks the report directory, creating it if needed and falling back to the application
        /// base directory. It refuses to write when the target drive has less than 1 GiB free,
        /// gathers recent logs and writes them as CSV. Any exception is written to the log file and
        /// reported as an application log, so callers never see it.
        /// </summary>
        public void GenerateReport()
        {
            try
            {
                // The leading space is part of the text used in the log messages below.
                string type = " CSV";

                string dicPath = Singleton<SingletonServerSetting>.Instance.ReportsPath;
                if (!Directory.Exists(dicPath))
                {
                    Directory.CreateDirectory(dicPath);
                }
                if (!Directory.Exists(dicPath))
                {
                    dicPath = AppDomain.CurrentDomain.BaseDirectory;
                }
                // The drive is matched by the first character of the path, for example 'C' for
                // "C:\Reports". If no drive name starts with that character, the free-space check
                // is skipped.
                foreach (var drive in DriveInfo.GetDrives())
                {
                    if (drive.Name[0] == dicPath[0])
                    {
                        // 1024 * 1024 * 1024 = 1,073,741,824 bytes. Below that the method logs
                        // "not generated" and returns without writing anything.
                        if (drive.AvailableFreeSpace < 1024 * 1024 * 1024)
                        {
                            KernelFactory.Instance.AddLog(new AppLog((LogType)144, Translation.dictionary.Instance["Report"] + type + ": " + Name + " " + Translation.dictionary.Instance["not generated"] + "!"));
                            return;
                        }
                        break;
                    }
                }
                // Reused between calls and emptied each time, so it holds only the files of the
                // latest report.
                if (paths == null)
                {
                    paths = new List<string>();
                }
                else
                {
                    paths.Clear();
                }
                DateTime now = DateTime.Now;
                // GetLogs as shown always returns an empty string, so the CSV branch runs. A
                // non-empty return would be logged with the same type as the failure path.
                string path = GetLogs();
                if (string.IsNullOrEmpty(path))
                {
                    // The name is the device Name plus a timestamp formatted as "yyyy_MM_dd
                    // HH-mm-ss-fff", joined to the directory with a backslash.
                    string filename = dicPath + "\\" + Name + "_" + now.ToString("yyyy_MM_dd HH-mm-ss-fff") + ".csv";
                    if (logList != null)
                    {
                        ReportGenerator.RaportExportCsv(logList, filename, now);
                        if (paths != null)
                        {
                            paths.Add(filename);
                        }
                    }
                    KernelFactory.Instance.AddLog(new AppLog((LogType)145, type + ": " + Name));
                }
                else
                {
                    KernelFactory.Instance.AddLog(new AppLog((LogType)146, path));
                }
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("Generate report failed: " + e.Message);
                KernelFactory.Instance.AddLog(new AppLog((LogType)146, Translation.dictionary.Instance["Unknown error"] + " - " + Name));
            }
        }
        /// <summary>
        /// Volatile because these references are replaced and read across GenerateReport and
        /// GetLogs, which can run on different threads.
        /// </summary>
        private volatile List<Log> logList;
        private volatile List<string> paths;

        /// <summary>
        /// Replaces logList with the logs of the fifth log category (index 4) from the last five
        /// seconds. ElementAt throws if fewer than five categories exist, and GenerateReport's
        /// handler catches that.
        /// </summary>
        private string GetLogs()
        {
            LogCategory logCategory = Singleton<LogCategories>.Instance.LCategories.ElementAt(4);
            var startDT = DateTime.Now.AddSeconds(-5);
            var endDT = DateTime.Now;
            logList = new List<Log>();
            var LogPackets = new LogsPacket { From = startDT, To = endDT, Category = logCategory };
            var logsPack = LogEngine.Instance.findEventFirstTime(LogPackets);
            if (logsPack != null)
            {
                foreach (var log in logsPack.logs)
                {
                    logList.Add(log);
                }
            }
            return "";
        }

        /// <summary>
        /// Same pacing as SetAllOutputsOnDevice: channels 1 to 6 with a one-second pause after
        /// each.
        /// </summary>
        private void SwitchAllOutputsOnDevice()
        {
            for (int i = 1; i <= 6; i++)
            {
                SwitchOutputOnDevice(i);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Sends the channel name as the value of "out". For example, nb 2 gives
        /// "/api/v1/save/?out=out2", unlike the "outN=state" form used by SetOutputOnDevice.
        /// </summary>
        public void SwitchOutputOnDevice(int nb)
        {
            var sb = new StringBuilder();
            if (IsHttps == 0)
            {
                sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            }
            else if (IsHttps == 1)
            {
                sb.Append(string.Format("https://{0}:{1}@", Login, DecryptedPassword));
            }
            sb.Append(string.Format("{0}:{1}", IP, Port));
            sb.Append(string.Format("/api/v1/save/?out=out{0}", nb));
            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword));
        }
        /// <summary>
        /// Consecutive failed polls, reset by StartThread and by every answered poll in Worker.
        /// </summary>
        private int connectAttempts = 0;

        #region Connection
        /// <summary>
        /// Any plain Password is re-stored encrypted first, and the setter clears Password. Success
        /// logs DeviceConnected, marks the children connected (which loads children) and starts the
        /// poll thread, in that order. Failure logs DeviceDisconnected only if the last state was
        /// connected or DisplayedMessages, so repeated failed attempts do not add repeated logs.
        /// </summary>
        protected override bool ForceConnect()
        {
            if (!string.IsNullOrEmpty(Password))
            {
                DecryptedPassword = Password;
            }

            if (CanConnect())
            {
                AddLogAndSetDeviceState(LogType.DeviceConnected);
                SetChildrenDefaultState(true);

                StartThread();
                return true;
            }
            else
            {
                if (lastConnectionLogType == LogType.DeviceConnected ||
                        lastConnectionLogType == LogType.DisplayedMessages)
                {
                    AddLogAndSetDeviceState(LogType.DeviceDisconnected);
                    SetChildrenDefaultState(false);
                }
            }
            return false;
        }

        /// <summary>
        /// Reloads the children of this Id from the registry on every call. When connecting, analog
        /// inputs and PWM outputs are first reset to value 0. Each child's connected state is then
        /// set to the condition.
        /// </summary>
        protected override void SetAllChildren(bool condition)
        {
            children = Singleton<AppObjects>.Instance.GetAppObjectsForParentId(this.Id);
            foreach (var child in children)
            {
                if (child is AnalogInput || child is PWMOutput)
                {
                    if (condition)
                    {
                        KernelFactory.Instance.SetValue(child, 0);
                    }
                }
                KernelFactory.Instance.SetState(child, State.connected, condition);
            }
        }
        protected void SetChildrenDefaultState(bool value)
        {
            SetAllChildren(value);
        }

        /// <summary>
        /// Reads "generalConfig" over the selected scheme and reports LK4 only when the JSON has a
        /// non-null SoftwareVersion. An empty reply gives UNKNOWN. Text that is not valid JSON
        /// makes DeserializeObject throw out to the caller.
        /// </summary>
        protected DeviceTypes Type()
        {
            DeviceTypes result = DeviceTypes.UNKNOWN;
            string text = "";
            if (IsHttps == 0)
            {
                text = GetDataStatic("generalConfig");
            }
            else if (IsHttps == 1)
            {
                text = GetDataStaticHttps("generalConfig");
            }
            if (!string.IsNullOrEmpty(text) && JsonConvert.DeserializeObject<LK4JsonFile>(text).SoftwareVersion != null)
            {
                result = DeviceTypes.LK4;
            }
            return result;
        }
        #endregion

        #region Communication
        /// <summary>
        /// Sleeps 300 ms before each of the two reads, then requests the static configuration and
        /// then the dynamic status. Both replies must be non-empty and ifPermanentConnection must
        /// be false before the data is applied and true is returned. While ifPermanentConnection is
        /// set, the method never reports an answer.
        /// </summary>
        protected bool DeviceIsAnswering()
        {
            string staticData = "";
            string dynamicData = "";
            Thread.Sleep(300);
            if (IsHttps == 0)
            {
                staticData = GetDataStatic("outConfig&dsConfig");
                Thread.Sleep(300);
                dynamicData = GetDataDynamic("iAValues&i2cValues&iDValues&pwmValues&outValues&iDValues&dsValues&boardValues&powerValues");
            }
            else if (IsHttps == 1)
            {
                staticData = GetDataStaticHttps("outConfig&dsConfig");
                Thread.Sleep(300);
                dynamicData = GetDataDynamicHttps("iAValues&i2cValues&iDValues&pwmValues&outValues&iDValues&dsValues&boardValues&powerValues");
            }
            if (!ifPermanentConnection && !string.IsNullOrEmpty(staticData) && !string.IsNullOrEmpty(dynamicData))
            {
                UpdateStaticData(staticData);
                UpdateDynamicData(dynamicData);
                return true;
            }
            return false;
        }
        /// <summary>
        /// "read/set" returns configuration values. The query names the sections joined by '&amp;'.
        /// </summary>
        protected string GetDataStatic(string fileName)
        {
            string url = string.Format("{0}/api/v1/read/set/?{1}", GetUrl(), fileName);
            return SendRequest(url, new NetworkCredential(Login, DecryptedPassword));
        }
        /// <summary>
        /// Same request as GetDataStatic but based on GetUrlLk4, used when IsHttps is 1.
        /// </summary>
        protected string GetDataStaticHttps(string fileName)
        {
            string url = string.Format("{0}/api/v1/read/set/?{1}", GetUrlLk4(), fileName);
            return SendRequest(url, new NetworkCredential(Login, DecryptedPassword));
        }

        /// <summary>
        /// "read/status" returns current channel values.
        /// </summary>
        protected string GetDataDynamic(string fileName)
        {
            string url = string.Format("{0}/api/v1/read/status/?{1}", GetUrl(), fileName);
            return SendRequest(url, new NetworkCredential(Login, DecryptedPassword));
        }
        /// <summary>
        /// Same request as GetDataDynamic but based on GetUrlLk4, used when IsHttps is 1.
        /// </summary>
        protected string GetDataDynamicHttps(string fileName)
        {
            string url = string.Format("{0}/api/v1/read/status/?{1}", GetUrlLk4(), fileName);
            return SendRequest(url, new NetworkCredential(Login, DecryptedPassword));
        }
        /// <summary>
        /// Expects a flat JSON object of string values. Each key family has its own counter, so the
        /// n-th matching key in reply order (counting from 0) goes to the child with Nb n+1. For
        /// example, the second key containing "Reset" sets ResetTime on output 2. Values must be
        /// integer text, except Offset, which is parsed with a dot decimal separator.
        /// </summary>
        protected void UpdateStaticData(string answer)
        {
            Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(answer);
            int resetname = 0;
            int offsetname = 0;
            int startname = 0;
            int timername = 0;
            int statename = 0;
            foreach (KeyValuePair<string, string> item in dictionary)
            {
                if (item.Key.Contains("Reset"))
                {
                    int resetTime = int.Parse(item.Value);
                    RefreshResetTime(resetname, resetTime);
                    resetname++;
                }
                if (item.Key.Contains("Offset"))
                {
                    double offsetValue = double.Parse(item.Value, CultureInfo.InvariantCulture);
                    SetOffsetValue(offsetname, offsetValue);
                    offsetname++;
                }
                // Keys containing "Time" are excluded here so "outStartOnTime" keys advance only
                // the timer counter.
                if (item.Key.Contains("outStartOn") && !item.Key.Contains("Time"))
                {
                    int onOffValue = int.Parse(item.Value);
                    SetStartOnValue(startname, onOffValue);
                    startname++;
                }
                if (item.Key.Contains("outStartOnTime"))
                {
                    int startOnTime = int.Parse(item.Value);
                    StartOnTime(timername, startOnTime);
                    timername++;
                }
                if (item.Key.Contains("SaveState"))
                {
                    int keepState = int.Parse(item.Value);
                    SetKeepStateValue(statename, keepState);
                    statename++;
                }
            }
        }
        /// <summary>
        /// Like the other static-data helpers, it maps the zero-based counter to Nb + 1 within the
        /// loaded children. A missing child is skipped.
        /// </summary>
        private void SetKeepStateValue(int nb, int value)
        {
            var controllerOutput = children.OfType<LanControllerV4Output>().ToList().Find((item) => item.Nb == (nb + 1));
            if (controllerOutput != null)
            {
                controllerOutput.KeepStateAfterRestart = value;
            }
        }
        private void StartOnTime(int nb, int value)
        {
            var controllerOutput = children.OfType<LanControllerV4Output>().ToList().Find((item) => item.Nb == (nb + 1));
            if (controllerOutput != null)
            {
                controllerOutput.TimeAfterRestarting = value;
            }
        }
        private void SetStartOnValue(int nb, int value)
        {
            var controllerOutput = children.OfType<LanControllerV4Output>().ToList().Find((item) => item.Nb == (nb + 1));
            if (controllerOutput != null)
            {
                controllerOutput.AfterRestartEnable = value;
            }
        }

        private void SetOffsetValue(int nb, double value)
        {
            // Offsets go to DS sensor children, not to outputs.
            var controllerOutput = children.OfType<LanControllerV4DsSensor>().ToList().Find((item) => item.Nb == (nb + 1));
            if (controllerOutput != null)
            {
                controllerOutput.Offset = value;
            }
        }

        /// <summary>
        /// Sends nb unchanged. The value is formatted with the current culture and any comma is
        /// turned into a dot, so -1,5 becomes "-1.5".
        /// </summary>
        public void ChangeOffsetValues(int nb, double value)
        {
            var sb = new StringBuilder();
            if (IsHttps == 0)
            {
                sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            }
            else if (IsHttps == 1)
            {
                sb.Append(string.Format("https://{0}:{1}@", Login, DecryptedPassword));
            }
            sb.Append(string.Format("{0}:{1}", IP, Port));
            string sValue = value.ToString();
            sb.Append(string.Format("/api/v1/save/?dsOffset{0}={1}", nb, sValue.Replace(',', '.')));
            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword));
        }

        public void TimeAfterRestartingSetValues(int nb, double value)
        {
            var sb = new StringBuilder();
            if (IsHttps == 0)
            {
                sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            }
            else if (IsHttps == 1)
            {
                sb.Append(string.Format("https://{0}:{1}@", Login, DecryptedPassword));
            }
            sb.Append(string.Format("{0}:{1}", IP, Port));
            // The cast truncates toward zero, so 12.9 is sent as 12.
            int sValue = (int)value;
            sb.Append(string.Format("/api/v1/save/?outStartOnTime{0}={1}", nb, sValue));
            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword));
        }

        public void EnableAfterRestartSetValues(int nb, double value)
        {
            var sb = new StringBuilder();
            if (IsHttps == 0)
            {
                sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            }
            else if (IsHttps == 1)
            {
                sb.Append(string.Format("https://{0}:{1}@", Login, DecryptedPassword));
            }
            sb.Append(string.Format("{0}:{1}", IP, Port));
            // Truncated like TimeAfterRestartingSetValues, so only whole numbers reach the device.
            int sValue = (int)value;
            sb.Append(string.Format("/api/v1/save/?outStartOn{0}={1}", nb, sValue));
            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword));
        }

        public void OutSaveStateSetValues(int nb, double value)
        {
            var sb = new StringBuilder();
            if (IsHttps == 0)
            {
                sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            }
            else if (IsHttps == 1)
            {
                sb.Append(string.Format("https://{0}:{1}@", Login, DecryptedPassword));
            }
            sb.Append(string.Format("{0}:{1}", IP, Port));
            // The value is cast to int, so 0.9 is sent as 0.
            int sValue = (int)value;
            sb.Append(string.Format("/api/v1/save/?outSaveState{0}={1}", nb, sValue));
            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword));
        }

        /// <summary>
        /// Records the measure against the controller itself rather than a child.
        /// </summary>
        protected void DisplayBoardValue(string name, double value, string unit)
        {
            MeasureResult mr = new MeasureResult();
            mr.Key = name;
            mr.Value = value;
            mr.Unit = unit;
            KernelFactory.Instance.SetMeasure(this, mr);
        }

        /// <summary>
        /// Only these three board keys have a display name. Any other key yields an empty string.
        /// </summary>
        public string GetNameChange(string name)
        {
            string result = "";
            switch (name)
            {
                case "boardVoltage":
                    result = "BoardVoltage";
                    break;
                case "boardTemp":
                    result = "BoardTemp";
                    break;
                case "boardHum":
                    result = "BoardHum";
                    break;
                default:
                    result.ToString();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns the unit for the same three board keys, and an empty string for any other.
        /// </summary>
        public string GetMeasurePowerByUnit(string name)
        {
            string result = "";
            switch (name)
            {
                case "boardVoltage":
                    result = "V";
                    break;
                case "boardTemp":
                    result = "°C";
                    break;
                case "boardHum":
                    result = "%";
                    break;
                default:
                    result.ToString();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Searches all analog inputs of this system by Nb, so DS sensors share that numbering with
        /// other analog inputs. A reading of exactly -60 marks a connected DS sensor disconnected
        /// and logs it. Any other reading reconnects a disconnected one. The value and measure are
        /// stored only while the sensor is connected, so a -60 reading is never recorded.
        /// </summary>
        protected void SetDsSensorValue(int nb, double value)
        {
            AppObject aos = Singleton<AppObjects>.Instance.GetSystemElemsOfType<AnalogInput>(Id).FirstOrDefault(x => x.Nb == (nb + 1));
            if (aos != null)
            {
                if (aos is LanControllerV4DsSensor)
                {
                    if (aos.IsConnected && value == -60)
                    {
                        KernelFactory.Instance.SetState(aos, State.connected, false);
                        KernelFactory.Instance.AddLog(new DeviceLog(LogType.ChannelDisabled, aos, aos.Name, "Sensor", DateTime.Now, true));
                    }
                    else if (!aos.IsConnected && value != -60)
                    {
                        KernelFactory.Instance.SetState(aos, State.connected, true);
                        KernelFactory.Instance.AddLog(new DeviceLog(LogType.DeviceConnected, aos, aos.Name, "Sensor", DateTime.Now, true));
                    }
                }
                if (aos.IsConnected)
                {
                    KernelFactory.Instance.SetValue(aos, value);
                    AnalogInput ai = aos as AnalogInput;
                    if (ai != null)
                    {
                        MeasureResult mr = new MeasureResult(((AnalogInput)aos).GetMeasureNameByUnit());
                        mr.Value = value;
                        mr.Unit = ai.Unit;
                        KernelFactory.Instance.SetMeasure(ai, mr);
                    }
                }
            }
        }
        /// <summary>
        /// Same rules as SetDsSensorValue, applied to I2C sensors. UpdateDynamicData starts its
        /// counter at 11, so the first I2C key reaches Nb 12.
        /// </summary>
        protected void SetI2CSensorValue(int nb, double value)
        {
            AppObject aos = Singleton<AppObjects>.Instance.GetSystemElemsOfType<AnalogInput>(Id).FirstOrDefault(x => x.Nb == (nb + 1));
            if (aos != null)
            {
                if (aos is LanControllerV4I2CSensor)
                {
                    if (aos.IsConnected && value == -60)
                    {
                        KernelFactory.Instance.SetState(aos, State.connected, false);
                        KernelFactory.Instance.AddLog(new DeviceLog(LogType.ChannelDisabled, aos, aos.Name, "Sensor", DateTime.Now, true));
                    }
                    else if (!aos.IsConnected && value != -60)
                    {
                        KernelFactory.Instance.SetState(aos, State.connected, true);
                        KernelFactory.Instance.AddLog(new DeviceLog(LogType.DeviceConnected, aos, aos.Name, "Sensor", DateTime.Now, true));
                    }
                }
                if (aos.IsConnected)
                {
                    KernelFactory.Instance.SetValue(aos, value);
                    AnalogInput ai = aos as AnalogInput;
                    if (ai != null)
                    {
                        MeasureResult mr = new MeasureResult(((AnalogInput)aos).GetMeasureNameByUnit());
                        mr.Value = value;
                        mr.Unit = ai.Unit;
                        KernelFactory.Instance.SetMeasure(ai, mr);
                    }
                }
            }
        }
        /// <summary>
        /// Each key is tested against every condition, so a key containing several of the
        /// substrings feeds several handlers. The counter start values set the channel numbers. AV
        /// and Raw keys begin at Nb 9, since the counter starts at 8 and the helpers add 1. I2C and
        /// dew keys begin at Nb 12. Digital inputs, PWM outputs, outputs and DS sensors begin at Nb
        /// 1.
        /// </summary>
        protected void UpdateDynamicData(string answer)
        {
            Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(answer);
            int aInputName = 8;
            int rawName = 8;
            int sensorName = 11;
            int iDValueName = 0;
            int pwmName = 0;
            int dutyName = 0;
            int outName = 0;
            int dsName = 0;
            int boardName = 0;
            int unitName = 0;
            foreach (KeyValuePair<string, string> item in dictionary)
            {
                if (item.Key.Contains("AV"))
                {
                    double value = double.Parse(item.Value, CultureInfo.InvariantCulture);
                    SetAnalogInputValue(aInputName, value);
                    aInputName++;
                }
                if (item.Key.Contains("Raw"))
                {
                    double rawValue = double.Parse(item.Value, CultureInfo.InvariantCulture);
                    SetRawValue(rawName, rawValue);
                    rawName++;
                }
                if (item.Key.Contains("i2c") || item.Key.Contains("dew"))
                {
                    double value = double.Parse(item.Value, CultureInfo.InvariantCulture);
                    SetI2CSensorValue(sensorName, value);
                    sensorName++;
                }
                if (item.Key.Contains("iDValue"))
                {
                    // Inverted: a reply of "1" sets the input off and anything else sets it on.
                    bool state = int.Parse(item.Value) != 1;
                    SetInputState(iDValueName, state);
                    iDValueName++;
                }
                if (item.Key.Contains("pwmFrequency"))
                {
                    this.Frequency = double.Parse(item.Value);
                }
                if (item.Key.Contains("pwm") && !item.Key.Contains("Frequency") && !item.Key.Contains("Duty"))
                {
                    bool state = int.Parse(item.Value) != 0;
                    SetPWMOutputState(pwmName, state);
                    pwmName++;
                }
                // The duty is sent with pwmName, not dutyName, and SetDutyValue adds nothing. So
                // after two PWM state keys the next duty value goes to the PWM output with Nb 2.
                if (item.Key.Contains("Duty"))
                {
                    double value = double.Parse(item.Value);
                    SetDutyValue(pwmName, value);
                    dutyName++;
                }
                // Keys containing "Auto" are excluded so only state keys advance the output
                // counter.
                if (item.Key.Contains("out") && !item.Key.Contains("Auto"))
                {
                    bool state = int.Parse(item.Value) != 0;
                    SetOutputState(outName, state);
                    outName++;
                }
                if (item.Key.Contains("ds") && !item.Key.Contains("Read"))
                {
                    double value = double.Parse(item.Value, CultureInfo.InvariantCulture);
                    SetDsSensorValue(dsName, value);
                    dsName++;
                }
                // The raw key is passed to both mappers, so a board key outside the three known
                // names gives an empty measure name and unit.
                if (item.Key.Contains("board"))
                {
                    double value = double.Parse(item.Value, CultureInfo.InvariantCulture);
                    string key = item.Key;
                    string pw = GetMeasurePowerByUnit(key);
                    DisplayBoardValue(GetNameChange(key), value, pw);
                    boardName++;
                }
                // Any key containing "er" becomes a measure named by its upper-cased key with no
                // unit. For example, "power1" becomes "POWER1".
                if (item.Key.Contains("er"))
                {
                    double value = double.Parse(item.Value, CultureInfo.InvariantCulture);
                    string key = item.Key;
                    string pw = "";
                    DisplayBoardValue(key.ToUpper(), value, pw);
                    unitName++;
                }
            }
        }

        /// <summary>
        /// A value of exactly 0 marks a connected analog input disconnected, and a non-zero value
        /// reconnects it. Unlike the sensor helpers, nothing is logged.
        /// </summary>
        protected void SetAnalogInputValue(int nb, double value)
        {
            AppObject aos = Singleton<AppObjects>.Instance.GetSystemElemsOfType<AnalogInput>(Id).FirstOrDefault(x => x.Nb == (nb + 1));
            if (aos != null)
            {
                if (aos is LanControllerV4AnalogInput)
                {
                    if (aos.IsConnected && value == 0)
                    {
                        KernelFactory.Instance.SetState(aos, State.connected, false);
                    }
                    else if (!aos.IsConnected && value != 0)
                    {
                        KernelFactory.Instance.SetState(aos, State.connected, true);
                    }
                }
                if (aos.IsConnected)
                {
                    KernelFactory.Instance.SetValue(aos, value);
                    AnalogInput ai = aos as AnalogInput;
                    if (ai != null)
                    {
                        MeasureResult mr = new MeasureResult(((AnalogInput)aos).GetMeasureNameByUnit());
                        mr.Value = value;
                        mr.Unit = ai.Unit;
                        KernelFactory.Instance.SetMeasure(ai, mr);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the loaded children list rather than the registry. The first Raw key reaches the
        /// analog input with Nb 9.
        /// </summary>
        private void SetRawValue(int nb, double value)
        {
            var controllerAi = children.OfType<LanControllerV4AnalogInput>().ToList().Find((item) => item.Nb == (nb + 1));
            if (controllerAi != null)
            {
                controllerAi.RawValue = value;
            }
        }

        /// <summary>
        /// Logs only when SetState returns true and Type still reports LK4. Type sends a
        /// generalConfig request, so each logged change costs an extra round trip.
        /// </summary>
        protected void SetInputState(int nb, bool state)
        {
            AppObject input = Singleton<AppObjects>.Instance.GetSystemElemsOfType<Input>(Id).FirstOrDefault(x => x.Nb == (nb + 1));
            if (input != null && input.IsConnected && KernelFactory.Instance.SetState(input, State.on, state) && Type() == DeviceTypes.LK4)
            {
                var deviceState = state ? Translation.dictionary.Instance["Input on"] : Translation.dictionary.Instance["Input off"];
                var deviceLogType = state ? LogType.ChannelOn : LogType.ChannelOff;
                KernelFactory.Instance.AddLog(new DeviceLog(deviceLogType, input, input.Name, deviceState, DateTime.Now, true));
            }
        }
        /// <summary>
        /// Sets the on state without writing a log, and only for a connected PWM output.
        /// </summary>
        private void SetPWMOutputState(int nb, bool state)
        {
            AppObject pwmOutput = Singleton<AppObjects>.Instance.GetSystemElemsOfType<PWMOutput>(Id).FirstOrDefault(x => x.Nb == (nb + 1));
            if (pwmOutput != null && pwmOutput.IsConnected)
            {
                KernelFactory.Instance.SetState(pwmOutput, State.on, state);
            }
        }
        private void SetDutyValue(int nb, double value)
        {
            // Matches Nb directly, without the +1 that the other lookups add.
            AppObject pwmOutput = Singleton<AppObjects>.Instance.GetSystemElemsOfType<PWMOutput>(Id).FirstOrDefault(x => x.Nb == (nb));
            if (pwmOutput != null && pwmOutput.IsConnected)
            {
                KernelFactory.Instance.SetValue(pwmOutput, value);
            }
        }
        /// <summary>
        /// Updates the loaded children list, with the same Nb + 1 mapping as the other static-data
        /// helpers.
        /// </summary>
        private void RefreshResetTime(int nb, int value)
        {
            var controllOutput = children.OfType<LanControllerV4Output>().ToList().Find((item) => item.Nb == (nb + 1));
            if (controllOutput != null)
            {
                controllOutput.ResetTime = value;
            }
        }

        /// <summary>
        /// Logs only when SetState returns true for a connected output.
        /// </summary>
        protected void SetOutputState(int nb, bool state)
        {
            AppObject output = Singleton<AppObjects>.Instance.GetSystemElemsOfType<Output>(Id).FirstOrDefault(x => x.Nb == (nb + 1));
            if (output != null && output.IsConnected && KernelFactory.Instance.SetState(output, State.on, state))
            {
                var deviceState = state ? Translation.dictionary.Instance["Output on"] : Translation.dictionary.Instance["Output off"];
                var deviceLogType = state ? LogType.ChannelTurnedOn : LogType.ChannelTurnedOff;
                KernelFactory.Instance.AddLog(new DeviceLog(deviceLogType, output, output.Name, deviceState, DateTime.Now, true));
            }
        }

        /// <summary>
        /// Sends "pwmN=1" or "pwmN=0" with nb unchanged.
        /// </summary>
        public void SetPWMOutputOnDevice(int nb, bool state)
        {
            var sb = new StringBuilder();
            if (IsHttps == 0)
            {
                sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            }
            else if (IsHttps == 1)
            {
                sb.Append(string.Format("https://{0}:{1}@", Login, DecryptedPassword));
            }
            sb.Append(string.Format("{0}:{1}", IP, Port));
            sb.Append(string.Format("/api/v1/save/?pwm{0}={1}", nb, state ? 1 : 0));
            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword));
        }

        public void SetPWMDutyOnDevice(int nb, double value)
        {
            var sb = new StringBuilder();
            if (IsHttps == 0)
            {
                sb.Append(string.Format("http://{0}:{1}@", Login, DecryptedPassword));
            }
            else if (IsHttps == 1)
            {
                sb.Append(string.Format("https://{0}:{1}@", Login, DecryptedPassword));
            }
            sb.Append(string.Format("{0}:{1}", IP, Port));
            // The duty is truncated to a whole number before sending.
            int sValue = (int)value;
            sb.Append(string.Format("/api/v1/save/?pwmDuty{0}={1}", nb, sValue));
            SendRequest(sb.ToString(), new NetworkCredential(Login, DecryptedPassword));
        }
        #endregion

        /// <summary>
        /// Lists the same four order kinds that DoCommand handles. A new list is built on each
        /// read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>
                {
                    new Order(OrderKind.turnOnOutputs),
                    new Order(OrderKind.turnOffOutputs),
                    new Order(OrderKind.switchOutputs),
                    new Order(OrderKind.generateDeviceReport)
                };
            }
        }

        /// <summary>
        /// An existing entry matched by IsSimilar gets only its Value replaced. Otherwise the
        /// result is appended. Any exception, including a null ActualMeasureData making Where
        /// throw, returns false instead of propagating.
        /// </summary>
        public bool AddOrUpdateMeasure(MeasureResult data)
        {
            try
            {
                MeasureResult old = ActualMeasureData.Where(x => x.IsSimilar(data)).FirstOrDefault();
                if (old != null)
                {
                    old.Value = data.Value;
                }
                else
                {
                    ActualMeasureData.Add(data);
                }
                return true;
            }
            catch(Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Takes the other object's list references, so afterwards both objects share the same
        /// measure lists. A non-measuring argument leaves this object unchanged.
        /// </summary>
        public void SetMeasureChanged(AppObject appObjectWithAcualValue)
        {
            IMeasurment m = appObjectWithAcualValue as IMeasurment;
            if (m != null)
            {
                ActualMeasureData = m.ActualMeasureData;
                MeasureSettings = m.MeasureSettings;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Puts this device's report log type first, ahead of the base types.
                List<LogType> r = new List<LogType> { (LogType)175 };

                r.AddRange(base.PossibleLogTypes);

                return r;
            }
        }

        /// <summary>
        /// Only MeasureSettings is excluded from XML. ActualMeasureData is serialized.
        /// </summary>
        [XmlIgnore]
        public List<MeasureSettings> MeasureSettings { get; set; }
        public List<MeasureResult> ActualMeasureData { get; set; }
    }
}
