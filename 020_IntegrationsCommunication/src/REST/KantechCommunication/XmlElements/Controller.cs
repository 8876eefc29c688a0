/*
 * Holds one controller's configuration as a flat set of properties, with child tables for doors,
 * inputs, outputs, relays, license doors to delete, license doors and modules kept as lists. The
 * class has no methods, and every property is a plain get and set over a backing field or an
 * auto-property, so its state is only what callers assign and no call order is needed. Most value
 * fields are nullable and start as null; the FK-prefixed integer fields start at 0, SelectAll
 * starts false and SerialNumber starts as a fixed string. Attributes from the SmartLink SDK mark
 * which properties join the Create or ParentLinkKey groups, which lists are data tables, and which
 * values carry range or length bounds; the class itself enforces none of these bounds.
 */
using System;
using System.Xml.Serialization;
using Kantech.SmartLinkSDK.Attributes;
using Kantech.Enumeration;
using System.Collections.Generic;
using Kantech.SmartLinkSDK;
// ReSharper disable InconsistentNaming

namespace IntegrationsCommunication.REST.KantechCommunication.XmlElements
{
    [Serializable]
    [XmlRoot(Namespace = "")]
    public class Controller
    {
        /// <summary>
        /// SiteID carries only the Create tag, while ParentId below carries only ParentLinkKey;
        /// each uses a single enum value, whereas KTType further down combines both in one
        /// attribute.
        /// </summary>
        [SmartLinkDataField(SmartLinkDataOperation.Create)]
        public int? SiteID { get; set; }

        /// <summary>
        /// ParentId, Define, every AllowExtended flag, RealKTType, FirmwareVersion, the three
        /// license door counts and SIACode share the ParentLinkKey tag, and KTType has it combined
        /// with Create; a new property meant to sit in this group needs the same attribute to be
        /// picked out with them by code that reads the tag.
        /// </summary>
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public int? ParentId { get; set; }

        /// <summary>
        /// The access-denied flags, threshold counts, threshold priorities, threshold relays and
        /// area descriptions come in numbered sets of four; nothing in this class links a member of
        /// one set to the same-numbered member of another, so any pairing lives in the code that
        /// reads them.
        /// </summary>
        private bool? _accessDeniedOnFullArea1;
        public bool? AccessDeniedOnFullArea1
        {
            get { return _accessDeniedOnFullArea1; }
            set { _accessDeniedOnFullArea1 = value; }
        }

        private bool? _accessDeniedOnFullArea2;
        public bool? AccessDeniedOnFullArea2
        {
            get { return _accessDeniedOnFullArea2; }
            set { _accessDeniedOnFullArea2 = value; }
        }

        private bool? _accessDeniedOnFullArea3;
        public bool? AccessDeniedOnFullArea3
        {
            get { return _accessDeniedOnFullArea3; }
            set { _accessDeniedOnFullArea3 = value; }
        }

        private bool? _accessDeniedOnFullArea4;
        public bool? AccessDeniedOnFullArea4
        {
            get { return _accessDeniedOnFullArea4; }
            set { _accessDeniedOnFullArea4 = value; }
        }

        /// <summary>
        /// Both codes are nullable strings with no length or content attribute, so any text, an
        /// empty string or null is stored as given.
        /// </summary>
        private string _asciiDuressCode;
        public string ASCIIDuressCode
        {
            get { return _asciiDuressCode; }
            set { _asciiDuressCode = value; }
        }

        private string _asciiEscapeCode;
        public string ASCIIEscapeCode
        {
            get { return _asciiEscapeCode; }
            set { _asciiEscapeCode = value; }
        }

        /// <summary>
        /// As a nullable char, null and the character '\0' are different values, so code that tests
        /// whether a card family was given must compare against null.
        /// </summary>
        private char? _cardFamily32;
        public char? CardFamily32
        {
            get { return _cardFamily32; }
            set { _cardFamily32 = value; }
        }

        /// <summary>
        /// Neither this counter nor the four threshold counts below carry a range attribute, so a
        /// negative number such as -1 or null is stored as given.
        /// </summary>
        private int? _cardsCounterActivation;
        public int? CardsCounterActivation
        {
            get { return _cardsCounterActivation; }
            set { _cardsCounterActivation = value; }
        }

