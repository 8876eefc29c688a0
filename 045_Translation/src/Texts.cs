/*
 * Exposes fixed interface labels as static string properties, each produced at read time by
 * indexing the shared dictionary.Instance with a string key. Most properties pass their own
 * identifier as the key through GetTranslationOfProperty and nameof, while the rest index
 * dictionary.Instance directly with a literal phrase. A few build their result by joining several
 * lookups or adding fixed punctuation. Texts holds no state of its own, so every read repeats the
 * lookup and the result depends only on what dictionary.Instance returns at that moment. The
 * numbered and lettered markers only group the properties; a property's position has no effect on
 * its key or result.
 */
namespace Translation
{
    /// <summary>
    /// Static class with no fields and no constructor. Every member is a get-only,
    /// expression-bodied property, so its value is computed on each access rather than stored. Two
    /// lookups of the same property can differ if what dictionary.Instance returns changes between
    /// them.
    /// </summary>
    public static class Texts
    {
        /// <summary>
        /// Shows the literal style: the key is the quoted phrase "Assigned slot", not the
        /// identifier. Renaming this property leaves the lookup unchanged, but editing the phrase
        /// changes which entry is read.
        /// </summary>
        public static string AssignedSlot => dictionary.Instance["Assigned slot"];
        //1
        public static string AdditionalInformations => GetTranslationOfProperty(nameof(AdditionalInformations));
        /// <summary>
        /// The key "Alert voice" has a space and lower-case second word, a form nameof could never
        /// produce from an identifier. That is why this property indexes directly instead of going
        /// through GetTranslationOfProperty.
        /// </summary>
        public static string AlertVoice => dictionary.Instance["Alert voice"];
        public static string Altitude => GetTranslationOfProperty(nameof(Altitude));
        /// <summary>
        /// The key "Availability status" carries a word the identifier lacks. Callers reading
        /// Availability get whatever is stored under that longer phrase.
        /// </summary>
        public static string Availability => dictionary.Instance["Availability status"];

        //2
        public static string AccessToTemporaryBlockedPartitions => dictionary.Instance["access to temporary blocked partitions"];
        /// <summary>
        /// AccessAreas and the next property each use their own key. AccessAreasAndDoors is a
        /// separate entry, not assembled from AccessAreas, so changing one entry's text has no
        /// effect on the other.
        /// </summary>
        public static string AccessAreas => GetTranslationOfProperty(nameof(AccessAreas));
        public static string AccessAreasAndDoors => GetTranslationOfProperty(nameof(AccessAreasAndDoors));
        public static string Attention => GetTranslationOfProperty(nameof(Attention));
        public static string AccessGroup => GetTranslationOfProperty(nameof(AccessGroup));
        public static string AccessGroups => GetTranslationOfProperty(nameof(AccessGroups));
        public static string AccessPoints => GetTranslationOfProperty(nameof(AccessPoints));
        public static string AccessSchedule => GetTranslationOfProperty(nameof(AccessSchedule));
        public static string AccessToEditUsersAndCards => GetTranslationOfProperty(nameof(AccessToEditUsersAndCards));
        public static string AccessToEditUsersAndCardsInfo => GetTranslationOfProperty(nameof(AccessToEditUsersAndCardsInfo));
        public static string ActivateSecurityHolidaySchedule => GetTranslationOfProperty(nameof(ActivateSecurityHolidaySchedule));
        /// <summary>
        /// Add and AddRange use the separate keys "Add" and "AddRange". The shared prefix has no
        /// meaning to the lookup.
        /// </summary>
        public static string Add => GetTranslationOfProperty(nameof(Add));
        public static string AddCard => GetTranslationOfProperty(nameof(AddCard));
        public static string AddRange => GetTranslationOfProperty(nameof(AddRange));
        public static string Advanced => GetTranslationOfProperty(nameof(Advanced));
        /// <summary>
        /// The three alarm-clearing properties differ only in the last words of their lower-case
        /// literal keys. Each reads a separate entry.
        /// </summary>
        public static string AlarmClearingInOwnObject => dictionary.Instance["alarm clearing in own object"];
        public static string AlarmClearingInOwnPartitions => dictionary.Instance["alarm clearing in own partitions"];
        public static string AlarmClearingInWholeSystem => dictionary.Instance["alarm clearing in whole system"];
        /// <summary>
        /// The plural identifier maps to the singular key "Alarm filter". The name and the key can
        /// be changed independently, because nameof is not involved here.
        /// </summary>
        public static string AlarmFilters => dictionary.Instance["Alarm filter"];
        public static string AlarmBarSpecialMode => GetTranslationOfProperty(nameof(AlarmBarSpecialMode));
        /// <summary>
        /// The key is the lower-case "alarm". That differs from the text nameof(Alarm) would give,
        /// so Alarm and a nameof-based lookup would not read the same entry.
        /// </summary>
        public static string Alarm => dictionary.Instance["alarm"];
        public static string All => GetTranslationOfProperty(nameof(All));
        public static string AntipassbackSettings => GetTranslationOfProperty(nameof(AntipassbackSettings));
        public static string Application => GetTranslationOfProperty(nameof(Application));
        public static string Apply => GetTranslationOfProperty(nameof(Apply));
        public static string ArmDeferring => dictionary.Instance["arm deferring"];
        /// <summary>
        /// Because the identifier itself is lower case, nameof(arming) yields the key "arming".
        /// Capitalising the property name would therefore also capitalise the key.
        /// </summary>
        public static string arming => GetTranslationOfProperty(nameof(arming));
        public static string AssignAccessToPanels => GetTranslationOfProperty(nameof(AssignAccessToPanels));
        public static string AssignKey => GetTranslationOfProperty(nameof(AssignKey));
        public static string AssociatedDoorMagnets => GetTranslationOfProperty(nameof(AssociatedDoorMagnets));
        public static string AssociatedExitButtons => GetTranslationOfProperty(nameof(AssociatedExitButtons));
        public static string AssociatedReadersInvalid => GetTranslationOfProperty(nameof(AssociatedReadersInvalid));
        public static string AssociatedReadersThreatenCode => GetTranslationOfProperty(nameof(AssociatedReadersThreatenCode));
        public static string AssociatedReadersValid => GetTranslationOfProperty(nameof(AssociatedReadersValid));
        public static string AssociatedInputs => GetTranslationOfProperty(nameof(AssociatedInputs));
        public static string AssociateInterworkingElements => GetTranslationOfProperty(nameof(AssociateInterworkingElements));
        public static string Attributes => GetTranslationOfProperty(nameof(Attributes));
        public static string AvailableCardTypes => GetTranslationOfProperty(nameof(AvailableCardTypes));
        public static string AuditOpeningsInTheKey => GetTranslationOfProperty(nameof(AuditOpeningsInTheKey));
        public static string AutomaticallyLoginOperator => GetTranslationOfProperty(nameof(AutomaticallyLoginOperator));
        public static string AutomaticReport => GetTranslationOfProperty(nameof(AutomaticReport));
        public static string AuthenticationModeControlledTime => GetTranslationOfProperty(nameof(AuthenticationModeControlledTime));
        public static string AuthenticationModeUncontrolledTime => GetTranslationOfProperty(nameof(AuthenticationModeUncontrolledTime));

