/*
 * Decodes the payload bytes of Texecom panel replies into typed results, with one static method
 * per reply kind. Most methods hand the bytes to a result type's constructor; zone status, LCD
 * text, the log pointer and the panel clock are decoded here. Callers pass only the significant
 * bytes and, for ranged replies, the first zone, block or flag they requested, so the decoded
 * items can be numbered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Utilities.ExtensionMethods;

namespace IntegrationsCommunication.Texecom
{
    internal class TexecomResultFuncs
    {
        /// <summary>
        /// Reads no bytes and always reports success.
        /// </summary>
        internal static bool GetBasicReplyStatus()
        {
            return true;
        }

        /// <summary>
        /// Each zone takes two bytes, so at least 2 × numberOfZones bytes are needed. Example:
        /// startZone 5 and numberOfZones 3 give zones 5, 6 and 7 from bytes 0–1, 2–3 and 4–5.
        /// </summary>
        internal static List<ZoneStatus> GetZoneStatus(byte[] significantBytes, int startZone, int numberOfZones)
        {
            List<ZoneStatus> zonesBasicInfo = new List<ZoneStatus>();
            int byteIndex = 0;

            for (int i = startZone; i < numberOfZones + startZone; i++)
            {
                zonesBasicInfo.Add(new ZoneStatus(i, significantBytes[byteIndex], significantBytes[byteIndex + 1]));
                byteIndex = byteIndex + 2;
            }

            return zonesBasicInfo;
        }

        /// <summary>
        /// Splits the payload with GetDividedParts into numberOfZones parts and numbers them in
        /// order, starting from startZone.
        /// </summary>
        internal static List<ZoneInformation> GetZoneInformation(byte[] significantBytes, int startZone, int numberOfZones)
        {
            List<ZoneInformation> zonesInformation = new List<ZoneInformation>();
            List<byte[]> dividedParts = significantBytes.GetDividedParts(numberOfZones);

            int zoneIndex = 0;
            foreach (byte[] part in dividedParts)
            {
                ZoneInformation zoneInfo = new ZoneInformation(startZone + zoneIndex, dividedParts[zoneIndex]);

                zonesInformation.Add(zoneInfo);
                zoneIndex = zoneIndex + 1;
            }

            return zonesInformation;
        }

        internal static SystemStatus GetSystemStatus(byte[] significantBytes, int startBlock)
        {
            return new SystemStatus(startBlock, significantBytes);
        }

        internal static PartitionStatus GetPartitionStatus(byte[] significantBytes, int startFlag, int numberOfFlags)
        {
            return new PartitionStatus(startFlag, numberOfFlags, significantBytes);
        }

        /// <summary>
        /// The payload is split into two parts decoded as ASCII, one string per display line.
        /// </summary>
        internal static string[] GetLCDDisplay(byte[] significantBytes)
        {
            string[] str = new string[2];
            List<byte[]> dividedParts = significantBytes.GetDividedParts(2);

            for (int i=0; i < 2; i++)
            {
                str[i] = Encoding.ASCII.GetString(dividedParts[i]);
            }

            return str;
        }

        /// <summary>
        /// Little-endian 16-bit value where byte 0 is the low byte. Example: bytes 0x34 and 0x12
        /// give 0x12 × 256 + 0x34 = 4660.
        /// </summary>
        internal static int GetLogPointer(byte[] significantBytes)
        {
            byte ret = significantBytes[0];
            return significantBytes[1]*256 + ret;
        }

        internal static EventLogData GetLogAsData(byte[] significantBytes, int logAddress, TexecomControlPanel controlPanel)
        {
            EventLogData elogData = new EventLogData(significantBytes, logAddress, controlPanel.PanelType);

            return elogData;
        }

        internal static string GetLogAsText(byte[] significantBytes)
        {
            return Encoding.ASCII.GetString(significantBytes);
        }

        internal static OutputStatus GetOutputStatus(byte[] significantBytes)
        {            
            return new OutputStatus(significantBytes);
        }

        internal static PanelIdentification GetPanelIdentification(byte[] significantBytes)
        {
            return new PanelIdentification(significantBytes);
        }

        /// <summary>
        /// The byte order is day, month, years after 2000, hour and minute, and seconds are always
        /// 0. A value out of range for DateTime, such as month 0, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static DateTime GetPanelTimeAndDate(byte[] significantBytes)
        {
            return new DateTime(significantBytes[2]+2000, (int)significantBytes[1], (int)significantBytes[0], (int)significantBytes[3], (int)significantBytes[4], 0);
        }

        internal static Voltages GetVoltages(byte[] significantBytes)
        {
            return new Voltages(significantBytes);
        }
    }
}
