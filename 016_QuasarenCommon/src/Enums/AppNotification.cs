/*
 * Enumerations for application lifecycle notifications and states, run modes, audio codecs, colour
 * spaces and frame kinds, recorder state flags, device models, screen divisions, user groups and
 * image sizes. Many are numbered by declaration order, so inserting a member renumbers every later
 * one. Several add alias names that share an existing value, letting different parts of the
 * program use their own vocabulary for the same number. FrameType and ImageSize are byte-backed
 * and ColorSpace is uint-backed, which bounds the values they can hold. DefaultStates is the one
 * [Flags] enum here, and its states combine bitwise.
 */
using System;

namespace Quasaren.Common.Enums
{
    /// <summary>
    /// Numbered implicitly from APPUndefined 0 (the default) to APPRestartRequest 12. Inserting a
    /// member before the end changes the integer of every member after it, while appending keeps
    /// the existing numbers.
    /// </summary>
    public enum AppNotification
    {
        APPUndefined = 0,
        APPOK,
        APPStarting,
        APPStarted,
        APPStopping,
        APPStopped,
        APPError,
        APPLogin,
        APPLogOut,
        APPResetRequest,        //Client Application Close Request
        APPCloseRequest,        //Service close request
        UsersConfigChanged,
        APPRestartRequest,
    }

    /// <summary>
    /// Undefined is 0 and StoppedOK is 6. NoResponse and PendingNoResponse are separate values, so
    /// a test for one does not match the other.
    /// </summary>
    public enum AppState
    {
        Undefined = 0,
        Starting,
        RunningOK,
        NoResponse,
        PendingNoResponse,
        Stopping,
        StoppedOK
    }

    /// <summary>
    /// Unspecified is 0, so an unset field reads as Unspecified; VIRTUAL, declared last, is 5.
    /// </summary>
    public enum ApplicationMode
    {
        Unspecified = 0,
        Client,
        Server,
        Standalone,
        IPTool,
        /// <summary>
        /// Video devices run inside another program (the NIS client), not in a video server.
        /// </summary>
        VIRTUAL
    }

    [Serializable]
    public enum AspectRatio
    {
        WxH,
        AR4x3,
        AR16x9
    }

    [Serializable]
    public enum AudioCodecType
    {
        None,
        PCM,
        ALAW,
        ULAW,
        MP3,
        G723, G726, IMA_ADPCM, MS_ADPCM,
        AAC
    }

    /// <summary>
    /// NotRequired is -1, so the default value 0 is ByAuthorizationOrPass, not NotRequired.
    /// </summary>
    public enum AuthorizationFlags
    {
        NotRequired = -1,
        ByAuthorizationOrPass = 0,
        ByPass = 1,
        ByAuthorization = 2,
    }

    public enum CloseReturn
    {
        OK,
        Abort
    }

    /// <summary>
    /// Four-character codes packed into a uint with the first character in the lowest byte, so on
    /// little-endian hardware the four bytes in memory spell the format's name; Any is 0.
    /// </summary>
    public enum ColorSpace : uint
    {
        Any = 0x00000000,
        /// <summary>
        /// Reading from the lowest byte up, 'Y' 0x59, 'U' 0x55, 'Y' 0x59 and '2' 0x32 give
        /// 0x32595559.
        /// </summary>
        YUY2 = (uint)((((byte)('2') << 24) | ((byte)('Y') << 16) | ((byte)('U') << 8) | ((byte)('Y')))),
        /// <summary>
        /// Reading from the lowest byte up, 'Y' 0x59, 'V' 0x56, '1' 0x31 and '2' 0x32 give
        /// 0x32315659.
        /// </summary>
        YV12 = (uint)((((byte)('2') << 24) | ((byte)('1') << 16) | ((byte)('V') << 8) | ((byte)('Y')))),
    }

    /// <summary>
    /// Values are spaced by 100, from Users 100 to General 400; none is 0, so default(ConfigTabs)
    /// names no tab.
    /// </summary>
    public enum ConfigTabs
    {
        Users = 100,
        Recorder = 200,
        Devices = 300,
        General = 400
    }

    /// <summary>
    /// Stored as a short; Left, 0, is the default.
    /// </summary>
    public enum ControlAlign : short
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    /// <summary>
    /// Each base state is its own bit, so states combine with |: Record | MotionDetect is 3, and
    /// (state &amp; Alarm) != 0 tests one bit. AlarmAndMotionDetect is a separate bit (8), not
    /// Alarm | MotionDetect (6). Each Slow variant is its base value shifted left five bits, for
    /// example Record 1 to RecordSlow 32 and AlarmAndMotionDetect 8 to 256. Empty has no bit, so
    /// (state &amp; Empty) is always 0; test for no state with == Empty.
    /// </summary>
    [Flags]
    public enum DefaultStates
    {
        Empty = 0,
        Record = 1,
        MotionDetect = 2,
        Alarm = 4,
        AlarmAndMotionDetect = 8,
        Panic = 16,
        RecordSlow = 32,
        MotionDetectSlow = 64,
        AlarmSlow = 128,
        AlarmAndMotionDetectSlow = 256,
        RecordSlowContinuousOnEvent = 512,
        Comunicate = 1024,
        ThermalDetected = 2048,
        AnalyticDetected = 4096,