        //3
        public static string Bypass => dictionary.Instance["bypass"];
        public static string Back => GetTranslationOfProperty(nameof(Back));
        public static string Break => GetTranslationOfProperty(nameof(Break));
        public static string BackFromNow => GetTranslationOfProperty(nameof(BackFromNow));
        /// <summary>
        /// The literal "BackgroundColor" equals the identifier, so the current lookup matches what
        /// nameof would produce. Unlike the nameof form, it will not follow a rename of the
        /// property.
        /// </summary>
        public static string BackgroundColor => dictionary.Instance["BackgroundColor"];
        public static string Backup => GetTranslationOfProperty(nameof(Backup));
        public static string Backups => GetTranslationOfProperty(nameof(Backups));
        public static string BackupCreating => GetTranslationOfProperty(nameof(BackupCreating));
        public static string BanUser => GetTranslationOfProperty(nameof(BanUser));
        public static string BasicPermissions => GetTranslationOfProperty(nameof(BasicPermissions));
        public static string BasicSettings => GetTranslationOfProperty(nameof(BasicSettings));
        /// <summary>
        /// The identifier Baudrate is written as one word, but the key "Baud rate" has two. Only
        /// the literal decides the lookup.
        /// </summary>
        public static string Baudrate => dictionary.Instance["Baud rate"];
        public static string Bus => GetTranslationOfProperty(nameof(Bus));
        public static string Beeps => GetTranslationOfProperty(nameof(Beeps));
        public static string ButtonType => GetTranslationOfProperty(nameof(ButtonType));

        //4
        public static string ContactDetails => GetTranslationOfProperty(nameof(ContactDetails));
        public static string CableType => GetTranslationOfProperty(nameof(CableType));
        public static string ConfigurationPort => GetTranslationOfProperty(nameof(ConfigurationPort));
        public static string CommunicationType => dictionary.Instance["Communication type"];
        /// <summary>
        /// nameof(COM) gives the all-capitals key "COM". Short capitalised identifiers such as this
        /// one, HH and MM are passed through unchanged.
        /// </summary>
        public static string COM => GetTranslationOfProperty(nameof(COM));
        public static string Code => GetTranslationOfProperty(nameof(Code));
        public static string CanMuteAlarms => GetTranslationOfProperty(nameof(CanMuteAlarms));
        /// <summary>
        /// The key "CanRejectMessage" is longer than the identifier. A caller of CanReject reads
        /// the entry stored under the longer key.
        /// </summary>
        public static string CanReject => dictionary.Instance["CanRejectMessage"];
        public static string Count => GetTranslationOfProperty(nameof(Count));
        public static string Color => GetTranslationOfProperty(nameof(Color));
        /// <summary>
        /// The identifier starts lower case, but the key "CAD format settings" comes from the
        /// literal, so the identifier's case has no effect on the result.
        /// </summary>
        public static string cadFormatSettings => dictionary.Instance["CAD format settings"];
        public static string CreatingBackup => GetTranslationOfProperty(nameof(CreatingBackup));
        public static string Category => GetTranslationOfProperty(nameof(Category));
        public static string Calendar => GetTranslationOfProperty(nameof(Calendar));
        /// <summary>
        /// The key is a whole sentence with a parenthesised note. The lookup is only as exact as
        /// the indexer's matching, so any change to spacing or punctuation in this literal points
        /// it at a different entry.
        /// </summary>
        public static string CanAlwaysDisarmSatel => dictionary.Instance["can always disarm (i.e even if armed by other user)"];
        public static string Cancel => GetTranslationOfProperty(nameof(Cancel));
        public static string CancelKey => GetTranslationOfProperty(nameof(CancelKey));
        public static string CanMinimize => GetTranslationOfProperty(nameof(CanMinimize));
        public static string CanCloseApp => dictionary.Instance["User can close app"];
        public static string Card => GetTranslationOfProperty(nameof(Card));
        public static string CardFormat => dictionary.Instance["Card format"];
        public static string CardFormats => dictionary.Instance["Card formats"];
        /// <summary>
        /// CardNumber, CardFormat and CardFormats all use spaced literal keys. Card and Cards, just
        /// below, use nameof keys instead.
        /// </summary>
        public static string CardNumber => dictionary.Instance["Card number"];
        public static string Cards => GetTranslationOfProperty(nameof(Cards));
        public static string Central => GetTranslationOfProperty(nameof(Central));
        public static string Choose => GetTranslationOfProperty(nameof(Choose));
        public static string ChooseAudio => dictionary.Instance["Choose audio"];
        public static string City => GetTranslationOfProperty(nameof(City));
        public static string Clear => GetTranslationOfProperty(nameof(Clear));
        public static string ClearingLatchedOutputs => dictionary.Instance["clearing latched outputs"];
        public static string ClickButtonNum => GetTranslationOfProperty(nameof(ClickButtonNum));
        public static string ClockSetting => dictionary.Instance["clock setting"];
        public static string Clone => GetTranslationOfProperty(nameof(Clone));
        public static string Close => GetTranslationOfProperty(nameof(Close));
        /// <summary>
        /// Paired with OpeningBracket further down. Both read named entries instead of holding a
        /// bracket character, so the text shown is whatever the dictionary stores for "Closing
        /// bracket".
        /// </summary>
        public static string ClosingBracket => dictionary.Instance["Closing bracket"];
        public static string Command => GetTranslationOfProperty(nameof(Command));
        public static string Connecting => GetTranslationOfProperty(nameof(Connecting));
        public static string CodeChanging => dictionary.Instance["code changing"];
        public static string Condition => GetTranslationOfProperty(nameof(Condition));
        public static string Conditions => GetTranslationOfProperty(nameof(Conditions));
        public static string ConnectedOperators => GetTranslationOfProperty(nameof(ConnectedOperators));
        public static string Controller => GetTranslationOfProperty(nameof(Controller));
        public static string CommandCopy => GetTranslationOfProperty(nameof(CommandCopy));
        public static string CompatibleWith => GetTranslationOfProperty(nameof(CompatibleWith));
        public static string Counters => GetTranslationOfProperty(nameof(Counters));
        public static string CounterCorrection => GetTranslationOfProperty(nameof(CounterCorrection));
        public static string Country => GetTranslationOfProperty(nameof(Country));
        public static string Cut => GetTranslationOfProperty(nameof(Cut));
        public static string CutLine => GetTranslationOfProperty(nameof(CutLine));
        public static string Current => GetTranslationOfProperty(nameof(Current));
        public static string Create => GetTranslationOfProperty(nameof(Create));
        public static string CreateBackup => dictionary.Instance["Create backup"];
        public static string CheckAll => dictionary.Instance["Check all"];
        /// <summary>
        /// The literal matches the identifier exactly, as it does for HardwareNumber. These keys
        /// behave like nameof ones until the property is renamed.
        /// </summary>
        public static string CopyHardwareNumber => dictionary.Instance["CopyHardwareNumber"];
        public static string CPUUsage => GetTranslationOfProperty(nameof(CPUUsage));
        /// <summary>
        /// Sits under the fourth group marker although its name starts with U. Grouping is
        /// cosmetic: the key is still "Usage", taken from nameof.
        /// </summary>
        public static string Usage => GetTranslationOfProperty(nameof(Usage));

