/*
 * Holds one Polon event or command as a set of numeric fields and converts it to and from a
 * fixed-layout hexadecimal ASCII text. Outgoing commands are built by the static factory methods,
 * each of which fixes the event kind and adds a constant offset to the loop number. ToFrame then
 * renders HexDataString as ASCII bytes and wraps them with PMC_4000.CreateDataFrameWithBBC.
 * Incoming frames go through ConvertToPolonPacket, which strips the outer bytes and hands the text
 * to StringMessageToPolonPackage, and that method reads the fields at the same offsets
 * HexDataString writes them. Each step writes its intermediate values to the diagnostic log.
 */
using System;
using System.IO.Ports;
using System.Text;
using Utilities;
using Utilities.Enums;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonPacket
    {
        /// <summary>
        /// Central number, written and read as the first two hex digits, so it must stay below 256
        /// to keep the later fields at their offsets.
        /// </summary>
        public int CentNb { get;  set; }

        /// <summary>
        /// Event time, kept to the second in the text form yyMMddHHmmss; the parameterless
        /// constructor leaves it at DateTime.MinValue.
        /// </summary>
        public DateTime EvTime { get;  set; }

        /// <summary>
        /// Loop number, written as four hex digits; the factory methods store it with an offset
        /// already added, for example loop 2 with 1000 becomes 1002, sent as 03EA.
        /// </summary>
        public int LoopNb { get;  set; }

        /// <summary>
        /// Element number within the loop, written as two hex digits.
        /// </summary>
        public int ElemNb { get;  set; }

        /// <summary>
        /// Input or output number, two hex digits; it is zero when the command does not address
        /// one.
        /// </summary>
        public int IONumber { get;  set; }

        /// <summary>
        /// Written as its integer value in two hex digits and cast back from that value on parse
        /// without a range check, so an unknown code still yields a PolonEventStateType value.
        /// </summary>
        public PolonEventStateType EvKind { get;  set; }

        /// <summary>
        /// Zone number, four hex digits; it is zero for packets that address a loop element.
        /// </summary>
        public int ZoneNb { get; set; }

        /// <summary>
        /// Text that follows the 28 fixed characters of a received message, with NUL characters
        /// removed; it is never part of the outgoing hex data.
        /// </summary>
        public string AdditionalDesc { get; set; }

        /// <summary>
        /// Leaves every field at its default; the parser uses it and then fills the fields one by
        /// one.
        /// </summary>
        public PolonPacket() { }

        /// <summary>
        /// Stamps the packet with the local current time; ZoneNb stays zero and AdditionalDesc
        /// stays null, so each factory method sets only the fields its target needs.
        /// </summary>
        public PolonPacket(PolonEventStateType evKind) 
        {
            this.EvTime = DateTime.Now;
            this.EvKind = evKind;
            this.ElemNb = 0;
            this.IONumber = 0;
            this.LoopNb = 0;
        }

        /// <summary>
        /// Zone commands carry only ZoneNb and leave LoopNb, ElemNb and IONumber at zero.
        /// </summary>
        public static PolonPacket CreatePacketToBlockZone(int Nb) => new PolonPacket(PolonEventStateType.ZoneBlock) { ZoneNb = Nb };
        public static PolonPacket CreatePacketToUnBlockZone(int Nb) => new PolonPacket(PolonEventStateType.ZoneUnBlock) { ZoneNb = Nb };
        /// <summary>
        /// Element commands add 1000 to the loop number, and block and unblock reuse the ZoneBlock
        /// and ZoneUnBlock kinds; ZoneNb stays zero.
        /// </summary>
        public static PolonPacket CreatePacketToBlock(int LoopNb, int ElemNb) => new PolonPacket(PolonEventStateType.ZoneBlock) { LoopNb = LoopNb + 1000, ElemNb = ElemNb };
        public static PolonPacket CreatePacketToUnBlock(int LoopNb, int ElemNb) => new PolonPacket(PolonEventStateType.ZoneUnBlock) { LoopNb = LoopNb + 1000, ElemNb = ElemNb };
        public static PolonPacket CreatePacketToTest(int LoopNb, int ElemNb) => new PolonPacket(PolonEventStateType.ZoneTest) { LoopNb = LoopNb + 1000, ElemNb = ElemNb };
        public static PolonPacket CreatePacketToTestOutput(int LoopNb, int ElemNb, int outnb) => new PolonPacket(PolonEventStateType.ZoneTest) { LoopNb = LoopNb + 1000, ElemNb = ElemNb, IONumber = outnb };
        public static PolonPacket CreatePacketToTestOff(int LoopNb, int ElemNb) => new PolonPacket(PolonEventStateType.ZoneEndOfTest) { LoopNb = LoopNb + 1000, ElemNb = ElemNb };
        public static PolonPacket CreatePacketToTestOffOutput(int LoopNb, int ElemNb, int outnb) => new PolonPacket(PolonEventStateType.ZoneEndOfTest) { LoopNb = LoopNb + 1000, ElemNb = ElemNb, IONumber = outnb };
        /// <summary>
        /// These four and the three-argument overloads below add 3000 instead; the overloads also
        /// set IONumber to the given input or output number.
        /// </summary>
        public static PolonPacket CreatePacketToBlockEKSOrSALorUCSorSABSAW(int LoopNb, int ElemNb) => new PolonPacket(PolonEventStateType.ZoneBlock) { LoopNb = LoopNb + 3000, ElemNb = ElemNb };
        public static PolonPacket CreatePacketToUnBlockEKSOrSALorUCSorSABSAW(int LoopNb, int ElemNb) => new PolonPacket(PolonEventStateType.ZoneUnBlock) { LoopNb = LoopNb + 3000, ElemNb = ElemNb };
        public static PolonPacket CreatePacketToTestOnEKSOrSALorUCSorSABSAW(int LoopNb, int ElemNb) => new PolonPacket(PolonEventStateType.ZoneTest) { LoopNb = LoopNb + 3000, ElemNb = ElemNb };
        public static PolonPacket CreatePacketToTestOffEKSOrSALorUCSorSABSAW(int LoopNb, int ElemNb) => new PolonPacket(PolonEventStateType.ZoneEndOfTest) { LoopNb = LoopNb + 3000, ElemNb = ElemNb };
        public static PolonPacket CreatePacketToBlock(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneBlock) { LoopNb = LoopNb + 3000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToUnBlock(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneUnBlock) { LoopNb = LoopNb + 3000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToTestOn(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneTest) { LoopNb = LoopNb + 3000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToTestOff(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneEndOfTest) { LoopNb = LoopNb + 3000, ElemNb = ElemNb, IONumber = InOutNb };
        /// <summary>
        /// Relay, potential and control-input commands use the offsets 20000, 21000 and 22000.
        /// LoopNb is written with four hex digits, so the sum must stay below 65536; for example
        /// loop 3 with 22000 gives 22003, sent as 55F3.
        /// </summary>
        public static PolonPacket CreatePacketToBlockRelay(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneBlock) { LoopNb = LoopNb + 20000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToUnBlockRelay(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneUnBlock) { LoopNb = LoopNb + 20000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToTestRelay(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneTest) { LoopNb = LoopNb + 20000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToTestOffRelay(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneEndOfTest) { LoopNb = LoopNb + 20000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToBlockPotential(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneBlock) { LoopNb = LoopNb + 21000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToUnBlockPotential(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneUnBlock) { LoopNb = LoopNb + 21000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToTestPotential(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneTest) { LoopNb = LoopNb + 21000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToTestOffPotential(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneEndOfTest) { LoopNb = LoopNb + 21000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToBlockControlInput(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneBlock) { LoopNb = LoopNb + 22000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToUnBlockControlInput(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneUnBlock) { LoopNb = LoopNb + 22000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToTestControlInput(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneTest) { LoopNb = LoopNb + 22000, ElemNb = ElemNb, IONumber = InOutNb };
        public static PolonPacket CreatePacketToTestOffControlInput(int LoopNb, int ElemNb, int InOutNb) => new PolonPacket(PolonEventStateType.ZoneEndOfTest) { LoopNb = LoopNb + 22000, ElemNb = ElemNb, IONumber = InOutNb };
        /// <summary>
        /// Zone test on and off, addressed like the zone block commands by ZoneNb alone.
        /// </summary>
        public static PolonPacket CreatePacketToTestOnZone(int Nb) => new PolonPacket(PolonEventStateType.ZoneTest) { ZoneNb = Nb };
        public static PolonPacket CreatePacketToTestOffZone(int Nb) => new PolonPacket(PolonEventStateType.ZoneEndOfTest) { ZoneNb = Nb };

        /// <summary>
        /// Concatenates the fields into 28 characters: CentNb (2 hex), EvTime (12 digits), LoopNb
        /// (4), ElemNb (2), IONumber (2), EvKind (2) and ZoneNb (4). The hex digits are upper case
        /// and the widths are only minimums, so a larger value would push every later field off the
        /// offsets the parser expects; CentNb 1, LoopNb 1002 and ZoneNb 0 appear as 01, 03EA and
        /// 0000.
        /// </summary>
        public string HexDataString()
        {
            // The time text is itself used as a format string; it holds only digits, so
            // String.Format returns it unchanged.
            return $"{ String.Format("{0:X2}", CentNb)}{String.Format(EvTime.ToString("yyMMddHHmmss"))}" +
                $"{String.Format("{0:X4}{1:X2}{2:X2}{3:X2}{4:X4}", LoopNb, ElemNb, IONumber, (int)EvKind, ZoneNb)}";
        }

        /// <summary>
        /// Returns the framed bytes, or null when any step throws, so callers must check for null.
        /// The data text is encoded as ASCII, one byte per hex digit, and the log lines write the
        /// byte values as decimal numbers joined without separators.
        /// </summary>
        public byte[] ToFrame()
        {
            byte[] outBuf;
            try
            {
                string hexdata = HexDataString();
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "To frame hexdata: " + hexdata);
                byte[] tmp = Encoding.ASCII.GetBytes(hexdata);
                if (tmp == null)
                {
                    DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "To frame hexdata array null: ");
                }
                else
                {
                    DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "To frame hexdata array: " + String.Join("", tmp));
                }
                // The framing is done by PMC_4000.CreateDataFrameWithBBC, and its result is
                // returned as is, including null.
                outBuf = Torlaren.Integrations.Polon.P4000.PMC_4000.CreateDataFrameWithBBC(tmp);
                if (outBuf == null)
                {
                    DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "To frame hexdata CreateDataFrameWithBBc null: ");
                }
                else
                {
                    DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "To frame hexdata CreateDataFrameWithBBC: " + String.Join("", outBuf));
                }
            }
            catch (Exception)
            {
                // The exception is swallowed without logging, so a failure shows only as a null
                // result.
                outBuf = null;
            }
            return outBuf;
        }

        /// <summary>
        /// Decodes the text between the first byte and the last three bytes, so the payload starts
        /// at index 1 and a 32-byte frame yields 28 characters. Nothing here is inside a try block:
        /// a null buffer or one shorter than four bytes throws to the caller, while malformed text
        /// is handled by StringMessageToPolonPackage.
        /// </summary>
        public static PolonPacket ConvertToPolonPacket(byte[] buff)
        {
            string msg = Encoding.ASCII.GetString(buff, 1, buff.Length - 4);
            DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "ConvertToPolonPacket: encoded message " + msg);
            PolonPacket.AddPolonLog(msg);
            return StringMessageToPolonPackage(msg);
        }

        /// <summary>
        /// Lists all fields for log output; EvTime uses the current culture's default date format
        /// here.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return string.Format("PolonPacket: Cn:{0}, Ln{1}, El{2}, Ev{3}, Zone{4}, time:{5}, IO:{6} desc:{7}",
                    this.CentNb, this.LoopNb, this.ElemNb, this.EvKind, this.ZoneNb, this.EvTime, this.IONumber, this.AdditionalDesc);
            }
            catch (Exception)
            {
                return "PolonPacket: ToString - error";
            }
        }

        /// <summary>
        /// Reads the fields at the fixed offsets written by HexDataString, parsing hex with
        /// Convert.ToInt32 in base 16 and the time with the invariant culture. On any exception it
        /// logs and returns the packet as far as it got: fields parsed before the failure keep
        /// their values and the rest keep defaults, so a text shorter than 28 characters still
        /// returns a packet rather than null.
        /// </summary>
        private static PolonPacket StringMessageToPolonPackage(String msg)
        {
            PolonPacket p = new PolonPacket();
            try
            {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "StringMessageToPolonPackage: start converting message to polon packet ");
                p.CentNb = Convert.ToInt32(msg.Substring(0, 2), 16);
                p.EvTime = DateTime.ParseExact(msg.Substring(2, 12), "yyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                p.LoopNb = Convert.ToInt32(msg.Substring(14, 4), 16);
                p.ElemNb = Convert.ToInt32(msg.Substring(18, 2), 16);
                p.IONumber = Convert.ToInt32(msg.Substring(20, 2), 16);
                p.EvKind =(PolonEventStateType) Convert.ToInt32(msg.Substring(22, 2), 16);
                p.ZoneNb = Convert.ToInt32(msg.Substring(24, 4), 16);
                // Everything after offset 28 is the description; for a text of exactly 28
                // characters it is empty.
                p.AdditionalDesc = msg.Substring(28, msg.Length - 28).Replace("\0", String.Empty);
                // Three event kinds are also echoed to the console, with ToString supplying all
                // the fields.
                if (p.EvKind == PolonEventStateType.SecondLevelFireAlarm) Console.WriteLine("second fire alarm " + p.ToString()); 
                if (p.EvKind == PolonEventStateType.FireEventNoAppartment) Console.WriteLine("fire alarm " + p.ToString());
                if (p.EvKind == PolonEventStateType.EndOfFireEvent) Console.WriteLine("koniec alarmu " + p.ToString());
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "StringMessageToPolonPackage: polon packet was created succesfully");
                return p;
            }
            catch (Exception e)
            {
                // The error goes to the diagnostic log with its stack trace and to the file log
                // with the message only.
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Diagnostic, "StringMessageToPolonPackage: polon packet error " + e.Message + " " + (e.StackTrace != null ? e.StackTrace : ""));
                LogsTools.AddLogToFile("Polon - MSGToPacket :" + e.Message);
                return p;
            }
        }

        public static void AddPolonLog(string text)
        {
        }
    }
}