        /// <summary>
        /// The names the recorder's minute index (MinInfoFrame) reads the same flags by.
        /// </summary>
        None = Empty,
        /// <summary>
        /// RECInMotion and IsInstantInMotion are both MotionDetect (2), and the three RECIn alarm
        /// names below all share Alarm (4). A stored value cannot tell aliases apart, and ToString
        /// gives one name for all of them.
        /// </summary>
        RECInMotion = MotionDetect,
        IsInstantInMotion = MotionDetect,
        RECInAlarm = Alarm,
        RECInBinaryInput = Alarm,
        RECInCustomAlarm = Alarm,
        RECInPanic = Panic,
        RECInAudio = Comunicate,
        IsInThermalDetection = ThermalDetected,
        IsInAnalyticDetection = AnalyticDetected,

        /// <summary>
        /// The names the playback timeline (PlayControl) colours a second by; SaveMessage and
        /// TryWatchMessage have no recorder flag of their own.
        /// </summary>
        Default = Empty,
        /// <summary>
        /// SaveNoting is Record (1) and NotSaveNothingAsNoting is RecordSlow (32). TryWatchAlarm is
        /// MotionDetect (2), while SaveAlarm is the separate AlarmAndMotionDetect bit (8), not
        /// Alarm.
        /// </summary>
        SaveNoting = Record,
        NotSaveNothingAsNoting = RecordSlow,
        TryWatchAlarm = MotionDetect,
        SaveAlarm = AlarmAndMotionDetect,
        /// <summary>
        /// Message shares the Comunicate bit (1024) and Error shares the Panic bit (16).
        /// </summary>
        Message = Comunicate,
        Error = Panic,
        /// <summary>
        /// 8192 and 16384 are the two bits above AnalyticDetected (4096), so they collide with no
        /// recorder flag. The next free bit is 32768.
        /// </summary>
        SaveMessage = 8192,
        TryWatchMessage = 16384
    }

    /// <summary>
    /// Device model codes with explicit values, and the declaration order does not follow the
    /// numbers. DvrH is 1 and the first NVIP_5xxx member is 6, while Nvr5000 (512) and
    /// NVIP_3DN7000C1P (513) sit apart from the region that holds 514-524. A repeated value
    /// compiles silently as an alias of the earlier member, so a new code has to be checked against
    /// the whole enum. UNKNOWN, 0, is the default.
    /// </summary>
    public enum DeviceType
    {
        UNKNOWN = 0,
        /// <summary>
        /// 0xFF is 255, one below the first model of the later NVIP_5xxx block at 256.
        /// </summary>
        Unsupported = 0xFF,

        #region TVT_Enums
        DvrH = 1,
        DeviceVideoDVRseries1600 = 8,
        DeviceVideoDVRseries3008 = 9,
        DeviceVideoDVRseries3016 = 16,
        DeviceVideoDVRseries5004 = 17,
        DeviceVideoDVRseries5009 = 18,
        DeviceVideoDVRseries5016 = 19,
        DeviceVideoServerIpUdp2ch = 20,
        DeviceVideoServerIpUdp1ch = 21,
        DeviceVideoServerIpUdp4ch = 22,
        DeviceVideoServerIpUdpIPC1ch = 23,
        DeviceVideoServerIpUdp1chLite = 24,
        RtspGeneric = 25,
        NVIP_HDN4000 = 26,
        NVIP_HDN5000 = 27,
        HuntIPC = 28,
        NVIP_TC5400C = 29,
        NVIP_TDN3400H_IRH3 = 30,
        NVIP_TC2400D_MPX1_3 = 31,
        DradeRa = 32,
        NVIP_TC5401C_MPX2_0 = 33,
        NVIP_TDN4401V_IR_MPX2_0 = 34,
        NVIP_TDN3401H_IR_MPX2_0 = 35,
        NVIP_TC2401D_MPX1_0 = 36,
        NVIP_TDN5410CMPX1_0 = 37,
        NVIP_ATM200 = 39,    //cashSearch
        DradeRaOld = 46,
        QuasarenClient = 47,
        NVIP_Nvc = 48,
        /// <summary>
        /// A remote server whose streams are added and removed at run time (DradeRaServer).
        /// </summary>
        DradeRaBase = 49,
        WebDevice = 64,  //Web
        ONVIF = 65,
        ONVIF_fisheye = 66,

        #region NVIP_2xxx
        NVIP_2DN4001VIRH_2PGO = 73,
        NVIP_2DN3001HIRH_2PGO = 74,
        #endregion

        #region NVIP_5xxx
        NVIP_5DN3001HIRH2P = 6,
        NVIP_5DN4001VIRH2P = 7,
        NVIP_5C2011DP = 2,
        NVIP_2DN3002HIR2P = 3,
        NVIP_2DN3003HIR2P = 4,
        NVIP_2DN3004HIR2P = 5,

        NVIP_2DN2001DIR_2PG = 121,
        #endregion

        #region NVIP_6xxx
        NVIP_SD = 80,
        NVIP_SD1018DN_MPX1_3 = 81,
        NVIP_2DN6010SD_MPX2_0 = 82,
        NVIP_DN6137SD_MPX0_3 = 83,
        NVIP_2DN6020SD = 84,
        #endregion

        DvrB = 96,
        NVIP_3DN3010HIRH1P = 97,
        NVIP_3DN2010DIR1P = 98,
        NVIP_3DN4010VIRH1P = 99,
        IP_Camera_UNKNOWN = 100,
        tvtModel1 = 101,
        DSC_alarm_serial = 113,