        //5
        public static string DataBits => dictionary.Instance["Data bits"];
        public static string DefaultReportsPath => dictionary.Instance["Set default path for reports"];
        public static string DefaultBackupsPath => dictionary.Instance["Set default path for backups"];
        public static string DailyFilter => GetTranslationOfProperty(nameof(DailyFilter));
        public static string Default => GetTranslationOfProperty(nameof(Default));
        public static string Delivery => dictionary.Instance["Delivery status"];
        public static string DamageType => dictionary.Instance["Damage type"];
        public static string Damage => dictionary.Instance["damage"];
        public static string Detectors => GetTranslationOfProperty(nameof(Detectors));
        public static string Day => GetTranslationOfProperty(nameof(Day));
        /// <summary>
        /// nameof(A_day) keeps the underscore, so the key is "A_day". It is separate from the keys
        /// used by Day, days and Days.
        /// </summary>
        public static string A_day => GetTranslationOfProperty(nameof(A_day));
        /// <summary>
        /// days and Days differ only in the case of the first letter. days passes the literal
        /// "days", while Days passes nameof's "Days", so the two supply different strings to the
        /// indexer.
        /// </summary>
        public static string days => dictionary.Instance["days"];
        public static string Days => GetTranslationOfProperty(nameof(Days));
        public static string DaysPeriod => GetTranslationOfProperty(nameof(DaysPeriod));
        public static string DateValidation => GetTranslationOfProperty(nameof(DateValidation));
        public static string Date => GetTranslationOfProperty(nameof(Date));
        public static string DefaultSize => dictionary.Instance["Default size"];
        public static string Decimal => GetTranslationOfProperty(nameof(Decimal));
        public static string DeviceAddress => dictionary.Instance["Device address"];
        public static string Delay => GetTranslationOfProperty(nameof(Delay));
        public static string DelayOff => GetTranslationOfProperty(nameof(DelayOff));
        public static string DelayTimeOff => GetTranslationOfProperty(nameof(DelayTimeOff));
        public static string DelayTimeOn => GetTranslationOfProperty(nameof(DelayTimeOn));
        public static string Department => GetTranslationOfProperty(nameof(Department));
        public static string Description => GetTranslationOfProperty(nameof(Description));
        public static string Devices => GetTranslationOfProperty(nameof(Devices));
        /// <summary>
        /// Lower-case identifier, so the key is "disarming". It mirrors arming in the earlier
        /// group.
        /// </summary>
        public static string disarming => GetTranslationOfProperty(nameof(disarming));
        public static string Door => GetTranslationOfProperty(nameof(Door));
        public static string DoorLockDelay => GetTranslationOfProperty(nameof(DoorLockDelay));
        public static string DoorLockRelay => GetTranslationOfProperty(nameof(DoorLockRelay));
        public static string DoorOpenMode => GetTranslationOfProperty(nameof(DoorOpenMode));
        public static string Doors => GetTranslationOfProperty(nameof(Doors));
        public static string DoorMagnetSettings => GetTranslationOfProperty(nameof(DoorMagnetSettings));
        public static string DoorMagnetType => GetTranslationOfProperty(nameof(DoorMagnetType));
        public static string DoorOpenTimeout => GetTranslationOfProperty(nameof(DoorOpenTimeout));
        public static string DoorQuantity => GetTranslationOfProperty(nameof(DoorQuantity));
        public static string Downloading => dictionary.Instance["downloading"];
        public static string Delete => GetTranslationOfProperty(nameof(Delete));
        public static string DismissSecurityWeekSchedule => GetTranslationOfProperty(nameof(DismissSecurityWeekSchedule));
        public static string DisableBreachAlarm => GetTranslationOfProperty(nameof(DisableBreachAlarm));
        public static string DisableConfirmingFromAlarmBar => GetTranslationOfProperty(nameof(DisableConfirmingFromAlarmBar));
        public static string DisableMonitorPreview => GetTranslationOfProperty(nameof(DisableMonitorPreview));
        public static string DrawingColor => GetTranslationOfProperty(nameof(DrawingColor));

