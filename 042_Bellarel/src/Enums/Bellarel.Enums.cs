using System.ComponentModel;

namespace Bellarel.Enums
{
    public enum MessageType
    {
        /// <summary>
        /// Members after this one count up from 0, so each message code is its place in the list;
        /// adding or reordering members shifts every later code.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// NULL message. Does nothing.
        /// </summary>
        NM_MT_NULL,
        /// <summary>
        /// Used to test an alarm server connection to SMS.
        /// </summary>
        NM_MT_LOOPBACK,
        /// <summary>
        /// Request or reply with the NM2010 device type of the device.
        /// </summary>
        NM_MT_DEVC_TYPE,
        /// <summary>
        /// Request or reply for the communications status of every device on
        /// the network.
        /// </summary>
        NM_MT_COMM_STAT,
        /// <summary>
        /// Request or reply with the status of a diagnostic point.
        /// </summary>
        NM_MT_DIAG_ALARM,
        /// <summary>
        /// Request or reply with the status of all diagnostic points on a device.
        /// </summary>
        NM_MT_DIAG_ALARMS,
        /// <summary>
        /// Request or reply with the status of a sensor alarm point.
        /// </summary>
        NM_MT_SENSOR_ALARM,
        /// <summary>
        /// Request or reply with the status of all sensor alarm points on a device.
        /// </summary>
        NM_MT_SENSOR_ALARMS,
        /// <summary>
        /// Request or reply with the status of a control point.
        /// </summary>
        NM_MT_CONTROL,
        /// <summary>
        /// Request or reply with the status of all control points on a device.
        /// </summary>
        NM_MT_CONTROLS,
        /// <summary>
        /// Request or reply with the current standby mode of a CCC device.
        /// </summary>
        NM_MT_STANDBY,
        /// <summary>
        /// Request or reply concerning whether the device has a rf mate on a
        /// particular network.
        /// </summary>
        NM_MT_MATE_STAT,
        /// <summary>
        /// Request or reply listing all audio folders defined on a device.
        /// </summary>
        NM_MT_AUDIO_FOLDER,
        /// <summary>
        /// Request or reply with a specific audio event as defined by its folder and
        /// event number.
        /// </summary>
        NM_MT_AUDIO_EVENT,
        /// <summary>
        /// Request or reply with status regarding a sensor's I/O module.
        /// </summary>
        NM_MT_SHUNT,
        /// <summary>
        /// Request or reply listing all sensor I/O modules installed for a device.
        /// </summary>
        NM_MT_SHUNTS,
        /// <summary>
        /// Request or reply as to the status of a filter alarm.
        /// </summary>
        NM_MT_FILTER_ALARM,
        /// <summary>
        /// Request or reply as to the status of all filter alarm's on a device.
        /// </summary>
        NM_MT_FILTER_ALARMS,
        /// <summary>
        /// Request or reply with an alpha-numeric descriptor of a device or a specific
        /// point on a device.
        /// </summary>
        NM_MT_DESC,
        /// <summary>
        /// Request or reply with a summary of devices on the network.
        /// </summary>
        NM_MT_DEVC_SMRY,
        /// <summary>
        /// Request or reply with status regarding sensor troubles.
        /// </summary>
        NM_MT_SENSOR_TRBL,
        /// <summary>
        /// This message is undergoing revolution. It previously did not do anything
        /// and it is undecided what it will become.
        /// </summary>
        NM_MT_PRE_ALARMS,
        /// <summary>
        /// Request or reply as to whether a sensor device's sensor cable system is
        /// being used or not.
        /// </summary>
        NM_MT_SENSOR_INUSE,
        /// <summary>
        /// Request or reply with a reduced summary (faster than the devc_smry) of
        /// connected devices.
        /// </summary>
        NM_MT_SMRY_INUSE,
        /// <summary>
        /// Request or reply with device's NM2010 firmware version.
        /// </summary>
        NM_MT_VERSION,
        /// <summary>
        /// Request or reply as to whether a control or alarm is turned on, and thus
        /// whether the associated cable system is being used for a purpose that
        /// prevents NM² from performing certain actions on it directly. For example,
        /// for 'Any Trouble' alarms, some configuration and data retrieval actions
        /// are disabled.
        /// </summary>
        NM_MT_CONTROL_INUSE,
        /// <summary>
        /// Request or reply with long range zone alarm states.
        /// </summary>
        NM_MT_LRANGE_ALARMS,
        /// <summary>
        /// Provides a control for interactive control of a plot session.
        /// </summary>
        NM_MT_PLOT_CTRL,
        /// <summary>
        /// Supports plot related replies.
        /// </summary>
        NM_MT_PLOT_DATA,
        NM_MT_GPS_PATH_ALARMS,
        NM_MT_DB_VERSION,