        private int? _cardsThresholdCount1;
        public int? CardsThresholdCount1
        {
            get { return _cardsThresholdCount1; }
            set { _cardsThresholdCount1 = value; }
        }

        private int? _cardsThresholdCount2;
        public int? CardsThresholdCount2
        {
            get { return _cardsThresholdCount2; }
            set { _cardsThresholdCount2 = value; }
        }

        private int? _cardsThresholdCount3;
        public int? CardsThresholdCount3
        {
            get { return _cardsThresholdCount3; }
            set { _cardsThresholdCount3 = value; }
        }

        private int? _cardsThresholdCount4;
        public int? CardsThresholdCount4
        {
            get { return _cardsThresholdCount4; }
            set { _cardsThresholdCount4 = value; }
        }

        /// <summary>
        /// Comment has no StringLengthValidation attribute, unlike PrimaryName and SecondaryName,
        /// so its length is not bounded anywhere in this class.
        /// </summary>
        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// Each CT property holds an AlarmPriorityCalls value or null; C# lets an integer be cast
        /// to the enum even when it matches no named member, and the setter stores such a value
        /// unchanged.
        /// </summary>
        private AlarmPriorityCalls? _ctCardsCountThreshold1;
        public AlarmPriorityCalls? CTCardsCountThreshold1
        {
            get { return _ctCardsCountThreshold1; }
            set { _ctCardsCountThreshold1 = value; }
        }

        private AlarmPriorityCalls? _ctCardsCountThreshold2;
        public AlarmPriorityCalls? CTCardsCountThreshold2
        {
            get { return _ctCardsCountThreshold2; }
            set { _ctCardsCountThreshold2 = value; }
        }

        private AlarmPriorityCalls? _ctCardsCountThreshold3;
        public AlarmPriorityCalls? CTCardsCountThreshold3
        {
            get { return _ctCardsCountThreshold3; }
            set { _ctCardsCountThreshold3 = value; }
        }

        private AlarmPriorityCalls? _ctCardsCountThreshold4;
        public AlarmPriorityCalls? CTCardsCountThreshold4
        {
            get { return _ctCardsCountThreshold4; }
            set { _ctCardsCountThreshold4 = value; }
        }

        /// <summary>
        /// Every CTRelay property from ACPower to TamperAlarm has a same-named FKRelay integer
        /// further down, but the class keeps them independent, so changing one never changes the
        /// other.
        /// </summary>
        private AlarmPriorityCalls? _ctRelayACPower;
        public AlarmPriorityCalls? CTRelayACPower
        {
            get { return _ctRelayACPower; }
            set { _ctRelayACPower = value; }
        }

        private AlarmPriorityCalls? _ctRelayBufferFull;
        public AlarmPriorityCalls? CTRelayBufferFull
        {
            get { return _ctRelayBufferFull; }
            set { _ctRelayBufferFull = value; }
        }

        private AlarmPriorityCalls? _ctRelayCombusDefect;
        public AlarmPriorityCalls? CTRelayCombusDefect
        {
            get { return _ctRelayCombusDefect; }
            set { _ctRelayCombusDefect = value; }
        }

        private AlarmPriorityCalls? _ctRelayCombusFailure;
        public AlarmPriorityCalls? CTRelayCombusFailure
        {
            get { return _ctRelayCombusFailure; }
            set { _ctRelayCombusFailure = value; }
        }

        private AlarmPriorityCalls? _ctRelayCtrlOtherDefect;
        public AlarmPriorityCalls? CTRelayCtrlOtherDefect
        {
            get { return _ctRelayCtrlOtherDefect; }
            set { _ctRelayCtrlOtherDefect = value; }
        }

        private AlarmPriorityCalls? _ctRelayElevatorFailure;
        public AlarmPriorityCalls? CTRelayElevatorFailure
        {
            get { return _ctRelayElevatorFailure; }
            set { _ctRelayElevatorFailure = value; }
        }

        private AlarmPriorityCalls? _ctRelayLockPowerDefect;
        public AlarmPriorityCalls? CTRelayLockPowerDefect
        {
            get { return _ctRelayLockPowerDefect; }
            set { _ctRelayLockPowerDefect = value; }
        }

        private AlarmPriorityCalls? _ctRelayLowBattery;
        public AlarmPriorityCalls? CTRelayLowBattery
        {
            get { return _ctRelayLowBattery; }
            set { _ctRelayLowBattery = value; }
        }

