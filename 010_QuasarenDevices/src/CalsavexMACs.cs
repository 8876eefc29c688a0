/*
 * Decides whether a network hardware address is accepted, by testing its 48-bit value against
 * inclusive address ranges and, failing that, against the separately loaded ForceMacs set. The
 * static constructor builds one ordered list. It holds the built-in ranges first, then each
 * built-in single address as a one-address range, then any ranges read from the AllowMAC.nconfig
 * configuration file. CheckMacRanges depends on that order: it treats every entry after the
 * built-in ones as coming from the file and honours those entries only when Version.IsAllowMac is
 * set. SaveAllowedMAC writes the built-in ranges in the same XML layout that LoadAllowedMAC reads
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Net.NetworkInformation;
using System.IO;
using Quasaren.Common.Static;
using System.Xml;

using Quasaren.Common;
using System.Diagnostics;
using System.Globalization;
using Quasaren.Forms.NBase_GUI.Forms;

namespace Quasaren.Devices
{
    public static class CalsavexMACs
    {
        /// <summary>
        /// Each inner array is an inclusive [from, to] pair compared by numeric value, so a pair
        /// whose two ends are equal admits exactly one address.
        /// </summary>
        private static PhysicalAddress[][] CALSAVEXMacs_RangeList = new PhysicalAddress[][] {
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1B-9D-00-00-00"),PhysicalAddress.Parse("00-1B-9E-00-00-00")},
            new PhysicalAddress[]{PhysicalAddress.Parse("02-1B-9D-00-00-00"),PhysicalAddress.Parse("02-1B-9E-00-00-00")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-03-7C-CB"),PhysicalAddress.Parse("00-13-23-03-7C-CB")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-03-7C-E9"),PhysicalAddress.Parse("00-13-23-03-7C-E9")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-03-7C-BD"),PhysicalAddress.Parse("00-13-23-03-7C-BD")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-03-7C-BA"),PhysicalAddress.Parse("00-13-23-03-7C-BA")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-03-7C-AA"),PhysicalAddress.Parse("00-13-23-03-7C-AA")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-03-7C-D9"),PhysicalAddress.Parse("00-13-23-03-7C-D9")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-03-7C-AD"),PhysicalAddress.Parse("00-13-23-03-7C-AD")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-03-78-5A"),PhysicalAddress.Parse("00-13-23-03-78-5A")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-13-23-09-C6-20"),PhysicalAddress.Parse("00-13-23-09-C6-30")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8B-A3"),PhysicalAddress.Parse("00-1C-27-FC-8B-BC")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8B-71"),PhysicalAddress.Parse("00-1C-27-FC-8B-71")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-0C-45-04"),PhysicalAddress.Parse("00-1C-27-0C-45-04")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8B-C7"),PhysicalAddress.Parse("00-1C-27-FC-8B-DD")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8D-61"),PhysicalAddress.Parse("00-1C-27-FC-8D-61")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8D-5F"),PhysicalAddress.Parse("00-1C-27-FC-8D-5F")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8B-E1"),PhysicalAddress.Parse("00-1C-27-FC-8B-F6")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8B-DF"),PhysicalAddress.Parse("00-1C-27-FC-8B-DF")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8D-06"),PhysicalAddress.Parse("00-1C-27-FC-8D-06")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8E-BB"),PhysicalAddress.Parse("00-1C-27-FC-8E-D8")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1B-9D-01-1E-74"),PhysicalAddress.Parse("00-1B-9D-01-1E-74")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8C-9F"),PhysicalAddress.Parse("00-1C-27-FC-8C-9F")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-32-BC"),PhysicalAddress.Parse("00-1C-27-14-32-BC")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-31-D6"),PhysicalAddress.Parse("00-1C-27-14-31-D6")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-31-F5"),PhysicalAddress.Parse("00-1C-27-14-31-F5")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-31-F4"),PhysicalAddress.Parse("00-1C-27-14-31-F4")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-32-A9"),PhysicalAddress.Parse("00-1C-27-14-32-A9")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-31-D8"),PhysicalAddress.Parse("00-1C-27-14-31-D8")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-31-DF"),PhysicalAddress.Parse("00-1C-27-14-31-DF")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-32-AE"),PhysicalAddress.Parse("00-1C-27-14-32-AE")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-32-BD"),PhysicalAddress.Parse("00-1C-27-14-32-BD")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-14-34-75"),PhysicalAddress.Parse("00-1C-27-14-34-75")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8F-18"),PhysicalAddress.Parse("00-1C-27-FC-8F-19")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8F-1A"),PhysicalAddress.Parse("00-1C-27-FC-8F-29")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8F-2A"),PhysicalAddress.Parse("00-1C-27-FC-8F-2F")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8F-77"),PhysicalAddress.Parse("00-1C-27-FC-8F-8C")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-8F-6D"),PhysicalAddress.Parse("00-1C-27-FC-8F-76")},
            new PhysicalAddress[]{PhysicalAddress.Parse("00-1C-27-FC-96-B9"),PhysicalAddress.Parse("00-1C-27-FC-96-C8")},
        };

        /// <summary>
        /// Single addresses written as twelve hex digits without separators, a form
        /// PhysicalAddress.Parse accepts; each one becomes a one-address range when the class
        /// initializes.
        /// </summary>
        private static List<string> CALSAVEXMacs_ElementList = new List<string>() {
            "001C2714255B",
            "001C2714258D",
            "001C271425FA",
            "001C271425F9",
            "001C27142555",
            "001C271425E8",
            "001C27143157",
            "001C2714257E",
            "001C271425F5",
            "001C2714255D",
            "001C27142657",
            "001C271425E7",
            "001C27142594",
            "001C27142631",
            "001C2714262A",
            "001C27142521",
            "001C2714318B",
            "001C27142E66",
            "001C27142E68",
            "001C27142E11",
            "001C271424FB",
            "001C271425A1",
            "001C27143046",
            "001C27142D66",
            "001C27143057",
            "001C2714304F",
            "001C27142E7B",
            "001C27142599",
            "001C2714259A",
            "001C27142D83",
            "001C27142517",
            "001C27142D51",
            "001C2714304D",
            "001C27142D87",
            "001C27142E62",
            "001C27149B1D",
        };

        /// <summary>
        /// Combined list searched by CheckMacRanges. Its first entries must remain the built-in
        /// range list followed by the element list, because the index threshold in CheckMacRanges
        /// is the sum of those two lengths.
        /// </summary>
        private static List<PhysicalAddress[]> MacMainList;

        

        /// <summary>
        /// Runs once before the class is first used, after the field initializers above, so both
        /// built-in lists already exist when they are copied. The ranges go in before the single
        /// addresses, and both go in before anything loaded from the file.
        /// </summary>
        static CalsavexMACs()
        {
            MacMainList = new List<PhysicalAddress[]>();
            MacMainList.AddRange(CALSAVEXMacs_RangeList);
            AddAllowedMacList(CALSAVEXMacs_ElementList);

            ForceMacs = new CalsavexBaseForPhysicalAddress();
            // ForceMacs is created and loaded here, so it is ready before IsCalsavexMAC can fall
            // through to it.
            ForceMacs.Load();

            List<PhysicalAddress[]> macListLocal = null;
            // If the file is missing or any entry fails to parse, LoadAllowedMAC returns false and
            // only the built-in entries are searched.
            if(LoadAllowedMAC(out macListLocal)) MacMainList.AddRange(macListLocal);
            
        }

        /// <summary>
        /// Turns each string into a range whose lower and upper bounds are the same address. A
        /// malformed string makes Parse throw, which makes the type's static initialization fail.
        /// </summary>
        private static void AddAllowedMacList(List<string> list)
        {
            list.ForEach(m => {
                PhysicalAddress mac = PhysicalAddress.Parse(m);
                MacMainList.Add(new PhysicalAddress[] { mac, mac });
            });
        }

        static CalsavexBaseForPhysicalAddress ForceMacs;
        
        #region Check MAC field

        /// <summary>
        /// Checking is mac from CALSAVEX or from ALLOWED MAC'S
        /// </summary>
        /// <param name="mac">PhysicalAddress</param>
        /// <returns>bool</returns>
        public static bool IsCalsavexMAC(PhysicalAddress mac)
        {
            // A null address is rejected before any byte access.
            if (mac == null) return false;

            long macVal = GetMacValue(mac);
            // An address whose six bytes are all zero is accepted without consulting any list.
            if (macVal == 0) return true;

            if (CheckMacRanges(macVal)) return true;

            // Addresses outside every range fall through to the ForceMacs set as the last check.
            return ForceMacs.ContainsMac(mac);
        }

        /// <summary>
        /// String form of the check, accepting colon or dash separators through MacFromString. A
        /// null string, or one that fails to parse, is traced and yields true, whereas the
        /// PhysicalAddress overload yields false for null.
        /// </summary>
        public static bool IsCalsavexMAC(String macStr)
        {
            if (macStr != null)
            {
                try
                {
                    PhysicalAddress mac = MacFromString(macStr);
                    return IsCalsavexMAC(mac);
                }
                catch(Exception e)
                {
                    Trace.WriteLine("ERROR in IsCalsavexMAC: " + macStr);
                }
            }
            return true;
        }
        
        /// <summary>
        /// Linear search that compares the 48-bit value against each inclusive bound pair and
        /// returns true at the first pair containing it. Example: 00-1C-27-FC-8B-B0 is at least
        /// 00-1C-27-FC-8B-A3 and at most 00-1C-27-FC-8B-BC, so it matches that pair.
        /// </summary>
        private static bool CheckMacRanges(long macVal)
        {
            for (int i = 0; i < MacMainList.Count; i++)
            {
                // An index past the built-in entries means the remaining pairs came from the
                // configuration file. When the version flag does not allow them, the search ends
                // with false instead of skipping them, and the caller then tries ForceMacs.
                if (i >= CALSAVEXMacs_RangeList.Length + CALSAVEXMacs_ElementList.Count)
                {
                    if (!Common.Static.Version.IsAllowMac) return false;
                }

                PhysicalAddress[] range = MacMainList[i];
                long lowLimit = GetMacValue(range[0]);
                long upLimit = GetMacValue(range[1]);
                if (macVal >= lowLimit)
                {
                    if (macVal <= upLimit) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Trims the text, turns colons into dashes and upper-cases it, so "00:1b:9d:00:00:01"
        /// becomes "00-1B-9D-00-00-01" before parsing. A null argument throws at Trim.
        /// </summary>
        public static PhysicalAddress MacFromString(string mac)
        {
            string tmpStr = mac.Trim();
            tmpStr = tmpStr.Replace(':', '-').ToUpper();
            return PhysicalAddress.Parse(tmpStr);
        }
        
        /// <summary>
        /// Return the MAC as a base ten value.
        /// </summary>
        /// <param name="mac">PhysicalAddress</param>
        /// <returns>value of MAC as long</returns>
        private static long GetMacValue(PhysicalAddress mac)
        {
            // Packs the six bytes big-endian into the low 48 bits, so numeric order follows the
            // order of the hex text: 00-1B-9D-00-00-00 becomes 0x001B9D000000. Fewer than six
            // bytes make the indexing throw, and bytes past the sixth are ignored.
            byte[] byteValueArray = mac.GetAddressBytes();
            long value = 0;

            value = byteValueArray[0];
            value <<= 8;
            value |= byteValueArray[1];
            value <<= 8;
            value |= byteValueArray[2];
            value <<= 8;
            value |= byteValueArray[3];
            value <<= 8;
            value |= byteValueArray[4];
            value <<= 8;
            value |= byteValueArray[5];
            return value;
        }

        

        
        #endregion

        /// <summary>
        /// Writes only the built-in ranges, not the single addresses or the loaded ranges, as Range
        /// elements with From and To attributes under a Contents root. FileMode.Create replaces any
        /// existing file, and any exception makes the method return false.
        /// </summary>
        private static bool SaveAllowedMAC()
        {
            String fileName = Paths.GetConfigurationPath("AllowMAC.nconfig");

            FileStream fs = null;
            XmlTextWriter cw = null;

            try
            {
                fs = new FileStream(fileName, FileMode.Create);
                cw = new XmlTextWriter(fs, Encoding.Unicode);
                cw.Formatting = Formatting.Indented;
                cw.WriteStartDocument();
                cw.WriteComment("Example Systems Ltd.");
                cw.WriteComment("Allowed MACs");

                cw.WriteStartElement("Contents");

                foreach (PhysicalAddress[] range in CALSAVEXMacs_RangeList)
                {
                    cw.WriteStartElement("Range");
                    // PhysicalAddress.ToString yields twelve hex digits without separators, a form
                    // that PhysicalAddress.Parse reads back in LoadAllowedMAC.
                    cw.WriteAttributeString("From", range[0].ToString());
                    cw.WriteAttributeString("To", range[1].ToString());
                    cw.WriteEndElement();
                    
                }

                cw.WriteEndElement();

                cw.WriteEndDocument();
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                // The writer is closed before the stream it wraps, and both run even when writing
                // failed.
                if(cw!=null) cw.Close();
                if(fs!=null) fs.Close();
            }
            
            return true;
        }

        /// <summary>
        /// Reads the Range elements under the Contents element of AllowMAC.nconfig into contents.
        /// Returns false when the file cannot be opened, when no Contents element is found, or when
        /// a From or To value cannot be parsed; on false the static constructor ignores contents.
        /// </summary>
        private static bool LoadAllowedMAC(out List<PhysicalAddress[]> contents)
        {
            String fileName = Paths.GetConfigurationPath("AllowMAC.nconfig");

            FileStream fs = null;
            XmlTextReader cr = null;

            contents = null;

            try
            {
                fs = new FileStream(fileName, FileMode.Open);
                cr = new XmlTextReader(fs);
                cr.WhitespaceHandling = WhitespaceHandling.None;
                cr.MoveToContent();

                while (!cr.Name.Equals("Contents")) if (!MoveToNextElement(cr)) return false;
                int rangeCount = Convert.ToInt32(cr.GetAttribute("Count"), CultureInfo.InvariantCulture);

                contents = new List<PhysicalAddress[]>();

                // Moves to the first child. The Range elements are expected to follow one after
                // another, and the loop stops at the first node with any other name or at end of
                // input, where Name is empty.
                MoveToNextElement(cr);

                while (cr.Name.Equals("Range"))
                {
                    String macFromString = cr.GetAttribute("From");
                    String macToString = cr.GetAttribute("To");

                    PhysicalAddress[] range = new PhysicalAddress[2];
                    range[0] = PhysicalAddress.Parse(macFromString);
                    range[1] = PhysicalAddress.Parse(macToString);

                    contents.Add(range);
                    // The result of the move is not checked; at end of input the reader's Name no
                    // longer equals Range, and that ends the loop.
                    MoveToNextElement(cr);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (cr != null) cr.Close();
                if (fs != null) fs.Close();
            }

            return true;
        }

        /// <summary>
        /// Advances one node and then past any end tags, so the reader rests on the next node that
        /// is not an end tag. Returns false once the input runs out.
        /// </summary>
        private static bool MoveToNextElement(XmlTextReader xmlIn)
        {

            if (!xmlIn.Read()) return false;
            while (xmlIn.NodeType == XmlNodeType.EndElement) if (!xmlIn.Read()) return false;
            return true;
        }
        
    }
}