        #region NVIP_7xxx
        NVIP_3DN7000VIRH2P = 514,
        NVIP_3DN7020DIR2P = 515,
        NVIP_2DN7120SD2P = 516,
        NVIP_3DN7500VIRH2P = 517,
        NVIP_5DN7500VIRH2P = 518,
        NVIP_3DN7560HIRH2P = 519,
        NVIP_5DN7560HIRH2P = 520,
        NVIP_3DN7540DIRH2P = 521,
        NVIP_2DN7030SD2P = 522,
        NVIP_3DN7040HIRH2P = 523,
        NVIP_3DN7540HIRH2P = 524,
        #endregion

        #region NVIP_2000 31k
        NVIP_2C2001D_PGO = 117,
        NVIP_2C5005CZ_PGO = 118,
        NVIP_NVRA0104GO = 119,
        NVIP_NVRA0208GO = 120,
        #endregion

        #region NVIP_3000 12288
        MP3000 = 128,
        WebCam = 129,
        #endregion

        #region NVIP_4000 16384
        HP4000EX = 130,

        /// <summary>
        /// DVR_HD and U_IP_DEVICE bound the block of the DVR-HD recorder family (from DVR_HD up
        /// to, not including, U_IP_DEVICE); they are no models themselves.
        /// </summary>
        DVR_HD = 140,
        /// <summary>
        /// With those bounds, DvrHD (144), DvrHDAnalog (145), nhdr4000v2 (146) and nvr4000v2 (147)
        /// lie inside the family, and U_IP_DEVICE (150) does not. A new family member needs a free
        /// value among 141-143 and 148-149.
        /// </summary>
        DvrHD = 144,
        DvrHDAnalog = 145,
        nhdr4000v2 = 146,
        nvr4000v2 = 147,
        U_IP_DEVICE = 150,

        #region NVIP_5xxx
        /// <summary>
        /// This second region named NVIP_5xxx covers 256-290. Regions only group lines in an editor
        /// and have no effect on values.
        /// </summary>
        NVIP_5DN5000D_IR_1P = 256,
        NVIP_1DN5000V_IR_1P = 257,
        NVIP_1DN5000H_IR_1P = 258,
        NVIP_2DN5000D_IR_1P = 259,
        NVIP_2DN5000H_IR_1P = 260,
        NVIP_2DN5020H_IR_1P = 261,
        NVIP_2DN5020V_IR_1P = 262,
        NVIP_2DN5040V_IR_1P = 263,
        NVIP_3DN5000D_IR_1P = 264,
        NVIP_3DN5000H_IR_1P = 265,
        NVIP_3DN5000V_IR_1P = 266,
        NVIP_3DN5020H_IR_1P = 267,
        NVIP_3DN5040V_IR_1P = 268,
        NVIP_5DN5000H_IR_1P = 269,
        NVIP_2DN5000V_IR_1P = 270,
        NVIP_5DN5020H_IR_1P = 271,
        NVIP_5DN5040V_IR_1P = 272,
        NVIP_2DN5022SD_IRH_2P = 273,
        NVIP_6DN5060V_IRH_2P = 274,
        NVIP_2DN5020SD_IRH_2 = 275,
        NVIP_4DN5042V_IRH_2P = 276,
        NVIP_4DN5002H_IRH_1P = 277,
        NVIP_2DN5002V_IRH_1P = 278,
        NVIP_6DN5021H_IRH_1P = 279,
        NVIP_T500XH_1P = 280,
        NVIP_6DN5022H_IRH_1P = 281,
        NVIP_2DN5120SD_IRH_2 = 282,
        NVIP_3DN5030SD_IRH_2 = 283,
        NVIP_4DN5002V_IRH_1P = 284,
        NVIP_2C5000ATM = 285, //2C5000ATM-D1018EC-IR
        NVIP_2DN5021H_IRH_1P_LPR = 286,
        NVIP_12DN5060V_IRH_2P = 287,
        NVIP_2DN5022_DPT_2 = 289,
        NVIP_T51_DPT_2 = 290,
        #endregion
        #endregion