        //6
        public static string Employees => GetTranslationOfProperty(nameof(Employees));
        public static string EmployeeDetails => GetTranslationOfProperty(nameof(EmployeeDetails));
        public static string ExecutionDate => GetTranslationOfProperty(nameof(ExecutionDate));
        /// <summary>
        /// The identifier spelling is irrelevant to the lookup because the key comes from the
        /// literal "External ID". Renaming this property to any spelling leaves its result
        /// unchanged.
        /// </summary>
        public static string ExternallId => dictionary.Instance["External ID"];
        public static string Error => GetTranslationOfProperty(nameof(Error));
        public static string Edit => GetTranslationOfProperty(nameof(Edit));
        public static string EditCard => dictionary.Instance["Edit card"];
        /// <summary>
        /// The key "eMail" has mixed case. Email therefore reads that entry, not one stored under
        /// "Email".
        /// </summary>
        public static string Email => dictionary.Instance["eMail"];
        public static string Elements => GetTranslationOfProperty(nameof(Elements));
        public static string EnabledWorkControl => GetTranslationOfProperty(nameof(EnabledWorkControl));
        public static string EnableRevalidationOfKeyExpiration => GetTranslationOfProperty(nameof(EnableRevalidationOfKeyExpiration));
        public static string EnableGoPass => GetTranslationOfProperty(nameof(EnableGoPass));
        public static string EndBit => GetTranslationOfProperty(nameof(EndBit));
        public static string EndDate => dictionary.Instance["End date"];
        /// <summary>
        /// The ordinal forms "1st" and "2nd" appear in the keys of this property and the next. Each
        /// reads its own lower-case entry.
        /// </summary>
        public static string Entering1stCode => dictionary.Instance["entering 1st code"];
        public static string Entering2ndCode => dictionary.Instance["entering 2nd code"];
        public static string EventType => dictionary.Instance["Event type"];
        public static string EventsPort => dictionary.Instance["Events port"];
        public static string EventsViewing => dictionary.Instance["events viewing"];
        public static string Exit => GetTranslationOfProperty(nameof(Exit));
        public static string Events => GetTranslationOfProperty(nameof(Events));
        public static string ExportPDF => GetTranslationOfProperty(nameof(ExportPDF));
        public static string ExportCSV => GetTranslationOfProperty(nameof(ExportCSV));
        public static string Export => dictionary.Instance["Export"];
        public static string ExitButtonSettings => GetTranslationOfProperty(nameof(ExitButtonSettings));
        public static string EnableSortAlarmBar => GetTranslationOfProperty(nameof(EnableSortAlarmBar));

        //7
        public static string FalseToTrue => dictionary.Instance["false -> true"];
        public static string FilesOnServerAccess => dictionary.Instance["Files on server access"];
        public static string Filter => GetTranslationOfProperty(nameof(Filter));
        public static string FirstCardAuthentication => GetTranslationOfProperty(nameof(FirstCardAuthentication));
        /// <summary>
        /// The key "Firstname" is one word with a lower-case n, unlike the identifier. LastName
        /// uses the matching "Lastname".
        /// </summary>
        public static string FirstName => dictionary.Instance["Firstname"];
        public static string ForcePasswordChangeAfter => dictionary.Instance["Force password change after"];
        public static string Friday => GetTranslationOfProperty(nameof(Friday));
        /// <summary>
        /// The colon is part of the key "From:", so any colon in the output comes from the stored
        /// entry, not from code. To uses "To:" the same way.
        /// </summary>
        public static string From => dictionary.Instance["From:"];
        public static string Function => GetTranslationOfProperty(nameof(Function));
        public static string Functions => GetTranslationOfProperty(nameof(Functions));

        //8
        public static string GPSPositions => dictionary.Instance["GPS positions"];
        public static string GoPassSettings => GetTranslationOfProperty(nameof(GoPassSettings));
        public static string GetTimeFromServer => dictionary.Instance["Get time from server"];
        public static string General => GetTranslationOfProperty(nameof(General));
        public static string GroupsAndOperators => GetTranslationOfProperty(nameof(GroupsAndOperators));
        public static string Groups => GetTranslationOfProperty(nameof(Groups));
        public static string Group => GetTranslationOfProperty(nameof(Group));
        /// <summary>
        /// The literal "GuardX using" is the key. The product-like word in it is passed as written,
        /// with no processing.
        /// </summary>
        public static string GuardXUsing => dictionary.Instance["GuardX using"];

        //9
        public static string HasToCommentAlarm => dictionary.Instance["Has to comment alarms and damages"] + " (" + dictionary.Instance["Max256Chars"] + ")";
        public static string Hexadecimal => GetTranslationOfProperty(nameof(Hexadecimal));
        public static string Height => GetTranslationOfProperty(nameof(Height));
        public static string Holiday => GetTranslationOfProperty(nameof(Holiday));
        public static string Holidays => GetTranslationOfProperty(nameof(Holidays));
        public static string HotelRoom => GetTranslationOfProperty(nameof(HotelRoom));
        public static string HotelRooms => GetTranslationOfProperty(nameof(HotelRooms));
        public static string HotelSuite => GetTranslationOfProperty(nameof(HotelSuite));
        public static string HotelSuits => GetTranslationOfProperty(nameof(HotelSuits));
        public static string Hour => GetTranslationOfProperty(nameof(Hour));
        public static string Hours => GetTranslationOfProperty(nameof(Hours));
        /// <summary>
        /// nameof(HH) gives "HH". MM in the M group gives "MM" in the same way.
        /// </summary>
        public static string HH => GetTranslationOfProperty(nameof(HH));
        public static string HardwareNumber => dictionary.Instance["HardwareNumber"];

        //I
        public static string Intensity => GetTranslationOfProperty(nameof(Intensity));
        public static string Identification => GetTranslationOfProperty(nameof(Identification));
        public static string IdleTimeoutExceeded => GetTranslationOfProperty(nameof(IdleTimeoutExceeded));
        public static string IgnoreDataBit => GetTranslationOfProperty(nameof(IgnoreDataBit));
        public static string Import => dictionary.Instance["Import"];
        public static string In => dictionary.Instance["in"];
        public static string Inhibited => GetTranslationOfProperty(nameof(Inhibited));
        public static string InputStates => dictionary.Instance["Input states"];
        public static string InformationAboutTheServer => dictionary.Instance["Information about the server"];
        public static string Information => GetTranslationOfProperty(nameof(Information));
        public static string InternationalPhoneNumber => GetTranslationOfProperty(nameof(InternationalPhoneNumber));
        public static string IntervalSleeperTime => GetTranslationOfProperty(nameof(IntervalSleeperTime));
        public static string IntegrateAlarmSystems => GetTranslationOfProperty(nameof(IntegrateAlarmSystems));
        public static string IntegrationTime => GetTranslationOfProperty(nameof(IntegrationTime));
        public static string InterlockSettings => GetTranslationOfProperty(nameof(InterlockSettings));
        public static string IPAddress => dictionary.Instance["IP address"];
        public static string ItemsAndEventsFilter => GetTranslationOfProperty(nameof(ItemsAndEventsFilter));
        public static string InvalidButtonWeekSchedule => GetTranslationOfProperty(nameof(InvalidButtonWeekSchedule));