        // Names the server side uses for the same codes.
        None = NM_MT_NULL,
        NULL = NM_MT_NULL,
        DeviceType = NM_MT_DEVC_TYPE,
        COMM = NM_MT_COMM_STAT,
        DIAGALARM = NM_MT_DIAG_ALARM,
        DIAGALARMS = NM_MT_DIAG_ALARMS,
        SENSORALARM = NM_MT_SENSOR_ALARM,
        SENSORALARMS = NM_MT_SENSOR_ALARMS,
        CONTROLOUTPUT = NM_MT_CONTROL,
        CONTROLOUTPUTS = NM_MT_CONTROLS,
        StandBy = NM_MT_STANDBY,
        Mate = NM_MT_MATE_STAT,
        SHUNT = NM_MT_SHUNT,
        SHUNTLIST = NM_MT_SHUNTS,
        FILTERALARM = NM_MT_FILTER_ALARM,
        FILTERALARMS = NM_MT_FILTER_ALARMS,
        DESC = NM_MT_DESC,
        SUMMARYDEVICE = NM_MT_DEVC_SMRY,
        SENSORTROUBLE = NM_MT_SENSOR_TRBL,
        PREALARMS = NM_MT_PRE_ALARMS,
        SENSORINUSE = NM_MT_SENSOR_INUSE,
        SUMMARYINUSE = NM_MT_SMRY_INUSE,
        Version = NM_MT_VERSION,
        CONTROLINUSE = NM_MT_CONTROL_INUSE,
        DataBaseVersion = NM_MT_DB_VERSION
    }
    
    /// <summary>
    /// Each Description text is the label used for that kind of descriptor.
    /// </summary>
    public enum BellarelDescriptionEnum
    {
        [Description("Device")] Device,
        [Description("Communication point")] CommPoint,
        [Description("Diagnostic point")] DiagPoint,
        [Description("Sensor point")] SensorPoint,
        [Description("Control point")] ControlPoint,
        [Description("Summary point")] SummaryPoint,
        [Description("Network")] Network,

        // Kinds of trouble entries in the server's device models, not sent to the manager.
        CHANNEL,
        Trouble, Warning, StatusTrouble, Sensor, SensorModule, Problem, Pt, Tamper, Battery,
        EmptyDescription, ImpactOnFunctionality, PossiblyBecause, AutomaticTest, ConfSus, IPCC,
        D_Common, D_CCC, D_CCC_Zone, ControllerInCrossfireDescription, AnotherDevideInCrossfireDescription,
        CLipInCrossfireDescription, ONLY_BELLAREL, STARCOP_NETWORK,

        DEVICE = Device,
    }

    /// <summary>
    /// Only Unknown has a fixed value; the others count up from 1 in the order listed, so
    /// reordering them changes their numbers.
    /// </summary>
    public enum BellarelNetworkTypes
    {
        Unknown = 0,
        [Description("Silver Network")] Silver,
        [Description("FiberPatrol")] FiberPatrol,
        [Description("CCC Network")] CCC,
        [Description("Crossfire")] Crossfire,
        [Description("Sennet Network")] Sennet,
        Sentrax,
        VoE,
        MX,
        [Description("Starcom")] Starcom,
        Krypton,
    }

