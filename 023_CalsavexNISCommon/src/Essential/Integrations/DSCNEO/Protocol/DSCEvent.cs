/*
 * Turns a raw numeric event code, reported for a partition, into a described event by matching it
 * against a static table of code ranges. For ranges tied to a zone, user, keypad, partition or
 * output, it also works out which one from the code's offset inside the range. The constructor
 * stores the partition and code, finds the first table entry whose inclusive range holds the code,
 * and then computes Number only when that entry carries one of those flags. ToString prints the
 * stored values as lines of text. The table is built once for the type and is only read
 * afterwards; each instance keeps just its own lookup result.
 */
using System;
using System.Text;
using Translation;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    /// <summary>
    /// Each instance is made through the one constructor, which takes a partition and a code.
    /// Declaring that constructor means the class has no parameterless one. Partition, Number and
    /// Code have public setters, but eventCode and Number are derived only inside the constructor.
    /// Assigning Code afterwards leaves both as they were, still describing the original code.
    /// Partition can be changed freely, because it plays no part in the lookup or the numbering. To
    /// describe a different code, build a new instance so that the lookup and numbering run again
    /// for it.
    /// </summary>
    public class DSCEvent
    {
        /// <summary>
        /// The partition comes straight from the constructor argument with no range check. It takes
        /// no part in finding the table entry or in computing Number; ToString only prints it in
        /// decimal. A zero or negative value is accepted and stored as given. The same raw code
        /// therefore gets the same table entry and the same Number whatever partition it is
        /// reported for.
        /// </summary>
        public int Partition { get; set; }
        /// <summary>
        /// Number is the 1-based position of Code within the matched entry's range, such as zone 5
        /// or user 4. It keeps its default 0 when no entry matches, or when the matched entry has
        /// none of the zone, user, keypad, partition or output flags. Every number the constructor
        /// computes is at least 1, so 0 reliably means the event has no numbered item. The setter
        /// is public, but the constructor only assigns it once. ToString prints it only for user
        /// entries.
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// Code holds the raw event code exactly as received. It is unsigned, so it cannot be
        /// negative. It is the key for the table lookup and the dividend in getNumber. getNumber
        /// reads this property, not the constructor argument, so it has to be assigned before any
        /// numbering takes place. ToString shows it as six-digit hexadecimal, the same form the
        /// table entries are written in.
        /// </summary>
        public uint Code { get; set; }
        /// <summary>
        /// eventCode holds the table entry matched for Code, or null when the code falls in no
        /// range. Only the class can assign it, through the private setter, and only the
        /// constructor does so. Anyone reading its flags or Description from outside must check for
        /// null first, as the constructor and ToString both do. The entry is the shared object from
        /// the static table, not a per-instance copy.
        /// </summary>
        public DSCEventCode eventCode { get; private set; }
        /// <summary>
        /// Each entry is either a single code or an inclusive From..To range, given as one or two
        /// leading numbers, followed by the label text. The isZone, isUser, isKeypad, isPartition
        /// and isOutput arguments mark ranges whose offset names a numbered item. The named
        /// argument description takes a DscEventType category, not text. The array is initialized
        /// once, when the type is first used, so every dictionary.Instance lookup and interpolation
        /// below runs at that moment. Order matters because lookup keeps the first match: 0x235214
        /// appears in two entries, and the earlier one, "Installer walk test begin", is returned.
        /// Many events have a restore partner whose code differs in the top byte, for example
        /// 0x010001 and 0x020001.
        /// </summary>
        private static DSCEventCode[] userCollection = new DSCEventCode[]
        {
            new DSCEventCode(0x010001, 0x010200, dictionary.Instance["Zone Alarm"], isZone: true, description: DscEventType.Alarm),
            new DSCEventCode(0x020001, 0x020200, dictionary.Instance["Zone Alarm Restore"], isZone: true, description: DscEventType.AlarmRestored),
            new DSCEventCode(0x015174, dictionary.Instance["Burglary verified"]),
            new DSCEventCode(0x015175, dictionary.Instance["Burglary not verified"]),
            new DSCEventCode(0x015176, dictionary.Instance["Hold up verified"]),
            new DSCEventCode(0x015177, dictionary.Instance["Hold up not verified"]),
            new DSCEventCode(0x015178, dictionary.Instance["Police code"]),
            new DSCEventCode(0x015179, 0x01517C, dictionary.Instance["PGM 2-Wire smoke alarm"], description: DscEventType.Alarm),
            new DSCEventCode(0x025179, 0x02517C, dictionary.Instance["PGM 2-Wire smoke alarm restore"], description: DscEventType.AlarmRestored),
            new DSCEventCode(0x01517D, dictionary.Instance["Auxiliary input alarm"],description: DscEventType.Alarm),
            new DSCEventCode(0x02517D, dictionary.Instance["Auxiliary input alarm restore"],description: DscEventType.AlarmRestored),
            
            new DSCEventCode(0x011D71, 0x012928, dictionary.Instance["Alarm cancelled by user"],isUser:true, description: DscEventType.AlarmRestored),
            new DSCEventCode(0x01517E, dictionary.Instance["Alarm cancelled by maintenance code"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x012929,dictionary.Instance["Alarm cancelled"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x01517F, 0x01519E,dictionary.Instance["Keypad [F] key alarm"], isKeypad:true, description: DscEventType.Alarm),
            new DSCEventCode(0x02517F, 0x02519E,dictionary.Instance["Keypad [F] key alarm restore"], isKeypad:true, description: DscEventType.AlarmRestored),
            new DSCEventCode(0x01519F, 0x0151BE,dictionary.Instance["Keypad [M] key alarm"], isKeypad:true, description: DscEventType.Alarm),
            new DSCEventCode(0x02519F, 0x0251BE,dictionary.Instance["Keypad [M] key alarm restore"], isKeypad:true, description: DscEventType.AlarmRestored),
            new DSCEventCode(0x0151BF, 0x0151DE,dictionary.Instance["Keypad [P] key alarm"], isKeypad:true, description: DscEventType.Alarm),
            new DSCEventCode(0x0251BF, 0x0251DE,dictionary.Instance["Keypad [P] key alarm restore"], isKeypad:true, description: DscEventType.AlarmRestored),
            new DSCEventCode(0x0151DF, dictionary.Instance["Duress alarm"], description: DscEventType.Alarm),
            new DSCEventCode(0x0151E1, dictionary.Instance["Zone expander supervisory alarm"],  description: DscEventType.Alarm),
            new DSCEventCode(0x0251E1, dictionary.Instance["Zone expander supervisory alarm restore"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x214C51, dictionary.Instance["Audible exit fault pre-alert"]),
            new DSCEventCode(0x010401, 0x010600, dictionary.Instance["Audible exit fault"]),
            new DSCEventCode(0x010601, 0x0111B8,dictionary.Instance["Recent closing by user"],isUser:true, description: DscEventType.Alarm),
            new DSCEventCode(0x0151E2, dictionary.Instance["Recent closing by maintenance code"],  description: DscEventType.Alarm),
            new DSCEventCode(0x0151EE,dictionary.Instance["Recent closing"],  description: DscEventType.Alarm),
            new DSCEventCode(0x0111B9, 0x011D70,dictionary.Instance["Opening after alarm user"],isUser:true, description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x0103FB,dictionary.Instance["Opening after alarm"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x010301,dictionary.Instance["Fire alarm by interactive"],  description: DscEventType.Alarm),
            new DSCEventCode(0x020301,dictionary.Instance["Fire alarm rest. by interactive"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x010302,dictionary.Instance["Med. alarm by interactive"],  description: DscEventType.Alarm),
            new DSCEventCode(0x020302,dictionary.Instance["Med. alarm rest. by interactive"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x010303,dictionary.Instance["Panic alarm by interactive"],  description: DscEventType.Alarm),
            new DSCEventCode(0x020303,dictionary.Instance["Panic restore by interactive"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x010304,dictionary.Instance["Fire alarm by wireless key"],  description: DscEventType.Alarm),
            new DSCEventCode(0x020304,dictionary.Instance["Fire alarm rest. by wireless key"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x010305,dictionary.Instance["Med. alarm by wireless key"],  description: DscEventType.Alarm),
            new DSCEventCode(0x020305,dictionary.Instance["Med. alarm test. by wireless key"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x010306,dictionary.Instance["Panic alarm by wireless key"],  description: DscEventType.Alarm),
            new DSCEventCode(0x020306,dictionary.Instance["Panic restore by wireless key"],  description: DscEventType.AlarmRestored),
            new DSCEventCode(0x0451E3, 0x045202, dictionary.Instance["Partition closing"], isPartition: true, description: DscEventType.PartitionArmed),
            new DSCEventCode(0x0351E3, 0x035202, dictionary.Instance["Partition opening"], isPartition: true,description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x0311B9, 0x031D70, dictionary.Instance["Opening by user"],isUser: true, description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x0338E4, 0x033AE3, dictionary.Instance["Opening by keyswitch"], isZone: true),
            new DSCEventCode(0x035203, dictionary.Instance["Special opening"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x035204, dictionary.Instance["Late to open"]),
            new DSCEventCode(0x215205, dictionary.Instance["Opening by keyswitch"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x215206, dictionary.Instance["Opening by wireless key"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x215207, dictionary.Instance["Opening by maintenance code"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x215208, dictionary.Instance["Opening by downloading"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x215209, dictionary.Instance["Opening by interactive"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x21520A, dictionary.Instance["Opening by proximity tag"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x03520B, dictionary.Instance["Automatic opening"],  description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x21520B, dictionary.Instance["Automatic opening"], description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x21520C, dictionary.Instance["Opening by system administrator software"], description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x215213, 0x215216, dictionary.Instance["Opening by schedule"], description: DscEventType.PartitionDisarmed),
            new DSCEventCode(0x215301, 0x215308, dictionary.Instance["Remote SMS access phone numbers"]),
            new DSCEventCode(0x0411B9, 0x041D70,dictionary.Instance["Closing by user"],isUser: true,description: DscEventType.PartitionArmed),

            new DSCEventCode(0x0438E4, 0x043AE3,dictionary.Instance["Closing by keyswitch"], isZone: true),
            new DSCEventCode(0x045203, dictionary.Instance["Special closing"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x045204, dictionary.Instance["Partial closing"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225208, dictionary.Instance["Closing by downloading software"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225205, dictionary.Instance["Closing by keyswitch"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225207, dictionary.Instance["Closing by maintenance code"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225217, dictionary.Instance["Closing by quick arm"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225209, dictionary.Instance["Closing by interactive"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225206, dictionary.Instance["Closing by wireless key"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x22520A, dictionary.Instance["Closing by proximity tag"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x22520C, dictionary.Instance["Closing by system administrator software"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225213, 0x225216, dictionary.Instance["Closing by schedule"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x04520B, dictionary.Instance["Automatic closing"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x04520C, dictionary.Instance["Auto-arm cancellation / Postpone"]),
            new DSCEventCode(0x045269, 0x045E20, dictionary.Instance["Auto-arm cancellation / Postpone by user"],isUser: true),
            new DSCEventCode(0x22520D, dictionary.Instance["Armed with entry delay"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x22520E, dictionary.Instance["Armed with no entry delay"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x22520F, dictionary.Instance["Armed in away mode"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225210, dictionary.Instance["Armed in stay mode"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x225211, dictionary.Instance["Armed in night mode"], description: DscEventType.PartitionArmed),
            new DSCEventCode(0x045212, dictionary.Instance["Late to close"]),
            new DSCEventCode(0x045213, dictionary.Instance["Arming cancelled"]),
            new DSCEventCode(0x2311B9, 0x231D70,dictionary.Instance["User walk test begin – User"],isUser: true, description: DscEventType.Test),
            new DSCEventCode(0x2411B9, 0x241D70,dictionary.Instance["User walk test end – User"],isUser: true, description: DscEventType.TestRestored),
            new DSCEventCode(0x235214, dictionary.Instance["Installer walk test begin"], isUser: true, description: DscEventType.Test),
            new DSCEventCode(0x245214, dictionary.Instance["Installer walk test end"], description: DscEventType.TestRestored),
            new DSCEventCode(0x235215, dictionary.Instance["Periodic test transmission with trouble"], description: DscEventType.Test),
            new DSCEventCode(0x235216, dictionary.Instance["Periodic test transmission"], description: DscEventType.Test),
            new DSCEventCode(0x235217, dictionary.Instance["System test"], description: DscEventType.Test),
            new DSCEventCode(0x235260, 0x235E17,dictionary.Instance["Fire test begin – User"],isUser: true, description: DscEventType.Test),
            new DSCEventCode(0x245260, 0x245E17,dictionary.Instance["Fire test end"],isUser: true, description: DscEventType.TestRestored),
            new DSCEventCode(0x235219, 0x235238, dictionary.Instance["Periodic test transmission – Receiver"],  description: DscEventType.Test),
            new DSCEventCode(0x235239, 0x235258, dictionary.Instance["Periodic test Tx with trouble – Receiver"], description: DscEventType.Test),

            new DSCEventCode(0x215259, dictionary.Instance["Cold start"]),
            new DSCEventCode(0x21525A, dictionary.Instance["Warm start"]),
            new DSCEventCode(0x21525B, dictionary.Instance["Default successful"]),
            new DSCEventCode(0x21525C, dictionary.Instance["Default failed"]),
            new DSCEventCode(0x21525D, dictionary.Instance["Hardware default"]),
            new DSCEventCode(0x21525F, dictionary.Instance["Critical shutdown"]),
            new DSCEventCode(0x210601, 0x2111B8,$"[*][1] {dictionary.Instance["Access by user"]}",isUser: true),
            new DSCEventCode(0x2111B9, 0x211D70,$"[*][2] {dictionary.Instance["Access by user"]}",isUser: true),
            new DSCEventCode(0x211D71, 0x212928,$"[*][3] {dictionary.Instance["Access by user"]}",isUser: true),
            new DSCEventCode(0x216EB8, 0x217A6F,$"[*][4] {dictionary.Instance["Access by user"]}",isUser: true),
            new DSCEventCode(0x212929, 0x2134E0,$"[*][5] {dictionary.Instance["Access by user"]}",isUser: true),
            new DSCEventCode(0x2134E1, 0x214098,$"[*][6] {dictionary.Instance["Access by user"]}",isUser: true),
            new DSCEventCode(0x217A72, 0x218629,$"[*][7][9] {dictionary.Instance["Access by user"]}",isUser: true),
            new DSCEventCode(0x214099, 0x214C50, dictionary.Instance["User Log user"],isUser: true),
            new DSCEventCode(0x235214, dictionary.Instance["User Log maintenance cd."]),
            new DSCEventCode(0x21525E, $"[*][1] {dictionary.Instance["Access by user"]}"),
            new DSCEventCode(0x2152C0, $"[*][2] {dictionary.Instance["Access by user"]}"),
            new DSCEventCode(0x2152C1, $"[*][3] {dictionary.Instance["Access by user"]}"),
            new DSCEventCode(0x217A70, $"[*][4] {dictionary.Instance["Access by user"]}"),
            new DSCEventCode(0x217A71, $"[*][6] {dictionary.Instance["Access by user"]}"),
            new DSCEventCode(0x25525F, dictionary.Instance["Cold start transmission"]),
            new DSCEventCode(0x255260, dictionary.Instance["Event buffer 75% full"]),
            new DSCEventCode(0x255261, dictionary.Instance["Access buffer 75% full"]),
            new DSCEventCode(0x255262, dictionary.Instance["DLS lead in"]),
            new DSCEventCode(0x265262, dictionary.Instance["DLS lead out"]),
            new DSCEventCode(0x255263, dictionary.Instance["SA lead in"]),
            new DSCEventCode(0x265263, dictionary.Instance["SA lead out"]),
            new DSCEventCode(0x21512C, 0x215132, dictionary.Instance["Interactive lead in – Session"]),
            new DSCEventCode(0x22512C,0x225132, dictionary.Instance["Interactive lead out – Session"]),

            new DSCEventCode(0x215133, dictionary.Instance["Interactive lead in"]),
            new DSCEventCode(0x225133, dictionary.Instance["Interactive lead out"]),

            new DSCEventCode(0x255264, dictionary.Instance["DLS fault"], description: DscEventType.Damage),
            new DSCEventCode(0x265264, dictionary.Instance["DLS fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x255265, dictionary.Instance["SA fault"], description: DscEventType.Damage),
            new DSCEventCode(0x265265, dictionary.Instance["SA fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x255267, dictionary.Instance["Installer lead in"]),
            new DSCEventCode(0x265267, dictionary.Instance["Installer lead out"]),
            new DSCEventCode(0x23525F, dictionary.Instance["ATM Service mode start"]),
            new DSCEventCode(0x24525F, dictionary.Instance["ATM Service mode end"]),
            new DSCEventCode(0x215260, dictionary.Instance["Corbus fault"], description: DscEventType.Damage),
            new DSCEventCode(0x225260, dictionary.Instance["Corbus fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x21527E, dictionary.Instance["Virtual keypad lead in"]),
            new DSCEventCode(0x22527E, dictionary.Instance["Virtual Keypad lead out"]),
            new DSCEventCode(0x040001, 0x040200,dictionary.Instance["Zone force arming"],isZone: true),
            new DSCEventCode(0x030001, 0x030200,dictionary.Instance["Force arming restore"],isZone: true),
            new DSCEventCode(0x040201, 0x040400,dictionary.Instance["Zone bypass"],isZone: true, description: DscEventType.DetectorBypass),
            new DSCEventCode(0x030201, 0x030400,dictionary.Instance["Zone unbypass"],isZone: true, description: DscEventType.DetectorUnbypass),
            new DSCEventCode(0x210401, 0x210600, dictionary.Instance["Soak test zone"],isZone: true, description: DscEventType.Test),
            new DSCEventCode(0x040401, 0x040600,dictionary.Instance["Fire zone bypass"],isZone: true, description: DscEventType.DetectorBypass),
            new DSCEventCode(0x030401, 0x030600,dictionary.Instance["Fire zone unbypass"],isZone: true, description: DscEventType.DetectorUnbypass),
            new DSCEventCode(0x255268,dictionary.Instance["Panel firmware update begin"]),
            new DSCEventCode(0x255269,dictionary.Instance["Panel firmware update failed"]),
            new DSCEventCode(0x25526A,dictionary.Instance["Panel firmware update successful"]),
            new DSCEventCode(0x25526B,dictionary.Instance["Module firmware update begin"]),
            new DSCEventCode(0x25526C,dictionary.Instance["Module firmware update failed"]),
            new DSCEventCode(0x25526D,dictionary.Instance["Module firmware update successful"]),
            new DSCEventCode(0x25526E,dictionary.Instance["Alternate communicator remote programming begin"]),
            new DSCEventCode(0x25526F,dictionary.Instance["Alternate communicator remote programming end"]),
            new DSCEventCode(0x255270,dictionary.Instance["Alternate communicator firmware update"]),
            new DSCEventCode(0x070001, 0x070200 ,dictionary.Instance["Zone fault"],isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x080001, 0x080200 ,dictionary.Instance["Zone fault restore"],isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x050001, 0x050200 ,dictionary.Instance["Zone tamper"],isZone: true, description: DscEventType.Sabotage),
            new DSCEventCode(0x060001, 0x060200 ,dictionary.Instance["Zone tamper restore"],isZone: true, description: DscEventType.SabotageRestored),
            new DSCEventCode(0x090001, 0x090200 ,dictionary.Instance["Zone low battery"],isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x100001, 0x100200 ,dictionary.Instance["Zone low battery restore"],isZone: true,description: DscEventType.DamageRestored),
            new DSCEventCode(0x140001, 0x140200 ,dictionary.Instance["Zone AC fail"],isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x150001, 0x150200 ,dictionary.Instance["Zone AC fail restore"],isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x210001, 0x210200 ,dictionary.Instance["Zone RF delinquency"],isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x220001, 0x220200 ,dictionary.Instance["Zone RF delinquency restore"],isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x210201, 0x210400 ,dictionary.Instance["Low sensitivity"],isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x220201, 0x220400 ,dictionary.Instance["Low sensitivity restore"],isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x21526C, dictionary.Instance["Swinger shutdown"]),
            new DSCEventCode(0x21526D, dictionary.Instance["Quick exit"]),
            new DSCEventCode(0x21526E, dictionary.Instance["Remote reset begin"]),
            new DSCEventCode(0x22526E, dictionary.Instance["Remote reset end"]),
            new DSCEventCode(0x145288, dictionary.Instance["Heat trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x155288, dictionary.Instance["Heat trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x145301, 0x145400, $"{dictionary.Instance["Heat trouble"]} - {dictionary.Instance["Zone"]}" ,isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x155301, 0x155400, $"{dictionary.Instance["Heat trouble restore"]} - {dictionary.Instance["Zone"]}" ,isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x144B01, dictionary.Instance["Freeze trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x154B01, dictionary.Instance["Freeze trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x145501, 0x145600, $"{dictionary.Instance["Freeze trouble"]} - {dictionary.Instance["Zone"]}" ,isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x155501, 0x155600, $"{dictionary.Instance["Freeze trouble restore"]} - {dictionary.Instance["Zone"]}" ,isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x145287, dictionary.Instance["Gas trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x155287, dictionary.Instance["Gas trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x145701,0x145800 , $"{dictionary.Instance["Gas trouble"]} - {dictionary.Instance["Zone"]}" ,isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x155701, 0x155800 , $"{dictionary.Instance["Gas trouble restore"]} - {dictionary.Instance["Zone"]}" ,isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x144B00, dictionary.Instance["Carbon monoxide trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x154B00, dictionary.Instance["Carbon monoxide trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x145901,0x145A00 , $"{dictionary.Instance["Carbon monoxide trouble"]} - {dictionary.Instance["Zone"]}" ,isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x155901, 0x155A00 , dictionary.Instance["Carbon monoxide trouble restore"] ,isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x144B02, dictionary.Instance["Probe disconnected trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x154B02, dictionary.Instance["Probe disconnected trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x145B01,0x145C00 , dictionary.Instance["Probe disconnected trouble zone"] ,isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x155B01, 0x155C00 , dictionary.Instance["Probe disconnected trouble restore zone"] ,isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x144B03, dictionary.Instance["Self test trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x154B03, dictionary.Instance["Self test trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x145D01,0x145E00 , dictionary.Instance["Self test trouble zone"] ,isZone: true, description: DscEventType.Damage),
            new DSCEventCode(0x155D01, 0x155E00 , dictionary.Instance["Self test trouble restore zone"] ,isZone: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x21526F, dictionary.Instance["Trouble acknowledged"]),
            new DSCEventCode(0x215270, 0x215277, dictionary.Instance["Command output activated"],isUser: false,isOutput: true, description: DscEventType.OutputOn),
            new DSCEventCode(0x225270, 0x225277, dictionary.Instance["Command output deactivated"],isUser: false,isOutput: true, description: DscEventType.OutputOff),
            new DSCEventCode(0x225300, dictionary.Instance["Prox used"]),
            new DSCEventCode(0x225301, dictionary.Instance["Partition prox used"]),
            new DSCEventCode(0xffffff, dictionary.Instance["No entry"]),
            new DSCEventCode(0x145275, dictionary.Instance["Panel tamper"], description: DscEventType.Sabotage),
            new DSCEventCode(0x155275, dictionary.Instance["Panel tamper restore"], description: DscEventType.SabotageRestored),
            new DSCEventCode(0x050301,0x050320,dictionary.Instance["Keypad lockout keypad"],isKeypad:true),
            new DSCEventCode(0x054000,0x054007,dictionary.Instance["Reader lockout reader"],isUser:false),
            new DSCEventCode(0x064000,0x064007,dictionary.Instance["Reader lockout restore reader"],isUser:false),
            new DSCEventCode(0x0552C2,dictionary.Instance["DLS lockout"]),
            new DSCEventCode(0x0552C3,dictionary.Instance["System administrator lockout"]),
            new DSCEventCode(0x0552C4,0x0552CB,dictionary.Instance["Integration lockout"]),
            new DSCEventCode(0x055026, 0x055045  ,dictionary.Instance["Keypad tamper"], description: DscEventType.Sabotage),
            new DSCEventCode(0x065026, 0x065045, dictionary.Instance["Keypad tamper restore"], description: DscEventType.SabotageRestored),
            new DSCEventCode(0x055144, 0x055183, dictionary.Instance["Siren tamper"], description: DscEventType.Sabotage),
            new DSCEventCode(0x065144, 0x065183, dictionary.Instance["Siren tamper restore"], description: DscEventType.SabotageRestored),
            new DSCEventCode(0x055279, $"{"HSM2Host"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x065279, $"{"HSM2Host"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x055134, 0x05513B, dictionary.Instance["Wireless repeater tamper"], description: DscEventType.Sabotage),
            new DSCEventCode(0x065134, 0x06513B, dictionary.Instance["Wireless repeater tamper restore"], description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054E7B, $"{"HSM2955"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064E7B, $"{"HSM2955"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054E7C, 0x054E9B, $"{"HSM2108"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064E7C, 0x064E9B, $"{"HSM2108"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054E9C, 0x054ED9, $"{"HSM2208"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064E9C, 0x064ED9, $"{"HSM2208"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054EDE, 0x054EE1, $"{"HSM2204"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064EDE, 0x064EE1, $"{"HSM2204"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054EDA, 0x054EDD, $"{"HSM2300"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064EDA, 0x064EDD, $"{"HSM2300"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054EE2, $"{"HSM2400"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064EE2, $"{"HSM2400"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054EE3, 0x054EE6, $"{"HSM2100"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064EE3, 0x064EE6, $"{"HSM2100"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054EE7, 0x054F26, $"{"HSM3108"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064EE7, 0x064F26, $"{"HSM3108"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054F27, 0x054F46, $"{"HSM3116"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064F27, 0x064F46, $"{"HSM3116"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054F47, 0x054F56, $"{"HSM3702"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064F47, 0x064F56, $"{"HSM3702"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054F57, 0x054F66, $"{"HSM3350"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064F57, 0x064F66, $"{"HSM3350"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054F67, 0x054F86, $"{"HSM3204"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064F67, 0x064F86, $"{"HSM3204"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054F87, 0x054F8E, $"{"HSM3804"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064F87, 0x064F8E, $"{"HSM3804"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054F8F, $"{"HSMX56K"} {dictionary.Instance["tamper"]}", description: DscEventType.Sabotage),
            new DSCEventCode(0x064F8F, $"{"HSMX56K"} {dictionary.Instance["tamper restore"]}", description: DscEventType.SabotageRestored),
            new DSCEventCode(0x054F90, dictionary.Instance["Alt. Comm. tamper"], description: DscEventType.Sabotage),
            new DSCEventCode(0x064F90, dictionary.Instance["Alt. Comm. tamper restore"], description: DscEventType.SabotageRestored),
            new DSCEventCode(0x050201, 0x050204 ,dictionary.Instance["Audio station tamper"], description: DscEventType.Sabotage),
            new DSCEventCode(0x060201, 0x060204, dictionary.Instance["Audio station tamper restore"], description: DscEventType.SabotageRestored),
            new DSCEventCode(0x056001, 0x056200, dictionary.Instance["Zone masking trouble"],isZone: true, description: DscEventType.masking),
            new DSCEventCode(0x066001, 0x066200, dictionary.Instance["Zone masking trouble restore"],isZone: true, description: DscEventType.endofMasking),
            new DSCEventCode(0x14527B, dictionary.Instance["Panel AC failure"], description: DscEventType.Damage),
            new DSCEventCode(0x15527B, dictionary.Instance["Panel AC restore"] ,description: DscEventType.DamageRestored),
            new DSCEventCode(0x14527C, dictionary.Instance["TLM trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x15527C, dictionary.Instance["TLM restore" ], description: DscEventType.DamageRestored),
            new DSCEventCode(0x14527D, dictionary.Instance["Panel aux supply trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x15527D, dictionary.Instance["Panel aux supply trouble restore"] , description: DscEventType.DamageRestored),
            new DSCEventCode(0x14527E, dictionary.Instance["Bell circuit trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x15527E, dictionary.Instance["Bell circuit trouble restore"] , description: DscEventType.DamageRestored),
            new DSCEventCode(0x21528C, 0x2152AB ,dictionary.Instance["Phone number FTC"], description: DscEventType.Damage),
            new DSCEventCode(0x22528C, 0x2252AB, dictionary.Instance["Phone number FTC restore"] , description: DscEventType.DamageRestored),

            new DSCEventCode(0x145280, dictionary.Instance["Panel low battery trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x155280, dictionary.Instance["Panel low battery restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x145281, dictionary.Instance["Panel battery absent trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x155281, dictionary.Instance["Panel battery absent restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x145282, dictionary.Instance["Panel battery charging trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x155282, dictionary.Instance["Panel battery charging trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x215284, dictionary.Instance["Printer online"]),
            new DSCEventCode(0x225284, dictionary.Instance["Printer offline"]),
            new DSCEventCode(0x145286, dictionary.Instance["Fire trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x155286, dictionary.Instance["Fire trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C51, 0x164C54, dictionary.Instance["Alt. Comm. Receiver FTC"], description: DscEventType.Damage),
            new DSCEventCode(0x174C51, 0x174C54, dictionary.Instance["Alt. Comm. Receiver FTC restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C56, dictionary.Instance["Alt. Comm. Fault"], description: DscEventType.Damage),
            new DSCEventCode(0x174C56, dictionary.Instance["Alt. Comm. Fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C58, dictionary.Instance["Alt. Comm. Radio/SIM failure"], description: DscEventType.Damage),
            new DSCEventCode(0x174C58, dictionary.Instance["Alt. Comm. Radio/SIM failure restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C59, dictionary.Instance["Alt. Comm. GSM network fault"], description: DscEventType.Damage),
            new DSCEventCode(0x174C59, dictionary.Instance["Alt. Comm. GSM network fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x214C5A, dictionary.Instance["Alt. Comm. Low signal trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x224C5A, dictionary.Instance["Alt. Comm. Low signal restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C5B, dictionary.Instance["Alt. Comm. Ethernet trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x174C5B, dictionary.Instance["Alt. Comm. Ethernet trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C5D, dictionary.Instance["Alt. Comm. SMS Config. trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x174C5D, dictionary.Instance["Alt. Comm. SMS Config. trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C66, dictionary.Instance["Alt. Comm. SIM lock trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x174C66, dictionary.Instance["Alt. Comm. SIM lock trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C67, dictionary.Instance["Alt. Comm. GSM trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x174C67, dictionary.Instance["Alt. Comm. GSM restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C68, dictionary.Instance["Alt. Comm. Radio activation trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x174C68, dictionary.Instance["Alt. Comm. Radio activation restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x214C71,0x214C74, dictionary.Instance["PGM overcurrent trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x224C71,0x224C74, dictionary.Instance["PGM overcurrent trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C5E,0x164C61, dictionary.Instance["Alt. Comm. receiver absent trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x174C5E,0x174C61, dictionary.Instance["Alt. Comm. receiver absent trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164C62,0x164C65, dictionary.Instance["Alt. Comm. receiver supervision trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x174C62,0x174C65, dictionary.Instance["Alt. Comm. receiver supervision restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C66, dictionary.Instance["Onboard ethernet trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x154C66, dictionary.Instance["Onboard ethernet trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x1452B4,0x1452B7 ,dictionary.Instance["Onboard receiver FTC trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x1552B4,0x1552B7 ,dictionary.Instance["Onboard receiver FTC trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x1452B8,0x1452BB, dictionary.Instance["Onboard receiver absent"], description: DscEventType.Damage),
            new DSCEventCode(0x1552B8,0x1552BB, dictionary.Instance["Onboard receiver absent restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x1452BC,0x1452BF, dictionary.Instance["Onboard receiver supervision trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x1552BC,0x1552BF, dictionary.Instance["Onboard receiver supervision restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C6A, "HSMX56K TLM trouble", description: DscEventType.Damage),
            new DSCEventCode(0x154C6A, "HSMX56K TLM trouble restore", description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C6B, dictionary.Instance["Panel battery low battery"], description: DscEventType.Damage),
            new DSCEventCode(0x154C6B, dictionary.Instance["Panel battery low battery restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C6C, dictionary.Instance["Panel battery low battery"], description: DscEventType.Damage),
            new DSCEventCode(0x154C6C, dictionary.Instance["Panel battery low battery restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C6D, dictionary.Instance["Panel battery absent"], description: DscEventType.Damage),
            new DSCEventCode(0x154C6D, dictionary.Instance["Panel battery absent restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C6E, dictionary.Instance["Panel battery absent"], description: DscEventType.Damage),
            new DSCEventCode(0x154C6E, dictionary.Instance["Panel battery absent restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C6F, dictionary.Instance["Panel battery charging trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x154C6F, dictionary.Instance["Panel battery charging trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C70, dictionary.Instance["Panel battery charging trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x154C70, dictionary.Instance["Panel battery charging trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x144C75, dictionary.Instance["Ground fault"], description: DscEventType.Damage),
            new DSCEventCode(0x154C75, dictionary.Instance["Ground fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x255289, dictionary.Instance["Closing delinquency"]),
            new DSCEventCode(0x25528A, dictionary.Instance["Activity delinquency"]),
            new DSCEventCode(0x21528B,dictionary.Instance["Programming data error"]),
            new DSCEventCode(0x22528B,dictionary.Instance["Programming data error restore"]),
            new DSCEventCode(0x144C76,0x144C79, dictionary.Instance["PGM 2-Wire smoke trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x154C76,0x154C79, dictionary.Instance["PGM 2-Wire smoke trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x214C7A, dictionary.Instance["Waterflow trouble"], description: DscEventType.Damage),
            new DSCEventCode(0x224C7A, dictionary.Instance["Waterflow trouble restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x215212, dictionary.Instance["Hardware fault"], description: DscEventType.Damage),
            new DSCEventCode(0x225212, dictionary.Instance["Hardware fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x164E7B,$"{"HSM2955"} {dictionary.Instance["low bus voltage trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174E7B,$"{"HSM2955"} {dictionary.Instance["low bus voltage trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164E7C, 0x164E9B, $"{"HSM2108"} {dictionary.Instance["low bus voltage trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174E7C, 0x174E9B, $"{"HSM2108"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164E9C, 0x164ED9, $"{"HSM2208"} {dictionary.Instance["low bus voltage trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174E9C, 0x174ED9, $"{"HSM2208"} {dictionary.Instance["low bus voltage trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164EDA, 0x164EDD, $"{"HSM2300"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174EDA, 0x174EDD, $"{"HSM2300"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164EDE, 0x164EE1, $"{"HSM2204"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174EDE, 0x174EE1, $"{"HSM2204"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164EE2, $"{"HSM2400"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174EE2, $"{"HSM2400"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164EE3, 0x164EE6, $"{"HSM2100"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174EE3, 0x174EE6, $"{"HSM2100"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164EE7, 0x164F26, $"{"HSM3108"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174EE7, 0x174F26, $"{"HSM3108"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F27, 0x164F46, $"{"HSM3116"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F27, 0x174F46, $"{"HSM3116"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F47, 0x164F56, $"{"HSM3702"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F47, 0x174F56, $"{"HSM3702"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F57, 0x164F66, $"{"HSM3350"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F57, 0x174F66, $"{"HSM3350"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x165279, $"{"HSM2Host"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x175279, $"{"HSM2Host"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F67, 0x164F86, $"{"HSM3204CX"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F67, 0x174F86, $"{"HSM3204CX"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x166001, 0x166020, $"{"Keypad"} {dictionary.Instance["low bus voltage"]}",isKeypad: true, description: DscEventType.Damage),
            new DSCEventCode(0x176001, 0x176020, $"{"Keypad"} {dictionary.Instance["low bus voltage restore"]}",isKeypad: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F87, 0x164F8E, $"{"HSM3804"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F87, 0x174F8E, $"{"HSM3804"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F8F, $"{"HSMX56K"} {dictionary.Instance["low bus voltage"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F8F, $"{"HSMX56K"} {dictionary.Instance["low bus voltage restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F90,0x164F93, "HSM2204 output fault", description: DscEventType.Damage),
            new DSCEventCode(0x174F90,0x174F93, "HSM2204 output fault restore", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F94,0x164F97, $"{"HSM2204"} {dictionary.Instance["AC failure"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F94,0x174F97, $"{"HSM2204"} {dictionary.Instance["AC restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F98,0x164F9B, $"{"HSM2204"} {dictionary.Instance["low battery"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F98,0x174F9B, $"{"HSM2204"} {dictionary.Instance["low battery restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164F9C,0x164F9F, $"{"HSM2204"} {dictionary.Instance["battery absent trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174F9C,0x174F9F, "HSM2204 Battery Absent Trouble Restore", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FA0,0x164FA3, $"{"HSM2204"} {dictionary.Instance["aux. supply trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FA0,0x174FA3, $"{"HSM2204"} {dictionary.Instance["aux. supply trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FA4,0x164FA7, $"{"HSM2204"} {dictionary.Instance["battery charging trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FA4,0x174FA7, $"{"HSM2204"} {dictionary.Instance["battery charging trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FA8,0x164FAB, $"{"HSM2204"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FA8,0x174FAB, $"{"HSM2204"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FAC,0x164FAF, $"{"HSM2300"} {dictionary.Instance["AC failure"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FAC,0x174FAF, $"{"HSM2300"} {dictionary.Instance["AC restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FB0,0x164FB3, $"{"HSM2300"} {dictionary.Instance["low battery"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FB0,0x174FB3, $"{"HSM2300"} {dictionary.Instance["low battery restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FB4,0x164FB7, $"{"HSM2300"} {dictionary.Instance["battery absent trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FB4,0x174FB7, "HSM2300 battery absent restore", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FB8,0x164FBB, $"{"HSM2300"} {dictionary.Instance["aux. supply trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FB8,0x174FBB, $"{"HSM2300"} {dictionary.Instance["aux. supply trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FBC,0x164FBF, $"{"HSM2300"} {dictionary.Instance["battery charging trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FBC,0x174FBF, $"{"HSM2300"} {dictionary.Instance["battery charging trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FC0,0x164FC3, $"{"HSM2300"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FC0,0x174FC3, $"{"HSM2300"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FC4,0x164FC7, $"{"HSM2955"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FC4,0x174FC7, $"{"HSM2955"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FC8,0x164FE7, $"{"HSM2108"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FC8,0x174FE7, $"{"HSM2108"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x164FE8,0x165025, $"{"HSM2208"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x174FE8,0x175025, $"{"HSM2208"} {dictionary.Instance["Supervisory restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x165026,0x165045, $"{dictionary.Instance["Keypad"]} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x175026,0x175045, $"{dictionary.Instance["Keypad"]} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x165046,0x165049, $"{"HSM2100"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x175046,0x175049, $"{"HSM2100"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x16504A, $"{"HSM2400"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x17504A, $"{"HSM2400"} {dictionary.Instance["Supervisory restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x16504B, $"{"HSMX56K"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x17504B, $"{"HSMX56K"} {dictionary.Instance["Supervisory restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x16504C, 0x16508B, $"{"HSM3108"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x17504C, 0x17508B, $"{"HSM3108"} {dictionary.Instance["Supervisory restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x16508C, 0x1650AB, $"{"HSM3116"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x17508C, 0x1750AB, $"{"HSM3116"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x1650AC, 0x1650B3, $"{"HSM3804"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x1750AC, 0x1750B3, $"{"HSM3804"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x1650B4, 0x1650D3, $"{"HSM3204CX"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x1750B4, 0x1750D3, $"{"HSM3204CX"} {dictionary.Instance["Supervisory restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x1650D4, 0x1650E3, $"{"HSM3702"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x1750D4, 0x1750E3, $"{"HSM3702"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x1650E4, 0x1650F3, $"{"HSM3350"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x1750E4, 0x1750F3, $"{"HSM3350"} {dictionary.Instance["supervisory trouble restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x16527A, $"{"HSM2Host"} {dictionary.Instance["supervisory trouble"]}", description: DscEventType.Damage),
            new DSCEventCode(0x17527A, $"{"HSM2Host"} {dictionary.Instance["Supervisory restore"]}", description: DscEventType.DamageRestored),
            new DSCEventCode(0x075026, 0x075045, dictionary.Instance["Wireless keypad fault"], description: DscEventType.Damage),
            new DSCEventCode(0x085026, 0x085045, dictionary.Instance["Wireless keypad fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x095026, 0x095045, dictionary.Instance["Wireless keypad low battery"], description: DscEventType.Damage),
            new DSCEventCode(0x105026, 0x105045, dictionary.Instance["Wireless keypad low battery restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x215026, 0x215045, dictionary.Instance["Wireless keypad RF delinquency"], description: DscEventType.Damage),
            new DSCEventCode(0x225026, 0x225045, dictionary.Instance["Wireless keypad RF delinquency restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x092000, 0x092BB7, dictionary.Instance["Wireless key low battery – User"],isUser: true, description: DscEventType.Damage),
            new DSCEventCode(0x102000, 0x102BB7, dictionary.Instance["Wireless key low battery restore – User"],isUser: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x073000, 0x073BB7,dictionary.Instance["Wireless key fault – User"],isUser: true, description: DscEventType.Damage),
            new DSCEventCode(0x083000, 0x083BB7, dictionary.Instance["Wireless key fault restore"],isUser: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x075134, 0x07513B, dictionary.Instance["Wireless repeater fault"], description: DscEventType.Damage),
            new DSCEventCode(0x085134, 0x08513B, dictionary.Instance["Wireless fault restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x095134, 0x09513B, dictionary.Instance["Wireless repeater low battery"], description: DscEventType.Damage),
            new DSCEventCode(0x105134, 0x10513B, dictionary.Instance["Wireless repeater low battery restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x165134, 0x16513B, dictionary.Instance["Wireless repeater AC failure"], description: DscEventType.Damage),
            new DSCEventCode(0x175134, 0x17513B, dictionary.Instance["Wireless repeater AC restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x165164, 0x16516B, dictionary.Instance["Wireless repeater shut down"], description: DscEventType.Damage),
            new DSCEventCode(0x215134, 0x21513B, dictionary.Instance["Wireless repeater RF delinquency"], description: DscEventType.Damage),
            new DSCEventCode(0x225134, 0x22513B, dictionary.Instance["Wireless repeater RF delinquency restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x05513C, 0x055143, dictionary.Instance["Wireless repeater RF jam"], description: DscEventType.Damage),
            new DSCEventCode(0x06513C, 0x065143, dictionary.Instance["Wireless repeater RF jam restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x075144, 0x075163, dictionary.Instance["Siren fault"], description: DscEventType.Damage),
            new DSCEventCode(0x085144, 0x085163, dictionary.Instance["Siren fault Restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x095144, 0x095163, dictionary.Instance["Siren low battery"], description: DscEventType.Damage),
            new DSCEventCode(0x105144, 0x105163, dictionary.Instance["Siren low battery restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x165144, 0x165163,  dictionary.Instance["Siren AC failure"], description: DscEventType.Damage),
            new DSCEventCode(0x175144, 0x175163, dictionary.Instance["Siren AC restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x215144, 0x215163, dictionary.Instance["Siren RF delinquency"], description: DscEventType.Damage),
            new DSCEventCode(0x225144, 0x225163, dictionary.Instance["Siren RF delinquency restore"], description: DscEventType.DamageRestored),
            new DSCEventCode(0x216001, 0x216200, $"{dictionary.Instance["Not networked trouble"]} - {dictionary.Instance["Zone"]}",isZone:true, description: DscEventType.Damage),
            new DSCEventCode(0x226001, 0x226200,$"{dictionary.Instance["Not networked restore"]} - {dictionary.Instance["Zone"]}",isZone:true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x216230, 0x21624F,$"{dictionary.Instance["Not networked trouble"]} - {dictionary.Instance["Keypad"]}" ,isKeypad:true, description: DscEventType.Damage),
            new DSCEventCode(0x226230, 0x22624F,$"{dictionary.Instance["Not networked restore"]} - {dictionary.Instance["Keypad"]}" ,isKeypad:true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x216250, 0x21626F,$"{dictionary.Instance["Not networked trouble"]} - {dictionary.Instance["Siren"]}" , description: DscEventType.Damage),
            new DSCEventCode(0x226250, 0x22626F,$"{dictionary.Instance["Not networked restore"]} - {dictionary.Instance["Siren"]}" , description: DscEventType.DamageRestored),
            new DSCEventCode(0x216270, 0x216277, $"{dictionary.Instance["Not networked trouble"]} - {dictionary.Instance["Repeater"]}" , description: DscEventType.Damage),
            new DSCEventCode(0x226270, 0x226277, $"{dictionary.Instance["Not networked restore"]} - {dictionary.Instance["Repeater"]}" , description: DscEventType.DamageRestored),
            new DSCEventCode(0x216300, 0x216EB7, $"{dictionary.Instance["Not networked trouble"]} - {dictionary.Instance["User"]}",isUser: true, description: DscEventType.Damage),
            new DSCEventCode(0x226300, 0x226EB7,$"{dictionary.Instance["Not networked restore"]} - {dictionary.Instance["User"]}",isUser: true, description: DscEventType.DamageRestored),
            new DSCEventCode(0x18516C,0x185173 ,"Door control - Door forced"),
            new DSCEventCode(0x19516C,0x195173,"Door control - Door forced restore"),
            new DSCEventCode(0x185174,0x18517B,"Door control - Open too long"),
            new DSCEventCode(0x195174,0x19517B,"Door control - Open too long restore")
        };

        /// <summary>
        /// Finds the table entry for a code with a linear scan in declaration order, checking each
        /// entry's range in turn. Each constructor call does one full scan at worst, which covers a
        /// few hundred entries. It returns the first entry whose inclusive From..To range holds the
        /// code, or null if none does. Example: 0x010005 falls inside 0x010001..0x010200, the first
        /// entry, "Zone Alarm", so it is returned on the first step. A code of 0 lies below every
        /// range and yields null.
        /// </summary>
        private DSCEventCode getEvent(uint code)
        {
            // Walking the array from the start is what gives earlier entries precedence. When two
            // entries cover the same code, the one written higher in the table is found first and
            // later ones are never reached. Reordering entries can therefore change which
            // description and flags a code gets. That matters most where a single code sits
            // inside, or equal to, another entry's range.
            foreach(var item in userCollection)
            {
               // Both bounds are inclusive, so To is the last code that still belongs to the
               // entry. For the output range 0x215270..0x215277, that covers eight codes. For
               // entries built from one code, whether only that exact code matches depends on the
               // From and To that DSCEventCode sets in its single-code constructor. Because Code
               // is unsigned, a value below From, such as 0, fails the first test at once.
               if(code >=item.From && code <=item.To)
                {
                    // The scan stops at the first hit and never checks later entries. That is why
                    // the first of two overlapping or duplicate entries always decides the
                    // description and flags. It also means that adding a wide range near the top
                    // of the table can hide narrower entries below it that share its codes.
                    return item;
                }
            }
            // Null means the code is not in the table. The constructor treats it by leaving
            // eventCode null and Number at 0. ToString treats it by printing only the partition
            // and code lines. Nothing is thrown for an unknown code, so callers that need a known
            // event must test eventCode themselves.
            return null;
        }
        /// <summary>
        /// Converts the position of Code inside the matched entry's range into a 1-based item
        /// number. It relies on Code already being set on the instance and on the entry actually
        /// containing Code. Both hold because the constructor assigns Code first and only passes
        /// entries that getEvent matched against that same value.
        /// </summary>
        private int getNumber(DSCEventCode dscEvent)
        {
            // The % operator binds tighter than +, so this computes (Code % From) + 1. Every
            // flagged range in the table is much shorter than its From value, so Code lies between
            // From and 2*From, and the remainder equals Code - From. Example: "Keypad [F] key
            // alarm" starts at 0x01517F. For code 0x015181 the remainder is 2, so Number is 3. The
            // last code, 0x01519E, gives 0x1F + 1 = 32. From must be non-zero, since uint % 0
            // throws DivideByZeroException. Convert.ToInt32 receives small values here, so it does
            // not overflow.
            return Convert.ToInt32(Code % dscEvent.From+1);
        }

        /// <summary>
        /// Builds an event from a partition and a raw code. The order of steps is fixed: store
        /// Code, store Partition, look up the entry, then derive Number. The numbering step reads
        /// both the Code property and the looked-up entry, so it has to come last. Construction
        /// never throws for an unknown code; it simply leaves eventCode null and Number at 0.
        /// </summary>
        public DSCEvent(int partition, uint code)
        {
            // Code has to be assigned before getNumber runs, because getNumber divides the
            // property, not the parameter. If this line moved below the numbering step, the
            // remainder would be taken of 0. Every numbered event would then come out as 1.
            Code = code;
            // The partition is stored unchanged. It does not affect which entry is chosen or how
            // Number is worked out.
            Partition = partition;
            // This line does the whole table lookup. The result may be null for a code outside
            // every range. The same value is then used both for the flag check and for the
            // description printed later.
            eventCode = getEvent(code);
            // This guard keeps the flag checks from running against a missing entry. Without it,
            // an unknown code would throw NullReferenceException here instead of producing an
            // event with no description and Number 0.
            if (eventCode != null)
            {
                // Only entries flagged as zone, user, keypad, partition or output get a number,
                // because only their offset names a specific item. For example, "Partition
                // closing" (isPartition, 0x0451E3..0x045202) yields numbers 1 to 32. "Cold start"
                // (0x215259) has no flag, so its Number stays 0. Entries labelled per device model
                // but carrying no flag, such as the tamper ranges, also stay at 0 even though they
                // span several codes.
                if (eventCode.IsZone || eventCode.IsUser || eventCode.IsKeypad || eventCode.IsPartition || eventCode.IsOutput)
                {
                    // Worked example with "Opening by user" (isUser, From 0x0311B9): code 0x0311BC
                    // gives 0x0311BC % 0x0311B9 = 3, and 3 + 1 = 4, so Number is 4. "Zone Alarm"
                    // with code 0x010200, the top of its range, gives 0x1FF + 1 = 512.
                    Number = getNumber(eventCode);
                }
            }
            
        }

        /// <summary>
        /// Renders the event as text, one fact per line. Every line, including the last, ends with
        /// Environment.NewLine because each one is added with AppendLine. The output reflects the
        /// current property values together with the entry matched at construction.
        /// </summary>
        public override string ToString()
        {
            // The builder collects the lines in order: partition, code, then the optional
            // description and user lines.
            StringBuilder temp = new StringBuilder();
            // The partition is printed in decimal using the current culture's integer formatting.
            temp.AppendLine("Partition nr " + Partition.ToString());
            // The "X6" format gives uppercase hexadecimal padded with zeros to at least six
            // digits. For example, 0x0103FB prints as "0103FB" and 0xFFFFFF as "FFFFFF". Values
            // wider than six hex digits print in full rather than being cut off.
            temp.AppendLine("Code nr " + Code.ToString("X6"));
            // An unknown code skips this block, so its text has just the partition and code lines.
            if (eventCode != null)
            {
                // The text is whatever the matched entry exposes as Description, its type being
                // defined by DSCEventCode. String concatenation converts it to text. A null value
                // adds nothing after the "Description " prefix.
                temp.AppendLine("Description " + eventCode.Description);
                // Only user entries print a number here. Zone, keypad, partition and output
                // numbers are still computed into Number by the constructor, but they do not
                // appear in this text.
                if (eventCode.IsUser)
                {
                    // With the "Opening by user" example above, this line reads "User 4".
                    temp.AppendLine("User " + Number.ToString());
                }

            }
            // A matched user event yields four lines, any other matched event yields three, and an
            // unknown code yields two.
            return temp.ToString();
        }
    }
}