        //K
        public static string Keys => GetTranslationOfProperty(nameof(Keys));
        public static string KeyOptions => GetTranslationOfProperty(nameof(KeyOptions));
        public static string KeyCountToGet => dictionary.Instance["Max key count to get"];

        //L
        public static string LockScreenAfterIdleTimeout => GetTranslationOfProperty(nameof(LockScreenAfterIdleTimeout));
        public static string Latitude => GetTranslationOfProperty(nameof(Latitude));
        public static string Longitude => GetTranslationOfProperty(nameof(Longitude));
        public static string LogoutAfterIdleTimeout => GetTranslationOfProperty(nameof(LogoutAfterIdleTimeout));
        public static string LastName => dictionary.Instance["Lastname"];
        public static string LastDay => GetTranslationOfProperty(nameof(LastDay));
        public static string LastWeek => GetTranslationOfProperty(nameof(LastWeek));
        public static string LastMonth => GetTranslationOfProperty(nameof(LastMonth));
        public static string LastYear => GetTranslationOfProperty(nameof(LastYear));
        public static string Layers => GetTranslationOfProperty(nameof(Layers));
        /// <summary>
        /// One lookup of "List" followed by a colon added in code. For an entry "List" the result
        /// is "List:". Compare Used and From, where the colon is inside the key instead.
        /// </summary>
        public static string ListWithColon => dictionary.Instance["List"] + ":";
        public static string Line => GetTranslationOfProperty(nameof(Line));
        public static string Load => GetTranslationOfProperty(nameof(Load));
        public static string LoadPhoto => dictionary.Instance["Load photo"];
        public static string Location => GetTranslationOfProperty(nameof(Location));
        public static string Locations => GetTranslationOfProperty(nameof(Locations));
        /// <summary>
        /// Built from two other properties, each of which calls GetTranslationOfProperty, so one
        /// read causes two lookups, "Locations" and "Functions". If those return "Places" and
        /// "Roles", the result is "Places/Roles". The slash is fixed in code.
        /// </summary>
        public static string LocationsFunctions => Locations + "/" + Functions;
        public static string Locker => GetTranslationOfProperty(nameof(Locker));
        public static string Lockers => GetTranslationOfProperty(nameof(Lockers));
        public static string LoggingValueChanges => GetTranslationOfProperty(nameof(LoggingValueChanges));
        public static string Logs => GetTranslationOfProperty(nameof(Logs));
        public static string LineNumber => GetTranslationOfProperty(nameof(LineNumber));
        public static string LoginParameters => dictionary.Instance["LoginParameters"];
        public static string LicenseNumber => dictionary.Instance["LicenseNumber"];

        //M
        public static string Membership => GetTranslationOfProperty(nameof(Membership));
        public static string Message => dictionary.Instance["Message"];
        public static string Masked => dictionary.Instance["masked"];
        /// <summary>
        /// The identifier and key differ: MessageTime reads the entry named "MessageLifeTime".
        /// </summary>
        public static string MessageTime => dictionary.Instance["MessageLifeTime"];
        public static string MessageType => dictionary.Instance["Message type"];
        public static string Master => GetTranslationOfProperty(nameof(Master));
        public static string MatchCase => dictionary.Instance["Match case"];
        public static string Method => GetTranslationOfProperty(nameof(Method));
        public static string Muted => GetTranslationOfProperty(nameof(Muted));
        public static string MaxClients => GetTranslationOfProperty(nameof(MaxClients));
        public static string MaxElements => GetTranslationOfProperty(nameof(MaxElements));
        public static string Minute => GetTranslationOfProperty(nameof(Minute));
        public static string Minutes => GetTranslationOfProperty(nameof(Minutes));
        public static string MM => GetTranslationOfProperty(nameof(MM));
        public static string MobileApp => GetTranslationOfProperty(nameof(MobileApp));
        public static string MobilePhoneData => GetTranslationOfProperty(nameof(MobilePhoneData));
        public static string Mode => GetTranslationOfProperty(nameof(Mode));
        public static string Monday => GetTranslationOfProperty(nameof(Monday));
        public static string MonitoringWeekSchedule => GetTranslationOfProperty(nameof(MonitoringWeekSchedule));
        public static string MonitoringHolidaySchedule => GetTranslationOfProperty(nameof(MonitoringHolidaySchedule));
        public static string Month => GetTranslationOfProperty(nameof(Month));
        public static string MonthlyFilter => GetTranslationOfProperty(nameof(MonthlyFilter));
        /// <summary>
        /// Like A_day, the underscore survives nameof, so the key is "A_month", separate from
        /// Month.
        /// </summary>
        public static string A_month => GetTranslationOfProperty(nameof(A_month));
        public static string MultiCardAuthentication => GetTranslationOfProperty(nameof(MultiCardAuthentication));
        public static string Miscellaneous => GetTranslationOfProperty(nameof(Miscellaneous));

        //N
        public static string Name => GetTranslationOfProperty(nameof(Name));
        /// <summary>
        /// nameof reproduces the identifier letter for letter, so the key is exactly
        /// "NamesAndSurame". A dictionary entry must use that same spelling to be found.
        /// </summary>
        public static string NamesAndSurame => GetTranslationOfProperty(nameof(NamesAndSurame));
        public static string NextConnectionAttemptWillBeMadeIn => GetTranslationOfProperty(nameof(NextConnectionAttemptWillBeMadeIn));
        public static string None => GetTranslationOfProperty(nameof(None));
        public static string NoRecordings => dictionary.Instance["No recordings"];
        public static string NoElements => dictionary.Instance["No elements"];
        public static string NoMeasureData => dictionary.Instance["No measure data"];
        public static string NoSubscriptions => dictionary.Instance["No subscriptions"];
        public static string NormalOpenWeekSchedule => GetTranslationOfProperty(nameof(NormalOpenWeekSchedule));
        public static string NotSetPassword => dictionary.Instance["Not set password"];
        public static string Number => GetTranslationOfProperty(nameof(Number));