        #region NVIP_xDN30xx
        NVIP_1DN3000H_IR_1P = 304,
        NVIP_1DN3020H_IR_1P = 305,
        NVIP_1DN3020V_IR_1P = 306,
        NVIP_1DN3040V_IR_1P = 307,
        NVIP_2DN3000H_IR_1P = 308,
        NVIP_2DN3020H_IR_1P = 309,
        NVIP_2DN3020V_IR_1P = 310,
        NVIP_2DN3040V_IR_1P = 311,
        NVIP_1DN3000VIR1P = 312,
        NVIP_1DN3001VIR1P = 313,
        NVIP_1DN3040HIR1P = 320,
        NVIP_2DN3000VIR1P = 321,
        NVIP_2DN3001VIR1P = 322,
        NVIP_3DN3050H_IR_1P = 323,
        NVIP_3DN3050V_IR_1P = 324,
        NVIP_3DN3051H_IR_1P = 325,
        NVIP_3DN3051V_IR_1P = 326,
        NVIP_3DN3052V_IR_1P = 327,
        NVIP_3DN3052H_IR_1P = 328,
        NVIP_1DN3000H_IR_1P_II = 329,
        NVIP_3DN3011H_IR_1P = 336,
        NVIP_3DN3012H_IR_1P = 337,
        NVIP_3DN3011V_IR_1P = 338,
        NVIP_3DN3012V_IR_1P = 339,
        NVIP_3DN3013V_IR_1P = 340,
        NVIP_3DN3014V_IR_1P = 341,
        NVIP_1DN3000V_IR_1P_II = 342,
        NVIP_1DN3020H_IR_1P_II = 343,
        NVIP_1DN3001V_IR_1P_II = 344,
        NVIP_1DN3040V_IR_1P_II = 345,
        NVIP_1DN3020V_IR_1P_II = 352,
        NVIP_4DN3060H_IR_1P = 353,
        NVIP_4DN3060V_IR_1P = 354,
        NVIP_4DN3061H_IR_1P = 355,
        NVIP_4DN3061V_IR_1P = 356,
        NVIP_4DN3062V_IR_1P = 357,
        NVIP_2DN3000C_1P = 358,
        NVIP_2DN3031H_IR_1P = 359,
        NVIP_2DN3031V_IR_1P = 360,
        NVIP_2DN3030H_IR_1P = 361,
        NVIP_2DN3030V_IR_1P = 368,
        NVIP_2DN3032V_IR_1P = 369,
        NVIP_3DN3053H_IR_1P = 370,
        NVIP_4DN3511H_IR_1P = 371,
        NVIP_4DN3512H_IR_1P = 372,
        NVIP_4DN3513V_IR_1P = 373,
        NVIP_4DN3514V_IR_1P = 374,
        NVIP_5DN3512H_IR_1P = 375,
        NVIP_5DN3512V_IR_1P = 376,
        NVIP_2DN3033V_IR_1P = 377,
        NVIP_2DN3034V_IR_1P = 378,
        NVIP_1DN3030H_IR_1P = 379,
        NVIP_1DN3031H_IR_1P = 380,
        NVIP_1DN3031V_IR_1P = 381,
        NVIP_1DN3032V_IR_1P = 382,
        NVIP_1DN3033V_IR_1P = 383,
        NVIP_1DN3034V_IR_1P = 384,
        NVIP_4DN3513H_IR_1P = 385,
        NVIP_4DN3500C_2P = 386,
        NVIP_3DN3552H_IR_1P = 387,
        NVIP_4DN3515V_IR_1P = 388,
        NVIP_8DN3512V_IR_1P = 389,
        NVIP_8DN3512H_IR_1P = 390,
        NVIP_2DN3033V_IR_1P_II = 391,
        NVIP_2DN3034V_IR_1P_II = 392,
        NVIP_2DN3036V_IR_1P = 393,
        NVIP_2DN3038D_IR_1P = 394,
        NVIP_4DN3516D_IR_1P = 395,
        NVIP_2DN3037V_IR_1P = 396,
        NVIP_4DN3517V_IR_1P = 397,
        NVIP_4DN3552AH_IR_1P = 398,
        NVIP_2DN3030H_IR_1P_II = 399,
        NVIP_2DN3036H_IR_1P = 400,
        NVIP_2DN3031H_IR_1P_II = 401,
        NVIP_2DN3031V_IR_1P_II = 402,
        NVIP_3DN3520SD_IR_2_II = 403,
        NVIP_2DN3031AH_IR_1P = 404,
        NVIP_2DN3032AV_IR_1P = 405,
        NVIP_2DN3034AV_IR_1P = 406,
        NVIP_4DN3500C_2P_II = 407,
        NVIP_2DN9001C_2P = 408,
        NVIP_5DN3611H_IR_1P = 409,
        NVIP_5DN3615AV_IR_1P = 410,
        NVIP_2DN3130H_IR_1P = 411,
        NVIP_5DN3614V_IR_1P = 412,
        NVIP_2DN3131H_IR_1P = 413,
        NVIP_2DN3133V_IR_1P = 414,
        NVIP_3DN3520SD_IRH_2P = 415,
        #endregion

        #region NVIP_30
        NVIP_2DN3134V_IR_1P = 769,
        NVIP_3DN3630SD_IRH_2 = 770,
        NVIP_5DN3613V_IR_1P = 771,
        NVIP_5DN3612H_IR_1P = 772,
        NVIP_5DN3613AH_IR_1P_F = 773,
        NVIP_5DN3600C_2P_F = 774,
        NVIP_5DN3625AV_940IR_1P = 775,
        NVIP_3SD_6300_30_F = 776,
        NVIP_6DN3618V_IR_1P = 897,
        NVIP_6DN3618V_940IR_1P = 898,
        NVIP_6F_6301 = 899,
        #endregion

        #region NVIP_70
        NVIP_3DN7000C1P = 513, //3DN7000C1P|NVIP 2000 FE
        NVIP_3C7520VP = 525,
        NVIP_3C7000DP = 526,
        NVIP_3DN7030SD2P = 527,
        NVIP_8DN7560HIRH2P = 528,
        NVIP_6DN7000C1P = 529,
        NVIP_2DN7460HIR2P = 530,
        NVIP_2DN7400C1P = 531,
        NVIP_4DN7000C1P = 532,
        NVIP_12DN7021VIR1P = 533,
        NVIP_12DN7023VIR1P = 534,
        NVIP_12DN7560VIRH2P = 535,
        NVIP_3DN7030SDIRH2P = 536,
        NVIP_8DN7560VIRH2P = 537,
        NVIP_4DN7540DIR2P = 538,
        #endregion

        FilePlayer = 176,
        Nvr4000 = 733,