        private AlarmPriorityCalls? _ctRelaySlaveFailure;
        public AlarmPriorityCalls? CTRelaySlaveFailure
        {
            get { return _ctRelaySlaveFailure; }
            set { _ctRelaySlaveFailure = value; }
        }

        private AlarmPriorityCalls? _ctRelayTamperAlarm;
        public AlarmPriorityCalls? CTRelayTamperAlarm
        {
            get { return _ctRelayTamperAlarm; }
            set { _ctRelayTamperAlarm = value; }
        }

        /// <summary>
        /// As a nullable bool, Define can be true, false or null; a check written as Define == true
        /// treats null the same as false, while Define != false treats null as true.
        /// </summary>
        private bool? _define;
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public bool? Define
        {
            get { return _define; }
            set { _define = value; }
        }

        private bool? _disableController;
        public bool? DisableController
        {
            get { return _disableController; }
            set { _disableController = value; }
        }

        private bool? _duressOnAccessDenied;
        public bool? DuressOnAccessDenied
        {
            get { return _duressOnAccessDenied; }
            set { _duressOnAccessDenied = value; }
        }

        private bool? _duressOnAccessGranted;
        public bool? DuressOnAccessGranted
        {
            get { return _duressOnAccessGranted; }
            set { _duressOnAccessGranted = value; }
        }

        /// <summary>
        /// InRange(10, 255) only records bounds on the property; the setter stores any value, so 5,
        /// 300 or null is kept exactly as assigned, and any range check comes from code that reads
        /// the attribute.
        /// </summary>
        private int? _failsoftDelay;
        [InRange(10, 255)]
        public int? FailsoftDelay
        {
            get { return _failsoftDelay; }
            set { _failsoftDelay = value; }
        }

        /// <summary>
        /// Every FK-prefixed integer field starts at 0 rather than null, so a new instance already
        /// holds 0 in each of them, unlike the nullable fields around them; a caller can still
        /// assign null later.
        /// </summary>
        private int? _fkACSchedule = 0;
        public int? FKACSchedule
        {
            get { return _fkACSchedule; }
            set { _fkACSchedule = value; }
        }

        /// <summary>
        /// Each schedule integer has a companion AllowExtended flag tagged as a parent link key
        /// while the schedule itself carries no attribute; the flag starts as null, not false, even
        /// though its schedule starts at 0.
        /// </summary>
        private bool? _FKACScheduleAllowExtended;
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public bool? FKACScheduleAllowExtended
        {
            get { return _FKACScheduleAllowExtended; }
            set { _FKACScheduleAllowExtended = value; }
        }

        private int? _fkForgiveSchedule1 = 0;
        public int? FKForgiveSchedule1
        {
            get { return _fkForgiveSchedule1; }
            set { _fkForgiveSchedule1 = value; }
        }

        private bool? _FKForgiveScheduleAllowExtended1;
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public bool? FKForgiveScheduleAllowExtended1
        {
            get { return _FKForgiveScheduleAllowExtended1; }
            set { _FKForgiveScheduleAllowExtended1 = value; }
        }

        private int? _fkForgiveSchedule2 = 0;
        public int? FKForgiveSchedule2
        {
            get { return _fkForgiveSchedule2; }
            set { _fkForgiveSchedule2 = value; }
        }

        private bool? _FKForgiveScheduleAllowExtended2;
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public bool? FKForgiveScheduleAllowExtended2
        {
            get { return _FKForgiveScheduleAllowExtended2; }
            set { _FKForgiveScheduleAllowExtended2 = value; }
        }

        private int? _fkForgiveSchedule3 = 0;
        public int? FKForgiveSchedule3
        {
            get { return _fkForgiveSchedule3; }
            set { _fkForgiveSchedule3 = value; }
        }

        private bool? _FKForgiveScheduleAllowExtended3;
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public bool? FKForgiveScheduleAllowExtended3
        {
            get { return _FKForgiveScheduleAllowExtended3; }
            set { _FKForgiveScheduleAllowExtended3 = value; }
        }

        private int? _fkForgiveSchedule4 = 0;
        public int? FKForgiveSchedule4
        {
            get { return _fkForgiveSchedule4; }
            set { _fkForgiveSchedule4 = value; }
        }