        //O
        public static string OfficeMode => GetTranslationOfProperty(nameof(OfficeMode));
        /// <summary>
        /// Ok reads the all-capitals key "OK" from a literal, not "Ok" from nameof.
        /// </summary>
        public static string Ok => dictionary.Instance["OK"];
        public static string OldPassword => dictionary.Instance["Old password"];
        public static string On => GetTranslationOfProperty(nameof(On));
        public static string OpeningBracket => dictionary.Instance["Opening bracket"];
        public static string OpeningMode => dictionary.Instance["Opening mode"];
        public static string Operand => GetTranslationOfProperty(nameof(Operand));
        public static string Operation => GetTranslationOfProperty(nameof(Operation));
        public static string Operations => GetTranslationOfProperty(nameof(Operations));
        public static string Operator => GetTranslationOfProperty(nameof(Operator));
        public static string OptionsChanging => dictionary.Instance["options changing"];
        public static string OutputsControl => dictionary.Instance["outputs control"];
        public static string Operators => GetTranslationOfProperty(nameof(Operators));
        public static string OutputNumber => dictionary.Instance["Output number"];
        public static string OperatorsInGroup => GetTranslationOfProperty(nameof(OperatorsInGroup));
        public static string OverrideLockdown => GetTranslationOfProperty(nameof(OverrideLockdown));
        public static string OverridePrivacy => GetTranslationOfProperty(nameof(OverridePrivacy));
        /// <summary>
        /// Literal lower-case "open". Close, in the fourth group, uses nameof's "Close", so the two
        /// differ in case style.
        /// </summary>
        public static string Open => dictionary.Instance["open"];

        //P
        public static string PhoneNumber => dictionary.Instance["Phone number"];
        public static string Priority => GetTranslationOfProperty(nameof(Priority));
        public static string PulseCount => GetTranslationOfProperty(nameof(PulseCount));
        public static string Panels => GetTranslationOfProperty(nameof(Panels));
        public static string PanelsAndElementsPermissions => GetTranslationOfProperty(nameof(PanelsAndElementsPermissions));
        public static string Partition => dictionary.Instance["partition"];
        public static string ParentGroup => GetTranslationOfProperty(nameof(ParentGroup));
        public static string Parity => GetTranslationOfProperty(nameof(Parity));
        public static string ParityBit1 => GetTranslationOfProperty(nameof(ParityBit1));
        public static string ParityBit1Position => GetTranslationOfProperty(nameof(ParityBit1Position));
        public static string ParityBit2 => GetTranslationOfProperty(nameof(ParityBit2));
        public static string ParityBit2Position => GetTranslationOfProperty(nameof(ParityBit2Position));
        public static string ParityBit3 => GetTranslationOfProperty(nameof(ParityBit3));
        public static string ParityBit3Position => GetTranslationOfProperty(nameof(ParityBit3Position));
        public static string ParityDataBit => GetTranslationOfProperty(nameof(ParityDataBit));
        public static string Password => GetTranslationOfProperty(nameof(Password));
        public static string PasswordChange => dictionary.Instance["Password change"];
        public static string PasswordActivateDismissSecurity => GetTranslationOfProperty(nameof(PasswordActivateDismissSecurity));
        public static string PasswordStrength => dictionary.Instance["Password strength"];
        public static string Permissions => GetTranslationOfProperty(nameof(Permissions));
        public static string Person => GetTranslationOfProperty(nameof(Person));
        public static string Persons => GetTranslationOfProperty(nameof(Persons));
        public static string Paste => GetTranslationOfProperty(nameof(Paste));
        public static string PleaseHoldLMBMouseForZooming => GetTranslationOfProperty(nameof(PleaseHoldLMBMouseForZooming));
        public static string PostalCode => dictionary.Instance["Postal code"];
        /// <summary>
        /// Pin reads "PIN", while PINCode reads "PINCode" through nameof. They are distinct keys
        /// despite the shared letters.
        /// </summary>
        public static string Pin => dictionary.Instance["PIN"];
        public static string PinParameters => dictionary.Instance["PIN parameters"];
        public static string PINCode => GetTranslationOfProperty(nameof(PINCode));
        public static string PINCodeDisabled => GetTranslationOfProperty(nameof(PINCodeDisabled));
        public static string PINCodeEnabled => GetTranslationOfProperty(nameof(PINCodeEnabled));
        public static string Port => dictionary.Instance["Port"];
        public static string PressRefreshButtonActualData => dictionary.Instance["Press refresh button, to have actual data"];
        public static string Processing => GetTranslationOfProperty(nameof(Processing));
        public static string Protocol => GetTranslationOfProperty(nameof(Protocol));
        public static string Preview => dictionary.Instance["Preview"];
        public static string Precision => GetTranslationOfProperty(nameof(Precision));
        public static string ProgramCardFunction => GetTranslationOfProperty(nameof(ProgramCardFunction));
        public static string Path => GetTranslationOfProperty(nameof(Path));
        /// <summary>
        /// The key is "Pseudocode" with a lower-case c. PseudoCodeRaport on the next line uses
        /// "Pseudocode report", so its identifier spelling does not reach the lookup.
        /// </summary>
        public static string PseudoCode => dictionary.Instance["Pseudocode"];
        public static string PseudoCodeRaport => dictionary.Instance["Pseudocode report"];
        public static string PauseTime => GetTranslationOfProperty(nameof(PauseTime));

        //Q
        public static string QuicAccessToPanels => dictionary.Instance["Quick access to panels"];

        //R
        public static string RegisterAddress => dictionary.Instance["Register address"];
        public static string Range => dictionary.Instance["Range"];
        public static string Ranges => dictionary.Instance["Ranges"];
        public static string Repetitions => dictionary.Instance["Repetitions"];
        /// <summary>
        /// ReadOnlyMode reads the full sentence "Server in read-only mode", a key with a hyphen
        /// that no identifier could carry.
        /// </summary>
        public static string ReadOnlyMode => dictionary.Instance["Server in read-only mode"];
        public static string ReadersAvailableToUser => dictionary.Instance["Readers available to user"];
        public static string RAMUsage => GetTranslationOfProperty(nameof(RAMUsage));
        public static string RequestStatus => GetTranslationOfProperty(nameof(RequestStatus));
        public static string Redo => GetTranslationOfProperty(nameof(Redo));
        /// <summary>
        /// Reminder reads the key "ReminderSettings", which is longer than the identifier.
        /// </summary>
        public static string Reminder => dictionary.Instance["ReminderSettings"];
        /// <summary>
        /// The key "Reader/Keypad" contains a slash, which C# identifiers cannot hold. That is why
        /// the name uses an underscore while the literal carries the real key.
        /// </summary>
        public static string Reader_Keypad => dictionary.Instance["Reader/Keypad"];
        public static string Resistance => dictionary.Instance["resistance"];
        public static string ReaderCommunicationProtocol => GetTranslationOfProperty(nameof(ReaderCommunicationProtocol));
        public static string ReaderSettings => GetTranslationOfProperty(nameof(ReaderSettings));
        public static string Refresh => GetTranslationOfProperty(nameof(Refresh));
        public static string RememberUsedPasswordsFor => dictionary.Instance["Remember used passwords for"];
        public static string RemoteAuthentication => GetTranslationOfProperty(nameof(RemoteAuthentication));
        public static string Remove => GetTranslationOfProperty(nameof(Remove));
        public static string RepeatOnlyOnce => dictionary.Instance["Repeat only once"];
        public static string RepeatPassword => dictionary.Instance["Repeat password"];
        public static string RepeatEvery => dictionary.Instance["Repeat every"];
        public static string Reports => GetTranslationOfProperty(nameof(Reports));
        public static string Result => GetTranslationOfProperty(nameof(Result));
        public static string Report => GetTranslationOfProperty(nameof(Report));
        public static string RespondTo => dictionary.Instance["Respond to"];

