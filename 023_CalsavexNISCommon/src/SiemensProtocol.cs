/*
 * Builds the frames sent to the panel and the replies to frames received from it, without keeping
 * any state, so the caller owns sequence numbering and addressing. Each request builder passes the
 * caller's sequence, sourceId and destination straight through and uses minor function 0x00. The
 * major function is 0x04 for numbered commands, 0x05 for panel status and 0x0a for XML text. What
 * changes between builders is a short data section: a command byte alone, that byte plus a 16-bit
 * number, or the byte plus a start/end pair. Multi-byte numbers come from the INT2LE2Octet and
 * INT2UnsignedWord helpers, so byte order is set there. The reply methods swap the incoming
 * frame's addresses and map its function pair to an answer.
 */
using System;
using System.Linq;
using System.Text;

namespace Calsavex.NIS.Common
{
    public class SiemensProtocol
    {
        #region Establish a new connection
        /// <summary>
        /// Keeps the incoming sequence number and data section and swaps the addresses. The
        /// incoming destination goes first, where the builders put their sourceId, so the reply is
        /// addressed back to the sender. The 0x01/0x03 pair is what responseOnMsg gives for an
        /// incoming 0x01/0x02, the pair ifFrameIsTcpEstablishment tests for. sf must not be null,
        /// because its members are read directly.
        /// </summary>
        public static SiemensFrame respondOnTcpEstablishment(SiemensFrame sf)
        {
            return new SiemensFrame(sf.sequnceNumber, sf.destination, sf.sourceID, 0x01, 0x03, sf.dataSection);
        }
        #endregion


