/*
 * Declares the shared enumerations for card formats, license kinds and options, device and
 * controller models, order and message kinds, operator targets and log outcomes. Several enums add
 * extra names for an existing value. Each alias holds the same number as its main member and
 * carries XmlIgnore, which keeps it out of XML serialization. Values are therefore written and
 * read under the main names, while code may still use the aliases.
 */
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// PIN5Wiegand 0, PIN5_32bits 1, PIN6Wiegand 2 and PIN6ABA 3 are the distinct values. Because
    /// the last alias equals PIN6ABA, NotGlobal continues at 4 and CARD_HEX_24_64 at 5.
    /// </summary>
    public enum GlobalCardsFormats
    {
        PIN5Wiegand,
        PIN5_32bits,
        PIN6Wiegand,
        PIN6ABA,
        [System.Xml.Serialization.XmlIgnore] PIN5BitWigand32 = PIN5_32bits,
        [System.Xml.Serialization.XmlIgnore] Kantech_32bits = PIN5_32bits,
        [System.Xml.Serialization.XmlIgnore] PIN5bitWiegand24 = PIN5Wiegand,
        [System.Xml.Serialization.XmlIgnore] Kantech_Wiegand_24bits = PIN5Wiegand,
        [System.Xml.Serialization.XmlIgnore] Hexa = PIN5Wiegand,
        [System.Xml.Serialization.XmlIgnore] PIN6bitwiegand32 = PIN6Wiegand,
        [System.Xml.Serialization.XmlIgnore] Kantech_Wiegand_48bits = PIN6Wiegand,
        [System.Xml.Serialization.XmlIgnore] PIN6bityABA64 = PIN6ABA,
        [System.Xml.Serialization.XmlIgnore] Kantech_Wiegand_ABA = PIN6ABA,
        NotGlobal,
        CARD_HEX_24_64
    }

    public enum FolderOperation
    {
        None,
        Added,
        Deleted,
        Modified
    }

    public enum ModbusOrderKinds
    {
        committing,
        erasing,
        blocking,
        testing,
        ftp,
        centralState,
        centralAlarmState,
        canCommit,
        canErase,
        None
    }

    public enum ModuleType
    {
        Application
    }

    public enum LicenseType
    {
        STANDARD,
        BUSINESS,
        PROFESSIONAL,
        ENTERPRISE,
        INFINITY,
        Nonstandard,
        DEMO
    }

    /// <summary>
    /// Free through Obvaria take 0 to 19 in order, so None, as an alias of Unknown, is 11.
    /// </summary>
    public enum LicenseOption
    {
        Free,
        Basic,
        Satel,
        Siemens,
        Galaxy,
        Texecom,
        AssaAbloy,
        Hartmann,
        Calteto,
        Stentofon,
        Valert,
        Unknown,
        Varya,
        Ascom,
        Ambient,
        Bellarel,
        Listec,
        Roger,
        Saik,
        Obvaria,
        [System.Xml.Serialization.XmlIgnore] None = Unknown,
        [System.Xml.Serialization.XmlIgnore] Assa_Abloy = AssaAbloy,
        [System.Xml.Serialization.XmlIgnore] Integra = Satel,
        [System.Xml.Serialization.XmlIgnore] LISTEC = Listec,
        [System.Xml.Serialization.XmlIgnore] NorroTor = Ambient,
        [System.Xml.Serialization.XmlIgnore] ObvariaCentralUnit = Obvaria,
        [System.Xml.Serialization.XmlIgnore] SAIK = Saik,
        [System.Xml.Serialization.XmlIgnore] V_ALERT = Valert,
        [System.Xml.Serialization.XmlIgnore] VaryaCentralUnit = Varya,
        /// <summary>
        /// The explicit 20 matters: after VaryaCentralUnit (12) an implicit value would be 13, the
        /// same as Ascom.
        /// </summary>
        CDG6000 = 20
    }


    public enum LicenseCounterOption
    {
        ignore, count, setExceed, setError
    }

    public enum GalaxyModelType
    {
        C520,
        C264,
        C96,
        C48
    }

    public enum ListecModbusConnectionType
    {
        IP,
        RTU
    }

    /// <summary>
    /// Numbering starts at 1, so the default 0 names no central; the Description texts are display
    /// names readable through DescriptionAttribute.
    /// </summary>
    public enum ListecCentralType
    {
        [System.ComponentModel.Description("dList Controller")]
        dList = 1,
        [System.ComponentModel.Description("Sensor control unit 835")]
        SCU835 = 2
    }

    public enum GalaxyModuleType
    {
        RsModule,
        EthmModule
    }

    public enum MoxaModelType
    {
        [System.ComponentModel.Description("ioLogik E1210")]
        ioLogikE1210,
        [System.ComponentModel.Description("ioLogik E1211")]
        ioLogikE1211,
        [System.ComponentModel.Description("ioLogik E1212")]
        ioLogikE1212,
        [System.ComponentModel.Description("ioLogik E1214")]
        iologikE1214
    }

    /// <summary>
    /// Null is the member with value 5, not a null reference; AlarmChanged follows at 6 and
    /// Stations at 7.
    /// </summary>
    public enum OperatorTarget
    {
        All,
        Group,
        Operator,
        Source,
        /// <summary>
        /// Targets of their own, after Source: the server sends them to every station, as it does
        /// a reaction with no target, and the editors' lists keep Group and Operator at 1 and 2.
        /// </summary>
        StationOrOperator,
        Null,
        AlarmChanged,
        Stations
    }

    /// <summary>
    /// Only NONE 0, ADDED 1, MODIFIED 2 and REMOVED 3 are distinct values; the seven aliases, New
    /// and NewItemModified among them, each compare equal to one of these four.
    /// </summary>
    public enum KantechRestPersonModified
    {
        NONE,
        ADDED,
        MODIFIED,
        REMOVED,
        [System.Xml.Serialization.XmlIgnore] UNMODIFIED = NONE,
        [System.Xml.Serialization.XmlIgnore] Added = ADDED,
        [System.Xml.Serialization.XmlIgnore] New = ADDED,
        [System.Xml.Serialization.XmlIgnore] NewItemModified = ADDED,
        [System.Xml.Serialization.XmlIgnore] Changed = MODIFIED,
        [System.Xml.Serialization.XmlIgnore] Deleted = REMOVED,
        [System.Xml.Serialization.XmlIgnore] Unchanged = NONE
    }

    public enum ListecDamageStatusSource
    {
        DeviceStatus,
        CommonStatus
    }

    /// <summary>
    /// Each named value is one bit, 1, 2 or 4, so values combine: Succeed | Fail is 6, and
    /// HasFlag(Fail) is true for it. No member is 0, so a default value has no name.
    /// </summary>
    [System.Flags]
    public enum LogStatus
    {
        [System.ComponentModel.Description("Unknown")]
        Unknown = 1,
        [System.ComponentModel.Description("Succeed")]
        Succeed = 2,
        [System.ComponentModel.Description("Fail")]
        Fail = 4,
        [System.Xml.Serialization.XmlIgnore] successfull = Succeed,
        [System.Xml.Serialization.XmlIgnore] failed = Fail,
        [System.Xml.Serialization.XmlIgnore] GRANTED = Succeed,
        [System.Xml.Serialization.XmlIgnore] DENIED = Fail,
        [System.Xml.Serialization.XmlIgnore] Information = Succeed,
        [System.Xml.Serialization.XmlIgnore] Error = Fail,
        [System.Xml.Serialization.XmlIgnore] None = Unknown,
        [System.Xml.Serialization.XmlIgnore] Ok = Succeed
    }

    [System.Serializable]
    public enum MessageTypeSim
    {
        getList,
        changeState,
        changeValue,
        setActualId,
        doCommand,
        doCommands,
        checkType,
        setIdFromTorlaren
    }
}