        private bool? _FKForgiveScheduleAllowExtended4;
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public bool? FKForgiveScheduleAllowExtended4
        {
            get { return _FKForgiveScheduleAllowExtended4; }
            set { _FKForgiveScheduleAllowExtended4 = value; }
        }

        /// <summary>
        /// FKCardsActivateRelay stands alone, whereas the four FKRelayCardsThreshold fields after
        /// it follow the numbered sets of four used elsewhere; all of them start at 0.
        /// </summary>
        private int? _fkCardsActivateRelay = 0;
        public int? FKCardsActivateRelay
        {
            get { return _fkCardsActivateRelay; }
            set { _fkCardsActivateRelay = value; }
        }

        private int? _fkRelayACPower = 0;
        public int? FKRelayACPower
        {
            get { return _fkRelayACPower; }
            set { _fkRelayACPower = value; }
        }

        private int? _fkRelayBufferFull = 0;
        public int? FKRelayBufferFull
        {
            get { return _fkRelayBufferFull; }
            set { _fkRelayBufferFull = value; }
        }

        private int? _fkRelayCardsThreshold1 = 0;
        public int? FKRelayCardsThreshold1
        {
            get { return _fkRelayCardsThreshold1; }
            set { _fkRelayCardsThreshold1 = value; }
        }

        private int? _fkRelayCardsThreshold2 = 0;
        public int? FKRelayCardsThreshold2
        {
            get { return _fkRelayCardsThreshold2; }
            set { _fkRelayCardsThreshold2 = value; }
        }

        private int? _fkRelayCardsThreshold3 = 0;
        public int? FKRelayCardsThreshold3
        {
            get { return _fkRelayCardsThreshold3; }
            set { _fkRelayCardsThreshold3 = value; }
        }

        private int? _fkRelayCardsThreshold4 = 0;
        public int? FKRelayCardsThreshold4
        {
            get { return _fkRelayCardsThreshold4; }
            set { _fkRelayCardsThreshold4 = value; }
        }

        private int? _fkRelayCombusDefect = 0;
        public int? FKRelayCombusDefect
        {
            get { return _fkRelayCombusDefect; }
            set { _fkRelayCombusDefect = value; }
        }

        private int? _fkRelayCombusFailure = 0;
        public int? FKRelayCombusFailure
        {
            get { return _fkRelayCombusFailure; }
            set { _fkRelayCombusFailure = value; }
        }

        private int? _fkRelayCtrlOtherDefect = 0;
        public int? FKRelayCtrlOtherDefect
        {
            get { return _fkRelayCtrlOtherDefect; }
            set { _fkRelayCtrlOtherDefect = value; }
        }

        private int? _fkRelayElevatorFailure = 0;
        public int? FKRelayElevatorFailure
        {
            get { return _fkRelayElevatorFailure; }
            set { _fkRelayElevatorFailure = value; }
        }

        private int? _fkRelayLockPowerDefect = 0;
        public int? FKRelayLockPowerDefect
        {
            get { return _fkRelayLockPowerDefect; }
            set { _fkRelayLockPowerDefect = value; }
        }

        private int? _fkRelayLowBattery = 0;
        public int? FKRelayLowBattery
        {
            get { return _fkRelayLowBattery; }
            set { _fkRelayLowBattery = value; }
        }

        private int? _fkRelaySlaveFailure = 0;
        public int? FKRelaySlaveFailure
        {
            get { return _fkRelaySlaveFailure; }
            set { _fkRelaySlaveFailure = value; }
        }

        private int? _fkRelayTamperAlarm = 0;
        public int? FKRelayTamperAlarm
        {
            get { return _fkRelayTamperAlarm; }
            set { _fkRelayTamperAlarm = value; }
        }

        /// <summary>
        /// FKSynchronisation follows the same pattern as the other schedules: starts at 0,
        /// untagged, with its AllowExtended flag next to it holding the ParentLinkKey tag.
        /// </summary>
        private int? _fkSynchronisation = 0;
        public int? FKSynchronisation
        {
            get { return _fkSynchronisation; }
            set { _fkSynchronisation = value; }
        }

        private bool? _FKSynchronizationScheduleAllowExtended;
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public bool? FKSynchronizationScheduleAllowExtended
        {
            get { return _FKSynchronizationScheduleAllowExtended; }
            set { _FKSynchronizationScheduleAllowExtended = value; }
        }