        Nvr5000 = 512,
        Nvr7000 = 767,
        Nvr7000Rtsp = 766,
        HB7k = 765,
        Nvr6000 = 672,
        Nhdr6000 = 673,
        LAN_Controller_V35 = 665, //bzt
        LAN_Controller = 768, //CP500

        #region IPNumeration
        IPN3402HD_6311IR = 1025,
        NVIP_2H_4201_PIR = 1026,
        NVIP_2VE_4201_PIR = 1027,
        NVIP_4H_4201 = 1028,
        NVIP_4VE_4202 = 1029,
        NVIP_4VE_4202M = 1030,
        NVIP_2H_4412M_F = 1031,
        NVIP_2H_4201 = 1032,
        NVIP_2VE_4201 = 1033,
        NVIP_5H_4201 = 1034,
        NVIP_5VE_4201 = 1035,
        NVIP_5H_4202M = 1036,
        NVIP_5VE_4202M = 1037,
        NVIP_2ATM_4401 = 1038,
        NVIP_2V_4202 = 1039,
        NVIP_5H_4402_F = 1040,
        NVIP_5VE_4402_F = 1041,
        NVIP_5H_4202 = 1042,
        NVIP_5VE_4202 = 1043,
        NVIP_2Q_4201_PIR_W = 1044,
        NVIP_5H_4231 = 1045,
        NVIP_5H_4232M = 1046,
        NVIP_5VE_4231 = 1047,
        NVIP_5VE_4232 = 1048,
        NVIP_2VE_4231 = 1049,
        NVIP_2H_4231 = 1050,
        NVIP_2VE_4231_PIR = 1051,
        NVIP_2H_4231_PIR = 1052,
        NVIP_5H_4232 = 1053,
        NVIP_5VE_4232M = 1054,
        NVIP_5H_4502M_F = 1055,
        NVIP_5VE_4502M_F = 1056,
        NVIP_5H_4501 = 1057,
        NVIP_5VE_4501 = 1058,
        NVIP_5H_4502M = 1059,
        NVIP_5VE_4502M = 1060,
        NVIP_2VE_4231_WL = 1061,
        NVIP_2H_4231_WL = 1062,
        NVIP_5F_4301 = 1153,
        #endregion

        #region IPN42
        NVIP_4DN2001H_IR_1P = 1281,
        NVIP_4DN2001V_IR_1P = 1282,
        NVIP_4DN2002H_IR_1P = 1283,
        NVIP_4DN2002V_IR_1P = 1284,
        NVIP_4DN2004H_IR_1P = 1285,
        NVIP_4DN2004V_IR_1P = 1286,
        NVIP_5DN2004H_IR_1P = 1287,
        NVIP_2DN2006V_IR_1P = 1288,
        NVIP_2DN2006H_IR_1P = 1289,
        NVIP_2DN2101H_IR_1P = 1290,
        NVIP_2DN2101V_IR_1P = 1291,
        NVIP_2DN2016AH_IR_1P = 1292,
        NVIP_5DN2008V_IR_1P = 1409,
        NVIP_9DN2018V_IR_1P = 1410,
        NVIP_9F_4301 = 1411,
        #endregion

        #region IPN56
        NVIP_2DN5001C_RS = 85,
        NVIP_2DN2002DIR2P = 86,
        NVIP_5DN2021DIR2P = 87,
        NVIP_5DN5001C1P = 88,
        NVIP_2DN6020SD2P = 89,
        NVIP_2C2011D = 90,
        NVIP_2DN2001D = 91,         //NVIP 8000 SD10 
        NVIP_2DN5001C = 92,
        NVIP_2DN3001H_IR = 93,
        NVIP_2DN4001V_IRH = 94,
        NVIP_2DN5018CZ = 95,
        #endregion

        #region IPN63
        NVIP_5H_6412M_F = 1537,
        NVIP_5H_6422M_F = 1538,
        NVIP_5VE_6402M_F = 1539,
        NVIP_5VE_6401_F = 1540,
        NVIP_2D_6402 = 1541,
        NVIP_2H_6201 = 1542,
        NVIP_2H_6202 = 1543,
        NVIP_2VE_6201 = 1544,
        NVIP_2VE_6202 = 1545,
        NVIP_4V_6201 = 1546,
        NVIP_4H_6202M = 1547,
        NVIP_5H_6401_F = 1548,
        NVIP_5V_6401_F = 1549,
        NVIP_8H_6402M_F = 1550,
        NVIP_2H_6401 = 1551,
        NVIP_2H_6402M = 1552,
        NVIP_2VE_6402M = 1553,
        NVIP_2V_6411 = 1554,
        NVIP_2V_6402M = 1555,
        NVIP_2VE_6401 = 1556,
        NVIP_2V_6401 = 1557,
        NVIP_3SD_6200_20 = 1558,
        NVIP_5C_6400_F = 1559,
        NVIP_5H_6402_F = 1560,
        NVIP_5H_6402M_F = 1561,
        NVIP_5V_6402_F = 1562,
        NVIP_5V_6402M_F = 1563,
        NVIP_8V_6402M_F = 1564,
        NVIP_2H_6601 = 1565,
        NVIP_2VE_6601 = 1566,
        NVIP_2H_6602 = 1567,
        NVIP_2VE_6602 = 1568,
        NVIP_2H_6602M = 1569,
        NVIP_2VE_6602M = 1570,
        NVIP_5H_6201 = 1571,
        NVIP_5H_6202 = 1572,
        NVIP_5H_6202M = 1573,
        NVIP_5VE_6201 = 1574,
        NVIP_5VE_6202 = 1575,
        NVIP_5VE_6202M = 1576,
        NVIP_6H_6922M_F_PRO = 1577,
        NVIP_2H_6201_II = 1578,
        NVIP_2H_6202_II = 1579,
        NVIP_2VE_6201_II = 1580,
        NVIP_2VE_6202_II = 1581,
        NVIP_2Q_6101_PIR_W = 1582,
        NVIP_2SD_6100_20_F = 1583,
        NVIP_2VE_6501_F = 1584,
        NVIP_2VE_6502M_F = 1585,
        NVIP_2H_6502M_F = 1586,
        NVIP_2H_6511_F = 1587,
        KDH_KZ6000FR_IP = 1588, // this is OEM!
        NVIP_4C_6500_F = 1589,
        NVIP_4H_6511_F = 1590,
        NVIP_4H_6502M_F = 1591,
        NVIP_4H_6522M_F = 1592,
        NVIP_4H_6532M_F = 1593,

