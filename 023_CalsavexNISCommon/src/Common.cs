using System;

namespace Calsavex.NIS.Common
{
    public enum AddressedLineTypeInfo
    {
        /// <summary>
        ///     Polon-6000 loop
        /// </summary>
        Polon6000Loop,
        /// <summary>
        ///     Polon-6000 radial
        /// </summary>
        Polon6000Radial,
        /// <summary>
        ///     Polon-4000 loop
        /// </summary>
        Polon4000Loop,
        /// <summary>
        ///     Polon-4000 radial
        /// </summary>
        Polon4000Radial,
        /// <summary>
        ///     TELSAP radial
        /// </summary>
        TELSAP,
        Addressed_Control
    }

    /// <summary>
    /// Any is 0, so it is the value of an unset field.
    /// </summary>
    public enum AspectRatioMode
    {
        Any,
        PAL_4x3,
        HD_16x9
    }

    /// <summary>
    /// Values are set explicitly, so reordering the members does not change them.
    /// </summary>
    public enum AppType
    {
        Torlaren = 0,
        KYDY = 1,
        QUASAREN2 = 2
    }

    /// <summary>
    /// Values run from 0 to 16 without gaps. Only Logout carries a Description attribute.
    /// </summary>
    public enum ApplicationReactionType: int
    {
        /// <summary>
        /// Ничего не делать, просто игнорировать
        /// </summary>
        None = 0,
        /// <summary>
        /// Закрыть текущее окно
        /// </summary>
        Close = 1, 
        /// <summary>
        /// Выйти из системы - Перейти на Home Window
        /// </summary>
        [System.ComponentModel.Description("To log out")]
        Logout = 2,
        /// <summary>
        /// Открыть панель
        /// </summary>
        OpenPanel = 3,
        /// <summary>
        /// Выполнить приложение (CommandLine)
        /// </summary>
        ExecuteApp = 4,
        /// <summary>
        /// Проговорить текст через TTS Engine 
        /// </summary>
        Speak = 5,
        /// <summary>
        /// Сменить камеру
        /// </summary>
        ChangeCamera = 6,
        /// <summary>
        /// Показать окно событий
        /// </summary>
        ShowEventWindow = 7,
        /// <summary>
        /// Вывести MessageBox с текстом
        /// </summary>
        ShowMessage = 8,
        /// <summary>
        /// Проиграть аудиофайл. Находится по указанному пути базового каталога с вышеуказанным относительным путём
        /// </summary>
        PlayAudioFile = 9,
        /// <summary>
        /// Показать видео на панели, которая доступна текущему отображаемому экрану камер
        /// </summary>
        ShowVideoOnCameraDisplay = 10,
        /// <summary>
        /// Свернуть текущую панель
        /// </summary>
        MinimizePanel = 11,
        /// <summary>
        /// Развернуть текущую панель
        /// </summary>
        MaximizePanel = 12,
        /// <summary>
        /// Закрыть текущую панель
        /// </summary>
        ClosePanel = 13,
        /// <summary>
        /// Сделать снимок виджетов на экране камер
        /// </summary>
        Screenshot = 14,
        /// <summary>
        /// Восстановление стандартных настроек
        /// </summary>
        SetDefaultSettings = 15,
        PrintFrom = 16
    }

    /// <summary>
    /// Save is 0, so an unset option means Save.
    /// </summary>
    public enum BackupCommandOption
    {
        Save,
        Load
    }

    /// <summary>
    /// Full is 0, so an unset method means Full.
    /// </summary>
    public enum BackupMethod
    {
        Full,
        Incremental
    }

    /// <summary>
    /// Each rate's value equals its speed in bits per second, e.g. (int)Baudrate.BR_9600 is 9600.
    /// BR_Unknown is 0 and is not a speed.
    /// </summary>
    public enum Baudrate
    {
        BR_Unknown = 0,
        BR_1200 = 1200,
        BR_2400 = 2400,
        BR_4800 = 4800,
        BR_9600 = 9600,
        BR_19200 = 19200,
        BR_38400 = 38400,
        BR_115200 = 115200
    }