        private int? _fkTamperSchedule = 0;
        public int? FKTamperSchedule
        {
            get { return _fkTamperSchedule; }
            set { _fkTamperSchedule = value; }
        }

        private bool? _FKTamperScheduleAllowExtended;
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public bool? FKTamperScheduleAllowExtended
        {
            get { return _FKTamperScheduleAllowExtended; }
            set { _FKTamperScheduleAllowExtended = value; }
        }

        private int? _graphic;
        public int? Graphic
        {
            get { return _graphic; }
            set { _graphic = value; }
        }

        /// <summary>
        /// ResistorType and both KT type setters compare with a lifted != on nullable enums: null
        /// against a value counts as different and null against null counts as equal, so the
        /// assignment runs only when the stored value changes.
        /// </summary>
        private InputResistorTypes? _resistorType;
        public InputResistorTypes? ResistorType
        {
            get { return _resistorType; }
            set
            {
                if (_resistorType != value)
                {
                    _resistorType = value;
                }
            }
        }

        /// <summary>
        /// The four secondary and four primary area descriptions are independent nullable strings
        /// without length attributes; the class does not copy a primary description into its
        /// secondary or the reverse.
        /// </summary>
        private string _secondaryLocalAreaDescription1;
        public string SecondaryLocalAreaDescription1
        {
            get { return _secondaryLocalAreaDescription1; }
            set { _secondaryLocalAreaDescription1 = value; }
        }

        private string _secondaryLocalAreaDescription2;
        public string SecondaryLocalAreaDescription2
        {
            get { return _secondaryLocalAreaDescription2; }
            set { _secondaryLocalAreaDescription2 = value; }
        }

        private string _secondaryLocalAreaDescription3;
        public string SecondaryLocalAreaDescription3
        {
            get { return _secondaryLocalAreaDescription3; }
            set { _secondaryLocalAreaDescription3 = value; }
        }

        private string _secondaryLocalAreaDescription4;
        public string SecondaryLocalAreaDescription4
        {
            get { return _secondaryLocalAreaDescription4; }
            set { _secondaryLocalAreaDescription4 = value; }
        }

        /// <summary>
        /// KeypadType assigns on every set without the comparison the neighbouring enum setters
        /// make; the stored value ends up the same as what was assigned.
        /// </summary>
        private KeypadTypes? _keypadType;
        public KeypadTypes? KeypadType
        {
            get { return _keypadType; }
            set
            {
                _keypadType = value;
            }
        }