    /// <summary>
    /// Network types under the names the server's device models use; the values are those of
    /// BellarelNetworkTypes.
    /// </summary>
    public enum eBellarelNetworkType
    {
        VoeIpcc = (int)BellarelNetworkTypes.VoE,
        SdmIpcc = (int)BellarelNetworkTypes.MX,
        Starcom = (int)BellarelNetworkTypes.Starcom
    }

    public enum ConectivityType
    {
        silver = (int)BellarelNetworkTypes.Silver,
        sentrax = (int)BellarelNetworkTypes.Sentrax
    }

    /// <summary>
    /// BellarelNetworkTypes values as plain numbers, for the device models' NetworkType number.
    /// </summary>
    public static class BellarelNetworkType
    {
        public const int Crossfire = (int)BellarelNetworkTypes.Crossfire;
    }
    
    /// <summary>
    /// The high byte of each code is the product family that the Is...Device checks on the node
    /// test, so a new type must go in its family's block.
    /// </summary>
    public enum BellarelDeviceType
    {
        /// <summary>
        /// Unknown type of device
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Runtime only; creating a PLC-410 as a virtual object
        /// </summary>
        [Description("Crossfire PLC-410")]
        CrossfirePLC410 = 0x0001,
        /// <summary>
        /// Runtime only; creating a PLC-420 as a virtual object
        /// </summary>
        [Description("Crossfire PLC-420")]
        CrossfirePLC420 = 0x0002,
        /// <summary>
        /// Crossfire Programmable Logic Controller #430:
        /// </summary>
        [Description("Crossfire PLC-430")]
        CrossfirePLC430 = 0x0003,
        /// <summary>
        /// Runtime only; creating a MPS-4100 as a virtual object
        /// </summary>
        [Description("Crossfire MPS-4100")]
        CrossfireMPS4100 = 0x0004,
        /// <summary>
        /// Runtime only; creating a IntelliFlex as a virtual object
        /// </summary>
        [Description("Crossfire IntelliFlex")]
        CrossfireIntelliFlex = 0x0005,
        /// <summary>
        /// Runtime only; creating a IntelliField as a virtual object
        /// </summary>
        [Description("Crossfire IntelliField")]
        CrossfireIntelliField = 0x0006,
        /// <summary>
        /// Alarming device, full support of PL protocol
        /// </summary>
        [Description("Sennet-TU")]
        SennetTU = 0x0100,
        /// <summary>
        /// Alarming device
        /// </summary>
        [Description("Sennet-LTU")]
        SennetLTU = 0x0101,
        /// <summary>
        /// Old devices (Perimitrax system Sm ) have no SW to support PL protocol at
        /// Perimitrax gateway, for all functionalities between device and service center
        /// Crossfire services are used!
        /// </summary>
        [Description("Sennet Perimitrax SM")]
        SennetPerimitraxSM = 0x0103,
        /// <summary>
        /// Sennet members have no code 0x0102 or 0x0104.
        /// </summary>
        [Description("Sennet IntelliFlex")]
        SennetIntelliFlex = 0x0105,
        [Description("Sennet Network Controller")]
        SennetNetworkController = 0x0106,
        /// <summary>
        /// Alarming device
        /// </summary>
        [Description("Silver Network Interface Unit")]
        SilverNIU = 0x0200,
        [Description("Silver OmniTrax")]
        SilverOmniTrax = 0x0201,
        [Description("Silver OmniTrax LT")]
        SilverOmniTraxLT = 0x0202,
        [Description("Silver XField")]
        SilverXField = 0x0203,
        [Description("Silver 16I/16O Transporter")]
        Silver16I16OTransponder = 0x0204,
        [Description("Silver TFDIDS")]
        SilverTFDIDS = 0x0205,
        [Description("Silver MPS-4100")]
        SilverMPS4100 = 0x0206,
        [Description("Silver FlexPS")]
        SilverFLXPS = 0x0207,
        [Description("Silver UltraWave")]
        SilverUWAVE = 0x0208,
        [Description("Silver UltraLink I/O")]
        SilverULIO = 0x0209,
        [Description("Silver XField LT")]
        SilverXFLD_LT = 0x020a,
        [Description("Silver FlexZone-20")]
        SilverFLXZ20 = 0x020b,
        [Description("Silver FlexPS SC")]
        SilverLXPS_SC = 0x020c,
        [Description("Silver Flex-4")]
        SilverFLXZ4 = 0x020d,
        [Description("Silver Audio MUX")]
        SilverAMUX = 0x020e,
        [Description("Silver FlexZone-60")]
        SilverFLXZN = 0x020f,
        [Description("Silver RBOX510")]
        SilverRBX510 = 0x0210,
        [Description("Silver Alarm Logic Engine")]
        SilverALE = 0x0211,
        [Description("Silver LM100")]
        SilverLM100 = 0x0212,
        [Description("Silver FP400")]
        SilverFP400 = 0x0213,
        [Description("Silver BR100-RX")]
        SilverBR100RX = 0x0214,
        [Description("Silver BR100-TX")]
        SilverBR100TX = 0x0215,
        /// <summary>
        /// Alarming device
        /// </summary>
        [Description("MX-5000")]
        MX5000 = 0x0300,
        /// <summary>
        /// MX7000 has the same value as MX5000, so a cast from 0x0300 or ToString may give either
        /// name.
        /// </summary>
        [Description("MX-7000")]
        MX7000 = 0x0300,
        [Description("MX-Zone")]
        MXZN = 0x0301,
        /// <summary>
        /// Alarming device
        /// </summary>
        [Description("Voice IPCC")]
        VOIPCC = 0x0400,
        /// <summary>
        /// Alarming device
        /// </summary>
        [Description("Sentrax Control Module")]
        Sentrax_CM = 0x0500,
        [Description("Sentrax Transciever Module")]
        SentraxTM = 0x0501,
        /// <summary>
        /// Alarming device
        /// </summary>
        [Description("CCC Innofence Fiber Optic Sensor Transducer")]
        CCCFOST = 0x0600,
        [Description("CCC General Purpose Reporting Unit")]
        CCCGPRU = 0x0601,
        [Description("CCC DTR Sensor Post Reporting Unit")]
        CCCSPRU = 0x0602,
        [Description("CCC Barricade Vibration Processing Reporting Unit")]
        CCCVPRU = 0x0603,
        [Description("CCC YAEL-16 Piezo Taut Wire Processor")]
        CCCYAEL = 0x0604,
        /// <summary>
        /// Alarming device
        /// </summary>
        [Description("FiberPatrol Sensor Unit")]
        FiberPatrolSU = 0x0700,
        /// <summary>
        /// Runtime only; creating a Redundant SU as a virtual object
        /// </summary>
        [Description("FiberPatrol Redundant Sensor Unit (virtual device)")]
        FiberPatrolRSU = 0x0701,
        /// <summary>
        /// Alarming device
        /// </summary>
        [Description("Sensor Unit (1st Generation)")]
        KryptonSU = 0x0800,
        /// <summary>
        /// KryptonSU and KryptonSU_G1 both equal 0x0800, so the two names cannot be told apart at
        /// runtime.
        /// </summary>
        [Description("Sensor Unit (1st Generation)")]
        KryptonSU_G1 = 0x0800,
        [Description("Sensor Unit (2nt Generation)")]
        KryptonSU_G2 = 0x0801,
        /// <summary>
        /// Runtime only; creating a Starcom as a virtual object
        /// </summary>
        [Description("Starcom device")]
        StarcomDEV = 0x0900,