        NVIP_4V_6511_F = 1600,
        NVIP_4VE_6502M_F = 1610,
        NVIP_4VE_6501_F = 1611,
        NVIP_8H_6522M_F = 1612,
        NVIP_8VE_6502M_F = 1613,
        NVIP_2D_6502_F = 1614,
        NVIP_2H_6732M_LPR = 1615,
        NVIP_5H_6502M_F = 1616,
        NVIP_5H_6522M_F = 1617,
        NVIP_5VE_6502M_F = 1618,
        NVIP_5V_6502M_F = 1619,
        NVIP_4SD_6540_25_F = 1620,
        NVIP_2V_6501_F = 1621,
        NVIP_2H_6231 = 1622,
        NVIP_2SD_6540_25_F = 1623,
        NVIP_2V_6502M_F = 1624,
        NVIP_2VE_6231 = 1625,
        NVIP_5V_6202M = 1626,
        NVIP_4SD_6550_30_F = 1627,
        NVIP_8H_6202M = 1628,
        NVIP_8H_6211 = 1629,
        NVIP_8VE_6201 = 1630,
        NVIP_8VE_6202M = 1631,
        NVIP_5H_6511F = 1632,
        NVIP_5VE_6501F = 1633,
        NVIP_2H_6232 = 1634,
        NVIP_2VE_6232 = 1635,
        NVIP_4H_6511_F_II = 1636,
        NVIP_2H_6632M = 1637,
        NVIP_2VE_6632M = 1638,
        NVIP_4VE_6502M_F_II = 1639,
        NVIP_4VE_6501_F_II = 1640,
        NVIP_4H_6502M_F_II = 1641,
        NVIP_6F_6301_II = 1642,
        NVIP_8SD_6540_25_F = 1643,
        NVIP_8SD_6550_32_F = 1644,
        #endregion

        #region IPN80
        NVIP_4H_8002M = 2049,
        NVIP_4V_8002M = 2050,
        NVIP_3SD_8200_30 = 2051,
        NVIP_2H_8002M_LPR = 2052,
        NVIP_H_8001_T = 2053,
        NVIP_H_8011_T = 2054,
        NVIP_H_8021_T = 2055,
        NVIP_H_8031_T = 2056,
        NVIP_H_8041_T = 2057,
        NVIP_2H_8912M_TS = 2058,
        NVIP_12F_8001 = 2177,
        #endregion

        /// <summary>
        /// Decoder and encoder models that get their own stream per camera and a sabotage input.
        /// </summary>
        TABOR_DECODER_DT4155 = 3001,
        TABOR_DECODER_DT4177 = 3002,
        TABOR_DECODER_DT4188 = 3003,
        TABOR_DECODER_DT7312 = 3004,
        JVC_DECODER_DT_R11 = 3011,
        JVC_DECODER_DT_R11_DECODER = 3012,
        JVC_DECODER_DT_R11_ENCODER = 3013,
        JVC_DECODER_AD116_16V1U = 3014,
        JVC_DECODER_AD116_2E3U = 3015,
        AD116_16V1U_GE = 3016,
        AD116_2E3U_GE = 3017,

        Nvr6000Fake = 0xFFFF, //this is only for POS windows that requires unique device type and HANDLE the same as Nvr6000

        /// <summary>
        /// The Description attribute attaches display text that System.ComponentModel lookups can
        /// read, such as NVIP 2000 for NVIP_2000, and only these seven series markers carry one.
        /// Their values, 0x2000 (8192) up to 0x8000 (32768), lie above every other code, whose
        /// highest is 3017, except Nvr6000Fake (65535).
        /// </summary>
        [System.ComponentModel.Description("NVIP 2000")]
        NVIP_2000 = 0x2000,      //Begin of NVIP_2000 series!!
        [System.ComponentModel.Description("NVIP 3000")]
        NVIP_3000 = 0x3000,      //Begin of NVIP_3000 series!!
        [System.ComponentModel.Description("NVIP 4000")]
        NVIP_4000 = 0x4000,      //Begin of NVIP_4000 series!!
        [System.ComponentModel.Description("NVIP 5000")]
        NVIP_5000 = 0x5000,      //Begin of NVIP_5000 series!!
        [System.ComponentModel.Description("NVIP 6000")]
        NVIP_6000 = 0x6000,      //Begin of NVIP_6000 series!!
        [System.ComponentModel.Description("NVIP 7000")]
        NVIP_7000 = 0x7000,      //Begin of NVIP_7000 series!!
        [System.ComponentModel.Description("NVIP 8000")]
        NVIP_8000 = 0x8000,      //Begin of NVIP_8000 series!!
        #endregion
    }

