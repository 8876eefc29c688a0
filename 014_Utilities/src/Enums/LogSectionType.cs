/*
 * Defines two enums for tagging log output: LogSectionType names the subsystem or device source of
 * an entry, and LogsType names its severity or kind.
 */
using System;

namespace Utilities.Enums
{
    /// <summary>
    /// Types which correspond too system logs.
    /// </summary>
    public enum LogSectionType
    {
        /// <summary>
        /// Explicit values come in blocks with gaps (0–2, 11–23, 31–32, 41–44, 51, 60), so a new
        /// member can take a free number without renumbering the others.
        /// </summary>
        System = 0,
        Configuration = 1,
        Communication = 2,
        DSC = 11,
        KaDe = 12,
        Kantech = 13,
        Video = 14,
        Polon = 15,
        Satel = 16,
        Siemens = 17,
        Stentofon = 18,
        Texacom = 19,
        Valert = 20,
        Varya = 21,
        Calteto = 22,
        Obvaria = 23,
        V1XXX = 31,
        Moxa = 32,
        Galaxy = 41,
        Assa = 42,
        Bellarel = 43,
        CDG = 44,

        Station = 51,

        Counter = 60,

        /// <summary>
        /// Later members have no explicit value, so each is the previous plus one: Communications
        /// is 65, None is 66. Inserting or reordering here shifts every later number.
        /// </summary>
        Other = 64,
        Communications,
        None,
        VIDEO_SERVER,
        Login,
        UserLevel,
        degub,
        Client,
        TroubleViewModel,
        CommonIS,
        PolonLog,
        CDG_Configuration,
        PolonParsing,
        PolonEngine,
        DEVICE,
        LogSectionExternSoft,
        SNMP,
        polon,
        Initialize,
        AlarmMonitoring,
        Dev,
        m_strSystemShortName,
        PolonProtocol,
        QuasarenServer_Devices,
        ModbusCommunication,
        Start,
    }

    public enum LogsType
    {
        NotDefinite = 0,
        Information,
        Warning,
        Error,
        /// <summary>
        /// Any use raises a compiler warning. Keeping the member holds FileLog at 5 and every later
        /// value fixed.
        /// </summary>
        [Obsolete] Temp, //For BackupReport
        FileLog,
        Debug,
        FileAndConsoleLog,
        FatalError,
        Info,
        Manager,
        DiagnosticInformation,
        diagnostic,
        DbgPolon,
        DiagnosticTorlaren,
        FullInformation,
        DIAGNOSTIC,
        WARNING,
        GENERIC,
        DeviceComs,
        ERROR,
        InformationMessage,
        Log,
        Initialize,
        Exception,
        infoOnly,
        All,
        Diagnostic,
        Trivial,
        DebugInfo,
        Event,
        LogsTypeTrace
    }
}