        // Names the server side uses for the same codes.
        PLC410 = CrossfirePLC410,
        PLC420 = CrossfirePLC420,
        PLC430 = CrossfirePLC430,
        MPS4100 = CrossfireMPS4100,
        InteliFieldL2 = CrossfireIntelliFlex,
        InteliField = CrossfireIntelliField,
        SennetIntelligentFlexSUT = SennetIntelliFlex,
        SilverFlexPS = SilverFLXPS,
        SilverUltraWave = SilverUWAVE,
        SilverUltraLink = SilverULIO,
        SilverXFieldLT = SilverXFLD_LT,
        SilverFlexZone20 = SilverFLXZ20,
        SilverFlexPSSC = SilverLXPS_SC,
        SilverFlexZone4 = SilverFLXZ4,
        SilverAudioMUX = SilverAMUX,
        SilverFlexZone60 = SilverFLXZN,
        SilverCX = Silver16I16OTransponder,
        SilverRBOX510 = SilverRBX510,
        SilverAlarmLogicEngine = SilverALE,
        SilverLM1000 = SilverLM100,
        SilverFFP400 = SilverFP400,
        VOE = VOIPCC,
        SentraxCM = Sentrax_CM,
        SentraxLTM = SentraxTM,
        KryptonSUG1 = KryptonSU_G1,
        KryptonSUG2 = KryptonSU_G2
    }