        //S
        public static string SupervisedCollect => GetTranslationOfProperty(nameof(SupervisedCollect));
        public static string Side => GetTranslationOfProperty(nameof(Side));
        public static string SaveTemporarilyDisabled => GetTranslationOfProperty(nameof(SaveTemporarilyDisabled));
        public static string Save => GetTranslationOfProperty(nameof(Save));
        public static string SendEmailNotification => GetTranslationOfProperty(nameof(SendEmailNotification));
        public static string SaveToChosenIntegrations => GetTranslationOfProperty(nameof(SaveToChosenIntegrations));
        public static string Search => GetTranslationOfProperty(nameof(Search));
        public static string SelectAll => dictionary.Instance["Select all"];
        public static string Sabotage => dictionary.Instance["sabotage"];
        public static string Select => GetTranslationOfProperty(nameof(Select));
        public static string Sensor => GetTranslationOfProperty(nameof(Sensor));
        /// <summary>
        /// Server reads the key "Server". ServerKD in this group performs the same lookup and then
        /// appends text.
        /// </summary>
        public static string Server => GetTranslationOfProperty(nameof(Server));
        public static string Session => GetTranslationOfProperty(nameof(Session));
        public static string SensorsOnLine => GetTranslationOfProperty(nameof(SensorsOnLine));
        public static string Set => GetTranslationOfProperty(nameof(Set));
        public static string SetLockdown => GetTranslationOfProperty(nameof(SetLockdown));
        public static string SetPassword => dictionary.Instance["Set password"];
        /// <summary>
        /// The key "sequenceDelay" starts lower case. SequenceDelay would therefore not reach this
        /// entry if it were switched to nameof, which would give "SequenceDelay".
        /// </summary>
        public static string SequenceDelay => dictionary.Instance["sequenceDelay"];
        public static string Scenario => GetTranslationOfProperty(nameof(Scenario));
        public static string Scenarios => GetTranslationOfProperty(nameof(Scenarios));
        public static string ScrollToCurrentWeek => GetTranslationOfProperty(nameof(ScrollToCurrentWeek));
        public static string Schedules => GetTranslationOfProperty(nameof(Schedules));
        public static string Settings => GetTranslationOfProperty(nameof(Settings));
        public static string ShowOnly => GetTranslationOfProperty(nameof(ShowOnly));
        public static string ShowEventsMenu => dictionary.Instance["Show Events menu"];
        public static string ShowTechnicalAlarms => dictionary.Instance["Show technical alarms in alarm bar"];
        public static string SimpleUser => dictionary.Instance["Simple user"];
        public static string SortingByHardwareAddressing => dictionary.Instance["SortingByHardwareAddressing"];
        public static string Source => GetTranslationOfProperty(nameof(Source));
        public static string SpecialDays => dictionary.Instance["Special days"];
        public static string Specific=> GetTranslationOfProperty(nameof(Specific));
        public static string StartDate => dictionary.Instance["Start date"];
        public static string StopBit => dictionary.Instance["Stop bit"];
        public static string StartBit => GetTranslationOfProperty(nameof(StartBit));
        public static string State => GetTranslationOfProperty(nameof(State));
        public static string StentofonIntercom => GetTranslationOfProperty(nameof(StentofonIntercom));
        public static string Street => GetTranslationOfProperty(nameof(Street));
        public static string ServerSettings => dictionary.Instance["Server settings"];
        /// <summary>
        /// Looks up "Server", the same key Server uses, then appends " KD" in code. For an entry
        /// "Server" the result is "Server KD". The suffix is never looked up.
        /// </summary>
        public static string ServerKD => dictionary.Instance["Server"] + " KD";
        public static string Saturday => GetTranslationOfProperty(nameof(Saturday));
        public static string Sunday => GetTranslationOfProperty(nameof(Sunday));
        public static string SuperUser => GetTranslationOfProperty(nameof(SuperUser));
        public static string System => GetTranslationOfProperty(nameof(System));
        public static string ShortCircuit => dictionary.Instance["Short circuit"];
        /// <summary>
        /// StateX, StateY and StateZ read three separate literal keys that differ only in their
        /// final letter.
        /// </summary>
        public static string StateX => dictionary.Instance["State X"];
        public static string StateY => dictionary.Instance["State Y"];
        public static string StateZ => dictionary.Instance["State Z"];

        //T
        public static string TriggeringTime => GetTranslationOfProperty(nameof(TriggeringTime));
        public static string Target => GetTranslationOfProperty(nameof(Target));
        public static string TurnOnOffAlarmSound => dictionary.Instance["Turn on/turn off alarm sound"];
        public static string TemperatureSettings => dictionary.Instance["Temperature settings"];
        /// <summary>
        /// The singular identifier Test reads the plural key "tests".
        /// </summary>
        public static string Test => dictionary.Instance["tests"];
        public static string Template => GetTranslationOfProperty(nameof(Template));
        public static string ThreatenCode => GetTranslationOfProperty(nameof(ThreatenCode));
        public static string Title => GetTranslationOfProperty(nameof(Title));
        public static string TimeForSleeper => GetTranslationOfProperty(nameof(TimeForSleeper));
        public static string Timeout => GetTranslationOfProperty(nameof(Timeout));
        public static string TimeFilter => GetTranslationOfProperty(nameof(TimeFilter));
        public static string Timezone => GetTranslationOfProperty(nameof(Timezone));
        public static string Timezones => GetTranslationOfProperty(nameof(Timezones));
        /// <summary>
        /// Joins two lookups with a single space. If they return "Period" and "(s)", the result is
        /// "Period (s)". The parenthesised unit is its own entry, so it can be replaced without
        /// touching the first phrase.
        /// </summary>
        public static string TemperatureReadTimeSecond => dictionary.Instance["Temperature measurement period"] + " " + dictionary.Instance["(sec.)"];
        public static string TimeInterval => GetTranslationOfProperty(nameof(TimeInterval));
        public static string TimeTable => GetTranslationOfProperty(nameof(TimeTable));
        public static string TrueToFalse => dictionary.Instance["true -> false"];
        public static string Trigger => GetTranslationOfProperty(nameof(Trigger));
        public static string Triggers => GetTranslationOfProperty(nameof(Triggers));
        public static string TroublesViewing => dictionary.Instance["troubles viewing"];
        public static string TurnOffAll => dictionary.Instance["Turn off all"];
        public static string TurnOffSelected => dictionary.Instance["Turn off selected"];
        public static string TurnOnAll => dictionary.Instance["Turn on all"];
        public static string TurnOnSelected => dictionary.Instance["Turn on selected"];
        public static string Type => GetTranslationOfProperty(nameof(Type));
        public static string Tuesday => GetTranslationOfProperty(nameof(Tuesday));
        public static string Thursday => GetTranslationOfProperty(nameof(Thursday));
        public static string To => dictionary.Instance["To:"];
        public static string TotalDataBit => GetTranslationOfProperty(nameof(TotalDataBit));

