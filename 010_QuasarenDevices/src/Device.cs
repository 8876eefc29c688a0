/*
 * Abstract base for the program's devices. It holds the channels that subclasses supply, digital
 * inputs and outputs kept in a VariablesDevice, name-change events, tamper timing in DeviceStats,
 * an idle-use stamp and a static routine that lays out camera streams in channel pairs. OpenInit
 * is the load sequence and its order matters: variables are set up, a stored ChannelList replaces
 * Channels, isLoaded then makes ChannelList mirror Channels, streams are topped up and laid out,
 * the inputs map is refreshed and each channel is opened. GetInputsCollection builds the inputs
 * map r once, and UpdateInputs repoints it at the current DIO inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Devices;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Enums.WatchDog;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Interfaces.WatchDog;
using Quasaren.Common;
using Quasaren.Net.RtspServer;
using Quasaren.Common.Static;
using Quasaren.Common.Base.DIO;
using Quasaren.Globalizator;
using Quasaren.Common.Enums.InputOutput;

namespace Quasaren.Devices
{
    /// <summary>
    /// Fields marked NonSerialized are not written by binary serialization. After binary
    /// deserialization they hold their type's default value, not their initializer.
    /// </summary>
    [Serializable]
    public abstract class Device : QuasarenObject, IDevice, IWatchDogElement
    {
        /// <summary>
        /// These texts are public and mutable. The static constructor runs after these
        /// initializers, so the translator call happens before other code first reads any of them.
        /// </summary>
        public static string text_LogDeviceInput = "Input changed";
        public static string text_LogDeviceOutputOn = "Output on";
        public static string text_LogDeviceOutputOff = "Output off";
        public static string text_deviceChannelsCount = "Channels count: ";
        public static string text_deviceDescription = "Description: ";

        static Device()
        {
            Globalizator.Globalizator.TranslateStaticStrings(typeof(Device), "");
        }

        /// <summary>
        /// ConfigureStreamMode writes DateTime.Now here after each layout pass it applies. The
        /// field is not serialized.
        /// </summary>
        [NonSerialized]
        private DateTime configStamp;
        /// <summary>
        /// Stamp mowiacy kiedy ostatnio byla zmieniona konfiguracja urzadzenia
        /// </summary>
        [XmlIgnore]
        public DateTime ConfigStamp {
            get {
                return configStamp;
            }
            set {
                configStamp = value;
            }
        }

        /// <summary>
        /// Starts at PROCESS and is exposed through WatchDogStat. It is internal, so other types in
        /// this assembly can set it directly.
        /// </summary>
        [NonSerialized]
        internal WatchDogStatusElement watchDogStat = WatchDogStatusElement.PROCESS;

        /// <summary>
        /// When this is null or empty, ModelName returns the supported-types dictionary entry for
        /// Type instead.
        /// </summary>
        private string _modelName;
        public string ModelName {
            get {
                if(string.IsNullOrEmpty(_modelName))
                    return DeviceTypeSupported.Dictionary[Type];

                return _modelName;
            }
            set => _modelName = value;
        }
        /// <summary>
        /// Backing field of Type, which is serialized to XML as ModelType. OpenInit and
        /// GetInputsCollection branch on it directly.
        /// </summary>
        protected DeviceType devType; // trzeba serializowac bo jest inny niz kontrolka
        /// <summary>
        /// Invoked by the Name setter after the NameChanged event, and only when the name actually
        /// changes. It is excluded from both binary and XML serialization.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public Action DeviceNameChanged;

        private bool isOnBoardPTZ = true;
        public virtual bool IsOnBoardPTZ
        {
            get
            {
                return isOnBoardPTZ;
            }
        }

        private bool isOnBoardSerial = true;
        public virtual bool IsOnBoardSerial
        {
            get
            {
                return isOnBoardSerial;
            }
        }
        /// <summary>
        /// True while the last tamper lies within two seconds of the current time.
        /// </summary>
        public virtual bool IsSabotage
        {
            get
            {
                DateTime timeNow = DateTime.Now;

                // A tamper stamp later than now, for example after the clock moved back, is reset
                // to MinValue, so this getter writes to Stats.
                if (Stats.TimestampLastTamper > timeNow)
                    Stats.TimestampLastTamper = DateTime.MinValue;

                // Example: a tamper at 12:00:00.0 read at 12:00:01.5 compares 12:00:02 <
                // 12:00:01.5, which is false, so the result is true. Read at 12:00:02.5 it gives
                // false. At exactly two seconds the result is still true. MinValue, meaning no
                // tamper, gives false.
                return Stats.TimestampLastTamper.AddSeconds(2) < timeNow ? false : true;
            }
        }

        protected int id = 0;

        /// <summary>
        /// Holds the DIO object and the NameChanged subscribers. InitVar recreates it when it is
        /// null.
        /// </summary>
        protected VariablesDevice varDevice = new VariablesDevice();

        /// <summary>
        /// Applies a stream layout to each pair of channels, taking index i as the main camera c
        /// and index i+1 as the second camera s. Only IP devices with a root object are handled,
        /// and QUASAREN devices are left alone. Returns true when the layout was applied.
        /// </summary>
        public static bool ConfigureStreamMode(IDevice device, DeviceStreamMode streamMode)
        {
            // Only IDeviceIP instances get a layout. A null device or any other kind returns false
            // with nothing changed.
            if (device != null && device is IDeviceIP)
            {
                // na razie tylko dla kamer IP, jak bedzie trzeba no to bedzie, conajmniej dla zwyklych kamer
                // QUASAREN device manager ma wlasny sposob konfigurowania strumieni
                if (device is IDradeRa || Quasaren.Common.Root.BaseQuasarenRoot == null)
                    return false;

                // c and s are declared outside the loop and reset for each pair, so a pair without
                // a camera at one index leaves that one null.
                ICamera c = null;
                ICamera s = null;

                // jezeli jest dwustron obrazu:
                // not first cam - second video stream disable
                // first camera - main
                // second camera - second stream division

                var list = device.Channels;
                // Channels are taken in pairs (0,1), (2,3) and so on. With five channels, the last
                // pass has c at index 4 and s left null.
                for (int i = 0; i < list.Count; i += 2)
                {
                    c = null;
                    s = null;

                    if (i < list.Count)
                        if (list[i] != null && list[i] is ICamera)
                            c = (ICamera)device.Channels[i];

                    // A slot is filled only when its channel is an ICamera. A null or non-camera
                    // channel leaves the slot null, and the paired cases below then skip the pair.
                    if (i + 1 < list.Count)
                        if (list[i + 1] != null && list[i + 1] is ICamera)
                            s = (ICamera)device.Channels[i + 1];

                    // When nobody is logged in or the login belongs to a SYSTEM_ADMIN group, both
                    // cameras become visible. For other users, visibility is copied from the
                    // registered device with the same QuasarenId, whose cameras are looked up by
                    // their own QuasarenId.
                    if (Quasaren.Common.Root.BaseQuasarenRoot.CurrentLogin == null || Quasaren.Common.Root.BaseQuasarenRoot.CurrentLogin.User.OwnerGroup.GroupType == GroupType.SYSTEM_ADMIN) // QuasarenManager
                    {
                        if (c != null)
                            c.Visible = true;

                        if (s != null)
                            s.Visible = true;
                    }
                    else
                    {
                        IDevicesContainer devices = Quasaren.Common.Root.BaseQuasarenRoot.Devices;
                        if (c != null)
                            c.Visible = devices.GetDeviceById(device.QuasarenId).GetCameraById(c.QuasarenId).Visible;

                        if (s != null)
                            s.Visible = devices.GetDeviceById(device.QuasarenId).GetCameraById(s.QuasarenId).Visible;
                    }

                    ((DeviceIP)device).StreamMode = streamMode;
                    // StreamMode is stored on every pass with the same value. A mode without a
                    // case below leaves the cameras unchanged, but the mode is still stored and
                    // the method still returns true.
                    switch (((DeviceIP)device).StreamMode)
                    {
                        // Both cameras take c as main and division source. s is disabled and
                        // hidden, overriding the visibility set above. This needs both cameras, so
                        // a lone last camera is left as is.
                        case DeviceStreamMode.MAIN_AND_SECOND_STREAM:
                            if (c != null && s != null)
                            {
                                c.StreamMain = c;
                                c.StreamDivision = c;
                                c.CameraStreamMode = CameraStreamMode.ONLY_STREAM_MAIN;
                                c.Enabled = true;

                                s.StreamMain = c;
                                s.StreamDivision = c;
                                s.CameraStreamMode = CameraStreamMode.NOT_SET;
                                s.Enabled = false;
                                s.Visible = false;
                            }
                            break;
                        // Each camera is its own source: c shows only main, s shows only division,
                        // and both stay enabled.
                        case DeviceStreamMode.INDEPENDENT_STREAMS:
                            if (c != null && s != null)
                            {
                                c.StreamMain = c;
                                c.StreamDivision = c;
                                c.CameraStreamMode = CameraStreamMode.ONLY_STREAM_MAIN;
                                c.Enabled = true;

                                s.StreamMain = s;
                                s.StreamDivision = s;
                                s.CameraStreamMode = CameraStreamMode.ONLY_STREAM_DIVISION;
                                s.Enabled = true;
                            }
                            break;
                        // c takes s as its division source and s takes c as its main source, so
                        // the pair share sources. s gets MAIN_AND_DIVISION_CHANGEABLE.
                        case DeviceStreamMode.EACH_STREAM_MAIN_AND_DIVISION:
                            if (c != null && s != null)
                            {
                                c.StreamMain = c;
                                c.StreamDivision = s;
                                c.CameraStreamMode = CameraStreamMode.ONLY_STREAM_MAIN;
                                c.Enabled = true;

                                s.StreamMain = c;
                                s.StreamDivision = s;
                                s.CameraStreamMode = CameraStreamMode.MAIN_AND_DIVISION_CHANGEABLE;
                                s.Enabled = true;
                            }
                            break;

                        // Each camera is handled on its own, so a lone camera also becomes an
                        // enabled, self-sourced, main-only stream. OpenInit forces this mode for
                        // the listed decoder types.
                        case DeviceStreamMode.NO_PIP_AND_SECOND_STREAM:
                            if (c != null)
                            {
                                c.StreamMain = c;
                                c.StreamDivision = c;
                                c.CameraStreamMode = CameraStreamMode.ONLY_STREAM_MAIN;
                                c.Enabled = true;
                            }

                            if (s != null)
                            {
                                s.StreamMain = s;
                                s.StreamDivision = s;
                                s.CameraStreamMode = CameraStreamMode.ONLY_STREAM_MAIN;
                                s.Enabled = true;
                            }
                            break;
                    }
                }

                // Stamped after every layout pass, even when no pair met a case's conditions.
                device.ConfigStamp = DateTime.Now;

                return true;
            }
            return false;
        }

        protected override void InitializeText()
        {
            base.InitializeText();
        }

        /// <summary>
        /// SupportGetChannelNames is a virtual call made in a constructor, so a subclass override
        /// runs before the subclass constructor body and cannot rely on fields that body sets.
        /// </summary>
        public Device()
        {
            Globalizator.Globalizator.TranslateStrings(this);

            IsChannelNamesFromDevice = SupportGetChannelNames();
        }

        public Device(QuasarenObject owner) : base(owner)
        {
            Globalizator.Globalizator.TranslateStrings(this);

            IsChannelNamesFromDevice = SupportGetChannelNames();
        }

        public virtual ReturnCode ReloadConfiguration()
        {
            return ReturnCode.CMD_NOT_IMPLEMENTED;
        }

        public virtual ReturnCode ProcessEventFrame(object sender, DataFlowEventArgs e)
        {
            return ReturnCode.CMD_NOT_IMPLEMENTED;
        }

        [field: NonSerialized]
        public virtual event DeviceEventHandler InitializeCompleted;

        /// <summary>
        /// Subscriptions are stored on the varDevice event, and OnNameChanged raises them with this
        /// device as sender.
        /// </summary>
        public virtual event DeviceEventHandler NameChanged
        {
            add
            {
                varDevice.NameChanged += value;
            }
            remove
            {
                varDevice.NameChanged -= value;
            }
        }

        [XmlElement("ModelType")]
        public DeviceType Type
        {
            get
            {
                return devType;
            }
            set
            {
                devType = value;
            }
        }

        public virtual IDecoder Decoder
        {
            get
            {
                return null;
            }
        }

        [Browsable(false)]
        public virtual int ChannelsCount
        {
            get
            {
                if (Channels != null)
                    return Channels.Count;
                else
                    return 0;
            }
        }

        [XmlIgnore]
        public abstract List<IChannel> Channels { get; }

        public abstract ReturnCode InitDevice();

        [NonSerialized]
        private List<CameraChannel> channelList;
        /// <summary>
        /// The list is created on first read. Until OpenInit sets isLoaded, each read returns the
        /// stored list as is. After that, each read clears it and refills it from Channels, casting
        /// each channel to CameraChannel, so a channel of another type makes the getter throw
        /// InvalidCastException.
        /// </summary>
        public List<CameraChannel> ChannelList
        {
            get
            {
                if (channelList == null)
                {
                    channelList = new List<CameraChannel>();
                }

                if (isLoaded)
                {
                    channelList.Clear();
                    foreach (CameraChannel c in Channels)
                    {
                        channelList.Add(c);
                    }
                }

                return channelList;
            }
        }

        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                // Setting the same name does nothing. A different name updates the base, raises
                // NameChanged and then invokes DeviceNameChanged, in that order.
                if (value != base.Name)
                {
                    base.Name = value;

                    OnNameChanged(new DeviceEventArgs(this));

                    DeviceNameChanged?.Invoke();
                }
            }
        }

        public virtual void ChannelAdd(IChannel chn)
        {
            Channels.Add(chn);
        }

        public virtual bool ChannelRemove(IChannel chn)
        {
            if (Channels.Remove(chn))
            {
                return true;
            }
            else
                return false;
        }

        public virtual int GetChannelId(IChannel chn)
        {
            return Channels.IndexOf(chn);
        }

        protected bool isInFilter = true;

        [XmlIgnore]
        public bool IsInFilter
        {
            get
            {
                return isInFilter;
            }
            set
            {
                isInFilter = value;
            }
        }

        protected virtual void OnNameChanged(DeviceEventArgs e)
        {
            varDevice.OnNameChanged(this, e);
        }

        /// <summary>
        /// Links the I/O back to this device before use: it ensures varDevice exists, sets this
        /// device as DIO owner and sets each input's and output's Dev. The Inputs and Outputs lists
        /// are null-checked separately.
        /// </summary>
        protected override ReturnCode InitVar()
        {
            if (varDevice == null)
                varDevice = new VariablesDevice();

            DIO.Owner = this;
            if (DIO.Inputs != null)
            {
                foreach (DI input in DIO.Inputs)
                {
                    input.Dev = this;

                }
            }
            if (DIO.Outputs != null)
            {
                foreach (DO output in DIO.Outputs)
                {
                    output.Dev = this;
                }
            }

            if (Channels != null)
                foreach (IQuasarenObject chn in Channels)
                {
                }

            return base.InitVar();
        }

        public virtual ReturnCode RunAllCameras()
        {
            return ReturnCode.DEVICE_DONT_SUPPORT_CMD;
        }

        public virtual ICamera GetCamera(int chn)
        {
            return null;
        }

        /// <summary>
        /// Returns the first channel whose QuasarenId matches, cast as ICamera. It returns null
        /// when no channel matches or the match is not a camera. Any exception while walking
        /// Channels, including a null list, is swallowed and also gives null.
        /// </summary>
        public virtual ICamera GetCameraById(int id)
        {
            try
            {
                foreach (IQuasarenObject chn in Channels)
                {
                    if (chn.QuasarenId == id)
                    {
                        return chn as ICamera;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Only channels that are RTP media sources are compared, using exact string equality on
        /// Path. Exceptions are not caught here.
        /// </summary>
        public virtual ICamera GetCameraByPath(string path)
        {
            foreach (IQuasarenObject chn in Channels)
            {
                Net.NvRTP.Rtp.IRtpMediaSource rtp = chn as Net.NvRTP.Rtp.IRtpMediaSource;
                if (rtp != null)
                {
                    if (rtp.Path == path)
                    {
                        return chn as ICamera;
                    }
                }
            }
            return null;
        }

        public override IQuasarenObject GetQuasarenObject(int _quasarenId)
        {
            foreach (IQuasarenObject chn in Channels)
            {
                if (chn.QuasarenId == _quasarenId)
                {
                    return chn;
                }
            }
            return null;
        }

        /// <summary>
        /// False until OpenInit has copied the stored ChannelList into Channels. It is not
        /// serialized, so a deserialized device starts unloaded.
        /// </summary>
        [NonSerialized]
        private bool isLoaded = false;
        public override string OpenInit(ICmd cmd)
        {
            InitializeText();
            InitVar();

            // Both status lines are written only when cmd is non-null. The channel count shown is
            // taken before the stored list is copied in.
            if (cmd != null) cmd.AddText(text_deviceChannelsCount + Channels.Count.ToString() + " .", WarningsCode.DETAIL, this);
            if (!string.IsNullOrEmpty(Description))  if (cmd != null) cmd.AddText(text_deviceDescription + Description, WarningsCode.DETAIL, this);

            // A non-empty stored ChannelList replaces Channels and, on video devices, Cameras. An
            // empty one leaves both as the subclass built them. isLoaded is still false here, so
            // each read returns the same stored list.
            if (ChannelList.Count > 0)
            {
                Channels.Clear();
                Channels.AddRange(ChannelList);
            }

            IDeviceVideo devVideo = this as IDeviceVideo;
            if (devVideo != null && ChannelList.Count > 0)
            {
                devVideo.Cameras.Clear();
                devVideo.Cameras.AddRange(ChannelList);
            }

            foreach (CameraChannel c in ChannelList)
                c.Parent = this;

            // From here on, ChannelList rebuilds itself from Channels on each read.
            isLoaded = true;

            // Adds streams until Channels.Count reaches MaxCount. Only applies when MaxCount is
            // below 10 and the device is not a QUASAREN device.
            if (this is IDynamicStreams && !(this is IDradeRa) && ((IDynamicStreams)this).MaxCount < 10)
            {
                // Example: MaxCount 4 with one channel gives three AddStream calls. When MaxCount
                // is at or below the count, nothing is added.
                if (((IDynamicStreams)this).MaxCount > Channels.Count)
                {
                    // The number of missing streams is taken once, before any are added.
                    int missingStreams = ((IDynamicStreams)this).MaxCount - Channels.Count;
                    for (int i = 0; i < missingStreams; i++)
                        ((IDynamicStreams)this).AddStream(StaticTexts.text_stream);
                }

                // Only MAIN_AND_SECOND_STREAM is reapplied on load, and only within this
                // dynamic-streams branch.
                if (this is DeviceIP)
                {
                    if (((DeviceIP)this).StreamMode == DeviceStreamMode.MAIN_AND_SECOND_STREAM)
                        ConfigureStreamMode(this, DeviceStreamMode.MAIN_AND_SECOND_STREAM);

                    
                }
            }

            // These decoder types are always laid out as NO_PIP_AND_SECOND_STREAM on load. When
            // the layout runs, this also overwrites their stored StreamMode.
            if (devType == DeviceType.TABOR_DECODER_DT4155 || devType == DeviceType.TABOR_DECODER_DT4188 || devType == DeviceType.TABOR_DECODER_DT4177 || devType == DeviceType.TABOR_DECODER_DT7312)
            {
                ConfigureStreamMode(this, DeviceStreamMode.NO_PIP_AND_SECOND_STREAM);
            }


            UpdateInputs();

            // Channels are opened last, after parents and stream layout are set. Each channel must
            // implement IInit, or the cast throws.
            foreach (IQuasarenObject chn in Channels)
            {
                ((IInit)chn).OpenInit(cmd);
            }
            return "";
        }

        public override string CloseInit(ICmd cmd)
        {
            return "";
        }

        /// <summary>
        /// Supplies the DeviceStats behind Stats. An override that returns a type not derived from
        /// DeviceStats would make Stats return null.
        /// </summary>
        protected override Stats CreateStats()
        {
           return new DeviceStats();
        }

        public DeviceStats Stats
        {
            get
            {
                return base.Stats as DeviceStats;
            }
        }

        [XmlIgnore]
        private DateTime deviceInUseTimeStamp = DateTime.MinValue;
        public void SetDeviceInUseTimeStamp() => deviceInUseTimeStamp = DateTime.Now;
        /// <summary>
        /// A device is in use when SetDeviceInUseTimeStamp was called less than IdleTime minutes
        /// ago. Example: with IdleTime 5 and a stamp at 10:00, 10:04 gives true and 10:06 gives
        /// false. A device never stamped (MinValue) gives false.
        /// </summary>
        public bool IsDeviceInUse()
        {
            if (deviceInUseTimeStamp.AddMinutes(Root.ConnectionManagementSetup.IdleTime) > DateTime.Now && deviceInUseTimeStamp != DateTime.MinValue)
                return true;

            return false;
        }

        [XmlIgnore]
        public WatchDogStatusElement WatchDogStat
        {
            get
            {
                return watchDogStat;
            }
            set
            {
                watchDogStat = value;
            }
        }

        public virtual void WatchDogStart()
        {
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
                return Name;

            return DeviceTypeSupported.Dictionary[Type];
        }

        /// <summary>
        /// An index at or beyond the input count reads as false instead of throwing. GetOutput does
        /// the same for outputs.
        /// </summary>
        public virtual bool GetInput(int ch)
        {
            if (DIO.Inputs.Count > ch)
                return DIO.Inputs[ch].Value;
            else
                return false;
        }

        public virtual bool GetOutput(int ch)
        {
            if (DIO.Outputs.Count > ch)
            {
                return DIO.Outputs[ch].Value;
            }
            else
                return false;
        }

        /// <summary>
        /// Goes through UpdateOutputState, so an out-of-range index is ignored and only a real
        /// change is stored and logged.
        /// </summary>
        public virtual void SetOutput(int ch, bool state)
        {
            UpdateOutputState(ch, state);
        }

        public int InputsCount { get { return DIO.Inputs.Count; } }
        public int OutputsCount { get { return DIO.Outputs.Count; } }

        private bool isChannelNamesFromDevice = false;
        public virtual bool SupportGetChannelNames()
        {
            return false;
        }

        /// <summary>
        /// Reads false whenever SupportGetChannelNames is false, whatever value was stored.
        /// </summary>
        public bool IsChannelNamesFromDevice
        {
            get
            {
                if (!SupportGetChannelNames())
                    return false;

                return isChannelNamesFromDevice;
            }
            set
            {
                isChannelNamesFromDevice = value;
            }
        }

        /// <summary>
        /// Created on first read with this device as owner and kept in varDevice. Setting it also
        /// calls UpdateInputs so the DIGITAL_INPUTS entry follows the new inputs.
        /// </summary>
        public virtual DInOut DIO
        {
            get
            {
                if (varDevice.dio == null)
                    varDevice.dio = new DInOut(this);

                return varDevice.dio;
            }
            set {
                varDevice.dio = value;
                UpdateInputs();
            }
        }

        /// <summary>
        /// Does nothing for an index past the input count or for an unchanged value. Otherwise it
        /// stores the value and logs a high-priority entry. UpdateOutputState does the same for
        /// outputs.
        /// </summary>
        public void UpdateInputState(int inputNb, bool state)
        {
            if (this.DIO.Inputs.Count > inputNb)
                if (this.DIO.Inputs[inputNb].Value != state)
                {
                    this.DIO.Inputs[inputNb].Value = state;

                    string msg = "";
                    if (state)
                        msg = StaticTexts.text_InputOn;
                    else
                        msg = StaticTexts.text_InputOff;

                    // Numbers in the log are 1-based: inputNb 0 with state true logs text_InputOn
                    // followed by " (1)".
                    msg += string.Format(" ({0})", inputNb + 1);

                    Root.LogDevice(LogType.DEVICE_INPUT_STATE, Priority.HIGH, Confirm.RECEIPT, this, null, msg);
                }
        }

        public void UpdateOutputState(int outputNb, bool state)
        {
            if (this.DIO.Outputs.Count > outputNb)
                if (this.DIO.Outputs[outputNb].Value != state)
                {
                    this.DIO.Outputs[outputNb].Value = state;

                    string msg = "";
                    if (state)
                        msg = StaticTexts.text_OutputOn;
                    else
                        msg = StaticTexts.text_OutputOff;

                    msg += string.Format(" ({0})", outputNb + 1);

                    Root.LogDevice(LogType.DEVICE_OUTPUT_STATE, Priority.HIGH, Confirm.RECEIPT, this, null, msg);
                }
        }

        DateTime sabotageLast = default(DateTime);
        /// <summary>
        /// Renews the two-second sabotage window and logs only the change from no sabotage to
        /// sabotage.
        /// </summary>
        protected void OnTamperDetected()
        {
            // The state must be read before the stamp is renewed. Read afterwards, it would
            // already be true and no change could be seen.
            bool sabotageWas = IsSabotage;
            Stats.TimestampLastTamper = DateTime.Now;
            sabotageLast = DateTime.Now;

            // A tamper within two seconds of the previous one only extends the window. A log entry
            // needs a quiet gap of more than two seconds and a non-null log system.
            if (IsSabotage && IsSabotage != sabotageWas)
            {
                if (Root.LogSystemObject != null)
                {
                    Root.LogDevice(LogType.DEVICE_SABOTAGE, Priority.CRITICAL, Confirm.RECEIPT, this, null, StaticTexts.text_Sabotage);
                }
            }
        }

        /// <summary>
        /// The events are NonSerialized, so their handlers are not written when this holder is
        /// serialized.
        /// </summary>
        [Serializable]
        protected class VariablesDevice
        {
            public DInOut dio=null;

            [field: NonSerialized]
            public virtual event DeviceEventHandler InitializeCompleted;

            [field: NonSerialized]
            public virtual event DeviceEventHandler NameChanged;

            internal void OnNameChanged(object sender, DeviceEventArgs e)
            {
                NameChanged?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Element listy wejść i wyjść - opisuje elementy o charakterze bool i posiada informację o postaci sabotażu
        /// </summary>
        [Serializable]
        protected class Input_Sabotage : IInput_Sabotage
        {
            private Device device;
            [NonSerialized]
            private bool isTamper=false;

            public static string text_SabotageDesctiptionElement = StaticTexts.text_Sabotage;

            public Input_Sabotage(Device _dev)
            {
                this.device = _dev;
            }
            
            /// <summary>
            /// Edge detector: a read returns ON_RISING_EDGE only when the DateEqualsNow result
            /// switches to true, and OFF otherwise, including while it stays true. The last value
            /// is kept per instance, so the read that reports the edge consumes it.
            /// </summary>
            public InputOutputState IsOn
            {
                get
                {
                    bool givenCommand = Time.DateEqualsNow(device.Stats.TimestampLastTamper);

                    if (isTamper != givenCommand)
                    {
                        isTamper = givenCommand;

                        if (isTamper)
                            return InputOutputState.ON_RISING_EDGE;
                    }

                    return InputOutputState.OFF;
                }
            }

            public DateTime LastOnStamp
            {
                get {
                    return device.Stats.TimestampLastTamper;
                }
            }

            public string NameElement
            {
                get
                {
                    return StaticTexts.text_Sabotage;
                }
            }

            public string DescriptionElement
            {
                get
                {
                    return StaticTexts.text_Sabotage;
                }
            }
        }

        public virtual bool RemotePAKEnabled
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsCameraCanSpeak
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Example: ModelName "X200" with defined name "Camera A" gives "X200 (Camera A) " with a
        /// trailing space. A model name already contained in the defined name gives just the
        /// defined name.
        /// </summary>
        public string GetModelInfo()
        {
            string deviceDefinedName = DeviceTypeSupported.GetTypeDeviceName(Type);

            if(!string.IsNullOrEmpty(ModelName))
            {
                if(!deviceDefinedName.Contains(ModelName))
                    return ModelName + " (" + deviceDefinedName + ") ";
            }

            return deviceDefinedName;
        }

        /// <summary>
        /// Null until GetInputsCollection first runs, and the Inputs property returns it as is.
        /// </summary>
        protected Dictionary<int, IInputBaseElement> r=null;
        protected Dictionary<int, IInputBaseElement> Inputs { get { return r; } }

        Input_Sabotage input_Sabotage=null;
        /// <summary>
        /// Obiekt interfejsu do odczytywania elementów wejść
        /// </summary>
        /// <returns>None indeksy są opisane w wyliczeniu <see cref="Quasaren.Common.Enums.InputOutput.IND_INPUT_OUTPUT"/></returns>
        public virtual Dictionary<int, IInputBaseElement> GetInputsCollection()
        {
            if (r == null)
            {
                if(input_Sabotage == null)
                    input_Sabotage = new Input_Sabotage(this);

                r = new Dictionary<int, IInputBaseElement>();
                r.Add((int)IND_INPUT_OUTPUT.DIGITAL_INPUTS, DIO.Inputs);
                // The map is built only once, so later devType changes do not add or remove this
                // key-1 sabotage entry. Only the listed decoder types get it.
                if(devType==DeviceType.JVC_DECODER_DT_R11_DECODER || devType==DeviceType.JVC_DECODER_DT_R11_ENCODER || devType==DeviceType.JVC_DECODER_AD116_16V1U || devType==DeviceType.JVC_DECODER_DT_R11 || devType== DeviceType.JVC_DECODER_AD116_2E3U || devType== DeviceType.AD116_16V1U_GE || devType==DeviceType.AD116_2E3U_GE)
                    r.Add(1, input_Sabotage);
            }

            return r;
        }

        /// <summary>
        /// Called from OpenInit and the DIO setter. It replaces the DIGITAL_INPUTS entry only when
        /// the map exists and that entry currently holds a DigitalInputs object.
        /// </summary>
        protected void UpdateInputs()
        {
            if(DIO!=null && r!=null)
                if (r[(int)IND_INPUT_OUTPUT.DIGITAL_INPUTS] is DigitalInputs)
                    r[(int)IND_INPUT_OUTPUT.DIGITAL_INPUTS] = DIO.Inputs;
        }

        [XmlIgnore]
        public string NameElement
        {
            get
            {
                return StaticTexts.text_inputsList;
            }
        }

        [XmlIgnore]
        public string DescriptionElement
        {
            get
            {
                return StaticTexts.text_inputsList;
            }
        }
    }

    /// <summary>
    /// IsSabotage and Input_Sabotage read this stamp. MinValue means no tamper has been recorded.
    /// </summary>
    public class DeviceStats : Stats
    {
        public DateTime TimestampLastTamper = DateTime.MinValue;
    }
    public class DeviceIpStats : DeviceStats
    {
        /// <summary>
        /// new DateTime(0) equals DateTime.MinValue, so all three stamps start at the earliest
        /// date.
        /// </summary>
        public DateTime TimeStampLastConnect = new DateTime(0);
        public DateTime TimeStampLastDisconnect = new DateTime(0);
        public DateTime TimeStampLastConnectionLost = new DateTime(0);
    }
}