    /// <summary>
    /// Device types whose sensor-alarm reports carry location records, by the location layout
    /// they use.
    /// </summary>
    public enum DeviceTypes
    {
        FPSIGMA = (int)BellarelDeviceType.FiberPatrolSU,
        FPSIGMAEXTENDED = (int)BellarelDeviceType.FiberPatrolRSU,
        FLEXZONE = (int)BellarelDeviceType.SilverFLXZ20,
        FLEXZONEC = (int)BellarelDeviceType.SilverFLXZ4,
        FLEXZONE_TWO = (int)BellarelDeviceType.SilverFLXZN,
        FLEXZONE_TWOC = (int)BellarelDeviceType.SilverFLXZN,
        FLEXZONE_IN_FLEXZONE_TWO = (int)BellarelDeviceType.SilverFLXZN,
        OMNITRAX = (int)BellarelDeviceType.SilverOmniTrax,
        OMNITRAXEXTENDED = (int)BellarelDeviceType.SilverOmniTraxLT,
        LM1000 = (int)BellarelDeviceType.SilverLM100,
        KRYPTON = (int)BellarelDeviceType.KryptonSU,
        KRYPTONEXTENDED = (int)BellarelDeviceType.KryptonSU_G2,
        KRYPTON_LIGHTCURTAIN = (int)BellarelDeviceType.KryptonSU_G2
    }

    /// <summary>
    /// Device types whose filtered-alarm reports carry location records, by the location layout
    /// they use.
    /// </summary>
    public enum DevicesTypes
    {
        Akstern = (int)BellarelDeviceType.FiberPatrolSU,
        AksternDiE = (int)BellarelDeviceType.FiberPatrolRSU,
        Flex = (int)BellarelDeviceType.SilverFLXZ20,
        FlexRetrofit = (int)BellarelDeviceType.SilverFLXZ20,
        GEM_II = (int)BellarelDeviceType.SilverFLXZ4,
        GEM_III = (int)BellarelDeviceType.SilverFLXZN,
        Omnitrax = (int)BellarelDeviceType.SilverOmniTrax,
        OmnitraxDiE = (int)BellarelDeviceType.SilverOmniTraxLT,
        LM1000 = (int)BellarelDeviceType.SilverLM100,
        Krypton = (int)BellarelDeviceType.KryptonSU,
        Heracles = (int)BellarelDeviceType.KryptonSU_G2,
        Heracles2 = (int)BellarelDeviceType.KryptonSU_G2
    }

