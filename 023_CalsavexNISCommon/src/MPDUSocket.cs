using Seldelor.Utilities;
using Logs.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Calsavex.NIS.Common.Essential.MeasureData;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Class which represent MPDU socket device
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(CalculateOutputMPDU))]
    [XmlInclude(typeof(LinearFunctionsMPDU))]
    [XmlInclude(typeof(SocketMpdu))]
    [XmlInclude(typeof(TemperatureSensorMpdu))]
    [XmlInclude(typeof(TemperatureI2CMpdu))]
    [XmlInclude(typeof(MPDUSocketInput))]
    [XmlInclude(typeof(PointW))]
    [XmlInclude(typeof(FunctionMPDU))]
    [XmlInclude(typeof(SimpleMultiplierMPDU))]
    public class MPDUSocket : SystemIP, IMeasurment
    {
        /// <summary>
        /// Device login
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Device password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Boolean value that represents whether control is transporting
        /// data over http or https protocol
        /// False = http
        /// true = https
        /// </summary>
        public int IsHttps { get; set; }
        // Devices children
        protected List<AppObject> children;
        // Counts attempts(when has activated logs on details tab) for connectin to device. After that there is log.
        private int connectAttempts = 0;

        /// <summary>
        /// Excluded from XML so the plain value is not written out; only PasswordEncrypted is
        /// persisted.
        /// </summary>
        [XmlIgnore]
        /// <summary>
        /// Decrypted password
        /// </summary>
        public string DecryptedPassword
        {
            // Order matters: a plain Password set directly takes priority over the stored
            // encrypted form.
            get
            {
                // If user enter a password then use it
                if (!string.IsNullOrEmpty(Password))
                {
                    return Password;
                }

                // Empty string as default
                if (string.IsNullOrEmpty(PasswordEncrypted))
                {
                    return "";
                }

                // A decrypt failure yields an empty password instead of throwing, so a corrupt
                // stored value turns into failed authentication rather than an exception in
                // polling.
                try
                {
                    return SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                }
                catch
                {
                    return "";
                }
            }
            // Encrypts into PasswordEncrypted and then clears Password, so after this setter runs
            // the getter always reads from the encrypted copy.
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
                        // An encryption failure silently leaves no stored password.
                        PasswordEncrypted = "";
                    }
                }

                Password = "";
            }
        }

        /// <summary>
        /// Exported and saved in database
        /// </summary>
        public string PasswordEncrypted { get; set; }

        public MPDUSocket() : base()
        {
        }

        /// <summary>
        /// Constructor of MPDU object 
        /// </summary>
        /// <param name="name">Object name</param>
        /// <param name="ip">Device IP address</param>
        /// <param name="port">Device IP port</param>
        /// <param name="login">Device login</param>
        /// <param name="password">Device password</param>
        public MPDUSocket(string name, string ip, int port, string login, string password) : base(name, ip, port)
        {
            Login = login;

            // Routed through the setter so the supplied password is stored encrypted and Password
            // is left empty.
            DecryptedPassword = password;
        }

        /// <summary>
        /// Get data from device
        /// </summary>
        /// <param name="fileName">In this case particular static JSON file</param>
        /// <returns>Returns data</returns>
        protected string GetDataJsonStatic(string fileName)
        {
            // Static configuration files are read from the read/set endpoint with a 1000 ms
            // timeout; "fileName" is a query string that may join several sections with "&".
            return SendRequest(String.Format("{0}/api/v1/read/set/?{1}", GetUrl(), fileName), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        /// <summary>
        /// Get data from device
        /// </summary>
        /// <param name="fileName">In this case particular static JSON file</param>
        /// <returns>Returns data</returns>
        protected string GetDataJsonStaticHttps(string fileName)
        {
            // Same as the plain variant but built from GetUrlLk4, which the HTTPS path uses.
            return SendRequest(String.Format("{0}/api/v1/read/set/?{1}", GetUrlLk4(), fileName), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        /// <summary>
        /// Get dynamic data from device
        /// </summary>
        /// <param name="fileName">In this case particular dynamic JSON file</param>
        /// <returns>Returns data</returns>
        protected string GetDataJsonDynamic(string fileName)
        {
            // Dynamic status values come from the read/status endpoint, also with a 1000 ms
            // timeout.
            return SendRequest(String.Format("{0}/api/v1/read/status/?{1}", GetUrl(), fileName), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        /// <summary>
        /// Get dynamic data from device
        /// </summary>
        /// <param name="fileName">In this case particular dynamic JSON file</param>
        /// <returns>Returns data</returns>
        protected string GetDataJsonDynamicHttps(string fileName)
        {
            return SendRequest(String.Format("{0}/api/v1/read/status/?{1}", GetUrlLk4(), fileName), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        /// <summary>
        /// Checks if device is answering
        /// </summary>
        /// <returns>true if device is answering otherwise false</returns>
        protected bool DeviceIsAnswering()
        {
            // The sleeps pace the polling loop; Worker calls this in a tight loop with no other
            // delay, so removing them floods the device with requests.
            Thread.Sleep(300);
            string dynamicAnswer = "";
            string staticAnswer = "";
            // IsHttps is treated as 0 or 1 only; any other value sends no request, leaves both
            // answers empty and the poll counts as a failure.
            if(IsHttps == 0)
            {
                dynamicAnswer = GetDataJsonDynamic("iDValues&i2cValues&boardValues&outValues&dsValues");
                Thread.Sleep(250);
                staticAnswer = GetDataJsonStatic("outConfig");
            }
            else if (IsHttps == 1)
            {
                dynamicAnswer = GetDataJsonDynamicHttps("iDValues&i2cValues&boardValues&outValues&dsValues");
                Thread.Sleep(250);
                staticAnswer = GetDataJsonStaticHttps("outConfig");
            }

            // Both answers must be non-empty and ifPermanentConnection must be false for the poll
            // to count as answering; dynamic data is applied before static data.
            if (!ifPermanentConnection && !string.IsNullOrEmpty(dynamicAnswer) && !string.IsNullOrEmpty(staticAnswer))
            {
                UpdateDynamicData(dynamicAnswer);
                UpdateStaticData(staticAnswer);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates dynamic data of device
        /// </summary>
        /// <param name="answer">Answer of device</param>
        protected void UpdateDynamicData(string answer)
        {
            // The device answer is treated as a flat object of string values; a nested object or a
            // non-string value makes deserialization throw.
            var mpduJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(answer);
            int var; bool state; double value;
            string name, unit;

            // Counters assign readings to children by position, so values are matched to outputs
            // and inputs by the order keys appear in the JSON, not by key name.
            int numberOutput = 0, numberInputAnalog = 0, numberInputDigital = 0, numberMeasurePower = 0;
            foreach (var kvp in mpduJson)
            {
                //Output
                if (kvp.Key.Contains("out") && !kvp.Key.Contains("Auto"))
                {
                    var = int.Parse(kvp.Value);
                    state = var != 0;

                    SetOutputState(numberOutput, state);
                    numberOutput++;
                }
                // Input for temp and i2c sensors 
                if (!kvp.Key.Contains("out") && !kvp.Key.Contains("R") && !kvp.Key.Contains("ct") && !kvp.Key.Contains("Value") && !kvp.Key.Contains("aren") && !kvp.Key.Contains("os"))
                {
                    value = double.Parse(kvp.Value, CultureInfo.InvariantCulture);
                    SetAnalogInputValuePDU(numberInputAnalog, value);
                    numberInputAnalog++;
                }
                // Digital input
                if (kvp.Key.Contains("Value"))
                {
                    var = int.Parse(kvp.Value);
                    if (var == 0 || var == 1)
                    {
                        // Inverted: device value 0 becomes state true and 1 becomes false. Values
                        // other than 0 and 1 are skipped and do not advance the counter.
                        state = !(var == 1);
                        SetMpduInputState(numberInputDigital, state);
                        numberInputDigital++;
                    }
                }
                //Measure Power 
                if (kvp.Key.Contains("Rms") || kvp.Key.Contains("ctive"))
                {
                    value = double.Parse(kvp.Value, CultureInfo.InvariantCulture);
                    name = kvp.Key;
                    unit = GetMeasurePowerByUnit(name);
                    // The number of power readings is counted but not used further.
                    DisplayPowerValuePDU(GetNameChange(name), value, unit);
                    numberMeasurePower++;
                }

            }
        }

        /// <summary>
        /// Updates static data of device
        /// </summary>
        /// <param name="answer">Answer of device</param>
        protected void UpdateStaticData(string answer)
        {
            // Only keys containing "Reset" are used, assigned to sockets in the order they appear.
            var mpduJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(answer);
            int var;
            int numberReset = 0;
            foreach (var kvp in mpduJson)
            {
                if (kvp.Key.Contains("Reset"))
                {
                    var = int.Parse(kvp.Value);
                    RefreshResetTime(numberReset, var);
                    numberReset++;
                }
            }
        }

        /// <summary>
        /// Display measeure result
        /// </summary>
        /// <param name="name">Object name</param>
        /// <param name="unit">Unit</param>
        /// <param name="value">Value</param>
        protected void DisplayPowerValuePDU(string name, double value, string unit)
        {
            MeasureResult measureResult = new MeasureResult
            {
                Key = name,
                Value = value,
                Unit = unit
            };
            // Power readings are recorded on the device itself, not on a child object.
            Kernel.Instance.SetMeasure(this, measureResult);
        }

        /// <summary>
        /// Change original network name with new name in MPDU
        /// </summary>
        /// <param name="name">Object name</param>
        /// <returns>Returns new name</returns>
        public string GetNameChange(string name)
        {
            // Unknown names return an empty string; the default branch calls ToString without
            // using the result and leaves it empty.
            string newName = "";

            switch (name)
            {
                case "uRms":
                    newName = "UAC";
                    break;
                case "iRms":
                    newName = "IAC";
                    break;
                case "pActive":
                    newName = "PActive";
                    break;
                case "pReactive":
                    newName = "PReactive";
                    break;
                default:
                    newName.ToString();
                    break;
            }

            return newName;
        }

        /// <summary>
        /// Get unit for value
        /// </summary>
        /// <param name="name">Object name</param>
        /// <returns>Returns correct unit based on object name</returns>
        public string GetMeasurePowerByUnit(string name)
        {
            // Unknown names get an empty unit string.
            string unit = "";

            switch (name)
            {
                case "uRms":
                    unit = "V";
                    break;
                case "iRms":
                    unit = "A";
                    break;
                case "pActive":
                    unit = "W";
                    break;
                case "pReactive":
                    unit = "var";
                    break;
                default:
                    unit.ToString();
                    break;
            }

            return unit;
        }

        /// <summary>
        /// Get device children
        /// </summary>
        protected void GetChildren()
        {
            // Refreshes the children cache; RefreshResetTime uses this list and needs it to have
            // been filled first.
            children = AppObjects.Instance.GetAppObjectsForParentId(Id);
        }

        /// <summary>
        /// Start worker thread
        /// </summary>
        protected void StartThread()
        {
            Thread thread = new Thread(Worker);
            // The counter is reset before the thread starts, so each new connection gets a fresh
            // count of failed polls.
            connectAttempts = 0;

            // Background thread so it does not keep the process alive; the loop exits only when
            // IsConnected turns false.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Thread worker
        /// </summary>
        protected void Worker()
        {
            while (IsConnected)
            {
                if (DeviceIsAnswering())
                {
                    connectAttempts = 0;
                    // A successful poll clears the failure count and polls again straight away.
                    continue;
                }

                // Failures are counted only while the last connection log is DEVICE_CONNECT.
                if (lastConnectionLogType == LogType.DEVICE_CONNECT)
                {
                    connectAttempts++;

                    // On the 5th attempt create a log and display on details tab
                    if (connectAttempts == 5)
                    {
                        AddLogAndSetDeviceState(LogType.DEVICE_NOT_RESPONDING);

                        SetAllChildrenDefaultState(false);
                    }
                }
            }
        }

        /// <summary>
        /// Force connect device
        /// </summary>
        /// <returns>If successfull return true</returns>
        protected override bool ForceConnect()
        {
            if (!string.IsNullOrEmpty(Password))
                DecryptedPassword = Password;
            // A connection is accepted only when generalConfig reports a software version.
            if (CanConnect())
            {
                AddLogAndSetDeviceState(LogType.DEVICE_CONNECT);
                SetAllChildrenDefaultState(true);

                StartThread();

                return true;
            }

            // The failure is logged only on the first failure after a connect or from an unknown
            // state, so repeated failed attempts do not log repeatedly.
            if (lastConnectionLogType == LogType.DEVICE_CONNECT ||
                lastConnectionLogType == LogType.UNKNOWN)
            {
                AddLogAndSetDeviceState(LogType.DEVICE_NOT_CONNECT);
                SetAllChildrenDefaultState(false);
            }
            return false;
        }

        /// <summary>
        /// Sets state of all children of device
        /// </summary>
        /// <param name="value">Current state</param>
        protected void SetAllChildrenDefaultState(bool value)
        {
            // Reloads children every call so newly added objects are covered.
            GetChildren();

            foreach (var child in children) // Sets all states
            {
                if (child is AnalogInput) // Analog input with its unit, name and Nb has some default value which needs to be sets-
                {
                    // Analog inputs are zeroed only when marking connected; on disconnect they
                    // keep their last value.
                    if (value == true)
                    {
                        Kernel.Instance.SetValue(child, 0);
                    }
                }
                Kernel.Instance.SetState(child, State.connected, value);
            }
        }

        /// <summary>
        /// Set state of output
        /// </summary>
        /// <param name="nb">Output Nb</param>
        /// <param name="state">Output state</param>
        protected void SetOutputState(int nb, bool state)
        {
            // Device outputs are counted from 0 and child Nb from 1, so index 0 maps to Nb 1.
            Output output = AppObjects.Instance.GetSystemElemsOfType<Output>(Id).FirstOrDefault(x => x.Nb == nb + 1);

            // Logs only when the output is connected and SetState reports the state actually
            // changed, so repeated polls with the same value do not log.
            if (output != null && output.IsConnected && Kernel.Instance.SetState(output, State.on, state))
            {
                string message = state ? dictionary.Instance["Output on"] : dictionary.Instance["Output off"];
                LogType logType = state ? LogType.OUTPUT_ON : LogType.OUTPUT_STANDBY;
                Kernel.Instance.AddLog(new DeviceLog(logType, output, output.Name, message, DateTime.Now, true));
            }
        }

        /// <summary>
        /// Set digital input state
        /// </summary>
        /// <param name="nb">Input Nb</param>
        /// <param name="state">Input state</param>
        protected void SetMpduInputState(int nb, bool state)
        {
            Input input = AppObjects.Instance.GetSystemElemsOfType<Input>(Id).FirstOrDefault(x => x.Nb == nb + 1);

            // GetMpduType sends a request to the device, and it runs only after SetState succeeds,
            // so each logged change costs one extra HTTP call.
            if (input != null && input.IsConnected && (Kernel.Instance.SetState(input, State.on, state)) && GetMpduType() == TypeDevice.MPDUSOCKET)
            {
                string message = state ? dictionary.Instance["Input on"] : dictionary.Instance["Input off"];
                LogType logType = state ? LogType.INPUT_ON : LogType.INPUT_STANDBY;
                Kernel.Instance.AddLog(new DeviceLog(logType, input, input.Name, message, DateTime.Now, true));
            }
        }

        /// <summary>
        /// Set analog input value
        /// </summary>
        /// <param name="nb">Input Nb</param>
        /// <param name="value">Input value</param>
        protected void SetAnalogInputValuePDU(int nb, double value)
        {
            // Analog children are matched by position, with Nb being the index plus 1.
            AppObject input = AppObjects.Instance.GetSystemElemsOfType<AnalogInput>(Id).FirstOrDefault(x => x.Nb == nb + 1);

            if (input != null)
            {
                if (input is TemperatureSensorMpdu || input is TemperatureI2CMpdu)
                {
                    // A reading of exactly -60 is handled as a missing sensor for temperature
                    // children; connection is logged only when the state actually changes.
                    if (input.IsConnected && value == -60)
                    {
                        Kernel.Instance.SetState(input, State.connected, false);
                        Kernel.Instance.AddLog(new DeviceLog(LogType.INPUT_DISCONNECT, input, input.Name, "Sensor", DateTime.Now, true));
                    }
                    else if (!input.IsConnected && value != -60)
                    {
                        Kernel.Instance.SetState(input, State.connected, true);
                        Kernel.Instance.AddLog(new DeviceLog(LogType.INPUT_CONNECT, input, input.Name, "Sensor", DateTime.Now, true));
                    }
                }

                // Values are stored only for connected inputs, so a -60 reading that just
                // disconnected a sensor is not saved.
                if (input.IsConnected)
                {
                    Kernel.Instance.SetValue(input, value);
                    AnalogInput analogInput = input as AnalogInput;
                    if (analogInput != null)
                    {
                        MeasureResult measure = new MeasureResult(analogInput.GetMeasureNameByUnit());
                        measure.Value = value;
                        measure.Unit = analogInput.Unit;
                        Kernel.Instance.SetMeasure(analogInput, measure);
                    }
                }
            }
        }

        /// <summary>
        /// Disconnect device
        /// </summary>
        /// <returns>Returns true if success</returns>
        public override bool Disconnect()
        {
            // Marks the device and its children disconnected before the base disconnect runs.
            Kernel.Instance.SetState(this, State.connected, false);

            SetAllChildrenDefaultState(false);

            return base.Disconnect();
        }

        /// <summary>
        /// Get MPDU type based on project version from JSON
        /// </summary>
        /// <returns>Returns type of MPDU</returns>
        protected TypeDevice GetMpduType()
        {
            TypeDevice type = TypeDevice.UNKNOWN;

            string dat = "";
            // As with polling, an IsHttps value other than 0 or 1 gives UNKNOWN.
            if(IsHttps == 0)
            {
                dat = GetDataJsonStatic("generalConfig");
            }
            else if (IsHttps == 1)
            {
                dat = GetDataJsonStaticHttps("generalConfig");
            }

            if (!string.IsNullOrEmpty(dat))
            {
                // Any readable generalConfig with a non-null softwareVersion counts as this device
                // type.
                if (JsonConvert.DeserializeObject<PDUGeneralConfig>(dat).SortwareVersion != null)
                    type = TypeDevice.MPDUSOCKET;
            }
            return type;
        }

        /// <summary>
        /// Simple function which check if PDU can be connected
        /// </summary>
        /// <returns>Returns true if succesfull</returns>
        protected bool CanConnect()
        {
            // Info about device
            if (GetMpduType() == TypeDevice.MPDUSOCKET)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Function which do command. Call before this function we should check if this device has in PossibleOrders selected order,
        /// this can be done by IsPossibleOrder() function, and we should check if device IsConnected.
        /// </summary>
        /// <param name="order">Order (Action which will be executed)</param>
        internal override void DoCommand(Order order)
        {
            // Orders are ignored while disconnected.
            if (IsConnected)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOnSockets:
                        SetAllSocketsOnDevice(true);
                        break;
                    case OrderKind.turnOffSockets:
                        SetAllSocketsOnDevice(false);
                        break;
                    case OrderKind.switchSockets:
                        SwitchAllOutputsOnDevice();
                        break;
                }
            }
        }

        /// <summary>
        /// Switch output
        /// </summary>
        /// <param name="nb">Output Nb</param>
        public void SwitchOutputOnDevice(int nb)
        {
            StringBuilder builder = new StringBuilder();
            // Create HTTP url
            if (IsHttps == 0)
            {
                builder.Append("http://");
            }
            else if(IsHttps == 1)
            {
                builder.Append("https://");
            }
            builder.Append(String.Format("{0}:{1}", IP, Port));
            builder.Append(String.Format("/api/v1/save/?out=out{0}", nb));
            // A switch request targets out{nb} directly with no adjustment of the number.
            SendRequest(builder.ToString(), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        /// <summary>
        /// Set output
        /// </summary>
        /// <param name="nb">Output Nb</param>
        /// <param name="state">Output state</param>
        public void SetOutputOnDevice(int nb, bool state)
        {
            StringBuilder builder = new StringBuilder();
            // Create HTTP url
            
            if (IsHttps == 0)
            {
                builder.Append("http://");
            }
            else if (IsHttps == 1)
            {
                builder.Append("https://");
            }
            builder.Append(String.Format("{0}:{1}", IP, Port));

            // Nb 9 is sent as out8, so Nb 8 and 9 both address out8; other numbers are sent
            // unchanged.
            if ((nb - 1) == 8) // Hard coded for out9 because the outputs in teh mpdu are named from 1-8
            {
                builder.Append(String.Format("/api/v1/save/?out{0}={1}", (nb - 1), (state == true ? 1 : 0)));
            }
            else
            {
                builder.Append(String.Format("/api/v1/save/?out{0}={1}", nb, (state == true ? 1 : 0)));
            }
            SendRequest(builder.ToString(), new NetworkCredential(Login, DecryptedPassword), 1000);
        }

        /// <summary>
        /// Set all sockets on device
        /// </summary>
        /// <param name="state">Socket state</param>
        private void SetAllSocketsOnDevice(bool state)
        {
            // Only sockets 1 to 7 are set, one per second, so the call blocks for about 7 seconds
            // on the calling thread.
            for (int i = 1; i <= 7; i++)
            {
                SetOutputOnDevice(i, state);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Switch all sockets on device
        /// </summary>
        private void SwitchAllOutputsOnDevice()
        {
            // Same 1 to 7 range and 1 s pacing as SetAllSocketsOnDevice.
            for (int i = 1; i <= 7; i++)
            {
                SwitchOutputOnDevice(i);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Refresh reset time
        /// </summary>
        /// <param name="nb">Output Nb</param>
        /// <param name="value">Value</param>
        private void RefreshResetTime(int nb, int value)
        {
            // children must already have been loaded by GetChildren, otherwise this throws; socket
            // Nb is index plus 1.
            SocketMpdu socket = children.OfType<SocketMpdu>().ToList().Find(item => item.Nb == nb + 1);
            if (socket != null)
            {
                socket.ResetTime = value;
            }
        }

        /// <summary>
        /// Return Actual Measure Data for all MPDU
        /// </summary>
        public List<MeasureResult> ActualMeasureData { get; set; }

        /// <summary>
        /// Add new measure result or update existing
        /// </summary>
        /// <param name="data">New measure data</param>
        /// <returns>result</returns>
        public bool AddOrUpdateMeasure(MeasureResult data)
        {
            // Any exception, including ActualMeasureData being null, leads to a false result
            // rather than being raised.
            try
            {
                MeasureResult measure = (from x in ActualMeasureData
                                         where x.IsSimilar(data)
                                         select x).FirstOrDefault();

                if (measure != null)
                {
                    // An existing similar entry only takes the new Value; its other fields stay as
                    // they were.
                    measure.Value = data.Value;
                }
                else
                {
                    ActualMeasureData.Add(data);
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }
        /// <summary>
        /// Set measure settings
        /// </summary>
        /// <param name="appObjectWithAcualValue">App object</param>
        public void SetMeasureChanged(AppObject appObjectWithAcualValue)
        {
            IMeasurment deviceWithAcualValue = appObjectWithAcualValue as IMeasurment;
            if (deviceWithAcualValue != null)
            {
                // The lists are assigned by reference and not copied, so both objects then share
                // them.
                ActualMeasureData = deviceWithAcualValue.ActualMeasureData;
                MeasureSettings = deviceWithAcualValue.MeasureSettings;
            }
        }

        /// <summary>
        /// Return list of possible commands
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A new list on each read.
                return new List<Order>
                        {
                            new Order(OrderKind.turnOnSockets),
                            new Order(OrderKind.turnOffSockets),
                            new Order(OrderKind.switchSockets)
                        };
            }
        }
        /// <summary>
        /// Return measure settings
        /// </summary>
        [XmlIgnore]
        public List<MeasureSettings> MeasureSettings { get; set; }
    }
}
