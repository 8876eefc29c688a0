/*
 * Keeps a list of allowed hardware (MAC) addresses, checks membership against it, and stores it
 * through SaveClass under the key "Param01". Save turns each PhysicalAddress into a wrapper
 * holding the address as a 64-bit integer parsed from its hex text. Load reads those wrappers
 * back, formats each integer as twelve hex digits and parses that into a PhysicalAddress,
 * replacing the list only when a non-null list was read. Load and Save both catch any exception
 * and write a trace line instead.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Quasaren.Save;

namespace Quasaren.Devices
{
    [System.Serializable]
    public class CalsavexBaseForPhysicalAddress
    {
        public List<PhysicalAddress> AllowedMacList;
        public CalsavexBaseForPhysicalAddress()
        {
            AllowedMacList = new List<PhysicalAddress>();
        }

        /// <summary>
        /// Accepts exactly twelve hex digits with no separators, such as "001A2B3C4D5E"; a null
        /// argument throws on Length.
        /// </summary>
        public static bool IsValidMacAdress(string MacText)
        {
            bool check = MacText.Length == 12;
            string pattern = @"^[0-9A-Fa-f]+$";
            check = check && System.Text.RegularExpressions.Regex.IsMatch(MacText, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return check;
        }

        /// <summary>
        /// Accepts six hex pairs with an optional ':' or '-' after each of the first five, so
        /// "00:1A:2B:3C:4D:5E", "001A2B3C4D5E" and mixed separators all pass.
        /// </summary>
        public static bool IsValidMacAdressNewVersion(string MacText)
        {
            string pattern = @"^([0-9A-Fa-f]{2}[:-]?){5}[0-9A-Fa-f]{2}$";
            bool check = System.Text.RegularExpressions.Regex.IsMatch(MacText, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return check;
        }

        public bool ContainsMac(PhysicalAddress MacToCheck)
        {
            // PhysicalAddress equality compares address bytes, so a separately parsed copy of an
            // allowed address still matches.
            bool contains = AllowedMacList.Contains(MacToCheck);
            return contains;
        }

        public void Load()
        {
            try
            {
                List<PhysicalAddressToSerialize> PhysicalAddressAsMaclist;
                SaveClass.LoadFromBinary<List<PhysicalAddressToSerialize>>("Param01", out PhysicalAddressAsMaclist);
                if(PhysicalAddressAsMaclist != null)
                AllowedMacList = ConvertFromSerializableData(PhysicalAddressAsMaclist);
            }
            catch (System.Exception)
            {
                System.Diagnostics.Trace.WriteLine("ERROR in: " + GetType().ToString());
            }
        }

        public void Save()
        {
            try
            {
                List<PhysicalAddressToSerialize> serializableList = ConvertToSerializableData(AllowedMacList);
                SaveClass.SaveAsBinary("Param01", serializableList, false, false);
            }
            catch (System.Exception)
            {
                System.Diagnostics.Trace.WriteLine("ERROR in: " + GetType().ToString());
            }
        }

        [System.Serializable]
        public class PhysicalAddressToSerialize
        {
            public long MacAsInt { get { return macAsInt; } }
            /// <summary>
            /// Only macAsInt is serialized, so the text form is empty after loading.
            /// </summary>
            [System.NonSerialized]
            string mac = "";
            long macAsInt = -1;
            private PhysicalAddressToSerialize() { }
            public PhysicalAddressToSerialize(string temp)
            {
                mac = temp;
                // PhysicalAddress text has no separators, and six bytes fit in 48 bits, so
                // "001A2B3C4D5E" becomes 0x1A2B3C4D5E without overflow.
                macAsInt = long.Parse(temp, System.Globalization.NumberStyles.HexNumber);
            }
        }

        static List<PhysicalAddressToSerialize> ConvertToSerializableData(List<PhysicalAddress> PA_List)
        {
            List<PhysicalAddressToSerialize> OutList = new List<PhysicalAddressToSerialize>();

            foreach (PhysicalAddress item in PA_List)
                OutList.Add(new PhysicalAddressToSerialize(item.ToString()));

            return OutList;
        }

        static List<PhysicalAddress> ConvertFromSerializableData(List<PhysicalAddressToSerialize> SerializableList)
        {
            List<PhysicalAddress> OutList = new List<PhysicalAddress>();

            foreach (PhysicalAddressToSerialize item in SerializableList)
            {
                // "X12" pads to twelve digits, restoring leading zeros the integer dropped, e.g.
                // 0x1A2B3C4D5E gives "001A2B3C4D5E".
                string AsString = item.MacAsInt.ToString("X12");
                OutList.Add(PhysicalAddress.Parse(AsString));
            }
            return OutList;
        }
    }
}