    /// <summary>
    /// Screen split layouts. _1x1 to _7x4 take 0 to 17, and _4_9 restarts at 21, leaving 18-20
    /// unused. Every later member counts on from there, ending with _7x6 at 69, so inserting a
    /// member after _4_9 renumbers all that follow.
    /// </summary>
    public enum Division
    {
        _1x1 = 0,
        _2x2,
        _3x3,
        _4x4,
        _5x5,
        _6x6,
        _7x7,
        _8x8,
        _1x5,
        _1x6,
        _1x7,
        _2x1,
        _3x2,
        _4x3,
        _5x3,
        _5x4,
        _6x4,
        _7x4,

        /// <summary>
        /// _1_4_4_ (22) and _1_4_4 (37) are different members, as are _1_2_4_ (31) and _1_2_4 (35);
        /// only the trailing underscore tells their names apart.
        /// </summary>
        _4_9 = 21,
        _1_4_4_,
        _1_8,//1+8
        _1_9,
        _2_8,
        _1_7,
        _1_16,
        _1_1_2,
        _1_3, //1+3
        _1_1_4,
        _1_2_4_,
        _1_5,
        _1_12,
        _4_2_4,
        _1_2_4, //1+2+4
        _1_2_2,
        _1_4_4,

        /// <summary>
        /// The implicit count carries on, so _6x7 is 38 after _1_4_4 at 37.
        /// </summary>
        _6x7,
        _4x2,
        _4x1,
        _3x4,
        _3x1,
        _2x4,
        _2x3,
        _1x4,
        _1x3,
        _1x2,
        _2x5,
        _2x6,
        _2x7,
        _3x5,
        _3x6,
        _3x7,
        _4x5,
        _4x6,
        _4x7,
        _5x1,
        _5x2,
        _5x6,
        _5x7,
        _6x1,
        _6x2,
        _6x3,
        _6x5,
        _7x1,
        _7x2,
        _7x3,
        _7x5,
        _7x6
    }

    /// <summary>
    /// TranscodeExport is 0 and so the default.
    /// </summary>
    public enum ExportType
    {
        TranscodeExport = 0,
        FastExport = 1
    }

    /// <summary>
    /// Byte-backed, so every value has to fit in 0-255. Values fall in blocks: video from 0, audio
    /// from 128 (0x80, top bit set), events from 192 (0xC0, top two bits set) and control frames
    /// from 225. The alias section places its own new values inside the matching block, as H264Idr
    /// (40), G722 (176) and Thermal (202) show.
    /// </summary>
    public enum FrameType : byte
    {
        UNKNOWN = 0,
        videoUnknown,
        vMJPEG,
        vMPEG4_I,
        vMPEG4_P,
        vMPEG4_B,
        vMPEG2_I,
        vMPEG2_P,
        vMPEG2_B,
        vH263_I,
        vH263_P,
        vBITMAP,
        vYV12,
        vYUY2,
        vMPEG_ES_HDR,
        vMP2_PES_STREAM,
        vMP4_ASP5L_I,
        vMP4_ASP5L_P,
        vMP4_ASP5L_B,
        /// <summary>
        /// Counting on from UNKNOWN 0, vH264_I is 19, vH264_P 20 and vH264_B 21, and vH265_I to
        /// vH265_B take 22-24. vH265_VI (25) is declared before vH264_VI (26).
        /// </summary>
        vH264_I,
        vH264_P,
        vH264_B,
        vH265_I,
        vH265_P,
        vH265_B,
        vH265_VI,
        vH264_VI,
        VIDEO_3P_A_KEY,
        DT_3P_A_E,
        /// <summary>
        /// A black picture, sent in place of video that cannot be read.
        /// </summary>
        Black,

        /// <summary>
        /// Audio values count on from 128: aG711_ULaw is 129, aPCM 137 and aG726_ADPCM 140.
        /// </summary>
        audioUnknown = 128,
        aG711_ULaw,
        aG711_ALaw,
        aIMA_ADPCM,
        aMP1,
        aMP2,
        aMP3,
        aAAC,
        aGSM610,
        aPCM,
        aG723,
        aMS_ADPCM,
        aG726_ADPCM,

        /// <summary>
        /// Events count from 192: eDigitalInput is 193, eConnection 195, eMotionDetected 196 and
        /// eAuthorizationFailed 201. eVCA restarts at 208, leaving 202-207 free, and Thermal below
        /// takes 202.
        /// </summary>
        eventUnknown = 192,
        eDigitalInput,
        ePropertyChanged,
        eConnection,
        eMotionDetected,
        eSerialDataReceived,
        eVideoStatus,
        eUnstableConnection,
        eCameraPlayStop,
        eAuthorizationFailed,
        eVCA = 208,
        eConnectionLimitExceeded,
        eComunicateDetected,

        /// <summary>
        /// Control frames run from 225 to 227, clear of the events, which end at
        /// eComunicateDetected 210.
        /// </summary>
        Control_SetNoVideo = 225,
        Control_OverDrawString,
        Control_ClearVideoBuffer,