    /// <summary>
    /// Values run from 0 to 4 and do not encode the detector count. The count appears only in the
    /// name and Description, e.g. CDG6000_99 has the value 1.
    /// </summary>
    public enum CDGCentralType
    {
        [System.ComponentModel.Description("CDG-6000 16 detectors")]
        CDG6000_16 = 0,
        [System.ComponentModel.Description("CDG-6000 99 detectors")]
        CDG6000_99 = 1,
        [System.ComponentModel.Description("mCDG-6000 2 detectors")]
        mCDG6000_2 = 2,
        [System.ComponentModel.Description("mCDG-6000 4 detectors")]
        mCDG6000_4 = 3,
        [System.ComponentModel.Description("mCDG-6000 8 detectors")]
        mCDG6000_8 = 4,
        CDG6000,
        CDG6100,
        DP2018,
        DP2024,
        DP2034
    }

    /// <summary>
    /// The Description gives the display text: "RS-485" for RsModule and "IP" for EthmModule.
    /// </summary>
    public enum CDGCommunicationType
    {
        [System.ComponentModel.Description("RS-485")]
        RsModule = 0,
        [System.ComponentModel.Description("IP")]
        EthmModule = 1,
        USB
    }

    /// <summary>
    /// Values run from 0 to 31 without gaps and are grouped by message key: 0-10 are device faults
    /// (key 1), 11-18 detector (key 2), 19-21 zone (key 3), 22-23 input/relay (key 4), 24 output
    /// (key 5) and 25-31 zone state (key 6).
    /// </summary>
    public enum CDGDamageType
    {
        //Device error messages
        //key number 1
        [System.ComponentModel.Description("Internal resistance of the battery exceeded")]
        InternalBatteryResistanceExceeded = 0,
        [System.ComponentModel.Description("Battery charging time exceeded")]
        BatteryChargingTimeExceeded = 1,
        [System.ComponentModel.Description("Low battery voltage")]
        LowBatteryVoltage = 2,
        [System.ComponentModel.Description("Power fault")]
        PowerFault = 3,
        [System.ComponentModel.Description("Battery missing")]
        BatteryFault = 4,
        [System.ComponentModel.Description("Power fault of line")]
        PowerFaultLine = 5,
        [System.ComponentModel.Description("12V Input fuse error")]
        FuseError = 6,
        [System.ComponentModel.Description("Damage of device internal memory")]
        DamageInternalDeviceMemory = 7,
        [System.ComponentModel.Description("Module AKC doesn't answer")]
        AKCNotAnswer = 8,
        [System.ComponentModel.Description("Damage of detector's base")]
        DamageDetectorBase = 9,
        [System.ComponentModel.Description("Damage of detector's base internal memory")]
        DamageInternalDetectorBaseMemory = 10,

        //Detector error messages
        //key number 2
        [System.ComponentModel.Description("Sensor doesn't answer")]
        SensorNotAnswer = 11,
        [System.ComponentModel.Description("Sensor damage")]
        SensorDamage = 12,
        [System.ComponentModel.Description("Detector doesn't answer")]
        DetectorNotAnswer = 13,
        [System.ComponentModel.Description("Damage of sensor internal memory")]
        DamageInternalSensorMemory = 14,
        [System.ComponentModel.Description("Incorrect sensor type")]
        IncorrectSensorType = 15,
        [System.ComponentModel.Description("Sensor calibration expires")]
        SensorExpires = 16,
        [System.ComponentModel.Description("Sensor calibration was expired")]
        SensorExpired = 17,
        [System.ComponentModel.Description("Overheating")]
        Heating = 18,

        // Zone error messages
        // key number 3
        /// <summary>
        /// Если компонент Zone, то должны отображать сообщение 3. 
        /// При получении короткого замыкания (ID 20) или обрыва (ID 21) или включения кнопки КЗ (ID 19) шлейфа – отобразить это зоной
        /// </summary> 
        [System.ComponentModel.Description("Switching on the short-circuit isolator")]
        SwitchingOnShortCircuitIsolator = 19,
        [System.ComponentModel.Description("Short circuit")]
        ShortCircuit = 20,
        [System.ComponentModel.Description("Break")]
        Break = 21,

        //Input/relay error messages
        //key number 4
        /// <summary>
        /// Если компонент Input, то должны отображать сообщение 4 с параметрами 22-23 (преобразовать в In/Rel)
        /// Короткое замыкание и обрыв провода входного шлейфа – только для реле по схеме включения с защитными резисторами
        /// </summary> 
        [System.ComponentModel.Description("Device on")]
        DeviceOn = 22,
        [System.ComponentModel.Description("Device off")]
        DeviceOff = 23,