    /// <summary>
    /// The values run without a gap from 0x00 to 0x62; the Description text is the display label
    /// for each trouble.
    /// </summary>
    public enum BellarelTrouble
    {
        [Description("Enclosue Tamper")] EnclosureTamper = 0x00,
        [Description("Program flash error")] FlashError = 0x01,
        [Description("RAM Error")] RAMError = 0x02,
        [Description("Procesor boot fail")] ProcesorBootFail = 0x03,
        [Description("Option card fail")] OptionCardFail = 0x04,
        [Description("8V Rail fault ")] FaultRailV8 = 0x05,
        [Description("3V3 Rail fault ")] FaultRail3V3 = 0x06,
        [Description("3V9 Rail fault ")] FaultRail3V9 = 0x07,
        [Description("+5V/-5V Rail fault")] FaultRailV5 = 0x08,
        [Description("5V5 Rail fault")] FaultRail5V5 = 0x09,
        [Description("5V0 Rail fault")] FaultRail5V0 = 0x0a,
        [Description("2V 5/ 1V2 rail fault")] FaultRail2V5_1V2 = 0x0b,
        [Description("2V 5 rail fault")] FaultRail2V5 = 0x0c,
        [Description("Trouble")] Trouble = 0x0d,
        [Description("Device error")] DeviceError = 0x0e,
        [Description("Batery fault")] BateryFault = 0x0f,
        [Description("Input power fail")] InputPowerFail = 0x10,

        [Description("Site A Cable supervision")] SiteACableSupervision = 0x11,
        [Description("Site B Cable supervision")] SiteBCableSupervision = 0x12,
        [Description("Site A Cable interference (jam)")] SiteACableInterference = 0x13,
        [Description("Site B Cable interference (jam)")] SiteBCableInterference = 0x14,
        [Description("Site A Spoof")] SiteASpoof = 0x15,
        [Description("Site B Spoof")] SiteBSpoof = 0x16,
        [Description("Jam")] Jam = 0x17,
        [Description("Site A service required")] SiteAServiceRequired = 0x18,
        [Description("Site B service required")] SiteBServiceRequired = 0x19,

        [Description("Transmitter link fault")] TransmitterLinkFault = 0x1a,
        [Description("Transmitter mismatch")] TransmitterLinkMismatch = 0x1b,
        [Description("1V8 Rail fault")] RailFault1V8 = 0x1c,
        [Description("1V2 Rail fault")] RailFault1V2 = 0x1d,
        [Description("Processor offline")] ProcessorOffline = 0x1e,

        [Description("Gate module Rcvr fault")] GateModuleRCVRFault = 0x1f,
        [Description("Gate module Rcvr interference")] GateModuleRCVRInterference = 0x20,
        [Description("Gate module Commfail")] GateModuleComm1Fail = 0x21,
        [Description("Gate module enclosue tamper")] GateModuleEnclosueTamper = 0x22,
        [Description("Gate module Program flash error")] GateModuleProgramFlashError = 0x23,
        [Description("Gate moduleI2C Bus Fault")] GateModuleI2CBusFault = 0x24,
        [Description("Gate module2V7 Rail fault")] GateModule2V7RailFault = 0x25,
        [Description("Gate module Low power")] GateModuleLowPower = 0x26,