        #region Status handling
        /// <summary>
        /// Returns 5 bytes: the command byte, then from and to, each as two little-endian bytes.
        /// For command 0x05 with from 1 and to 300 the result is 05 01 00 2C 01. Nothing checks
        /// that from is at most to, so the values go out as given.
        /// </summary>
        private static byte[] getRangeCommand(byte command, UInt16 from, ushort to)
        {
            var fromArr = SiemensTool.INT2LE2Octet(from);
            var toArr = SiemensTool.INT2LE2Octet(to);
            return new byte[] { command }.Concat(fromArr).Concat(toArr).ToArray();
        }
        /// <summary>
        /// The data section is the bare command byte, with nothing after it. The ranged and
        /// numbered zone variants below start with this same byte and append more.
        /// </summary>
        public static SiemensFrame getZoneStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 04 0a 05
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x05 });
        }

        /// <summary>
        /// Same 5-byte shape as getRangeCommand, with the end fixed at 0xFFFF: number 258 gives 05
        /// 02 01 FF FF.
        /// </summary>
        public static SiemensFrame getZoneStatusOverTheNumber(UInt32 sequnce, UInt32 sourceId, UInt32 destination, ushort number)
        {
            // 04 0a 05
            var numberArr = SiemensTool.INT2LE2Octet(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x05, numberArr[0], numberArr[1], 0xFF, 0xFF });
        }

        /// <summary>
        /// Command byte 0x05 followed by the from/to pair laid out by getRangeCommand.
        /// </summary>
        public static SiemensFrame getRangeZoneStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination, ushort from, ushort to)
        {
            // 04 0a 05
            var body = getRangeCommand(0x05, from, to);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, body);
        }

        /// <summary>
        /// A single command byte, 0x17, with no number or range.
        /// </summary>
        public static SiemensFrame getAreaStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 04 0a 17
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x17 });
        }

        /// <summary>
        /// Uses the same command byte 0x17 as getAreaStatus, so this request differs from it only
        /// by the appended range.
        /// </summary>
        public static SiemensFrame getRangeGroupStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination, ushort from, ushort to)
        {
            // 04 0a 17
            var body = getRangeCommand(0x17, from, to);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, body);
        }

        /// <summary>
        /// Single-number form for byte 0x17: the number as two little-endian bytes, then the fixed
        /// FF FF end, as in getZoneStatusOverTheNumber.
        /// </summary>
        public static SiemensFrame getGroupStatusOverTheNumber(UInt32 sequnce, UInt32 sourceId, UInt32 destination, ushort number)
        {
            // 04 0a 17
            var numberArr = SiemensTool.INT2LE2Octet(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x17, numberArr[0], numberArr[1], 0xFF, 0xFF });
        }

        public static SiemensFrame getOutputStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 04 0a 0c
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x0c });
        }

        /// <summary>
        /// Ranged form of byte 0x0c; this class has no single-number output status variant.
        /// </summary>
        public static SiemensFrame getRangeOutputStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination, ushort from, ushort to)
        {
            // 04 0a 0c
            var body = getRangeCommand(0x0c, from, to);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, body);
        }

        public static SiemensFrame getDoorStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 04 0a 12
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x12 });
        }

        /// <summary>
        /// Byte 0x12 plus the from/to pair, laid out as in getRangeCommand.
        /// </summary>
        public static SiemensFrame getRangeDoorStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination, ushort from, ushort to)
        {
            // 04 0a 12
            var body = getRangeCommand(0x12, from, to);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, body);
        }

        /// <summary>
        /// Door number as two little-endian bytes, then the fixed FF FF end.
        /// </summary>
        public static SiemensFrame getDoorStatusOverTheNumber(UInt32 sequnce, UInt32 sourceId, UInt32 destination, ushort number)
        {
            // 04 0a 12
            var numberArr = SiemensTool.INT2LE2Octet(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x12, numberArr[0], numberArr[1], 0xFF, 0xFF });
        }

        /// <summary>
        /// The int goes through INT2UnsignedWord, which keeps only the low 16 bits, low byte first.
        /// So 5 gives 01 05 00, 70000 (0x11170) gives 01 70 11, and -1 gives 01 FF FF. Nothing
        /// rejects values outside 0..65535.
        /// </summary>
        public static SiemensFrame fullSetArena(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x01, numberArr[0], numberArr[1] });
        }
        /// <summary>
        /// Fixes the two number bytes at 00 00, so it builds exactly what fullSetArena(..., 0)
        /// would.
        /// </summary>
        public static SiemensFrame fullSetArena(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x01, 0x00, 0x00 });
        }
        /// <summary>
        /// Same 3-byte layout as fullSetArena with command byte 0x0F; the number-less overload
        /// below sends 0F 00 00.
        /// </summary>
        public static SiemensFrame arenaPartSetA(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x0F, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame arenaPartSetA(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 04 0a 0f 00 00
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x0F, 0x00, 0x00 });
        }
        /// <summary>
        /// Command byte 0x10 with the same truncated 16-bit number as the other set commands.
        /// </summary>
        public static SiemensFrame arenaPartSetB(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x10, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame arenaPartSetB(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 04 0a 10 00 00
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x10, 0x00, 0x00 });
        }
        /// <summary>
        /// Command byte 0x02; like the set commands, it has an overload that sends the number as 00
        /// 00.
        /// </summary>
        public static SiemensFrame unSetArena(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x02, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame unSetArena(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 04 0a 02 00 00
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x02, 0x00, 0x00 });
        }
        /// <summary>
        /// From here to lockDoor each method sends a 3-byte body: a command byte, then the int's
        /// low 16 bits, low byte first. Only the command byte differs, and none of these methods
        /// has a number-less overload.
        /// </summary>
        public static SiemensFrame isolateZone(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x09, numberArr[0], numberArr[1] });
        }
        /// <summary>
        /// Byte 0x0a undoes what isolateZone's 0x09 sets for the same number.
        /// </summary>
        public static SiemensFrame deIsolateZone(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x0a, numberArr[0], numberArr[1] });
        }
        /// <summary>
        /// Inhibit and de-inhibit are the pair 0x03 and 0x04.
        /// </summary>
        public static SiemensFrame inhibitZone(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x03, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame deInhibitZone(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x04, numberArr[0], numberArr[1] });
        }
        /// <summary>
        /// Outputs use the pair 0x0D (set) and 0x0E (reset).
        /// </summary>
        public static SiemensFrame setOutput(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x0D, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame resetOutput(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x0E, numberArr[0], numberArr[1] });
        }
        /// <summary>
        /// The door commands use 0x13 to 0x16 for inhibit and isolate and 0x18 to 0x1B for opening,
        /// normal mode and locking. 0x17 is skipped here because the area and group status requests
        /// use it.
        /// </summary>
        public static SiemensFrame inhibitDoor(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x13, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame deInhibitDoor(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x14, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame isolateDoor(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x15, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame deIsolateDoor(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x16, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame openDoorMomentarily(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x18, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame openDoorPermanently(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x19, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame setDoorToNormalMode(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x1A, numberArr[0], numberArr[1] });
        }
        public static SiemensFrame lockDoor(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int number)
        {
            var numberArr = SiemensTool.INT2UnsignedWord(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x1B, numberArr[0], numberArr[1] });
        }
        /// <summary>
        /// The body is one command byte with no target number.
        /// </summary>
        public static SiemensFrame restoreAlerts(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 04 0a 0b
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x0b });
        }
        #endregion

        #region XML commands
        /// <summary>
        /// The only builder that uses major function 0x05; its data section is the single byte
        /// 0x01.
        /// </summary>
        public static SiemensFrame getPanelStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 05 0a 01
            return new SiemensFrame(sequnce, sourceId, destination, 0x05, 0x00, new byte[] { 0x01 });
        }
        /// <summary>
        /// XML builders use major function 0x0a. Their data is one prefix byte followed by the
        /// ASCII bytes of the XML text, with no terminator or length field. The prefix is 0x01 for
        /// the plain variants and 0x02 for the *Additional ones. Encoding.ASCII turns any non-ASCII
        /// character into '?', which matters only if the text is edited.
        /// </summary>
        public static SiemensFrame xmlCommandInfo(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 01 <COMMAND ID="info" />
            string command = "<COMMAND ID=\"info\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x01 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        /// <summary>
        /// Same layout as xmlCommandInfo, with prefix 0x01.
        /// </summary>
        public static SiemensFrame xmlCommandStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            string command = "<COMMAND ID=\"status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x01 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        public static SiemensFrame xmlCommandAreaStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 01 <COMMAND ID="area_status" />
            string command = "<COMMAND ID=\"area_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x01 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        /// <summary>
        /// The XML text is identical to xmlCommandAreaStatus; only the prefix byte changes to 0x02.
        /// </summary>
        public static SiemensFrame xmlCommandAreaStatusAdditional(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 02 <COMMAND ID="area_status" />
            string command = "<COMMAND ID=\"area_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x02 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        public static SiemensFrame xmlCommandX_BUS(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 01 <COMMAND ID="enet_status" />
            string command = "<COMMAND ID=\"enet_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x01 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        public static SiemensFrame xmlCommandZoneStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 01 <COMMAND ID=\"zone_status\" />
            string command = "<COMMAND ID=\"zone_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x01 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }

        /// <summary>
        /// The zone_status text matches xmlCommandZoneStatus, with prefix 0x02 instead.
        /// </summary>
        public static SiemensFrame xmlCommandZoneStatusAdditional(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 02 <COMMAND ID=\"zone_status\" />
            string command = "<COMMAND ID=\"zone_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x02 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }

        /// <summary>
        /// Adds ZONE_START and ZONE_END attributes holding the two ints as decimal text. Start 1
        /// and end 16 give &lt;COMMAND ID="zone_status" ZONE_START="1" ZONE_END="16" /&gt;. Order
        /// and sign are not checked.
        /// </summary>
        public static SiemensFrame xmlCommandZoneStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int startIndex, int endIndex)
        {
            // 0a 0a 01 <COMMAND ID=\"zone_status\" />
            string command = $"<COMMAND ID=\"zone_status\" ZONE_START=\"{startIndex.ToString()}\" ZONE_END=\"{endIndex.ToString()}\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x01 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());

        }

        public static SiemensFrame xmlCommandDoorStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 01 <COMMAND ID="door_status" />
            string command = "<COMMAND ID=\"door_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x01 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        /// <summary>
        /// Same door_status text, with prefix 0x02.
        /// </summary>
        public static SiemensFrame xmlCommandDoorStatusAdditional(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 02 <COMMAND ID="door_status" />
            string command = "<COMMAND ID=\"door_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x02 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        public static SiemensFrame xmlCommandOutputStatus(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 01 <COMMAND ID="output_status" />
            string command = "<COMMAND ID=\"output_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x01 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        /// <summary>
        /// Same output_status text, with prefix 0x02.
        /// </summary>
        public static SiemensFrame xmlCommandOutputStatusAdditional(UInt32 sequnce, UInt32 sourceId, UInt32 destination)
        {
            // 0a 0a 02 <COMMAND ID="output_status" />
            string command = "<COMMAND ID=\"output_status\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { 0x02 }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }

        /// <summary>
        /// One method covers both prefixes: the flag switches the leading byte from 0x01 to 0x02,
        /// the choice the other XML commands make with separate *Additional methods.
        /// </summary>
        public static SiemensFrame xmlCommandSystemLog(UInt32 sequnce, UInt32 sourceId, UInt32 destination, bool additionalDAta)
        {
            // 0a 0a 01 <COMMAND ID="system_log" />
            byte code = 0x01;
            if(additionalDAta)
            {
                code = 0x02;
            }
            string command = "<COMMAND ID=\"system_log\" />";
            return new SiemensFrame(sequnce, sourceId, destination, 0x0a, 0x00, new byte[] { code }.Concat(Encoding.ASCII.GetBytes(command)).ToArray());
        }
        #endregion

        #region Response on command
        /// <summary>
        /// Same mapping as responseOnMsg, but the reply carries the caller's seq instead of the
        /// incoming sequence number. It returns null for any function pair not listed, so callers
        /// must check the result before sending.
        /// </summary>
        public static SiemensFrame responseOnMsgWithSeq(SiemensFrame sf, uint seq)
        {
            switch (sf.majorFunction)
            {
                case 0x01:
                    switch (sf.minorFunction)
                    {
                        case 0x00:
                            // Minor 0x00 is answered with minor 0x01, and the incoming data is
                            // echoed back.
                            return new SiemensFrame(seq, sf.destination, sf.sourceID, 0x01, 0x01, sf.dataSection);
                        case 0x02:
                            // Minor 0x02 is answered with 0x03 and the data echoed; apart from the
                            // sequence, this is the frame respondOnTcpEstablishment builds.
                            return new SiemensFrame(seq, sf.destination, sf.sourceID, 0x01, 0x03, sf.dataSection);
                    }
                    break;
                case 0x02:
                    switch (sf.minorFunction)
                    {
                        case 0x00:
                            // Major 0x02, the one ifFrameIsEvent tests, is answered with minor
                            // 0x01 and an empty data section. Other minor values fall through to
                            // null.
                            return new SiemensFrame(seq, sf.destination, sf.sourceID, 0x02, 0x01, new byte[] { });
                    }
                    break;
            }

            return null;
        }
        /// <summary>
        /// Copies the incoming sequence number. For example, incoming major 0x01, minor 0x02,
        /// sequence 7 produces sequence 7, 0x01/0x03, same data, with the addresses swapped.
        /// </summary>
        public static SiemensFrame responseOnMsg(SiemensFrame sf)
        {
            switch(sf.majorFunction)
            {
                case 0x01:
                    switch(sf.minorFunction)
                    {
                        case 0x00:
                            return new SiemensFrame(sf.sequnceNumber, sf.destination, sf.sourceID, 0x01, 0x01, sf.dataSection);
                        case 0x02:
                            return new SiemensFrame(sf.sequnceNumber, sf.destination, sf.sourceID, 0x01, 0x03, sf.dataSection);
                    }
                    break;
                case 0x02:
                    switch(sf.minorFunction)
                    {
                        case 0x00:
                            return new SiemensFrame(sf.sequnceNumber, sf.destination, sf.sourceID, 0x02, 0x01, new byte[] { });
                    }
                    break;
            }
            
            // Any other pair, including replies with major 0x04 or 0x0a, gets null.
            return null;
        }
        #endregion

        /// <summary>
        /// Byte 0x08 plus the user number as two little-endian bytes and the fixed FF FF end, sent
        /// under major 0x04.
        /// </summary>
        public static SiemensFrame getUserNamesOverTheNumber(UInt32 sequnce, UInt32 sourceId, UInt32 destination, ushort number)
        {
            // 04 0a 08
            var numberArr = SiemensTool.INT2LE2Octet(number);
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x08, numberArr[0], numberArr[1], 0xFF, 0xFF });
        }

        /// <summary>
        /// Body is 0x07, the user number as two little-endian bytes, then the code as ASCII,
        /// left-padded with '0' to codeLenght.
        /// </summary>
        public static SiemensFrame setUserCode(UInt32 sequnce, UInt32 sourceId, UInt32 destination, int userNumber, string code, int codeLenght)
        {
            // A null code is treated as empty, so codeLenght zeros are sent.
            if (code == null)
            {
                code = "";
            }

            // The ushort cast keeps the low 16 bits in the default unchecked context, so user
            // 65537 goes out as user 1.
            var intBytes = SiemensTool.INT2LE2Octet((ushort)userNumber);
            // PadLeft only lengthens: "42" with length 4 becomes "0042" (bytes 30 30 34 32). A
            // code longer than codeLenght is sent whole, and a negative codeLenght makes PadLeft
            // throw ArgumentOutOfRangeException.
            var stringBytes = Encoding.ASCII.GetBytes(code.PadLeft(codeLenght, '0'));
            return new SiemensFrame(sequnce, sourceId, destination, 0x04, 0x00, new byte[] { 0x07, intBytes[0], intBytes[1]}.Concat(stringBytes).ToArray());
        }
    }
}
