/*
 * Models a Modbus central device that is reached over a serial RTU line or TCP, together with the
 * tree of child elements configured under it. ForceConnect builds the register table, turns the
 * configured children into grouped read blocks, gets a communication object from
 * ListecModbusCommunicationManager and checks the device variant and status before marking the
 * central connected. AskForStates and AskForTemperatures then poll those blocks and push decoded
 * register values into child elements. Device and common status bits raise kernel states directly
 * or pass through a status cache whose TroubleChanged events become damage logs. DoCommand turns
 * operator orders into register writes or informational reads, and Disconnect drops the
 * communication and cascades to children and to higher-addressed centrals on the same COM port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logs;
using Logs.Enum;
using System.Xml.Serialization;
using Calteto;
using IntegrationsCommunication.Modbus.Message;
using System.IO.Ports;
using Calsavex.NIS.Common.Listec;
using Calsavex.NIS.Common.Essential.Integrations.Listec;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using IntegrationsCommunication.Modbus;
using System.Collections;
using Calsavex.NIS.Common.DeviceTrouble;
using Seldelor.Utilities;
using NorroTor;
using Translation;
using Console = System.Console;
using Environment = System.Environment;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Only configuration properties and the read-block lists are meant to survive serialization.
    /// The communication object, status cache, options and command table are NonSerialized and are
    /// rebuilt on each connection.
    /// </summary>
    [Serializable]
    public class ListecCentral : CommonSystem, IListecElementTrouble, IDeviceTrouble
    {
        #region Private Properties
        /// <summary>
        /// Backing field for ListecStatusCache. It starts null after deserialization, and the first
        /// access through the property creates a new cache and subscribes the trouble handler to
        /// it.
        /// </summary>
        [NonSerialized]
        private ListecCentralStatusCache listecStatusCache;
        /// <summary>
        /// Set by InitializeCommunication and reset to null by Disconnect. Every read and write
        /// checks it first, and the polling loops test it between blocks, so a disconnect during a
        /// poll stops further reads.
        /// </summary>
        [NonSerialized]
        private ListecModbusCommunication communication;
        /// <summary>
        /// Time of the last temperature poll that was allowed. CanMeasureTemperature compares it
        /// with TemperaturePeriod, and SetConnectedState(true) resets it to now.
        /// </summary>
        DateTime temperatureMeasureDate;
        /// <summary>
        /// Set to true by ForceConnect so that the first CanMeasureTemperature call after
        /// connecting returns true at once. Disconnect clears it.
        /// </summary>
        bool firstRun;
        [NonSerialized]
        private Listec.DeviceOptions options;
        /// <summary>
        /// ForceConnect replaces it on every connection attempt. Every use is null-conditional, so
        /// nothing is written to it before the first connect.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public IntegrationsCommunication.IModbusLogger Logger { get; private set; }
        /// <summary>
        /// Mirrors the service state. SetCommonRevision compares against it before changing state,
        /// and DoCommand uses it to decide whether an inspection-mode command needs to be sent at
        /// all.
        /// </summary>
        [XmlIgnore]
        public bool InRevisionMode { get { return HasActive(State.service); } }

        /// <summary>
        /// Builds a new list on each get. Each entry pairs a number with a text and with the status
        /// register that reports it, either the common status or the device status. The "Service
        /// date expired" text is the same literal that the trouble handler tests to choose the
        /// service alert log type.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public List<ListecPossibleDamage> PossibleDamages
        {
            get
            {
                return new List<ListecPossibleDamage>
                {
                    new ListecPossibleDamage(12, "Damage", ListecDamageStatusSource.CommonStatus),
                    new ListecPossibleDamage(11, "warning", ListecDamageStatusSource.CommonStatus),
                    new ListecPossibleDamage(2, "Hardware fault", ListecDamageStatusSource.DeviceStatus),
                    new ListecPossibleDamage(4, "Algorithm fault", ListecDamageStatusSource.DeviceStatus),
                    new ListecPossibleDamage(5, "One or more sensors disabled", ListecDamageStatusSource.DeviceStatus),
                    new ListecPossibleDamage(6, "low bus voltage", ListecDamageStatusSource.DeviceStatus),
                    new ListecPossibleDamage(7, "External signal fault", ListecDamageStatusSource.DeviceStatus),
                    new ListecPossibleDamage(8, "Time server error", ListecDamageStatusSource.DeviceStatus),
                    new ListecPossibleDamage(9, "One or more zones disabled", ListecDamageStatusSource.DeviceStatus),
                    new ListecPossibleDamage(14, "Event log overflow", ListecDamageStatusSource.DeviceStatus),
                    new ListecPossibleDamage(15, "Service date expired", ListecDamageStatusSource.DeviceStatus)
                };
            }
        }

        /// <summary>
        /// Merges sorted, zero-based element indexes into contiguous read blocks that start at the
        /// tag's base register. Example with keys [0,1,2,5] and SENSOR_STATUS at base 24577: the
        /// first block starts at 24577 and grows to size 3 until the gap between 2 and 5 ends it.
        /// The exit test 24579 &gt;= 24582 fails, so a second block is made at 24582 with size 1,
        /// and this time the test passes. An empty key list returns an empty list.
        /// </summary>
        List<ListecSlaveRegistersToRead> CalculateRegisters(ListecCommandTag tag, List<ushort> keyList)
        {
            List<ListecSlaveRegistersToRead> list = new List<ListecSlaveRegistersToRead>();
            if (keyList.Count > 0)
            {
                var commandRegister = GetCommandByTag(tag);
                // The base address is stored in every block as BaseAddressForCommand, so later
                // code can turn a register address back into an element number. If the tag is
                // missing from the table, the offset stays 0 and the raw index is used as the
                // address.
                ushort offset = 0;
                if (commandRegister != null)
                {
                    offset = commandRegister.StartRegisterAddress;
                }
                ushort start;
                byte size;

                // There is no loop condition. The loop ends only through the break that follows
                // each added block, so keyList must be in ascending order for the last block to
                // reach the largest key.
                for (int i = 0; ; )
                {
                    start = keyList[i];
                    if (offset != 0)
                    {
                        start = (ushort)(start + offset);
                    }
                    size = 1;

                    // Each pass advances i to the index where the next block will start, whether
                    // the inner loop stopped at a gap or at the size cap.
                    for (int j = i; j < (keyList.Count - 1); j++)
                    {
                        i++;
                        if (((keyList[j + 1] - keyList[j]) != 1))
                        {
                            break;
                        }
                        else
                        {
                            size++;
                            // A block is capped at 125 registers, and the next block starts at the
                            // key where the inner loop stopped.
                            if (size == 125)
                                break;
                        }
                    }
                    list.Add(new ListecSlaveRegistersToRead(tag, SlaveAddress, start, size, offset));
                    // Compares the address of the last register in this block with the address of
                    // the largest key. Once it is covered, all keys have been assigned to a block.
                    if ((start + size - 1) >= (keyList.Max() + offset)) break;
                }

            }
            return list;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// CheckDevice compares this value, cast to int, with the variant register, so it must
        /// match the variant of the device on the port or the connection is refused.
        /// </summary>
        public ListecCentralType Type { get; set; }
        public ListecModbusConnectionType ConnectionType { get; set; }

        public int BaudRate { get; set; }
        public Parity ParityRS { get; set; }
        public int DataBits { get; set; }
        /// <summary>
        /// MakeParams copies this single value into both the read and the write timeout. The
        /// parameterless constructor raises a zero value to 1.
        /// </summary>
        public int ReadWriteModbusTimeout { get; set; }
        /// <summary>
        /// Given in seconds. CanMeasureTemperature multiplies it by 1000 to get the poll interval
        /// in milliseconds, so a value of 1 allows a temperature poll at most once a second.
        /// </summary>
        public int TemperaturePeriod { get; set; }
        public StopBits StopBitsRS { get; set; }
        public bool RtsEnable { get; set; }
        public bool DtrEnable { get; set; }
        /// <summary>
        /// Used for the TCP connection parameters and also as the key for GetTCPDevice, which looks
        /// up the shared device by address only.
        /// </summary>
        public string IP { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// Port number. PortName turns it into the serial port name, and DisconnectSlaves uses it
        /// to find other RTU centrals on the same line.
        /// </summary>
        public int Com { get; set; }
        /// <summary>
        /// Modbus unit address sent with every read and write. DisconnectSlaves also uses it to
        /// choose which centrals sharing the port to drop when this one drops.
        /// </summary>
        public byte SlaveAddress { get; set; }
        #endregion

        #region Properries and private
        /// <summary>
        /// Register table that maps each command tag to a start address, count and access mode. It
        /// is NonSerialized, so InitCommands rebuilds it on each connection before any block is
        /// calculated.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        List<ListecCommandItem> Commands = new List<ListecCommandItem>();
        /// <summary>
        /// Each list holds the precomputed read blocks for one kind of element.
        /// CreateStatesRegisters rebuilds them on connection, and AskForStates and
        /// AskForTemperatures go through them in a fixed order.
        /// </summary>
        List<ListecSlaveRegistersToRead> sensorStates = new List<ListecSlaveRegistersToRead>();
        List<ListecSlaveRegistersToRead> sensorTemperatureStates = new List<ListecSlaveRegistersToRead>();
        List<ListecSlaveRegistersToRead> zoneStates = new List<ListecSlaveRegistersToRead>();
        List<ListecSlaveRegistersToRead> zoneTemperatureStates = new List<ListecSlaveRegistersToRead>();
        List<ListecSlaveRegistersToRead> lineStates = new List<ListecSlaveRegistersToRead>();
        List<ListecSlaveRegistersToRead> inputStates = new List<ListecSlaveRegistersToRead>();
        List<ListecSlaveRegistersToRead> relayStates = new List<ListecSlaveRegistersToRead>();
        List<ListecSlaveRegistersToRead> relayMainBoardStates = new List<ListecSlaveRegistersToRead>();

        /// <summary>
        /// On a fresh instance both properties are 0, so they become 1. Values that a serializer
        /// assigns after construction replace these defaults.
        /// </summary>
        public ListecCentral()
            : base()
        {
            if (TemperaturePeriod == 0)
            {
                TemperaturePeriod = 1;
            }
            if (ReadWriteModbusTimeout == 0)
            {
                ReadWriteModbusTimeout = 1;
            }
        }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public ListecConnectionParams Params { get; set; }

        /// <summary>
        /// Copies the connection settings from the parameter object and keeps a reference to it in
        /// Params. SlaveAddress, Type and ReadWriteModbusTimeout are not set here and keep their
        /// defaults until they are assigned.
        /// </summary>
        public ListecCentral(string name, ListecConnectionParams ConnParams)
            : base(name)
        {            
            this.ParityRS = ConnParams.ParityRS;
            this.DataBits = ConnParams.DataBits;
            this.StopBitsRS = ConnParams.StopBitsRS;
            // RTS and DTR are always turned off here, whatever the parameter object holds.
            this.RtsEnable = false;
            this.DtrEnable = false;
            this.Com = ConnParams.Com;
            this.BaudRate = ConnParams.BaudRate;
            this.TemperaturePeriod = ConnParams.TemperaturePeriod;
            this.IP = ConnParams.IP;
            this.Port = ConnParams.Port;
            this.ConnectionType = ConnParams.ConnectionType;
            // MakeParams later overwrites this object's fields from the properties, so edits made
            // to the properties after construction still reach the connection.
            this.Params = ConnParams;

        }

        /// <summary>
        /// Rebuilds every read block from the current child tree. It relies on the Commands table,
        /// because CalculateRegisters and the single-register lookups need base addresses from
        /// GetCommandByTag.
        /// </summary>
        void CreateStatesRegisters()
        {
            // Clearing first means a reconnect rebuilds the lists instead of adding a second copy
            // of every block.
            sensorStates?.Clear();
            zoneStates?.Clear();
            sensorTemperatureStates?.Clear();
            zoneTemperatureStates?.Clear();
            lineStates?.Clear();
            inputStates?.Clear();
            relayStates?.Clear();
            relayMainBoardStates?.Clear();


            var list = GetCurrentListecElements(Id);
            // Child numbers (Nb) are 1-based and are turned into 0-based offsets from the command
            // base. Sensors 1, 2 and 3 become keys 0, 1 and 2, which is one SENSOR_STATUS block of
            // 3 registers from 24577. A Nb of 0 would wrap to 65535 in the ushort cast.
            List<ushort> sensors = list.OfType<ListecSensor>().OrderBy(x => x.Nb).Select(x => (ushort)(x.Nb - 1)).ToList();
            sensorStates.AddRange(CalculateRegisters(ListecCommandTag.SENSOR_STATUS, sensors));
            sensorStates.AddRange(CalculateRegisters(ListecCommandTag.SENSOR_STATUS_LATCHED, sensors));
            // Only sensor temperature channels 0 to 4 are polled. The table also defines channels
            // 5 to 7, but no blocks are built for them.
            sensorTemperatureStates.AddRange(CalculateRegisters(ListecCommandTag.SENSOR_TEMP_0, sensors));
            sensorTemperatureStates.AddRange(CalculateRegisters(ListecCommandTag.SENSOR_TEMP_1, sensors));
            sensorTemperatureStates.AddRange(CalculateRegisters(ListecCommandTag.SENSOR_TEMP_2, sensors));
            sensorTemperatureStates.AddRange(CalculateRegisters(ListecCommandTag.SENSOR_TEMP_3, sensors));
            sensorTemperatureStates.AddRange(CalculateRegisters(ListecCommandTag.SENSOR_TEMP_4, sensors));

            List<ushort> zones = list.OfType<ListecZone>().OrderBy(x => x.Nb).Select(x => (ushort)(x.Nb - 1)).ToList();
            zoneStates.AddRange(CalculateRegisters(ListecCommandTag.ZONE_STATUS, zones));
            zoneStates.AddRange(CalculateRegisters(ListecCommandTag.ZONE_STATUS_LATCHED, zones));
            // Only ZONE_TEMP_0 is polled for zones, even though the table defines zone
            // temperatures 1 to 3.
            zoneTemperatureStates.AddRange(CalculateRegisters(ListecCommandTag.ZONE_TEMP_0, zones));

            var lineRegister3 = GetCommandByTag(ListecCommandTag.LED_3_STATUS);
            if (lineRegister3 != null)
            {
                lineStates.Add(new ListecSlaveRegistersToRead(lineRegister3.Command, this.SlaveAddress, lineRegister3.StartRegisterAddress, 1, lineRegister3.StartRegisterAddress));
            }
            var lineRegister4 = GetCommandByTag(ListecCommandTag.LED_4_STATUS);
            if (lineRegister4 != null)
            {
                lineStates.Add(new ListecSlaveRegistersToRead(lineRegister4.Command, this.SlaveAddress, lineRegister4.StartRegisterAddress, 1, lineRegister4.StartRegisterAddress));
            }
            var lineRegister5 = GetCommandByTag(ListecCommandTag.LED_5_STATUS);
            if (lineRegister5 != null)
            {
                lineStates.Add(new ListecSlaveRegistersToRead(lineRegister5.Command, this.SlaveAddress, lineRegister5.StartRegisterAddress, 1, lineRegister5.StartRegisterAddress));
            }var lineRegister6 = GetCommandByTag(ListecCommandTag.LED_6_STATUS);
            if (lineRegister6 != null)
            {
                lineStates.Add(new ListecSlaveRegistersToRead(lineRegister6.Command, this.SlaveAddress, lineRegister6.StartRegisterAddress, 1, lineRegister6.StartRegisterAddress));
            }
            // Input status and latched input status are each read as one register.
            // SetElementsStateFromReg spreads that register's 16 bits over input elements 1 to 16.
            var reg = GetCommandByTag(ListecCommandTag.DIGITAL_INPUT_STATUS);
            if (reg != null)
            {
                inputStates.Add(new ListecSlaveRegistersToRead(reg.Command, this.SlaveAddress, reg.StartRegisterAddress, 1, reg.StartRegisterAddress));
            }
            var regI = GetCommandByTag(ListecCommandTag.DIGITAL_INPUT_STATUS_LATCHED);
            if (regI != null)
            {
                inputStates.Add(new ListecSlaveRegistersToRead(regI.Command, this.SlaveAddress, regI.StartRegisterAddress, 1, regI.StartRegisterAddress));
            }
            // The main-board relay register goes in its own list. AskForStates decodes it as
            // Output type, which uses only bits 8 to 15, while the relay-board register is decoded
            // as Relay over all 16 bits.
            var reg2 = GetCommandByTag(ListecCommandTag.RELAY_MAINBOARD_STATUS);
            if (reg2 != null)
            {
                relayMainBoardStates.Add(new ListecSlaveRegistersToRead(reg2.Command, this.SlaveAddress, reg2.StartRegisterAddress, 1, reg2.StartRegisterAddress));
            }
            var reg3 = GetCommandByTag(ListecCommandTag.RELAY_RELAYBOARD_STATUS);
            if (reg3 != null)
            {
                relayStates.Add(new ListecSlaveRegistersToRead(reg3.Command, this.SlaveAddress, reg3.StartRegisterAddress, 1, reg3.StartRegisterAddress));
            }

            // Each block is written through its own ToString, separated by " | ", so the log shows
            // the exact start addresses and sizes that the polls will use.
            Logger?.Information(string.Format("Sensors registers build {0} ", string.Join(" | ", sensorStates)));
            Logger?.Information(string.Format("Zones registers build {0} ", string.Join(" | ", zoneStates)));
            Logger?.Information(string.Format("Inputs registers build {0} ", string.Join(" | ", inputStates)));
            Logger?.Information(string.Format("Lines registers build {0} ", string.Join(" | ", lineStates)));
            Logger?.Information(string.Format("RelayMainboard registers build {0} ", string.Join(" | ", relayMainBoardStates)));
            Logger?.Information(string.Format("Relay registers build {0} ", string.Join(" | ", relayStates)));
        }
        /// <summary>
        /// Fills the register table that every read and write depends on. It must run before
        /// CreateStatesRegisters. Entries that set Count give the default number of registers that
        /// ReadCommand reads when the caller passes no count.
        /// </summary>
        void InitCommands()
        {
            if (this.Commands == null)
            {
                this.Commands = new List<ListecCommandItem>();
            }
            // Clearing keeps a reconnect from appending a second set of entries. GetCommandByTag
            // would otherwise return the first match and silently ignore the newer ones.
            if (this.Commands.Count > 0)
            {
                this.Commands.Clear();
            }

            #region cmd
            this.Commands.Add(new ListecCommandItem(0, ListecCommandTag.MODBUS_TABLE_VERSION, ListecCommandAccess.Read));
            // Four registers, which GetFirmwareVersion joins with dots.
            this.Commands.Add(new ListecCommandItem(1, ListecCommandTag.DEVICE_FW_VERSION, ListecCommandAccess.Read) { Count = 4 });
            this.Commands.Add(new ListecCommandItem(5, ListecCommandTag.DEVICE_VARIANT, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(6, ListecCommandTag.DEVICE_TYPE, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(7, ListecCommandTag.DEVICE_OPTIONS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(8, ListecCommandTag.DEVICE_STATUS, ListecCommandAccess.Read));
            // Six registers, which GetLastRestartDate reads as year, month, day, hour, minute and
            // second.
            this.Commands.Add(new ListecCommandItem(9, ListecCommandTag.DEVICE_LAST_RESTART, ListecCommandAccess.Read) { Count = 6 });
            // Marked read-write because GetTime reads this register and SetTimeOnDevice writes six
            // values to it in the same order.
            this.Commands.Add(new ListecCommandItem(15, ListecCommandTag.DEVICE_RTC_DATE_TIME, ListecCommandAccess.ReadWrite) { Count = 6 });
            // Three registers, which GetServiceDate reads as year, month and day.
            this.Commands.Add(new ListecCommandItem(21, ListecCommandTag.DEVICE_SERVICE, ListecCommandAccess.Read) { Count = 3 });
            this.Commands.Add(new ListecCommandItem(256, ListecCommandTag.RESET, ListecCommandAccess.Write));
            this.Commands.Add(new ListecCommandItem(512, ListecCommandTag.COMMON_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(513, ListecCommandTag.COMMON_STATUS_LATCHED, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(514, ListecCommandTag.COMMON_COMMAND, ListecCommandAccess.Write));
            this.Commands.Add(new ListecCommandItem(515, ListecCommandTag.COMMON_SENSOR_COUNT_FOUND, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(516, ListecCommandTag.COMMON_SENSOR_COUNT_CONFIGURED, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(517, ListecCommandTag.COMMON_SENSOR_COUNT_DISABLED, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(518, ListecCommandTag.COMMON_SENSOR_COUNT_ENABLED, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(519, ListecCommandTag.COMMON_SENSOR_COUNT_SKIPPED, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(520, ListecCommandTag.COMMON_SENSOR_COUNT_WARNING, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(521, ListecCommandTag.COMMON_SENSOR_COUNT_FAULT, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(758, ListecCommandTag.LED_1_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(759, ListecCommandTag.LED_2_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(760, ListecCommandTag.LED_3_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(761, ListecCommandTag.LED_4_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(762, ListecCommandTag.LED_5_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(763, ListecCommandTag.LED_6_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(764, ListecCommandTag.LED_7_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(765, ListecCommandTag.LED_8_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(766, ListecCommandTag.LED_9_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(767, ListecCommandTag.RELAY_RELAYBOARD_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(768, ListecCommandTag.RELAY_MAINBOARD_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(769, ListecCommandTag.DIGITAL_INPUT_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(770, ListecCommandTag.DIGITAL_INPUT_STATUS_LATCHED, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(771, ListecCommandTag.EXTERNAL_RESET_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(772, ListecCommandTag.EXTERNAL_RESET_STATUS_LATCHED, ListecCommandAccess.Read));

            // Base addresses of the per-element tables. Consecutive sensor tables start 1024
            // registers apart, so an element's register is its table base plus Nb minus 1.
            this.Commands.Add(new ListecCommandItem(24577, ListecCommandTag.SENSOR_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(25601, ListecCommandTag.SENSOR_STATUS_LATCHED, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(26625, ListecCommandTag.SENSOR_COMMAND, ListecCommandAccess.Write));
            this.Commands.Add(new ListecCommandItem(27649, ListecCommandTag.SENSOR_TEMP_0, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(28673, ListecCommandTag.SENSOR_TEMP_1, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(29697, ListecCommandTag.SENSOR_TEMP_2, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(30721, ListecCommandTag.SENSOR_TEMP_3, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(31745, ListecCommandTag.SENSOR_TEMP_4, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(32769, ListecCommandTag.SENSOR_TEMP_5, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(33793, ListecCommandTag.SENSOR_TEMP_6, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(34817, ListecCommandTag.SENSOR_TEMP_7, ListecCommandAccess.Read));

            // Zone tables use the same layout as sensor tables, again spaced 1024 registers apart,
            // with zone Nb minus 1 added to each base.
            this.Commands.Add(new ListecCommandItem(36865, ListecCommandTag.ZONE_STATUS, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(37889, ListecCommandTag.ZONE_STATUS_LATCHED, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(38913, ListecCommandTag.ZONE_COMMAND, ListecCommandAccess.Write));
            this.Commands.Add(new ListecCommandItem(39937, ListecCommandTag.ZONE_TEMP_0, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(40961, ListecCommandTag.ZONE_TEMP_1, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(41985, ListecCommandTag.ZONE_TEMP_2, ListecCommandAccess.Read));
            this.Commands.Add(new ListecCommandItem(43009, ListecCommandTag.ZONE_TEMP_3, ListecCommandAccess.Read));

            #endregion
        }


        /// <summary>
        /// Creates the cache lazily and subscribes TroubleCache_TroubleChanged once for each cache
        /// instance. Status updates therefore always reach the handler, even after deserialization
        /// has left the field null.
        /// </summary>
        [XmlIgnore]
        ListecCentralStatusCache ListecStatusCache
        {
            get
            {
                if (this.listecStatusCache == null)
                {
                    this.listecStatusCache = new ListecCentralStatusCache();
                    this.listecStatusCache.TroubleChanged += TroubleCache_TroubleChanged;
                }
                return this.listecStatusCache;
            }
        }
        /// <summary>
        /// Turns cache changes into logs and server-side trouble flags. On add, a trouble that is
        /// not yet active is logged as a device log if it is informational, or as a Damage
        /// otherwise, and is then flagged on the server. On remove, an active trouble is unflagged,
        /// with a DamageOver log for non-informational ones. The damage state is cleared once no
        /// active trouble outside the informational list remains.
        /// </summary>
        void TroubleCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            List<string> infos = this.ListecStatusCache.Informations();
            switch (e.action)
            {
                case TroubleAction.add:
                    // When the trouble is already active on the server, the add does nothing, so a
                    // repeated status read produces no second log.
                    if (troubleCahe.IsActiveTrouble(e.value))
                    {

                    }
                    else
                    {
                        if (infos.Contains(e.value))
                        {
                            Logs.Enum.LogType lt = Logs.Enum.LogType.DeviceVerbose;
                            // The service-date trouble gets its own log type, and every other
                            // informational trouble is logged as DeviceVerbose.
                            if (e.value == "Service date expired")
                                lt = Logs.Enum.LogType.ListecServiceTimeAlert;
                            DeviceLog log = new DeviceLog(lt, this, Name,
                            dictionary.Instance[e.value], DateTime.Now, true);
                            if (log != null)
                                Kernel.Instance.AddLog(log);
                        }
                        else
                        {
                            Damage log = new Damage(LogType.DeviceDamaged, this, Name, dictionary.Instance[e.value], DateTime.Now);
                            if (log != null)
                                Kernel.Instance.AddLog(log);
                        }
                        troubleCahe.setTroubleOnServer(e.value);
                    }
                    break;
                case TroubleAction.remove:

                    // Only troubles that the server cache holds as active are closed, so a remove
                    // for something never raised writes no DamageOver log.
                    if (troubleCahe.IsActive() && troubleCahe.IsActiveTrouble(e.value))
                    {
                        if (!infos.Contains(e.value))
                        {
                            DeviceLog log = null;
                            log = new DeviceLog(LogType.DamageOver, this, Name, dictionary.Instance[e.value], DateTime.Now, true);
                            if (log != null)
                                Kernel.Instance.AddLog(log);
                        }
                        troubleCahe.unsetTroubleOnServer(e.value);
                    }


                    // Example: if every remaining active trouble is in the informational list, Any
                    // finds no other trouble and SetDamage(false) runs. If even one
                    // non-informational trouble is still active, the damage state stays set.
                    if (!troubleCahe.ActiveTroubleType.Any(x => !infos.Contains(x)))
                    {
                        SetDamage(false);
                    }

                    // Prints the still-active troubles to the console after each removal.
                    foreach (var item in troubleCahe.ActiveTroubleType)
                    {
                        Console.WriteLine("TROUBLE " + item);
                    }
                    break;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Tells the base class which license option this device type needs.
        /// </summary>
        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Listec;
        }
        /// <summary>
        /// Example: Com 3 gives "COM3". InitializeCommunication uses this name to find an existing
        /// serial device to reuse.
        /// </summary>
        [XmlIgnore]
        public string PortName
        {
            get
            {
                return "COM" + Com.ToString();
            }
        }
        /// <summary>
        /// Get the command, from central commands list, using the tag
        /// </summary>
        /// <param name="Tag">Command tag</param>
        /// <returns>The ListecCommandItem if found, NULL otherwise</returns>
        public ListecCommandItem GetCommandByTag(ListecCommandTag Tag)
        {
            // Commands?. returns null when the table has not been built yet. Every caller in this
            // class treats null as "skip the operation", often without logging anything beyond
            // this message.
            var res = Commands?.Where(x => x.Command == Tag).FirstOrDefault();
            if (res == null)
            {
                Logger?.Information(string.Format("Command {0} not exists or list is empty", Tag.ToString()));
            }
            return res;
        }

        /// <summary>
        /// read modbus command
        /// it does the exception handling
        /// </summary>
        /// <param name="com">com is the command to read</param>
        /// <param name="code">The returned error code of the communication</param>
        /// <param name="count">registers count, the command count is used when 0</param>
        /// <returns>returns the read registers</returns>
        public ushort[] ReadCommand(ListecCommandItem com, ref CommunicationModbusExceptionCode code, ushort count = 0)
        {
            // A count of 0 means the table's Count is used. Because the parameter is a ushort, the
            // <= test can only match 0.
            return ReadData(com.Command, com.StartRegisterAddress, count <= 0 ? com.Count : count, ref code);
        }

        /// <summary>
        /// read modbus command
        /// it does the exception handling
        /// </summary>
        /// <param name="tag">tag is the tag of the command</param>
        /// <param name="register">is the start address modbus</param>
        /// <param name="count">is the count modbus</param>
        /// <param name="code">The returned error code of the communication</param>
        /// <returns>returns the read registers</returns>
        public ushort[] ReadData(ListecCommandTag tag, ushort register, ushort count, ref CommunicationModbusExceptionCode code)
        {
            // Returns an empty array, never null, when there is no communication or when an
            // exception is swallowed. The state getters check Length > 0 before decoding, so an
            // empty reply yields no value.
            ushort[] response = new ushort[0];
            try
            {
                Logger?.Information(Environment.NewLine);
                Logger?.Information("---------------------");
                Logger?.Information(string.Format("Start reading Command:{0} register:{1} count:{2}", tag.ToString(), register, count));
                // With no communication the code is set to -1. That is never
                // ModbusTransactionSucceeded, so callers follow their failure path.
                if (communication != null)
                {
                    response = communication.ReadData(SlaveAddress, tag, register, count, ref code, Logger);
                }
                else
                {
                    code = (CommunicationModbusExceptionCode)(-1);
                }
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(string.Format("Read error Command:{0} register:{1} count:{2} error:{3}", tag.ToString(), register, count, code.ToString()), e, this.Name, false);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " ReadCommand Error:", e);

                // An exception is passed up only when the communication layer had set the code to
                // Exception. The catch blocks in AskForStates and AskForTemperatures then
                // disconnect the central, while any other exception is only logged here.
                if (code == CommunicationModbusExceptionCode.Exception)
                {
                    throw e;
                }
            }

            // The outcome is logged after the try block, so a swallowed exception is logged again
            // here with whatever code it left behind.
            if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
            {
                Logger?.Information(string.Format("Read error Command:{0} register:{1} count:{2} error:{3}", tag.ToString(), register, count, code.ToString()));
            }
            else
            {
                Logger?.Information(string.Format("Read OK Command:{0} register:{1} count:{2} ReadData:[{3}]", tag.ToString(), register, count, string.Join(",", response)));
            }
            return response;
        }

        /// <summary>
        /// Reads the variant register and wraps its first value. It returns null if the command is
        /// missing, the read fails or the reply is empty, and exceptions are logged and not passed
        /// on.
        /// </summary>
        private NIS.Common.Listec.DeviceVariant GetDeviceVariant(ref CommunicationModbusExceptionCode code)
        {
            NIS.Common.Listec.DeviceVariant variant = null;
            try
            {
                var com = GetCommandByTag(ListecCommandTag.DEVICE_VARIANT);
                if (com != null)
                {
                    var resp = ReadCommand(com, ref code);
                    // An early return keeps a partial or failed reply from being decoded. The
                    // caller sees the failure both through the null result and through the code.
                    if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        return null;
                    }
                    else
                    if (resp != null && resp.Length > 0)
                    {
                        variant = new NIS.Common.Listec.DeviceVariant(resp[0]);
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " GetDeviceVariant Error:", e);
            }
            return variant;
        }

        /// <summary>
        /// Reads the device status register and wraps its first value. CheckIfConnected,
        /// AskForCentralState and CheckIfOverviewNeeded use it, and each tells a failure apart from
        /// a missing value through the code.
        /// </summary>
        private Listec.DeviceStatus GetDeviceStatus(ref CommunicationModbusExceptionCode code)
        {
            Listec.DeviceStatus status = null;
            try
            {
                var com = GetCommandByTag(ListecCommandTag.DEVICE_STATUS);
                if (com != null)
                {
                    var resp = ReadCommand(com, ref code);
                    if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        return null;
                    }
                    else
                    if (resp != null && resp.Length > 0)
                    {
                        status = new Listec.DeviceStatus(resp[0]);
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " GetDeviceStatus Error:", e);
            }
            return status;
        }

        /// <summary>
        /// Reads the latched common status. SetCommonState combines it with the live common status
        /// by bitwise OR, so alarm bits still held in the latched register keep the matching states
        /// raised.
        /// </summary>
        private Listec.CommonStatusLatched GetCommonStatusLatched(ref CommunicationModbusExceptionCode code)
        {
            Listec.CommonStatusLatched state = null;
            try
            {
                var com = GetCommandByTag(ListecCommandTag.COMMON_STATUS_LATCHED);
                if (com != null)
                {
                    var resp = ReadCommand(com, ref code);
                    if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        return null;
                    }
                    else
                    if (resp != null && resp.Length > 0)
                    {
                        state = new Listec.CommonStatusLatched(resp[0]);
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " GetCommonStatusLatched Error:", e);
            }
            return state;
        }

        /// <summary>
        /// Reads the live common status. Besides supplying the alarm bits, only this value drives
        /// the revision, tech-alarm and threshold states in SetCommonState.
        /// </summary>
        private Listec.CommonStatus GetCommonStatus(ref CommunicationModbusExceptionCode code)
        {
            Listec.CommonStatus state = null;
            try
            {
                var com = GetCommandByTag(ListecCommandTag.COMMON_STATUS);
                if (com != null)
                {
                    var resp = ReadCommand(com, ref code);
                    if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        return null;
                    }
                    else
                    if (resp != null && resp.Length > 0)
                    {
                        state = new Listec.CommonStatus(resp[0]);
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " GetCommonStatus Error:", e);
            }
            return state;
        }
        #endregion

        #region Connection Methods
        /// <summary>
        /// checks if the device is receiving the command (CommonStatus)
        /// </summary>
        /// <returns>true if IF is inialised, device is connected and can respond to commands</returns>
        public bool CheckIfConnected()
        {
            // When ifPermanentConnection is set, the result is always false. Otherwise it is the
            // device's Active flag, or false when no status could be read. AskForStates and
            // AskForTemperatures call it between groups to decide whether to keep polling.
            if (!this.ifPermanentConnection)
            {
                CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;

                //ask for device state
                var st = GetDeviceStatus(ref code);
                if (st != null)
                {
                    return st.Active;
                }
                else if (st == null)
                    return false;
                else
                    return (code == CommunicationModbusExceptionCode.ModbusTransactionSucceeded ? true : false);
            }
            return false;
        }

        /// <summary>
        /// Copies the current properties into Params, creating it for the connection type if
        /// needed. It must run before AddSerialDevice or AddTCPDevice, because both take Params.
        /// </summary>
        private void MakeParams()
        {
            if (this.Params == null)
            {
                this.Params = new ListecConnectionParams(ConnectionType);
            }
            this.Params.IP = IP;
            this.Params.Port = Port;
            this.Params.StopBitsRS = StopBitsRS;
            this.Params.ParityRS = ParityRS;
            this.Params.TemperaturePeriod = TemperaturePeriod;
            this.Params.BaudRate = BaudRate;
            this.Params.Com = Com;
            this.Params.DataBits = DataBits;
            this.Params.ReadTimeout = ReadWriteModbusTimeout;
            this.Params.WriteTimeout = ReadWriteModbusTimeout;
        }
        /// <summary>
        /// Prepares everything a connection needs and reports whether the link is up. It drops the
        /// old communication, rebuilds the register table and read blocks, refreshes Params, then
        /// gets or creates the serial or TCP device. It returns true only when that device reports
        /// connected and, for RTU, was opened with the same settings.
        /// </summary>
        private bool InitializeCommunication()
        {
            try
            {
                this.communication = null;
                // The order matters: CreateStatesRegisters looks up base addresses in the table
                // that InitCommands fills, so swapping these two calls would build blocks with
                // offset 0.
                this.InitCommands();
                this.CreateStatesRegisters();
                MakeParams();
                if (this.ConnectionType == ListecModbusConnectionType.RTU)
                {
                    Logger?.Information("Initialising communication for COM " + this.Com.ToString());
                    // Centrals that share a serial port reuse one device found by port name.
                    // AddSerialDevice is called only when none exists yet, and it fills the field
                    // through the ref argument.
                    communication = ListecModbusCommunicationManager.Instance.GetSerialDevice(PortName);
                    if (communication == null)
                    {
                        ListecModbusCommunicationManager.Instance.AddSerialDevice(Params, this.SlaveAddress, ref this.communication, Logger);
                    }
                }
                else
                {
                    Logger?.Information("Initialising communication for " + this.IP + ": " + this.Port.ToString());
                    ListecModbusCommunicationManager.Instance.AddTCPDevice(Params, Logger);
                    // The device is added first and then fetched by IP alone, so two TCP centrals
                    // at the same address get the same device.
                    communication = ListecModbusCommunicationManager.Instance.GetTCPDevice(this.IP);
                }
                if (communication != null)
                {
                    if (communication.CheckIfConnected)
                    {
                        if (this.ConnectionType == ListecModbusConnectionType.RTU)
                        {
                            // A port that was already opened by another central with different
                            // settings is refused instead of reused with the wrong line
                            // parameters.
                            if (((ListecModbusSerialCommunication)this.communication).IsTheSameConnection(Params) == false)
                            {
                                return false;
                            }
                        }
                        if (this.ConnectionType == ListecModbusConnectionType.RTU)
                        {
                            Logger?.Information("communication  initialised COM Port: " + this.Com.ToString());
                        }
                        else
                        {
                            Logger?.Information("communication  initialised " + this.IP + ": " + this.Port.ToString());
                        }
                        return true;
                    }
                    Logger?.Information("Not connected");
                }
            }
            catch (Exception e)
            {
                // Any exception during setup ends in false. ForceConnect then logs a
                // disconnection.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("communication not  initialised " + this.IP + ": " + this.Port.ToString(), e, this.Name, false);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " InitializeCommunication Error:", e);
                return false;
            }
            Logger?.Information("communication not initialised " + this.IP + ": " + this.Port.ToString());
            return false;
        }

        /// <summary>
        /// The read blocks are built only in InitializeCommunication, so adding or deleting a child
        /// forces a disconnect. The next connection rebuilds the blocks for the new set of
        /// elements, and other change types are ignored.
        /// </summary>
        protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
        {
            if (e.ChangesType.HasFlag(ConfigurationChangeTypeFlag.Added) ||
              e.ChangesType.HasFlag(ConfigurationChangeTypeFlag.Deleted))
            {
                if (this.IsConnected)
                {
                    this.Disconnect();
                    AddLogAndSetDeviceState(LogType.DeviceConnectionLost, null);
                }
            }
        }

        /// <summary>
        /// Returns true when the interval has passed or when date lies in the future relative to
        /// relativeTo. Example with date 10:00:00 and 5000 ms: at 10:00:06 it is true, at 10:00:04
        /// it is false, and at 09:59:00 it is true because the clock went backwards.
        /// </summary>
        private bool IsTimeout(DateTime date, int miliseconds, DateTime relativeTo)
        {
            DateTime check = relativeTo;
            if ((date.AddMilliseconds(miliseconds) < check) || (date > check))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gate for temperature polling. The first call after ForceConnect returns true at once,
        /// and later calls return true only after TemperaturePeriod seconds, restarting the timer
        /// each time they do.
        /// </summary>
        public bool CanMeasureTemperature()
        {
            if (firstRun)
            {
                firstRun = false;
                temperatureMeasureDate = DateTime.Now;
                return true;
            }
            else
            {
                if (IsTimeout(temperatureMeasureDate, this.TemperaturePeriod * 1000, DateTime.Now))
                {
                    temperatureMeasureDate = DateTime.Now;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Ask for measured temperature of all the device childrens
        /// </summary>
        /// <remarks>
        /// The treatment will do a modbus read global command for each type of children to get temperatures
        /// Calculate for each what should be read , and do one read per element type
        /// each reference to a reg will be stored in  sensorTemperatureStates, zoneTemperatureStates
        /// each are lists of  ListecSlaveRegistersToRead witch permit to store some pre caluculaton of what we should read and calculate the order of reading
        /// </remarks>
        public bool AskForTemperatures()
        {
            // Prints the time of the last allowed temperature poll to the console.
            Console.WriteLine("Temperature date " + temperatureMeasureDate.ToString());
            try
            {
                CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                // Nothing is read while disconnected or when ifPermanentConnection is set, and the
                // method still returns true in those cases.
                if (this.IsConnected && !ifPermanentConnection)
                {
                    foreach (var item in sensorTemperatureStates)
                    {
                        if (communication == null)
                        {
                            break;
                        }
                        // A failed block marks its sensors disconnected, and the loop goes on with
                        // the next block instead of stopping the group.
                        ushort[] response = ReadData(item.Command, item.StartAddress, item.RegistersNb, ref code);
                        if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                        {
                            SetElementStateDisconnect(item, ListecElementType.Sensor, code);
                        }
                        else
                        {
                            //clear all sensors error
                            code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                            SetElementsStateFromReg(response, item, ListecElementType.Sensor, item.Command);
                        }
                    }
                    // Between the sensor and zone groups the device status is read again. If the
                    // device no longer answers, the central is disconnected and the method returns
                    // false without reading zones.
                    if (communication == null || !CheckIfConnected())
                    {
                        DisconnectCentral();
                        return false;
                    }
                    foreach (var item in zoneTemperatureStates)
                    {
                        if (communication == null)
                        {
                            break;
                        }
                        ushort[] response = ReadData(item.Command, item.StartAddress, item.RegistersNb, ref code);
                        if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                        {
                            SetElementStateDisconnect(item, ListecElementType.Zone, code);
                        }
                        else
                        {
                            //clear all zones error
                            code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                            SetElementsStateFromReg(response, item, ListecElementType.Zone, item.Command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the central is disconnected if it was connected. The method
                // still returns true after this path.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " AskForTemperatures ", ex);
                if (this.IsConnected)
                {
                    DisconnectCentral();
                }
            }
            return true;
        }

        /// <summary>
        /// Splits the device status word into damage descriptions and keeps only those sourced from
        /// DeviceStatus. Each is fed into the status cache, whose events produce the logs. The
        /// initializing and notConfigured states are then synced only when they differ, so an
        /// unchanged status makes no kernel calls.
        /// </summary>
        private void SetDeviceState(Listec.DeviceStatus st)
        {
            foreach (var item in ListecTools.GetDamageDescription(st.Value, this)
                .Where(x => x.StatusSource == ListecDamageStatusSource.DeviceStatus)
                .ToList())
            {
                ListecStatusCache.Update(item);
            }

            if (HasActive(State.initializing) != st.Initialisation)
            {
                Kernel.Instance.SetState(this, State.initializing, st.Initialisation);
            }
            if (HasActive(State.notConfigured) != st.ConfigurationFault)
            {
                Kernel.Instance.SetState(this, State.notConfigured, st.ConfigurationFault);
            }
        }
        /// <summary>
        /// Acts only when the state actually changes and Kernel accepts the change. A rising edge
        /// logs an Alarm and a falling edge logs a DeviceLog, so a steady value never produces a
        /// repeated log.
        /// </summary>
        private void SetCommonTechAlarm(bool val)
        {
            if ((this.HasActive(State.techAlarm) != val) && (Kernel.Instance.SetState(this, State.techAlarm, val)))
            {
                Logs.Enum.LogType lt = val ? LogType.TechAlarm : LogType.TechAlarmOver;
                if (val)
                {
                    Kernel.Instance.AddLog(new Alarm(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now));
                }
                else
                {
                    Kernel.Instance.AddLog(new DeviceLog(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now, true));
                }
            }
        }
        /// <summary>
        /// Same edge-only pattern as the other common setters. Both directions are logged as
        /// DeviceLog, with the On or Off type chosen by the new value.
        /// </summary>
        private void SetCommonMaxOnly(bool val)
        {
            if ((this.HasActive(State.maxOnlyAlarmThreshold) != val) && (Kernel.Instance.SetState(this, State.maxOnlyAlarmThreshold, val)))
            {
                Logs.Enum.LogType lt = val ? LogType.ListecDetectMaxOnlyThresholdOn : LogType.ListecDetectMaxOnlyThresholdOff;

                Kernel.Instance.AddLog(new DeviceLog(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now, true));
            }
        }
        /// <summary>
        /// Edge-only update of the alternative threshold state. The log type follows the new value,
        /// and both directions are logged as DeviceLog.
        /// </summary>
        private void SetCommonAlternative(bool val)
        {
            if ((this.HasActive(State.alternativeAlarmThreshold) != val) && (Kernel.Instance.SetState(this, State.alternativeAlarmThreshold, val)))
            {
                Logs.Enum.LogType lt = val ? LogType.ListecDetectAlternativeThresholdOn : LogType.ListecDetectAlternativeThresholdOff;


                Kernel.Instance.AddLog(new DeviceLog(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now, true));
            }
        }
        /// <summary>
        /// Writes no log itself. Damage logs come from the trouble cache handler, which also calls
        /// this to clear damage once only informational troubles remain.
        /// </summary>
        private void SetDamage(bool val)
        {
            if ((this.HasActive(State.damage) != val))
            {
                Kernel.Instance.SetState(this, State.damage, val);
            }
        }
        /// <summary>
        /// A rising max alarm also sets alarmProgram. This class only ever sets alarmProgram to
        /// true and leaves clearing it to other code.
        /// </summary>
        private void SetCommonMaxAlarm(bool val)
        {
            if ((this.HasActive(State.maxAlarm) != val) && (Kernel.Instance.SetState(this, State.maxAlarm, val)))
            {
                Logs.Enum.LogType lt = val ? LogType.ListecMaxAlarmOn : LogType.ListecMaxAlarmOff;
                if (val)
                {
                    Kernel.Instance.SetState(this, State.alarmProgram, true);

                    Kernel.Instance.AddLog(new Alarm(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now));
                }
                else
                {
                    Kernel.Instance.AddLog(new DeviceLog(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now, true));
                }
            }
        }
        /// <summary>
        /// Same pattern as SetCommonMaxAlarm for the differential alarm. A rising edge raises
        /// alarmProgram and logs an Alarm, and a falling edge logs a DeviceLog.
        /// </summary>
        private void SetCommonAlgorithmAlarm(bool val)
        {
            if ((this.HasActive(State.differentialAlarm) != val) && (Kernel.Instance.SetState(this, State.differentialAlarm, val)))
            {
                Logs.Enum.LogType lt = val ? LogType.ListecLevelZeroDifferenceOn : LogType.ListecLevelZeroDifferenceOff;
                if (val)
                {
                    Kernel.Instance.SetState(this, State.alarmProgram, true);
                    Kernel.Instance.AddLog(new Alarm(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now));
                }
                else
                {
                    Kernel.Instance.AddLog(new DeviceLog(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now, true));
                }
            }
        }
        /// <summary>
        /// Pre-alarms are logged as DeviceLog in both directions, unlike alarms, which log an Alarm
        /// when they rise.
        /// </summary>
        private void SetCommonMaxPreAlarm(bool val)
        {
            if ((this.HasActive(State.maxPrealarm) != val) && (Kernel.Instance.SetState(this, State.maxPrealarm, val)))
            {
                Logs.Enum.LogType lt = val ? LogType.ListecMaxPreAlarmOn : LogType.ListecMaxPreAlarmOff;

                Kernel.Instance.AddLog(new DeviceLog(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now, true));
            }
        }
        /// <summary>
        /// Edge-only update of the differential pre-alarm state, logged as DeviceLog with the On or
        /// Off type chosen by the new value.
        /// </summary>
        private void SetCommonAlgorithmPreAlarm(bool val)
        {
            if ((this.HasActive(State.differentialPreAlarm) != val) && (Kernel.Instance.SetState(this, State.differentialPreAlarm, val)))
            {
                Logs.Enum.LogType lt = val ? LogType.ListecLevelAlarmPreAlarmOn : LogType.ListecLevelAlarmPreAlarmOff;

                Kernel.Instance.AddLog(new DeviceLog(lt, this, Name, Log.GetTypeDescription(lt), DateTime.Now, true));
            }
        }

        /// <summary>
        /// Compares against InRevisionMode, which reads the service state. The log text comes from
        /// the translation dictionary instead of the log type's description.
        /// </summary>
        private void SetCommonRevision(bool stat)
        {
            if ((this.InRevisionMode != stat) && (Kernel.Instance.SetState(this, State.service, stat)))
            {
                Logs.Enum.LogType lt = stat ? LogType.ListecSentInspectModeOn : LogType.ListecSentInspectModeOff;
                string msg = stat ? dictionary.Instance["InspectionModeOn"] : dictionary.Instance["InspectionModeOff"];
                Kernel.Instance.AddLog(new DeviceLog(lt, this, Name, msg, DateTime.Now, true));
            }
        }
        /// <summary>
        /// Combines the live and latched common status words before decoding. Example: live 0x0001
        /// and latched 0x0004 give 0x0005. The caller makes sure at least one of them is non-null,
        /// and when only one is present its value is used alone.
        /// </summary>
        private void SetCommonState(Listec.CommonStatus st, Listec.CommonStatusLatched stLatched)
        {
            ushort val = 0;
            if ((st != null) && (stLatched == null))
            {
                val = st.Value;
            }
            else
            if ((st == null) && (stLatched != null))
            {
                val = stLatched.Value;
            }
            else
            {
                val = (ushort)(st.Value | stLatched.Value);
            }
            foreach (var item in ListecTools.GetDamageDescription(val, this)
                    .Where(x => x.StatusSource == ListecDamageStatusSource.CommonStatus)
                    .ToList())
            {
                ListecStatusCache.Update(item);
            }
            // Revision, tech-alarm and threshold states come only from the live status. The tech
            // alarm is tested against InRevisionMode before SetCommonRevision updates it, so it
            // follows the revision state from the previous poll.
            if (st != null)
            {
                if (this.InRevisionMode)
                {
                    SetCommonTechAlarm(st.AlarmPendingDuringRevisionMode);
                }
                SetCommonRevision(st.RevisionMode);
                SetCommonAlternative(st.AtLeastOneAlternativeThresholdSelected);
                SetCommonMaxOnly(st.CommonAtLeastOneMaxOnly);
            }
            // Each alarm flag is ORed across live and latched status, so a flag still held in the
            // latched register keeps its state raised after the live bit clears.
            SetCommonAlgorithmAlarm((st != null ? st.CommonAlgorithmSpecificAlarm : false) || (stLatched != null ? stLatched.CommonAlgorithmSpecificAlarm : false));
            SetCommonMaxAlarm((st != null ? st.CommonMaxAlarm : false) || (stLatched != null ? stLatched.CommonMaxAlarm : false));
            SetDamage((st != null ? st.Fault : false) || (stLatched != null ? stLatched.Fault : false));
            SetCommonMaxPreAlarm((st != null ? st.CommonMaxPreAlarm : false) || (stLatched != null ? stLatched.CommonMaxPreAlarm : false));
            SetCommonAlgorithmPreAlarm((st != null ? st.CommonAlgorithmSpecificPreAlarm : false) || (stLatched != null ? stLatched.CommonAlgorithmSpecificPreAlarm : false));
        }


        /// <summary>
        /// Lists the combinations of states allowed to be active together. Entries from the base
        /// class are added only if they contain neither maxPrealarm nor maxAlarm, so only this
        /// class's own combinations involve those two states.
        /// </summary>
        public override IEnumerable<List<State>> GetPossiblePairState()
        {
            List<List<State>> list = new List<List<State>>();
            //Maxalarm
            list.Add(new List<State> { State.connected, State.maxAlarm, State.maxOnlyAlarmThreshold });
            list.Add(new List<State> { State.connected, State.maxAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            list.Add(new List<State> { State.connected, State.maxAlarm, State.alternativeAlarmThreshold });
            //differential alarm
            list.Add(new List<State> { State.connected, State.differentialAlarm, State.maxAlarm, State.maxOnlyAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialAlarm, State.maxAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialAlarm, State.maxAlarm, State.alternativeAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialAlarm, State.alternativeAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialAlarm, State.maxOnlyAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            //Maxprealarm
            list.Add(new List<State> { State.connected, State.maxPrealarm, State.maxOnlyAlarmThreshold });
            list.Add(new List<State> { State.connected, State.maxPrealarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            list.Add(new List<State> { State.connected, State.maxPrealarm, State.alternativeAlarmThreshold });
            //differential prealarm
            list.Add(new List<State> { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.maxOnlyAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.alternativeAlarmThreshold });
            list.Add(new List<State> { State.connected, State.preAlarm, State.alternativeAlarmThreshold });

            list.Add(new List<State> { State.connected, State.differentialPreAlarm, State.alternativeAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialPreAlarm, State.maxOnlyAlarmThreshold });
            list.Add(new List<State> { State.connected, State.differentialPreAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });

            list.Add(new List<State> { State.connected, State.test, State.alarm });
            list.Add(new List<State> { State.connected, State.test, State.damage });

            //standard
            list.Add(new List<State> { State.connected, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });

            // Base combinations that mention maxPrealarm or maxAlarm are dropped here in favour of
            // the combinations listed above.
            foreach (var item in base.GetPossiblePairState())
            {
                if (!item.Contains(State.maxPrealarm) && !item.Contains(State.maxAlarm))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Ask the Listec device for the state of master relay
        /// 1 read modbus command at the beginning of algo, to know device status and enable the ability to check if commands are executed in timing, at least not too late
        /// </summary>
        /// <returns>Ask for device state success or not, if not it's because of exceptions (client abort is catch above) or exceptionCode not at 0</returns>
        /// <remarks>Main searched result in Reg DeviceStatus
        /// In the integration algorigtm the Kernel does a treatment to move the KernelState in fast mode
        /// </remarks>
        private bool AskForCentralState(ref CommunicationModbusExceptionCode code)
        {
            // Reads device status, common status, latched common status and options, in that
            // order, and stops at the first non-success code. The code then tells AskForStates
            // which failure to log. SetDeviceState runs before the common reads, so device
            // troubles are recorded even if a later read fails.
            bool toRetun = false;
            //ask for device state
            var st = GetDeviceStatus(ref code);
            if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
            {
                return false;
            }
            if (st == null)
                return false;
            if (st != null)
            {
                var stActive = st.Active;
                SetDeviceState(st);
                //Ask for device status
                var stateCommon = GetCommonStatus(ref code);
                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                {
                    return false;
                }
                var stateCommonLatched = GetCommonStatusLatched(ref code);
                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                {
                    return false;
                }
                // Passing connect=true lets an exception from the options read reach AskForStates,
                // whose catch disconnects the central. The field is assigned before the code
                // check, so a failed read leaves options null.
                options = GetDeviceOptions(true, ref code);
                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                {
                    return false;
                }
                // The result is true only when at least one common status word was read. That is
                // also the precondition SetCommonState relies on.
                if ((stateCommon != null) || (stateCommonLatched != null))
                {
                    SetCommonState(stateCommon, stateCommonLatched);
                    toRetun = true;
                }
                else
                {
                    toRetun = false;
                }
            }
            else
            {
                toRetun = false;
            }
            return toRetun;
        }
        /// <summary>
        /// Walks the whole child tree on every call and returns the first element with the given
        /// number and type, or null. Decoding a 16-bit register therefore walks the tree once for
        /// each bit.
        /// </summary>
        private IListecElement FindElement(int number, ListecElementType type)
        {
            var list = GetCurrentListecElements(Id);
            return list.OfType<IListecElement>().Where(x => x.Nb == number && x.ElemType == type).FirstOrDefault();
        }
        /// <summary>
        /// Sets the read element state as disconnect
        /// called only when a modbus command returned a fault
        /// 
        /// Treatment is done to save memory : for 128 inputs, there is only one call of this treatement
        /// in alterative cases we would say : for each element again and again of the same command (128 calls return same modbus error)
        /// 
        /// </summary>
        /// <remarks>
        /// As the read command succeeds, this function should also succeed because we have already find the same element in the same list with the same number
        /// </remarks>
        /// <returns>if found and block updated with true</returns>
        private bool SetElementStateDisconnect(ListecSlaveRegistersToRead regToread, ListecElementType type, CommunicationModbusExceptionCode code)
        {
            // Marks every element covered by a failed block as disconnected. The count of elements
            // is the block size, or 2 for lines and 16 for inputs and relays, because those
            // registers hold several elements. Output blocks keep their size of 1, so only output
            // element 1 is marked.
            int size = regToread.RegistersNb;
            if (type == ListecElementType.Line)
            {
                size = 2;
            }
            if (type == ListecElementType.Input || type == ListecElementType.Relay)
            {
                size = 16;
            }

            bool result = false;
            for (int i = 0; i < size; i++)
            {
                IListecElement element = null;
                // Element number is the offset within the table plus i plus 1. Example: block
                // start 24582 with base 24577 gives sensor 6 for i = 0. Line and input blocks have
                // start equal to base, so they give numbers 1 to 2 and 1 to 16.
                element = FindElement(regToread.StartAddress - regToread.BaseAddressForCommand + (i + 1), type);
                if (element != null)
                {
                    var res = element.SetConnectedState(false);
                    // A log is inserted only when SetConnectedState reports a change, so an
                    // element that is already disconnected does not log the same failure on every
                    // poll.
                    if (res)
                    {
                        InsertModbusLogErr(element as AppObject, code, type.ToString());
                    }
                    result |= res;
                }
            }
            return result;

        }
        /// <summary>
        /// Sets the element state only if it's found
        /// As the read command succeeds, this function should also succeed because we have already find the same element in the same list with the same number
        /// </summary>
        /// <param name="val"></param>
        /// <param name="nb"></param>
        /// <param name="type"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        private bool SetElementState(ushort val, int nb, ListecElementType type, ListecCommandTag command)
        {
            // Finds the element and passes the value to it. When the element rejects the value, it
            // is also marked disconnected, and false is returned when no element matches or there
            // is no communication.
            IListecElement element = null;
            element = FindElement(nb, type);
            if (element != null)
            {
                if (communication == null)
                {
                    return false;
                }
                var res = element.SetElementState(val, command);
                if (!res)
                {
                    element.SetConnectedState(res);
                }
                return res;
            }
            return false;
        }
        /// <summary>
        /// Generates a register log in case of modbus error
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="code"></param>
        /// <param name="elemType"></param>
        private void InsertModbusLogErr(AppObject ob, CommunicationModbusExceptionCode code, string elemType)
        {
            // Only the ModbusError code produces a log. Any other failure code, including the -1
            // set when there is no communication, is passed over silently.
            if (code == CommunicationModbusExceptionCode.ModbusError)
            {
                Kernel.Instance.AddLog(new DeviceLog(Logs.Enum.LogType.ListecRemoteCommandError,
                                                                    ob,
                                                                    ob.Name,
                                                                    dictionary.Instance["ModbusCommunicationError"] + ": " + elemType,
                                                                    DateTime.Now, true));
            }
        }
        /// <summary>
        /// Set the elements state with a calculated offset and the starting address
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="reg"></param>
        /// <param name="type"></param>
        /// <param name="comm"></param>
        private void SetElementsStateFromReg(ushort[] resp, ListecSlaveRegistersToRead reg, ListecElementType type, ListecCommandTag comm)
        {
            // Decodes one block reply in one of three ways: as 16-bit bit fields for inputs,
            // relays and outputs, as whole registers for lines, or as one register per element.
            // The loop stops as soon as the central is disconnected.
            for (int i = 0; i < resp.Length; i++)
            {
                if (!this.IsConnected || communication == null)
                {
                    break;
                }
                // Each register is turned into a 16-entry BitArray, and element j+1 receives bit j
                // as 0 or 1. Every register of a bit-field block maps onto the same element
                // numbers.
                if (type == ListecElementType.Input || type == ListecElementType.Relay || type == ListecElementType.Output)
                {
                    BitArray conv = ListecTools.ConvertTo16ushort(resp[i]);
                    int start = 0;
                    if (type == ListecElementType.Output)
                    {
                        // Outputs start at bit 8, so only output elements 9 to 16 are updated and
                        // elements 1 to 8 are left untouched.
                        start = 8;
                    }
                    for (int j = start; j < conv.Count; j++)
                    {
                        SetElementState((ushort)(conv[j] ? 1 : 0), j + 1, type, reg.Command);
                    }
                }
                else if (type == ListecElementType.Line)
                {
                    var val = resp[i];
                    int nb = 1;
                    if (reg.Command == ListecCommandTag.LED_4_STATUS ||
                      reg.Command == ListecCommandTag.LED_6_STATUS)
                        nb = 2;
                    SetElementState(val, nb, type, reg.Command);
                }
                else
                {
                    // Example: a block starting at base 24577 with reply length 3 sets elements 1,
                    // 2 and 3, and a block starting at 24582 sets element 6 from its first
                    // register.
                    SetElementState(resp[i], reg.StartAddress - reg.BaseAddressForCommand + (i + 1), type, reg.Command);
                }
            }
        }

        /// <summary>
        /// Ask for states of all device childrens
        /// </summary>
        /// <remarks>
        /// The treatment will do a modbus read global command for each type of children to get states
        /// Calculate for each what should be read , and do one read per element type
        /// each reference to a reg will be stored in  sensorTemperatureStates, zoneTemperatureStates
        /// each are lists of  ListecSlaveRegistersToRead witch permit to store some pre caluculaton of what we should read and calculate the order of reading
        /// </remarks>
        /// <returns>return false if not connected, or if one error</returns>
        public bool AskForStates()
        {
            // Nothing is polled when ifPermanentConnection is set or the central is disconnected.
            // The method returns true in those cases, and false only when a check between groups
            // disconnects the central.
            if (!this.ifPermanentConnection)
            {
                if (this.IsConnected)
                {
                    try
                    {
                        CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                        // Polls in a fixed order after the central status: inputs, relay board,
                        // main-board relays, lines, sensors, then zones. Between groups
                        // CheckIfConnected reads the device status again, and on failure the
                        // central is disconnected and polling stops.
                        if (AskForCentralState(ref code))
                        {
                            if (communication == null)
                            {
                                return false;
                            }
                            //STEP1 : read input state
                            foreach (var item in this.inputStates)
                            {
                                if (communication == null)
                                {
                                    break;
                                }
                                // The latched input register is read only when options were read
                                // and report RelayBoardEnabled. Without options it is always
                                // skipped.
                                if (options != null && item.Command == ListecCommandTag.DIGITAL_INPUT_STATUS_LATCHED && !options.RelayBoardEnabled)
                                {
                                    continue;
                                }
                                if (options == null && item.Command == ListecCommandTag.DIGITAL_INPUT_STATUS_LATCHED)
                                {
                                    continue;
                                }
                                ushort[] response = ReadData(item.Command, item.StartAddress, item.RegistersNb, ref code);
                                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                                {
                                    SetElementStateDisconnect(item, ListecElementType.Input, code);
                                    // A failed input read marks its inputs disconnected and
                                    // abandons the rest of the input group. The same happens in
                                    // the relay-board and line groups.
                                    break;
                                }
                                else
                                {
                                    code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                                    SetElementsStateFromReg(response, item, ListecElementType.Input, item.Command);
                                }
                            }
                            if (communication == null || !CheckIfConnected())
                            {
                                DisconnectCentral();
                                return false;
                            }
                            foreach (var item in relayStates)
                            {
                                // The relay-board register is skipped unless options report
                                // RelayBoardEnabled, and it is also skipped when options are null.
                                if (options != null && item.Command == ListecCommandTag.RELAY_RELAYBOARD_STATUS && !options.RelayBoardEnabled)
                                {
                                    continue;
                                }
                                if (options == null && item.Command == ListecCommandTag.RELAY_RELAYBOARD_STATUS)
                                {
                                    continue;
                                }
                                if (communication == null)
                                {
                                    break;
                                }
                                ushort[] response = ReadData(item.Command, item.StartAddress, item.RegistersNb, ref code);
                                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                                {
                                    SetElementStateDisconnect(item, ListecElementType.Relay, code);
                                    break;
                                }
                                else
                                {
                                    code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                                    SetElementsStateFromReg(response, item, ListecElementType.Relay, item.Command);
                                }
                            }
                            if (communication == null || !CheckIfConnected())
                            {
                                DisconnectCentral();
                                return false;
                            }
                            foreach (var item in relayMainBoardStates)
                            {
                                if (communication == null)
                                {
                                    break;
                                }
                                // Main-board relays are decoded as Output, so they land on
                                // elements 9 to 16. A failure here does not stop the loop.
                                ushort[] response = ReadData(item.Command, item.StartAddress, item.RegistersNb, ref code);
                                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                                {
                                    SetElementStateDisconnect(item, ListecElementType.Output, code);
                                }
                                else
                                {
                                    code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                                    SetElementsStateFromReg(response, item, ListecElementType.Output, item.Command);
                                }
                            }
                            if (communication == null || !CheckIfConnected())
                            {
                                DisconnectCentral();
                                return false;
                            }
                            foreach (var item in lineStates)
                            {
                                if (communication == null)
                                {
                                    break;
                                }
                                ushort[] response = ReadData(item.Command, item.StartAddress, item.RegistersNb, ref code);
                                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                                {
                                    SetElementStateDisconnect(item, ListecElementType.Line, code);
                                    break;
                                }
                                else
                                {
                                    code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                                    SetElementsStateFromReg(response, item, ListecElementType.Line, item.Command);
                                }
                            }

                            if (communication == null || !CheckIfConnected())
                            {
                                DisconnectCentral();
                                return false;
                            }
                            foreach (var item in sensorStates)
                            {
                                // Latched sensor status is gated on the same RelayBoardEnabled
                                // flag, and it is skipped entirely without options. Sensor blocks
                                // that fail do not stop the group.
                                if (options != null && item.Command == ListecCommandTag.SENSOR_STATUS_LATCHED && !options.RelayBoardEnabled)
                                {
                                    continue;
                                }
                                if (options == null && item.Command == ListecCommandTag.SENSOR_STATUS_LATCHED)
                                {
                                    continue;
                                }
                                if (communication == null)
                                {
                                    break;
                                }
                                ushort[] response = ReadData(item.Command, item.StartAddress, item.RegistersNb, ref code);
                                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                                {
                                    SetElementStateDisconnect(item, ListecElementType.Sensor, code);
                                }
                                else
                                {
                                    //clear all sensors error
                                    code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                                    SetElementsStateFromReg(response, item, ListecElementType.Sensor, item.Command);
                                }
                            }
                            if (communication == null || !CheckIfConnected())
                            {
                                DisconnectCentral();
                                return false;
                            }
                            foreach (var item in zoneStates)
                            {
                                // Latched zone status follows the same RelayBoardEnabled gating as
                                // latched sensor status. Zone blocks that fail do not stop the
                                // group.
                                if (options != null && item.Command == ListecCommandTag.ZONE_STATUS_LATCHED && !options.RelayBoardEnabled)
                                {
                                    continue;
                                }
                                if (options == null && item.Command == ListecCommandTag.ZONE_STATUS_LATCHED)
                                {
                                    continue;
                                }
                                if (communication == null)
                                {
                                    break;
                                }
                                ushort[] response = ReadData(item.Command, item.StartAddress, item.RegistersNb, ref code);
                                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                                {
                                    SetElementStateDisconnect(item, ListecElementType.Zone, code);
                                }
                                else
                                {
                                    //clear all zones error
                                    code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                                    SetElementsStateFromReg(response, item, ListecElementType.Zone, item.Command);
                                }
                            }
                        }
                        else
                        {
                            //Elements lost connection
                            InsertModbusLogErr(this, code, ListecElementType.Controller.ToString());
                            // The central state itself could not be read, so a ModbusError is
                            // logged against the central and the central is disconnected, which
                            // also disconnects its children.
                            if (this.IsConnected)
                            {
                                DisconnectCentral();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during polling is logged and disconnects the central.
                        // Execution then falls through to return true.
                        Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " AskForStates ", ex);
                        if (this.IsConnected)
                        {
                            DisconnectCentral();
                        }
                    }
                }
            }
            return true;


        }

        /// <summary>
        /// Used to check if the right device is on the right port
        /// </summary>
        private bool CheckDevice()
        {
            // Reads the variant register and accepts the device only if its value equals the
            // configured Type. A failed read or a mismatch both give false, which stops
            // ForceConnect from marking the central connected.
            bool res = false;
            CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
            var deviceVariant = GetDeviceVariant(ref code);
            if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
            {
                return false;
            }
            if (deviceVariant != null && deviceVariant.Value == (int)Type)
            {
                res = true;
            }
            return res;
        }
        /// <summary>
        /// Sets the device state
        /// </summary>
        /// 
        public void SetCentralConnected(bool val, string desc)
        {
            // With ifPermanentConnection set, a connected central is forced to disconnected
            // whatever val is, and no log is written. Otherwise the state changes only when it
            // differs, with a DeviceDisconnection log carrying desc or a DeviceConnect log.
            if (this.ifPermanentConnection && this.IsConnected)
            {
                this.SetConnectedState(false);
            }
            else
            {
                if (this.IsConnected != val)
                {
                    this.SetConnectedState(val);
                    if (!val)
                    {
                        AddLogAndSetDeviceState(LogType.DeviceDisconnection, desc);
                    }
                    else
                    {
                        AddLogAndSetDeviceState(LogType.DeviceConnect, null);
                    }
                }
            }
        }
        /// <summary>
        /// Checks the variant first and then the device status, and fills desc with the translated
        /// reason for the first check that fails. With ifPermanentConnection set it returns false
        /// and leaves desc unchanged.
        /// </summary>
        public bool IfCentralSlaveConnected(ref string desc)
        {
            if (!this.ifPermanentConnection)
            {
                desc = "";
                if (!CheckDevice())
                {
                    Logger?.Information(dictionary.Instance["Unknown device type"] + "/" + dictionary.Instance["Device doesn't answer"] + " " + this.IP + ": " + this.Port.ToString());
                    desc = dictionary.Instance["Unknown device type"] + "/" + dictionary.Instance["Device doesn't answer"];
                    return false;
                }
                else
                {
                    if (!CheckIfConnected())
                    {
                        desc = dictionary.Instance["Device doesn't answer"];
                        if (this.ConnectionType == ListecModbusConnectionType.IP)
                        {
                            Logger?.Information(dictionary.Instance["Device doesn't answer"] + " " + this.IP + ": " + this.Port.ToString());
                        }
                        else
                        {
                            Logger?.Information(dictionary.Instance["Device doesn't answer"] + " COM:" + this.Com.ToString());
                        }
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Connection treatement
        /// </summary>
        /// <remarks>As a forceConnect use, it has been forced here to use it only  in treatments</remarks>
        /// 
        protected override bool ForceConnect()
        {
            // firstRun is set so that the first temperature check after connecting passes at once,
            // and a new Logger named after the device is created before communication starts, so
            // setup is logged.
            try
            {
                firstRun = true;
                Logger = new IntegrationsCommunication.ModbusLogger(Name, false);
                // If setup fails, only a disconnection log is written. The connected state is not
                // changed here.
                if (!InitializeCommunication())
                {
                    AddLogAndSetDeviceState(LogType.DeviceDisconnection, null);
                }
                else if (this.communication != null)
                {
                    //then for the first time, to check all if all is good instead of just a device status command
                    string desc = "";
                    // The full variant and status check runs once at connect time. Afterwards the
                    // pollers rely on the device status read alone.
                    bool resConnected = IfCentralSlaveConnected(ref desc);
                    if (resConnected)
                    {
                        // Listening starts only after the device is verified, and
                        // SetCentralConnected then applies the result either way.
                        communication.StartListening();
                    }
                    SetCentralConnected(resConnected, desc); 
                }
                return IsConnected;
            }
            catch (Exception ex)
            {
                // An exception during connection disconnects the central and its slaves before it
                // is logged, and false is returned.
                DisconnectCentral();
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " ForceConnect: ", ex);
            }
            return false;
        }
        /// <summary>
        /// The order is: drop this central's communication and children, drop the slaves on the
        /// same port, then log the lost connection once for this central.
        /// </summary>
        public void DisconnectCentral()
        {
            Disconnect();
            DisconnectSlaves();
            AddLogAndSetDeviceState(LogType.DeviceConnectionLost, null);
        }

        /// <summary>
        /// Drops other connected RTU centrals on the same COM number whose SlaveAddress is higher
        /// than this one's. Example: with centrals at addresses 1, 2 and 3 on COM3, disconnecting
        /// address 2 also drops 3 but leaves 1 connected. Each dropped central logs before it
        /// disconnects.
        /// </summary>
        public void DisconnectSlaves()
        {
            List<ListecCentral> slaves = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<ListecCentral>().Where(x => x.ConnectionType == ListecModbusConnectionType.RTU && x.Com == this.Com && x.SlaveAddress > this.SlaveAddress).ToList();
            if (slaves != null)
            {
                foreach (var item in slaves)
                {
                    if (item.IsConnected)
                    {
                        item.AddLogAndSetDeviceState(LogType.DeviceConnectionLost, null);
                        item.Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Disconnecting clears the server trouble flags and the status cache, so troubles still
        /// present after reconnection are raised and logged again. Connecting restarts the
        /// temperature timer. The state always spreads to every descendant before the base class
        /// records it.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            if (!value)
            {
                this.troubleCahe?.clearOnServer();
                this.listecStatusCache?.clear();
            }
            if (value)
            {
                temperatureMeasureDate = DateTime.Now;
            }
            //we need to disconnect or connect the child
            SetAllChildren(value);
            if (value)
            {
                Logger?.Information("Device is connected");
            }
            else
            {
                Logger?.Information("Device is disconnected");
            }
            return base.SetConnectedState(value);
        }

        /// <summary>
        /// Disconnect process, it does set object disconnected state and sets the communication to NULL
        /// </summary>
        /// <returns>true if the communication is successfaly closed, false if an exception was thrown</returns>        
        public override bool Disconnect()
        {
            // Clears options and firstRun, disconnects and drops the communication, then sets the
            // disconnected state, which also disconnects every child. Pollers that test
            // communication for null stop after this runs.
            Logger?.Information("Disconnecting...");
            this.options = null;
            this.firstRun = false;
            if (this.communication != null)
            {
                communication.Disconnect();
                this.communication = null;
            }
            Logger?.Information("Disconnected");
            Logger?.Information(Environment.NewLine);
            Logger?.Information(Environment.NewLine);
            SetConnectedState(false);
            return base.Disconnect();
        }
        /// <summary>
        /// Get element core in recursive way
        /// </summary>
        public List<AppObject> GetCurrentListecElements(long id)
        {
            // Collects all descendants depth-first, with each child followed at once by its own
            // descendants. Example: a central holding zone Z with sensors S1 and S2, and an input
            // I, returns Z, S1, S2, I.
            List<AppObject> elements = new List<AppObject>();
            var list = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(id);
            foreach (var item in list)
            {
                elements.Add(item);
                var nextElements = GetCurrentListecElements(item.Id);
                if (nextElements.Any())
                {
                    elements.AddRange(nextElements);
                }
            }
            return elements;
        }

        /// <summary>
        /// Set children state
        /// </summary>
        /// <param name="condition">if true the state setted is set connected</param>
        ///
        protected override void SetAllChildren(bool condition)
        {
            // Applies the state to every descendant that GetCurrentListecElements returns, not
            // only to direct children.
            var list = GetCurrentListecElements(this.Id);
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.SetConnectedState(condition);
                }
            }
        }

        /// <summary>
        /// Builds a new list on each get: the base log types plus every log type this class or its
        /// alarm setters can write.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> list = new List<LogType>();
                list.AddRange(base.PossibleLogTypes);
                list.Add(LogType.DeviceError);
                list.Add(LogType.DeviceVerbose);
                list.Add(LogType.DeviceErrorCleared);
                list.Add(LogType.ListecServiceTimeAlert);
                list.Add(LogType.ListecMaxPreAlarmOn);
                list.Add(LogType.ListecMaxPreAlarmOff);
                list.Add(LogType.ListecMaxAlarmOn);
                list.Add(LogType.ListecMaxAlarmOff);
                list.Add(LogType.ListecLevelAlarmPreAlarmOn);
                list.Add(LogType.ListecLevelAlarmPreAlarmOff);
                list.Add(LogType.ListecLevelZeroDifferenceOn);
                list.Add(LogType.ListecLevelZeroDifferenceOff);
                list.Add(LogType.ListecLastRestartDate);
                list.Add(LogType.ListecDeviceConnected);
                list.Add(LogType.ListecSentInspectModeOn);
                list.Add(LogType.ListecSentInspectModeOff);
                list.Add(LogType.DeviceDamaged);
                list.Add(LogType.DamageOver);
                list.Add(LogType.DeviceOnTimeSynchronization);
                list.Add(LogType.ListecRemoteCommandError);
                list.Add(LogType.ListecDetectAlternativeThresholdOn);
                list.Add(LogType.ListecDetectAlternativeThresholdOff);
                list.Add(LogType.Disconnected);
                list.Add(LogType.ListecDetectMaxOnlyThresholdOff);
                list.Add(LogType.ListecDetectMaxOnlyThresholdOn);
                list.Add(LogType.TechAlarm);
                list.Add(LogType.TechAlarmOver);
                return list;
            }
        }

        /// <summary>
        /// Base states plus the alarm, threshold, service, initialization, configuration and damage
        /// states that this class sets through Kernel.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> list = new List<State>();
                list.AddRange(base.PossibleStates);
                list.Add(State.maxAlarm);
                list.Add(State.maxPrealarm);
                list.Add(State.differentialAlarm);
                list.Add(State.differentialPreAlarm);
                list.Add(State.maxOnlyAlarmThreshold);
                list.Add(State.alternativeAlarmThreshold);
                list.Add(State.techAlarm);
                list.Add(State.initializing);
                list.Add(State.notConfigured);
                list.Add(State.service);
                list.Add(State.damage);
                return list;
            }
        }
        /// <summary>
        /// Eight orders are offered. DoCommand also handles clearFault as a no-op, but it is not
        /// offered here.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order> { new TimeSetOrder(OrderKind.setTime),
                                                                new Order(OrderKind.getTime),
                                                                new Order(OrderKind.enableAll),                                       
                                                                new Order(OrderKind.turnOffInspectionMode),
                                                                new Order(OrderKind.turnOnInspectionMode),
                                                                new Order(OrderKind.erase),
                                                                new Order(OrderKind.Informations),
                                                                new Order(OrderKind.Overview)};
            }
        }

        /// <summary>
        /// Created lazily by ListecTools.GenerateTroubleCache. It holds which troubles are active
        /// on the server, and the trouble handler consults it before logging.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public BaseTroubleCache troubleCahe
        {
            get
            {
                if (this._troubleCahe == null)
                {
                    this._troubleCahe = ListecTools.GenerateTroubleCache(this);
                }
                return this._troubleCahe;
            }
        }

        /// <summary>
        /// Backing field for troubleCahe, filled on first access.
        /// </summary>
        private BaseTroubleCache _troubleCahe;
        #region setsort

        /// <summary>
        /// Write modbus command
        /// Used to execute some particular commands using modbus
        /// Another technique is to write into an Output and wait for the device confirmation
        /// Common modbus commands is executed using this function
        /// It does the exception handling
        /// </summary>
        /// <param name="tag">tag of the command</param>
        /// <param name="register">start address modbus</param>
        /// <param name="data">registers values to write</param>
        /// <param name="errCode">The returned error code of the communication</param>
        /// <returns>the response, useful when the command need answer</returns>
        public IModbusMessage WriteRegisters(ListecCommandTag tag, ushort register, ushort[] data, ref CommunicationModbusExceptionCode errCode)
        {
            // Returns null with code -1 when there is no communication. Unlike ReadData, every
            // exception is logged and passed on, so callers such as SetCommonCommand must catch it
            // themselves.
            IModbusMessage ret = null;
            try
            {
                Logger?.Information(Environment.NewLine);
                Logger?.Information("---------------------");
                Logger?.Information(string.Format("Start writing Command:{0} register:{1} data:{2}", tag.ToString(), register, string.Join(",", data)));

                if (communication != null)
                {
                    ret = communication.WriteRegisters(this.SlaveAddress, tag, register, data, ref errCode, Logger);
                }
                else
                {
                    errCode = (CommunicationModbusExceptionCode)(-1);
                }
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions(string.Format("Write exception Command:{0} register:{1} data:{2}", tag.ToString(), register, string.Join(",", data)), e, this.Name, false);
                throw e;
            }
            if (errCode != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
            {
                Logger?.Information(string.Format("Write error  Command:{0} register:{1} data:{2} error:{3}", tag.ToString(), register, string.Join(",", data), errCode.ToString()));
            }
            else
            {
                Logger?.Information(string.Format("Write OK Command:{0} register:{1} data:{2}", tag.ToString(), register, string.Join(",", data)));
            }
            return ret;
        }

        /// <summary>
        /// Write modbus command
        /// Used to execute some particular commands using modbus
        /// Another technique is to write into an Output and wait for the device confirmation
        /// Common modbus commands is executed using this function
        /// It does the exception handling
        /// </summary>
        /// <param name="cmd">Selected command as common command</param>
        /// <param name="commandName">name to log</param>
        private void SetCommonCommand(CommonCommand cmd, string commandName)
        {

            // Writes the command value as a single register to COMMON_COMMAND. A non-success code
            // logs a remote command error, an exception logs DeviceError, and a missing table
            // entry does nothing.
            try
            {
                var com = GetCommandByTag(ListecCommandTag.COMMON_COMMAND);
                if (com != null)
                {
                    CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                    this.WriteRegisters(com.Command, com.StartRegisterAddress, new ushort[] { (ushort)cmd }, ref code);
                    if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.ListecRemoteCommandError,
                                                                    this,
                                                                    Name,
                                                                    dictionary.Instance["CommandError"] + " " + commandName,
                                                                    DateTime.Now, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " SetCommonCommand " + commandName + " error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
            }
        }
        /// <summary>
        /// Writes the Reset value to the RESET register, with the same error logging as
        /// SetCommonCommand.
        /// </summary>
        private void SetReset(Reset r, string commandName)
        {

            try
            {
                var com = GetCommandByTag(ListecCommandTag.RESET);
                if (com != null)
                {
                    CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                    this.WriteRegisters(com.Command, com.StartRegisterAddress, new ushort[] { r.Value }, ref code);
                    if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.ListecRemoteCommandError,
                                                                    this,
                                                                    Name,
                                                                    dictionary.Instance["CommandError"] + " " + commandName,
                                                                    DateTime.Now, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " SetReset error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
            }
        }
        /// <summary>
        /// Reads three registers as year, month and day and logs the result as a date. Values that
        /// do not form a valid date make the DateTime constructor throw, which the catch turns into
        /// a DeviceError log.
        /// </summary>
        private void GetServiceDate(string commandName)
        {

            try
            {
                var com = GetCommandByTag(ListecCommandTag.DEVICE_SERVICE);
                if (com != null)
                {
                    CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                    var resp = ReadCommand(com, ref code);
                    if (code == CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        // A reply shorter than three registers is logged as a command error and
                        // not decoded.
                        if (resp.Length >= 3)
                        {
                            DateTime dt = new DateTime(resp[0], resp[1], resp[2]);
                            Kernel.Instance.AddLog(new DeviceLog(LogType.ListecLastRestartDate,
                                                                                     this,
                                                                                     Name,
                                                                                     dictionary.Instance["Service date"] + " " + dt.ToString(),
                                                                                     DateTime.Now, true));
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
                        }
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.ListecRemoteCommandError,
                                                        this,
                                                        Name,
                                                        Log.GetTypeDescription(LogType.ListecRemoteCommandError),
                                                        DateTime.Now, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " GetServiceDate error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
            }
        }
        /// <summary>
        /// Reads six registers as year, month, day, hour, minute and second. Values that do not
        /// form a valid date throw and are logged as DeviceError.
        /// </summary>
        private void GetLastRestartDate(string commandName)
        {

            try
            {
                var com = GetCommandByTag(ListecCommandTag.DEVICE_LAST_RESTART);
                if (com != null)
                {
                    CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                    var resp = ReadCommand(com, ref code);
                    if (code == CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        if (resp.Length >= 6)
                        {
                            DateTime dt = new DateTime(resp[0], resp[1], resp[2], resp[3], resp[4], resp[5]);
                            Kernel.Instance.AddLog(new DeviceLog(LogType.ListecLastRestartDate,
                                                                                     this,
                                                                                     Name,
                                                                                     dictionary.Instance["Last restart date"] + " " + dt.ToString(),
                                                                                     DateTime.Now, true));
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
                        }

                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.ListecRemoteCommandError,
                                                        this,
                                                        Name,
                                                        Log.GetTypeDescription(LogType.ListecRemoteCommandError),
                                                        DateTime.Now, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("GetLastRestartDate error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
            }
        }
        /// <summary>
        /// Joins the four firmware registers with dots into one string and logs it with the
        /// translated label.
        /// </summary>
        private void GetFirmwareVersion(string commandName)
        {

            try
            {
                var com = GetCommandByTag(ListecCommandTag.DEVICE_FW_VERSION);
                if (com != null)
                {
                    CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                    var resp = ReadCommand(com, ref code);
                    if (code == CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        if (resp.Length >= 4)
                        {
                            string version = string.Format("{0}.{1}.{2}.{3}", resp[0], resp[1], resp[2], resp[3]);
                            Kernel.Instance.AddLog(new DeviceLog(LogType.ListecLastRestartDate,
                                                                                     this,
                                                                                     Name,
                                                                                     dictionary.Instance["Firmware version"] + " " + version,
                                                                                     DateTime.Now, true));
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
                        }
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.ListecRemoteCommandError,
                                                        this,
                                                        Name,
                                                        Log.GetTypeDescription(LogType.ListecRemoteCommandError),
                                                        DateTime.Now, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " GetFirmware error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
            }
        }
        /// <summary>
        /// The connect flag decides whether exceptions are passed on. AskForCentralState passes
        /// true so a failure disconnects the central, and GetDeviceOptionsAsInfo passes false so
        /// that its own error log covers it. A failed read or an empty reply returns null.
        /// </summary>
        private Listec.DeviceOptions GetDeviceOptions(bool connect, ref CommunicationModbusExceptionCode errCode)
        {
            Listec.DeviceOptions opt = null;
            try
            {
                var com = GetCommandByTag(ListecCommandTag.DEVICE_OPTIONS);
                if (com != null)
                {
                    var resp = ReadCommand(com, ref errCode);
                    if (errCode == CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        if (resp.Length >= 1)
                        {
                            opt = new Listec.DeviceOptions(resp[0]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " GetFirmware error: ", ex);
                if (connect)
                {
                    throw ex;
                }
            }
            return opt;
        }
        /// <summary>
        /// Reads the device clock as year, month, day, hour, minute and second and logs it as a
        /// time synchronization entry. A short reply or an invalid date is logged as DeviceError.
        /// </summary>
        private void GetTime(string commandName)
        {

            try
            {
                var com = GetCommandByTag(ListecCommandTag.DEVICE_RTC_DATE_TIME);
                if (com != null)
                {
                    CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                    var resp = ReadCommand(com, ref code);
                    if (code == CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        if (resp.Length >= 6)
                        {
                            DateTime dt = new DateTime(resp[0], resp[1], resp[2], resp[3], resp[4], resp[5]);
                            Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceOnTimeSynchronization,
                                                                                     this,
                                                                                     Name,
                                                                                     Log.GetTypeDescription(LogType.DeviceOnTimeSynchronization) + " " + dt.ToString(),
                                                                                     DateTime.Now, true));
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
                        }

                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.ListecRemoteCommandError,
                                                        this,
                                                        Name,
                                                        Log.GetTypeDescription(LogType.ListecRemoteCommandError),
                                                        DateTime.Now, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " GetTime error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
            }
        }

        /// <summary>
        /// General algorithm
        /// </summary>
        /// <param name="order">The integration order List:[enableAll,turnOnInspectionMode,turnOffInspectionMode,setTime,getTime,clearFault,erase,Informations,Overview]</param>
        internal override void DoCommand(Order order)
        {
            // A null order is ignored, clearFault does nothing, and kinds not listed here fall
            // through without effect.
            if (order != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.clearFault:
                        break;
                    case OrderKind.enableAll:
                        SetCommonCommand(CommonCommand.EnableAllSensors, order.ToString());
                        break;
                    case OrderKind.turnOffInspectionMode:
                        // The disable command is sent only while in revision mode. Otherwise an
                        // informational log with the translated text is written and nothing is
                        // sent to the device.
                        if (InRevisionMode)
                        {
                            SetCommonCommand(CommonCommand.DisableRevision, order.ToString());
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.ListecLastRestartDate,
                                                                                     this,
                                                                                     Name,
                                                                                     dictionary.Instance["InspectionModeOff"],
                                                                                     DateTime.Now, true));
                        }
                        break;
                    case OrderKind.turnOnInspectionMode:
                        // Likewise, the enable command is sent only when not already in revision
                        // mode.
                        if (!InRevisionMode)
                        {
                            SetCommonCommand(CommonCommand.EnableRevision, order.ToString());
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.ListecLastRestartDate,
                                                                                     this,
                                                                                     Name,
                                                                                     dictionary.Instance["InspectionModeOn"],
                                                                                     DateTime.Now, true));
                        }
                        break;
                    case OrderKind.erase:
                        // Sets positions 1 to 4 on a Reset value and writes it to the RESET
                        // register in one request.
                        Reset b = new Reset();
                        b.setBitOnPosition(1);
                        b.setBitOnPosition(2);
                        b.setBitOnPosition(3);
                        b.setBitOnPosition(4);
                        SetReset(b, order.ToString());
                        break;
                    case OrderKind.getTime:
                        GetTime(order.ToString());
                        break;
                    case OrderKind.setTime:
                        // Handled by the inherited SetTime with the order as argument.
                        this.SetTime(order, false);
                        break;
                    case OrderKind.Informations:
                        // Three separate reads, each writing its own log or error, so one failing
                        // read does not stop the others.
                        GetFirmwareVersion(order.ToString());
                        this.GetDeviceOptionsAsInfo(order.ToString());
                        GetLastRestartDate(order.ToString());
                        break;
                    case OrderKind.Overview:
                        GetServiceDate(order.ToString());
                        this.CheckIfOverviewNeeded(order.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the device status and logs a service alert only when ServiceDateExpired is set. A
        /// read failure logs a remote command error, and a null status logs a command error.
        /// </summary>
        void CheckIfOverviewNeeded(string commandName)
        {
            try
            {
                //ask for device state
                CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                var stDevice = this.GetDeviceStatus(ref code);
                if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.ListecRemoteCommandError,
                                                   this,
                                                   Name,
                                                   Log.GetTypeDescription(LogType.ListecRemoteCommandError),
                                                    DateTime.Now, true));
                }
                else
                if (stDevice != null)
                {
                    if (stDevice.ServiceDateExpired)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.ListecServiceTimeAlert,
                                                                this,
                                                                Name,
                                                                dictionary.Instance["Service date expired"],
                                                                DateTime.Now, true));
                    }
                }
                else
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " CheckIfOverviewNeeded error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
            }
        }
        /// <summary>
        /// The local options variable hides the field, so this informational read never changes the
        /// options used to gate polling. Exceptions are caught here, because GetDeviceOptions is
        /// called with connect=false and would only swallow them.
        /// </summary>
        public void GetDeviceOptionsAsInfo(string commandName)
        {

            try
            {
                CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                var options = GetDeviceOptions(false, ref code);
                if (code == CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                {
                    if (options != null)
                    {
                        // Reports whether the relay board and the XLM35 flag are enabled, using
                        // translated Yes and No texts.
                        string desc = dictionary.Instance["Relay card"] + ": " + (options.RelayBoardEnabled ? dictionary.Instance["Yes"] : dictionary.Instance["No"]) + " XLM35 : " + (options.XLM35 ? dictionary.Instance["Yes"] : dictionary.Instance["No"]);
                        Kernel.Instance.AddLog(new DeviceLog(LogType.ListecLastRestartDate,
                                                                                 this,
                                                                                 Name,
                                                                                 desc,
                                                                                 DateTime.Now, true));
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                               this,
                                               Name,
                                               dictionary.Instance["CommandError"] + " " + commandName,
                                                DateTime.Now, true));
                    }

                }
                else
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.ListecRemoteCommandError,
                                                   this,
                                                   Name,
                                                   Log.GetTypeDescription(LogType.ListecRemoteCommandError),
                                                    DateTime.Now, true));
                }
            }
            catch (Exception)
            {
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   dictionary.Instance["CommandError"] + " " + commandName,
                                                    DateTime.Now, true));
            }
        }

        /// <summary>
        /// Sets the central RTC clock
        /// </summary>
        /// <remarks>
        ///it does an exception handling
        /// </remarks>

        protected override void SetTimeOnDevice(DateTime time)
        {
            // Writes year, month, day, hour, minute and second as six registers, in the order
            // GetTime reads them. A non-success code logs a time server error, success logs a time
            // change, and exceptions log DeviceError.
            try
            {
                var com = GetCommandByTag(ListecCommandTag.DEVICE_RTC_DATE_TIME);
                if (com != null)
                {
                    CommunicationModbusExceptionCode code = CommunicationModbusExceptionCode.ModbusTransactionSucceeded;
                    this.WriteRegisters(com.Command, com.StartRegisterAddress, new ushort[] { (ushort)time.Year, (ushort)time.Month, (ushort)time.Day, (ushort)time.Hour, (ushort)time.Minute, (ushort)time.Second }, ref code);

                    if (code != CommunicationModbusExceptionCode.ModbusTransactionSucceeded)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                    this,
                                                    Name,
                                                    dictionary.Instance["Time server error"],
                                                    DateTime.Now, true));
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceOnTimeSynchronization,
                                                    this,
                                                    Name,
                                                    dictionary.Instance["Time changed"],
                                                    DateTime.Now, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + this.Name + " SetTime error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceError,
                                                   this,
                                                   Name,
                                                   Log.GetTypeDescription(LogType.DeviceError),
                                                    DateTime.Now, true));
            }
        }
        #endregion
        #endregion
    }

}