        [Description("Site A Fault")] SiteAFault = 0x27,
        [Description("Site B Fault")] SiteBFault = 0x28,
        [Description("Card fail")] CardFail = 0x29,
        [Description("Card mismatch")] CardMismatch = 0x2a,
        [Description("Head net fail")] HeadNetFail = 0x2b,
        [Description("Critical head diagnostic")] CriticalHeadDiagnostic = 0x2c,
        [Description("Warning head diagnostic")] WarningHeadDiagnostic = 0x2d,
        [Description("Laser fault")] LaserFault = 0x2e,
        [Description("6V5 Rail Fault")] RailVault6V5 = 0x2f,
        [Description("Power fault")] PowerFault = 0x30,
        [Description("Processor fault")] ProcessorFault = 0x31,
        [Description("COM fault")] COMFault = 0x32,
        [Description("Transmitter fault")] TransmitterFault = 0x33,
        [Description("Receiver fault")] ReceiverFault = 0x34,
        [Description("ADC Fault")] ADCFault = 0x35,
        [Description("Environmental fault")] EnvironmentalFault = 0x36,
        [Description("Sensor 1 fault chanel 1")] Sensor1Fault = 0x37,
        [Description("Sensor 2 fault chanel 2")] Sensor2Fault = 0x38,
        [Description("Optical power fault")] OpticalPowerFault = 0x39,
        [Description("Fiber cut")] FiberCut = 0x3a,
        [Description("Detector current fault")] DetectorCurrentFault = 0x3b,
        [Description("Detector amplifier alarm")] DetectorAmplifierAlarm = 0x3c,
        [Description("Low power fail")] LowPowerFail = 0x3d,
        [Description("ROM Error")] ROMError = 0x3e,
        [Description("AC power fail")] ACPowerFail = 0x3f,
        [Description("EEPROM Error")] EEPROMError = 0x40,
        [Description("RX cable fault")] RXCableFault = 0x41,
        [Description("TX cable fault")] TXCableFault = 0x42,
        [Description("Voltage error")] VoltageError = 0x43,
        [Description("Temperature error")] TemperatureError = 0x44,
        [Description("Local mode")] LocalMode = 0x45,
        [Description("TM power off")] TMPowerOFF = 0x46,
        [Description("CM offline")] CMOffline = 0x47,
        [Description("RX cable short")] RXCableShort = 0x48,
        [Description("TX cable short")] TXCableShort = 0x49,
        [Description("RX cable open")] RXCableOpen = 0x4a,
        [Description("TX cable open")] TXCableOpen = 0x4b,
        [Description("Fiber fault")] FiberFault = 0x4c,
        [Description("Data error")] DataError = 0x4d,
        [Description("Comm fail/mismatch")] CommFailOrMismatch = 0x4e,
        [Description("Comm fault")] CommFault = 0x4f,
        [Description("Comm fail")] CommFail = 0x50,
        [Description("Critical diagnostic")] CriticalDiagnostic = 0x51,
        [Description("Warning diagnostic")] WarningDiagnostic = 0x52,
        [Description("Device type mismatch")] DeviceTypeMismatch = 0x53,
        [Description("Module AC")] ModuleAC = 0x54,
        /// <summary>
        /// This text holds a {0} placeholder and has to go through string.Format before it is
        /// shown.
        /// </summary>
        [Description("Module {0} DC")] ModuleDC = 0x55,
        [Description("Synth Lock Fail")] SynthLockFail = 0x56,
        [Description("I2C Buss Fault")] I2CBussFault = 0x57,
        [Description("3V6 Rail Fault")] RailVault3V6 = 0x58,
        [Description("3v3 Regulator Fault")] RegulatorFault3V3 = 0x59,
        [Description("Ethernet Regulator Fault")] EthernetRegulatorFault = 0x5a,
        [Description("RF Regulator Fault")] RFRegulatorFault = 0x5b,
        [Description("RS422 A Regulator Fault")] RS422ARegulatorFault = 0x5c,
        [Description("RS422 B Regulator Fault")] RS422BRegulatorFault = 0x5d,
        [Description("Synthesier lock fail")] SynthesierLockFail = 0x5e,
        [Description("Noise")] Noise = 0x5f,
        [Description("PPD Processing disabled")] PPDProcessingDisabled = 0x60,
        [Description("Mode switch error")] ModeSwitchError = 0x61,
        [Description("Damage")] Damage = 0x62,