        //Output error messages
        //key number 5
        [System.ComponentModel.Description("Device state change")]
        DeviceStateChange = 24,

        //Zone state messages
        //key number 6
        [System.ComponentModel.Description("Supervision")]
        Supervision = 25,
        [System.ComponentModel.Description("First alarm")]
        FirstAlarm = 26,
        [System.ComponentModel.Description("Second alarm")]
        SecondAlarm = 27,
        [System.ComponentModel.Description("Third alarm")]
        ThirdAlarm = 28,
        [System.ComponentModel.Description("State X")]
        StateX = 29,
        [System.ComponentModel.Description("State Y")]
        StateY = 30,
        [System.ComponentModel.Description("State Z")]
        StateZ = 31
    }

    /// <summary>
    /// Zone and Input elements take their messages from CDGDamageType key groups 3 and 4.
    /// </summary>
    public enum CDGElemType
    {
        Central,
        Detector,
        Zone,
        Input,
        Output
    }

    /// <summary>
    /// No explicit values, so members are numbered from 0 in declaration order; inserting one
    /// shifts every later value.
    /// </summary>
    public enum CardsPINFormats
    {
        /// <summary> Number:HH+Card:HHHHHHHH+FC:HH</summary>
        HexHex,
        /// <summary> Number:HH+Card:HHHHHHHH+FC:HH/HH/HH/HH (64 Bit)</summary>
        HexHexHexHex64,
        /// <summary> Number:HH+Card:DDDDDDDD+FC:HH</summary>
        HexDec,
        /// <summary> Number:oo+Card:ooooo+FC:oo</summary>
        OctOct5,
        /// <summary> Number:DDD+Card:DDDDDDDDDD+FC:DD</summary>
        DecDec,
        /// <summary> Number:DDD+Card:DDD+FC:DDD</summary>
        Dec,
        /// <summary> Number:DDD+Card:DDDDD+FC:DD </summary>
        DecDecDec,
        /// <summary> Number:HHH+Card:DDDDDDDDD+FC:DD</summary>
        OctOct6,
        /// <summary> Number:DD+Card:DDDDD+FC:DDD</summary>
        DecDecCorporate,
        /// <summary> Number:DD+Card:DDDDD+FC:DDDDDD (48Bit)</summary>
        DecDecCorporate48,
        /// <summary> Number:HH+Card:DDDDDDDD+FC:DD</summary>
        HexDec32,
        /// <summary> Number:DDD+Card:DDDDDDDDDD+FC:DDD</summary>

        HexHex32,
        [System.Xml.Serialization.XmlIgnore] Hexa_Hexa = HexHex,
        [System.Xml.Serialization.XmlIgnore] KantechFormat0 = HexHex,
        [System.Xml.Serialization.XmlIgnore] Hexa_Hexa_4x4 = HexHexHexHex64,
        [System.Xml.Serialization.XmlIgnore] KantechFormat1 = HexHexHexHex64,
        [System.Xml.Serialization.XmlIgnore] CARD_HEX_64 = HexHexHexHex64,
        [System.Xml.Serialization.XmlIgnore] Hexa_Dec = HexDec,
        [System.Xml.Serialization.XmlIgnore] KantechFormat2 = HexDec,
        [System.Xml.Serialization.XmlIgnore] Oct_Oct_5x5 = OctOct5,
        [System.Xml.Serialization.XmlIgnore] KantechFormat3 = OctOct5,
        [System.Xml.Serialization.XmlIgnore] Dec_Dec_5x5 = DecDec,
        [System.Xml.Serialization.XmlIgnore] KantechFormat4 = DecDec,
        [System.Xml.Serialization.XmlIgnore] decABA64 = Dec,
        [System.Xml.Serialization.XmlIgnore] KantechFormat5 = Dec,
        [System.Xml.Serialization.XmlIgnore] DecFormat = Dec,
        [System.Xml.Serialization.XmlIgnore] PC = Dec,
        [System.Xml.Serialization.XmlIgnore] Dec_Dec_Dec = DecDecDec,
        [System.Xml.Serialization.XmlIgnore] KantechFormat6 = DecDecDec,
        [System.Xml.Serialization.XmlIgnore] Oct_Oct_6x6 = OctOct6,
        [System.Xml.Serialization.XmlIgnore] KantechFormat7 = OctOct6,
        [System.Xml.Serialization.XmlIgnore] DecCorporate1000 = DecDecCorporate,
        [System.Xml.Serialization.XmlIgnore] KantechFormat8 = DecDecCorporate,
        [System.Xml.Serialization.XmlIgnore] DecCorporate1000_48 = DecDecCorporate48,
        [System.Xml.Serialization.XmlIgnore] KantechFormat9 = DecDecCorporate48,
        [System.Xml.Serialization.XmlIgnore] Hexa_Dec_4x5 = HexDec32,
        [System.Xml.Serialization.XmlIgnore] KantechFormat10 = HexDec32,
        [System.Xml.Serialization.XmlIgnore] KantechFormat11 = HexHex32,
        Hex,
        Hex24,
        WiegandHexadecimal444,
        Dec32bitHexadecimal32,
        Oct,
        Dec37,
        RemoteCode,
        Paradox,
        WiegandDec44_26bit,
        Tecom26,
        FormateDec,
        PIN_Hex,
        PinHex_CardDec,
        PIN_Oct,
        CARD_DEC_17
    }