        AUDIO_PCM = aPCM,
        /// <summary>
        /// MOTION_DETECTED, Motion and Motion1 all equal eMotionDetected (196), and Audioin and
        /// Communicate both equal eComunicateDetected (210). A switch cannot list two names of one
        /// value as separate cases, because the compiler rejects duplicate case labels.
        /// </summary>
        MOTION_DETECTED = eMotionDetected,
        EmpityFullFrame = Control_SetNoVideo,
        FlushVideoBufferFrame = Control_ClearVideoBuffer,
        Motion = eMotionDetected,
        Audioin = eComunicateDetected,

        /// <summary>
        /// The names the devices' live pipeline and RTSP driver use. Parameter-set and IDR frames
        /// of their own, G.722, raw MPEG-4 audio, AMR and thermal events have no older member.
        /// </summary>
        Unknown = UNKNOWN,
        MJpeg = vMJPEG,
        JPEGVideo = vMJPEG,
        MPEGI = vMPEG4_I,
        MPEGPB = vMPEG4_P,
        MPEGVol = vMPEG_ES_HDR,
        /// <summary>
        /// MPEG4Video and MPEGI are both vMPEG4_I (3), and MPEG4Video_VS is vMPEG4_P (4).
        /// </summary>
        MPEG4Video = vMPEG4_I,
        MPEG4Video_VS = vMPEG4_P,
        H264I = vH264_I,
        H264P = vH264_P,
        /// <summary>
        /// H264Idr (40) and H264SPS (41), like H265Idr (42) and H265VPS (43), are values of their
        /// own below the audio block. A test for vH264_I (19) therefore does not match an H264Idr
        /// frame.
        /// </summary>
        H264Idr = 40,
        H264SPS = 41,
        /// <summary>
        /// VideoMP4_I and VideoMP4_P equal the H.264 members (19, 20), and the VideoMP4_HEVC names
        /// equal the H.265 ones.
        /// </summary>
        VideoMP4_I = vH264_I,
        VideoMP4_P = vH264_P,
        VideoMP4_PVIRTUAL = vH264_VI,
        H265I = vH265_I,
        H265P = vH265_P,
        H265Idr = 42,
        H265VPS = 43,
        VideoMP4_HEVC_I = vH265_I,
        VideoMP4_HEVC_P = vH265_P,
        VideoMP4_HEVC_PVIRTUAL = vH265_VI,
        /// <summary>
        /// G711 is the A-law value (130); the mu-law one is GMulaw (129).
        /// </summary>
        G711 = aG711_ALaw,
        GAlaw = aG711_ALaw,
        GMulaw = aG711_ULaw,
        G726_16 = aG726_ADPCM,
        MPA = aMP2,
        Adpcm = aIMA_ADPCM,
        Aac = aAAC,
        AudioLineal = aPCM,
        /// <summary>
        /// G722, MPEG4Audio and GAMR take 176-178, inside the audio block and past aG726_ADPCM
        /// (140).
        /// </summary>
        G722 = 176,
        MPEG4Audio = 177,
        GAMR = 178,
        StreamLost = eConnection,
        Communicate = eComunicateDetected,
        Motion1 = eMotionDetected,
        IODigitalInput = eDigitalInput,
        Event_DigitalInput = eDigitalInput,
        PropertyChanged = ePropertyChanged,
        SerialDataReceived = eSerialDataReceived,
        UnstableConnection = eUnstableConnection,
        Event_AuthorizationException = eAuthorizationFailed,
        Thermal = 202
    }

    /// <summary>
    /// Two values with three names each: Admin, Administrators and SYSTEM_ADMIN are 0, the default,
    /// and User, Operators and Normal are 1.
    /// </summary>
    public enum GroupType
    {
        Admin = 0,
        User = 1,

        Administrators = Admin,
        Operators = User,
        SYSTEM_ADMIN = Admin,
        Normal = User
    }

    /// <summary>
    /// Byte-backed; UNKNOWN 0 is the default, followed by D1 1 through QCIF 7.
    /// </summary>
    public enum ImageSize : byte
    {
        UNKNOWN = 0,
        D1 = 1,
        VGA,
        QVGA,
        CIF4,
        CIF2,
        CIF,
        QCIF,

        /// <summary>
        /// The names of the snapshot cache (GroupOfDecodedFrames), which keeps one picture per
        /// size below ImageSizeMax; ImageSizeOriginal is the decoded picture itself.
        /// </summary>
        ImageSizeD1_625PAL = D1,
        ImageSizeVGA = VGA,
        /// <summary>
        /// ImageSizeCIF625PAL has the value of QVGA (3) and ImageSize4CIF625PAL that of CIF (6).
        /// Match these names to the short ones by number.
        /// </summary>
        ImageSizeCIF625PAL = QVGA,
        ImageSize2CIFx625PAL = CIF4,
        ImageSize2CIF625PAL = CIF2,
        ImageSize4CIF625PAL = CIF,
        ImageSizeQCIF625PAL = QCIF,
        /// <summary>
        /// ImageSizeOriginal (8) and ImageSize16x16 (9) have no short-name twin. ImageSizeMax (10)
        /// is one past the highest size, so a table indexed by value 0-9 has a slot for every
        /// member, UNKNOWN's 0 included. A new size has to go below Max, with Max raised.
        /// </summary>
        ImageSizeOriginal = 8,
        ImageSize16x16 = 9,
        ImageSizeMax = 10
    }
}