        //U
        public static string UseDateTimeFormatOnLogin => GetTranslationOfProperty(nameof(UseDateTimeFormatOnLogin));
        public static string UrgentMessage => dictionary.Instance["UrgentMessage"];
        public static string Unit => GetTranslationOfProperty(nameof(Unit));
        public static string Undo => GetTranslationOfProperty(nameof(Undo));
        public static string UnselectAll => dictionary.Instance["Unselect all"];
        public static string UpdateKey => GetTranslationOfProperty(nameof(UpdateKey));
        public static string Update => GetTranslationOfProperty(nameof(Update));
        public static string UpdatePeriod => GetTranslationOfProperty(nameof(UpdatePeriod));
        /// <summary>
        /// The keys "FALSE" and "TRUE" are all capitals. They are separate from the arrow phrases
        /// used by FalseToTrue and TrueToFalse.
        /// </summary>
        public static string UppercaseFalse => dictionary.Instance["FALSE"];
        public static string UppercaseTrue => dictionary.Instance["TRUE"];
        public static string UseAntipassback => GetTranslationOfProperty(nameof(UseAntipassback));
        public static string UseExtendedOpeningTime => GetTranslationOfProperty(nameof(UseExtendedOpeningTime));
        public static string User => GetTranslationOfProperty(nameof(User));
        public static string Users => GetTranslationOfProperty(nameof(Users));
        public static string UserAccessLevels => GetTranslationOfProperty(nameof(UserAccessLevels));
        public static string UserActivation => GetTranslationOfProperty(nameof(UserActivation));
        public static string UserAndKeyExpiration => GetTranslationOfProperty(nameof(UserAndKeyExpiration));
        public static string UserExpiration => GetTranslationOfProperty(nameof(UserExpiration));
        public static string UseVariables => GetTranslationOfProperty(nameof(UseVariables));
        public static string UserSleeping => GetTranslationOfProperty(nameof(UserSleeping));
        public static string UserSlept => GetTranslationOfProperty(nameof(UserSlept));
        public static string UserNotSlept => GetTranslationOfProperty(nameof(UserNotSlept));
        public static string UserWrongKey => GetTranslationOfProperty(nameof(UserWrongKey));
        public static string UsersAndCards => GetTranslationOfProperty(nameof(UsersAndCards));
        public static string UsersEditing => dictionary.Instance["users editing"];
        /// <summary>
        /// The colon belongs to the key "Used:", so this reads a different entry than a plain
        /// "Used" would.
        /// </summary>
        public static string Used => dictionary.Instance["Used:"];

        //V
        public static string ValidDataBit => GetTranslationOfProperty(nameof(ValidDataBit));
        public static string ValidDataBitWithOut => GetTranslationOfProperty(nameof(ValidDataBitWithOut));
        public static string Value => GetTranslationOfProperty(nameof(Value));
        public static string Variable => GetTranslationOfProperty(nameof(Variable));
        public static string VirtualVariables => dictionary.Instance["Virtual variables"];
        public static string VirtualZone => dictionary.Instance["Virtual zone"];
        public static string VoiceMessagingClearing => dictionary.Instance["voice messaging clearing"];
        public static string View => dictionary.Instance["View"];
        /// <summary>
        /// The literal "VideoViews" matches the identifier, so it acts like a nameof key until a
        /// rename.
        /// </summary>
        public static string VideoViews => dictionary.Instance["VideoViews"];
        public static string Version => GetTranslationOfProperty(nameof(Version));

        //W
        public static string WholeDay => GetTranslationOfProperty(nameof(WholeDay));
        /// <summary>
        /// The key is the full warning sentence. Any edit to its wording, even a single character,
        /// changes which entry is read.
        /// </summary>
        public static string WarningSendingFile => dictionary.Instance["Sending large file configuration may take a few minutes"];
        public static string Wednesday => GetTranslationOfProperty(nameof(Wednesday));
        public static string Width => GetTranslationOfProperty(nameof(Width));

        //Y
        public static string Year => GetTranslationOfProperty(nameof(Year));

        //Z
        public static string Zone => GetTranslationOfProperty(nameof(Zone));
        public static string Zones => GetTranslationOfProperty(nameof(Zones));
        /// <summary>
        /// ZoneBypassing, ZoneIsolating and ZonesResetting read three separate literal keys. The
        /// last one is entirely lower case.
        /// </summary>
        public static string ZoneBypassing => dictionary.Instance["Zone bypassing"];
        public static string ZoneIsolating => dictionary.Instance["Zone isolating"];
        public static string ZonesResetting => dictionary.Instance["zones resetting"];


        /// <summary>
        /// Single lookup helper for the nameof-style properties. Every shown call passes nameof
        /// explicitly, so the CallerMemberName default is not used by them. If the helper were
        /// called with no argument inside a property getter, the compiler would supply that
        /// property's name, giving the same key. Being private, it can only be called from within
        /// Texts.
        /// </summary>
        private static string GetTranslationOfProperty([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Passes the name straight to the indexer with no case change, prefix or fallback. The
            // key is exactly the string that was passed, and the helper returns whatever the
            // indexer returns.
            return dictionary.Instance[propertyName];
        }


    }
}