    /// <summary>
    /// Default is 0, so an unset choice means Default.
    /// </summary>
    public enum Choice
    {
        Default,
        Any,
        Specified,
        Random,
        [System.Xml.Serialization.XmlIgnore] ANY = Any,
        [System.Xml.Serialization.XmlIgnore] None = Default,
        [System.Xml.Serialization.XmlIgnore] Composition = Specified
    }

    /// <summary>
    /// Values are powers of two so they can be combined, e.g. Added | Deleted is 5. There is no
    /// member for 0.
    /// </summary>
    [Flags]
    public enum ConfigurationChangeTypeFlag
    {
        Added = 1,
        Changed = 2,
        Deleted = 4
    }

    [Serializable()]
    public enum DSCCentralType
    {
        PC1616,
        PC1832,
        PC1864,
        PC4020A,
        PC4401
    }

    public enum DevType
    {
        stream,
        input,
        output
    }
    
    /// <summary>
    /// This is a separate enum from DeviceTypes below; both start with UNKNOWN at 0.
    /// </summary>
    public enum DeviceType
    {
        UNKNOWN,
        IPPOWERSOCKET,
        LANCONTROLLER
    }

    public enum DeviceTypes
    {
        UNKNOWN,
        LK4
    }

    /// <summary>
    /// Bit flags; None is 0, and all the other members combined give 511.
    /// </summary>
    [Flags()]
    public enum EnumLogField
    {
        None = 0,
        AlarmCommit = 1,
        Priority = 2,
        ExecutionDate = 4,
        Type = 8,
        Path = 16,
        Status = 32,
        Category = 64,
        OpenPanel = 128,
        Mute = 256,
        [System.Xml.Serialization.XmlIgnore] Commit = AlarmCommit,
        [System.Xml.Serialization.XmlIgnore] Cmd = AlarmCommit,
        [System.Xml.Serialization.XmlIgnore] MuteAlarm = Mute,
        [System.Xml.Serialization.XmlIgnore] LogStatus = Status,
        [System.Xml.Serialization.XmlIgnore] LogDateAndTime = ExecutionDate,
        [System.Xml.Serialization.XmlIgnore] Date = ExecutionDate,
        [System.Xml.Serialization.XmlIgnore] AlarmName = Type,
        [System.Xml.Serialization.XmlIgnore] Object = Path,
        [System.Xml.Serialization.XmlIgnore] Visualization = OpenPanel
    }

    /// <summary>
    /// hideNameAndStates (3) equals hideName (1) plus hideStates (2), although the enum is not
    /// marked Flags.
    /// </summary>
    public enum ColumnVisible
    {
        /// <summary>
        /// Видно и названия и состояния
        /// </summary>
        all = 0,
        /// <summary>
        /// Видно только состояния
        /// </summary>
        hideName = 1,
        /// <summary>
        /// Видно только названия
        /// </summary>
        hideStates = 2,
        /// <summary>
        /// Не видно ни состояния ни названия
        /// </summary>
        hideNameAndStates = 3,
    }
}