        // Troubles named in the server's device models; they follow on from 0x63.
        AnyCriticalDiagAlarmActive, AnySiteFault, AnyWarningDiagAlarmActive, AutoTest_DCA,
        AutoTest_GDC, AutoTest_IED, AutoTest_PLU, AutoTest_SD, AutoTest_SDT, Aux1Error, Aux2Error,
        BackupPower, BadAddress, BadAddress1, BadBattery, BadCharger, BatteryLow, CAMERA,
        CAMERA_CONNECTION, CAM_CONNECTION, CAM_ERROR, CONNECTION, CannotBeAddedToArmedZone,
        CapacitorCharge, CapacitorHigh, CapacitorLow, CardFaultedZone1, CardFaultedZone10,
        CardFaultedZone2, CardFaultedZone3, CardFaultedZone4, CardFaultedZone5, CardFaultedZone6,
        CardFaultedZone7, CardFaultedZone8, CardFaultedZone9, CommLinkError, CommLost,
        CommunicationFail, CommunicationLoss, ConfigMismatch, ConfigrationMismatch,
        ConfigurationError, ControllerBoardCommunicationFailed, CpuFailure, CpuLoad, CpuOverheat,
        CpuOvertemperature, DETECTION_ZONE_OBSTRUCTED, DEV_INTERNAL_ERROR, DetectionZoneNumber,
        Device1LostTelegrams, Device2LostTelegrams, Device4LostTelegrams, DeviceIsNotConnected,
        DiagnosticActive, DiskFull, EEPROM, EPROM_NOT_CONFIGURED, ESD, EnterExitZonesOverlap,
        FIRMWARE_DEVICE_INCOMPATIBLE, FROST, FanctionalityRestrictedDueToLEDBrightnessConfiguration,
        FreeMemory, FromBus, GeneralDeviceAlarm, GeneralFailure, HVFTargetSpeeds,
        HardwareBatteryFailureWarning, HardwareEnclosureHasBeenOpen, HardwareEnclosureIsOpen,
        HardwareLowBattery2H, HardwareLowBattery8H, HardwareTemperatureTooHigh, IC1, IC2, IC3, IC4,
        INTERNAL, INTERNAL_ERROR, IOE1, IOE2, IOE3, IOE3x1, IOE3x2, IOE3x3, IOE3x4, IOE3x5, IOE4,
        IOE4x1, IOE4x2, IOE5, IR4, IR5, ImageSizeFeet, ImageSizePixels, IncomingHumanTarget1,
        IncomingHumanTarget2, Input5Undercurrent, InputPair, LOCATION, LoaderTimeout, LowBattery,
        MANDATORY, MAND_PT, MainsAC, MemoryAllocationError, MemoryLow, MeshSecurityDeviceRemoved,
        MeshSecurityDeviceRemovedWhenArmed, NetworkCommunicationFailure, NoHumanTargetDetected,
        OTHER, ObstrutctedViewTimer, Open, OutputNonCritical, OutputOverload, OutputOvertemperature,
        PLC_NOT_CONFIGURED, PT_NOT_ZER, PT_VALID, PoeLostR1, PoeLostR2, PoeLostR3, PoeLostR4,
        PoeLostR5, PowerFail, ProcFailure, RELAY2_NOT_CONFIGURED, RS485VIOL, ReferenceRegions1,
        ReferenceRegions2, ResidentError, SABOTAGE, SECURITY_MODE_CHANGED, SENSOR_WITHOUT_RANGES,
        SFLXBusError, SIG1, SIG2, SK1_MANIPULATION, SK2_MANIPULATION, SS21, SS22, SS23, SS31, SS32,
        SS33, SVAValue1P, SVAValue2P, SVAValue3P, SVAValue4P, SVHValue1P, SVHValue2P, SW1,
        SYNCHRONIZATION_ERROR, SensorCable, SensorOverDraw, SensorOverDraw5, SensorShort,
        SensorShort5, SensorSignalBelowTolerance, SidePowerFailureElectronicsLost, SmartModuleClip,
        SpatialDetectionRegionCurtailedToViewCoverage, SystemError, THRESHOLD_NP, THRESHOLD_P,
        TRANS1, TRANS2, TRELLIS_CONNECTION, TRELLIS_ERROR, T_Active_monitoring_fault,
        T_Alarm_line_fault, T_Alarm_memory_overflow, T_Battery_fault, T_Calibration_error,
        T_Input_EOL, T_Input_RFL_fault, T_Input_alarm, T_NONE, T_Power_fault,
        T_System_power_failure, TamperAlarm, TargetSpeedFast, TargetSpeedSlow, TemperatureShutdown,
        UNDEFINED, Unknown, VIDEO_NO_MULTICAST_RECEIVED, ViewCoverage1, ViewCoverage2,
        ViewCoverage3, ViewCoverage4, ViewTooCludddyDisableDays, ZM, ZoneNumber,

        POWER_FAULT = PowerFault,
    }
}