        private KTTypes? _ktType;
        /// <summary>
        /// The two flags are joined with a bitwise OR, so this one attribute places KTType in both
        /// the ParentLinkKey and Create groups; it is the only property here tagged that way.
        /// </summary>
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey | SmartLinkDataOperation.Create)]
        public KTTypes? KTType
        {
            get { return _ktType; }
            set
            {
                if (_ktType != value)
                {
                    _ktType = value;
                }
            }
        }

        private KTTypes? _realKtType;
        /// <summary>
        /// RealKTType is stored apart from KTType and carries only ParentLinkKey; no code here
        /// keeps the two equal, so they can hold different values at the same time.
        /// </summary>
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public KTTypes? RealKTType
        {
            get { return _realKtType; }
            set
            {
                if (_realKtType != value)
                {
                    _realKtType = value;
                }
            }
        }
        /// <summary>
        /// KtSubType is an untagged auto-property, so it joins neither group and starts as null.
        /// </summary>
        public KtSubTypes? KtSubType { get; set; }

        private string _primaryLocalAreaDescription1;
        public string PrimaryLocalAreaDescription1
        {
            get { return _primaryLocalAreaDescription1; }
            set { _primaryLocalAreaDescription1 = value; }
        }

        private string _primaryLocalAreaDescription2;
        public string PrimaryLocalAreaDescription2
        {
            get { return _primaryLocalAreaDescription2; }
            set { _primaryLocalAreaDescription2 = value; }
        }

        private string _primaryLocalAreaDescription3;
        public string PrimaryLocalAreaDescription3
        {
            get { return _primaryLocalAreaDescription3; }
            set { _primaryLocalAreaDescription3 = value; }
        }

        private string _primaryLocalAreaDescription4;
        public string PrimaryLocalAreaDescription4
        {
            get { return _primaryLocalAreaDescription4; }
            set { _primaryLocalAreaDescription4 = value; }
        }

        private string _primaryName;
        /// <summary>
        /// StringLengthValidation(100) is only attached as an attribute; the setter keeps longer
        /// text unchanged, so a 150-character name stays 150 characters on this object until
        /// something reads the attribute and acts on it.
        /// </summary>
        [StringLengthValidation(100)]
        public string PrimaryName
        {
            get { return _primaryName; }
            set { _primaryName = value; }
        }

        /// <summary>
        /// The reader driver names come in a set of eight, unlike the sets of four elsewhere; each
        /// is an independent nullable string with no length attribute.
        /// </summary>
        private string _readerDriverName1;
        public string ReaderDriverName1
        {
            get { return _readerDriverName1; }
            set { _readerDriverName1 = value; }
        }

        private string _readerDriverName2;
        public string ReaderDriverName2
        {
            get { return _readerDriverName2; }
            set { _readerDriverName2 = value; }
        }

        private string _readerDriverName3;
        public string ReaderDriverName3
        {
            get { return _readerDriverName3; }
            set { _readerDriverName3 = value; }
        }

        private string _readerDriverName4;
        public string ReaderDriverName4
        {
            get { return _readerDriverName4; }
            set { _readerDriverName4 = value; }
        }

        private string _readerDriverName5;
        public string ReaderDriverName5
        {
            get { return _readerDriverName5; }
            set { _readerDriverName5 = value; }
        }

        private string _readerDriverName6;
        public string ReaderDriverName6
        {
            get { return _readerDriverName6; }
            set { _readerDriverName6 = value; }
        }

        private string _readerDriverName7;
        public string ReaderDriverName7
        {
            get { return _readerDriverName7; }
            set { _readerDriverName7 = value; }
        }

        private string _readerDriverName8;
        public string ReaderDriverName8
        {
            get { return _readerDriverName8; }
            set { _readerDriverName8 = value; }
        }

        private string _secondaryName;
        [StringLengthValidation(100)]
        public string SecondaryName
        {
            get { return _secondaryName; }
            set { _secondaryName = value; }
        }

        /// <summary>
        /// The field starts as a fixed eight-character string instead of null, so a new instance
        /// has a non-null SerialNumber until a caller sets one, and assigning null afterwards is
        /// still allowed.
        /// </summary>
        private string _serialNumber = "00000000";
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        private AntiPassbackTypes? _synchronizationType;
        public AntiPassbackTypes? SynchronizationType
        {
            get { return _synchronizationType; }
            set { _synchronizationType = value; }
        }

        private int? _videoView;
        public int? VideoView
        {
            get { return _videoView; }
            set { _videoView = value; }
        }

        private int? _vitalLED;
        public int? VitalLED
        {
            get { return _vitalLED; }
            set { _vitalLED = value; }
        }

        private int? _statusLEDs;
        public int? StatusLEDs
        {
            get { return _statusLEDs; }
            set { _statusLEDs = value; }
        }

        /// <summary>
        /// The four exit-door settings use auto-properties instead of backing fields; they behave
        /// the same as the field-backed properties and hold null until set.
        /// </summary>
        public OnOffStates? ExitDoor1 { get; set; }

        public OnOffStates? ExitDoor2 { get; set; }

        public OnOffStates? ExitDoor3 { get; set; }

        public OnOffStates? ExitDoor4 { get; set; }

        private int? _waitForSecondAccessCard;
        /// <summary>
        /// The 1 to 127 range is recorded but not checked here, so 0 or 200 is stored as given, the
        /// same as with FailsoftDelay.
        /// </summary>
        [InRange(1, 127)]
        public int? WaitForSecondAccessCard
        {
            get { return _waitForSecondAccessCard; }
            set { _waitForSecondAccessCard = value; }
        }

        /// <summary>
        /// NoExtendedSchedule carries no SmartLink tag, unlike the per-schedule AllowExtended
        /// flags, and no code in the class relates it to them.
        /// </summary>
        public bool? NoExtendedSchedule { get; set; }

        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets if the modules and the access rules will be selected.
        /// </summary>
        private bool _selectAll;
        /// <summary>
        /// SelectAll is the only non-nullable bool, so it starts false and always has a value, even
        /// when never set; it shares the Create tag with SiteID and KTType.
        /// </summary>
        [SmartLinkDataField(SmartLinkDataOperation.Create)]
        public bool SelectAll
        {
            get => _selectAll;
            set => _selectAll = value;
        }

        /// <summary>
        /// Gets the doors table.
        /// </summary>
        [SmartLinkDataTable(typeof(DoorItem))]
        public List<DoorItem> Doors { get; set; }

        /// <summary>
        /// Gets the inputs table.
        /// </summary>
        [SmartLinkDataTable(typeof(InputItem))]
        public List<InputItem> Inputs { get; set; }

        /// <summary>
        /// Gets the outputs table.
        /// </summary>
        [SmartLinkDataTable(typeof(OutputItem))]
        public List<OutputItem> Outputs { get; set; }

        /// <summary>
        /// Gets the relays table.
        /// </summary>
        [SmartLinkDataTable(typeof(RelayItem))]
        public List<RelayItem> Relays { get; set; }

        /// <summary>
        /// None of the table lists before this point has an initializer, so each is null on a new
        /// instance and must be created before rows are added, or checked for null before it is
        /// iterated.
        /// </summary>
        public int? IntegrationID { get; set; }

        /// <summary>
        /// The panel format value, panel format and panel format description are three separate
        /// strings, and nothing in the class keeps them consistent with one another or with the
        /// license door format fields below.
        /// </summary>
        public string LicenseDoorPanelFormatValue { get; set; }

        /// <summary>
        /// The three license door counts are separate nullable ints tagged as parent link keys;
        /// nothing here checks them against one another, so a count of 12 with a maximum of 8 is
        /// stored as given.
        /// </summary>
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public int? NumberOfLicenseDoor { get; set; }

        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public int? NumberOfLicenseDoorAvailable { get; set; }

        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public int? NumberOfLicenseDoorMaximum { get; set; }

        /// <summary>
        /// LicenseDoorPanelId and LicenseDoorPanelDevice carry no SmartLink tag, so unlike the
        /// counts above they are in neither the ParentLinkKey nor the Create group.
        /// </summary>
        public int? LicenseDoorPanelId { get; set; }

        public string LicenseDoorPanelDevice { get; set; }

        public string LicenseDoorPanelFormatDescription { get; set; }

        public string LicenseDoorPanelFormat { get; set; }

        /// <summary>
        /// Gets the License door's format description.
        /// </summary>
        public string LicenseDoorFormatDescription { get; set; }

        /// <summary>
        /// Gets the License door's format ID.
        /// </summary>
        public string LicenseDoorFormat { get; set; }

        /// <summary>
        /// Gets if the License door is door contact.
        /// </summary>
        public bool? LicenseDoorIsDoorContact { get; set; }

        /// <summary>
        /// Gets if the License door has REX.
        /// </summary>
        public bool? LicenseDoorIsREX { get; set; }

        /// <summary>
        /// Gets the License doors to delete table.
        /// </summary>
        [SmartLinkDataTable(typeof(LicenseDoortoDelete))]
        public List<LicenseDoortoDelete> LicenseDoorsToDelete { get; set; }

        /// <summary>
        /// Gets the License doors table.
        /// </summary>
        [SmartLinkDataTable(typeof(LicenseDoorItem))]
        public List<LicenseDoorItem> LicenseDoors { get; set; }

        /// <summary>
        /// Gets the modules table.
        /// </summary>
        [SmartLinkDataTable(typeof(ModuleItem))]
        public List<ModuleItem> ModuleItems { get; set; }

        public GatewayTypes? GatewayType { get; set; }
        public int? ReaderTemplateId { get; set; }
        /// <summary>
        /// RS485BaudRate is held as a string rather than a number, so any text is accepted and a
        /// caller that needs a numeric rate must parse it and handle text that is not a number.
        /// </summary>
        public string RS485BaudRate { get; set; }

        /// <summary>
        /// SIACode joins the parent link key group as a plain string with no length attribute,
        /// unlike PrimaryName and SecondaryName, and starts as null like FirmwareVersion.
        /// </summary>
        [SmartLinkDataField(SmartLinkDataOperation.ParentLinkKey)]
        public string SIACode { get; set; }
    }
}
