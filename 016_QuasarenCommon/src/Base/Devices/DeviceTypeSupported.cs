/*
 * Builds two static lookup tables keyed by DeviceType and answers queries from them. One table
 * holds a display name for each type. The other holds a flag saying whether that type is offered
 * in the current run mode. The static constructor fills both through UpdateSupportedDevices, which
 * takes one of two paths. The server path seeds every enum member with its own name and false,
 * then applies a long hand-written list. The client path runs the server path, clears every flag,
 * then enables a short fixed set. Separately, model-name strings are matched against per-series
 * regular expressions to decide which camera series a model belongs to, and instances wrap one
 * DeviceType so it can be shown and sorted by its display name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.IO;
using Quasaren.Common.Enums;
using Quasaren.Common.Static;
using Version = Quasaren.Common.Static.Version;

namespace Quasaren.Common.Base.Devices
{
    /// <summary>
    /// Wraps a single DeviceType for display. ToString yields its entry in the name table, and
    /// CompareTo compares those strings, so a list of these sorts alphabetically by display text
    /// rather than by enum value.
    /// </summary>
    public class DeviceTypeSupported : IComparable
    {
        /// <summary>
        /// The wrapped type. It is public and writable, and ToString reads it on every call, so
        /// changing it changes both what the instance shows and where it sorts.
        /// </summary>
        public DeviceType deviceType;
        /// <summary>
        /// Set once by the static constructor from whether a configuration file exists. It starts
        /// false and stays false if resolving the path or checking the file throws.
        /// </summary>
        private static bool ExtendedSupportedMode = false;

        /// <summary>
        /// Runs once, before the class is first used. The two dictionaries declared further down
        /// already exist here, because C# runs every static field initializer before the static
        /// constructor body, so the rebuild at the end has tables to write into.
        /// </summary>
        static DeviceTypeSupported()
        {
            // Any exception from building the path or checking the file is swallowed, so a failure
            // here never stops the device tables from being built below.
            try
            {
                // Only the existence of this file matters; its contents are never read in this
                // class.
                string filename = Paths.FileConfiguration_path("DeveloperConfig", "Extended.nconfig");
                // File.Exists returns false rather than throwing for a missing, malformed or
                // inaccessible path, so the catch mainly guards the path lookup on the line above.
                ExtendedSupportedMode = File.Exists(filename);
            }
            catch (Exception) { }

            // Builds both tables for the current run mode. This call is what gives every
            // DeviceType member a key before any query method indexes the tables.
            UpdateSupportedDevices();
        }

        /// <summary>
        /// Only stores the type and does not check for a table entry. ToString on a value outside
        /// the enum's defined members would therefore throw KeyNotFoundException.
        /// </summary>
        public DeviceTypeSupported(DeviceType dt)
        {
            deviceType = dt;
        }

        /// <summary>
        /// Display name per DeviceType. Every defined member gets a key on each rebuild, and the
        /// same dictionary object is reused across rebuilds, so references handed out by the
        /// Dictionary property stay current.
        /// </summary>
        static Dictionary<DeviceType, string> dictionary = new Dictionary<DeviceType, string>();
        /// <summary>
        /// Whether each DeviceType is currently offered. Query methods index it directly with
        /// supported[type], which relies on the seeding loop having added a key for every defined
        /// member.
        /// </summary>
        static Dictionary<DeviceType, bool> supported = new Dictionary<DeviceType, bool>();
        /// <summary>
        /// Hand-written table of display names and server-mode flags. It writes only through the
        /// indexer, so it adds or overwrites keys and never throws on a repeat; if a type appeared
        /// twice, the later pair would win. It is called after the seeding loop in
        /// SetDevicesSupportedByServer, so types absent from this list keep their enum name and a
        /// false flag.
        /// </summary>
        private static void SetSupportedDevices()
        {
            // Each entry is a pair of writes for the same key: the text shown to the user and the
            // support flag. Flags are either literals or expressions read at build time, so
            // rebuilding with different Version values can give different results.
            dictionary[DeviceType.DeviceVideoServerIpUdp1ch] = "NVIP-VS101";
            supported[DeviceType.DeviceVideoServerIpUdp1ch] = true;

            dictionary[DeviceType.DeviceVideoServerIpUdp2ch] = "NVIP-VS102";
            supported[DeviceType.DeviceVideoServerIpUdp2ch] = true;

            // The first group of entries is fixed to true here. A client-mode build clears these
            // flags, because its loop sets every flag to false before enabling its own short set.
            dictionary[DeviceType.DeviceVideoServerIpUdp4ch] = "NVIP-VS104";
            supported[DeviceType.DeviceVideoServerIpUdp4ch] = true;

            dictionary[DeviceType.DeviceVideoServerIpUdpIPC1ch] = "NVIP-CAM";
            // A flag set to Version.TestMode is true only while test mode is on. With it off, the
            // type keeps its display name but is left out of every list built from the flags, such
            // as GetSupportedIpDevices and the series lists.
            supported[DeviceType.DeviceVideoServerIpUdpIPC1ch] = Version.TestMode;

            dictionary[DeviceType.DeviceVideoServerIpUdp1chLite] = "NVIP-VS101LITE";
            supported[DeviceType.DeviceVideoServerIpUdp1chLite] = true;

            // Series detection never reads these display strings, but a model name of the same
            // shape as this one would match no series. Every pattern needs either a digit straight
            // after "NVIP-" or a hyphen after the letters, and "HDN" is followed by 4, so
            // GetDeviceSeriesOfModel would return UNKNOWN.
            dictionary[DeviceType.NVIP_HDN4000] = "NVIP-HDN4000";
            supported[DeviceType.NVIP_HDN4000] = true;

            dictionary[DeviceType.NVIP_HDN5000] = "NVIP-HDN5000";
            supported[DeviceType.NVIP_HDN5000] = true;





            // Within this class the display strings are read only by ToString, CompareTo and
            // GetTypeDeviceName. The regex methods further down work on model names passed in by
            // callers.
            dictionary[DeviceType.NVIP_TC2400D_MPX1_3] = "NVIP-TC2400D/MPX1.3";
            supported[DeviceType.NVIP_TC2400D_MPX1_3] = true;

            dictionary[DeviceType.NVIP_TC5400C] = "NVIP-TC5400C";
            supported[DeviceType.NVIP_TC5400C] = true;

            dictionary[DeviceType.NVIP_TDN3400H_IRH3] = "NVIP-TDN3400H/IR-3";
            supported[DeviceType.NVIP_TDN3400H_IRH3] = true;

            dictionary[DeviceType.NVIP_TC5401C_MPX2_0] = "NVIP-Txx5401C/MPX2.0";
            supported[DeviceType.NVIP_TC5401C_MPX2_0] = true;

            dictionary[DeviceType.NVIP_TDN4401V_IR_MPX2_0] = "NVIP-TDN4401V/IR/MPX2.0";
            supported[DeviceType.NVIP_TDN4401V_IR_MPX2_0] = true;

            // Gated on test mode like the other Version.TestMode entries. The display string has
            // no bearing on IsDeviceSubmodelCorrect, which builds its own pattern from the type.
            dictionary[DeviceType.HuntIPC] = "NVIP-TC/TDNxxxx";
            supported[DeviceType.HuntIPC] = Version.TestMode;

            dictionary[DeviceType.NVIP_TDN3401H_IR_MPX2_0] = "NVIP-TDN3401H/IR/MPX2.0";
            supported[DeviceType.NVIP_TDN3401H_IR_MPX2_0] = true;

            dictionary[DeviceType.NVIP_TC2401D_MPX1_0] = "NVIP-Txx2401D/xx/MPX1.0";
            supported[DeviceType.NVIP_TC2401D_MPX1_0] = true;

            dictionary[DeviceType.NVIP_TDN5410CMPX1_0] = "NVIP-TDN5410CMPX1.0";
            supported[DeviceType.NVIP_TDN5410CMPX1_0] = true;

            dictionary[DeviceType.NVIP_ATM200] = "NVIP-ATM200";
            supported[DeviceType.NVIP_ATM200] = true;

            dictionary[DeviceType.NVIP_Nvc] = "NVIP-Nvc";
            supported[DeviceType.NVIP_Nvc] = true;


            dictionary[DeviceType.NVIP_SD] = "NVIP-SD";
            supported[DeviceType.NVIP_SD] = Version.TestMode;

            dictionary[DeviceType.NVIP_SD1018DN_MPX1_3] = "NVIP-1DN6118SD";
            supported[DeviceType.NVIP_SD1018DN_MPX1_3] = true;

            dictionary[DeviceType.NVIP_2DN6010SD_MPX2_0] = "NVIP-2DN6010SD";
            supported[DeviceType.NVIP_2DN6010SD_MPX2_0] = true;

            dictionary[DeviceType.NVIP_DN6137SD_MPX0_3] = "NVIP-DN6137SD";
            supported[DeviceType.NVIP_DN6137SD_MPX0_3] = true;

            dictionary[DeviceType.NVIP_2DN6020SD] = "NVIP-2DN6020SD";
            supported[DeviceType.NVIP_2DN6020SD] = true;

            // Types of every kind share this one table. Within this class the only distinctions
            // between kinds are the numeric range in GetSupportedPCIDevices and the fixed lists in
            // GetSeriesOfCameras and GetSeriesOfNvr.
            dictionary[DeviceType.DSC_alarm_serial] = "DSC alarm serial";
            supported[DeviceType.DSC_alarm_serial] = true;

            dictionary[DeviceType.NVIP_2C2011D] = "NVIP-2C2011D-P";
            supported[DeviceType.NVIP_2C2011D] = true;

            dictionary[DeviceType.NVIP_2DN2001D] = "NVIP-2DN2001D";
            supported[DeviceType.NVIP_2DN2001D] = true;

            dictionary[DeviceType.NVIP_2DN5001C] = "NVIP-2DN5001C-1P";
            supported[DeviceType.NVIP_2DN5001C] = true;

            dictionary[DeviceType.NVIP_2DN3001H_IR] = "NVIP-2DN3001H/IR-2P";
            supported[DeviceType.NVIP_2DN3001H_IR] = true;

            dictionary[DeviceType.NVIP_2DN4001V_IRH] = "NVIP-2DN4001V/IRH-2P";
            supported[DeviceType.NVIP_2DN4001V_IRH] = true;


            // Where a display string carries a second name in parentheses, the whole string is
            // what ToString returns and what CompareTo sorts on.
            dictionary[DeviceType.NVIP_2DN5018CZ] = "NVIP-2DN7018CZ-2P(NVIP-2DN5018CZ-2P)";
            supported[DeviceType.NVIP_2DN5018CZ] = true;

            dictionary[DeviceType.NVIP_5DN5001C1P] = "NVIP-5DN7000C-1P(NVIP-5DN5001C-1P)";
            supported[DeviceType.NVIP_5DN5001C1P] = true;

            dictionary[DeviceType.NVIP_2DN6020SD2P] = "NVIP-2DN7020SD-2P(NVIP-2DN6020SD-2P)";
            supported[DeviceType.NVIP_2DN6020SD2P] = true;

            dictionary[DeviceType.NVIP_5DN2021DIR2P] = "NVIP-5DN7021D/IR-2P(NVIP-5DN2021D/IR-2P)";
            supported[DeviceType.NVIP_5DN2021DIR2P] = true;

            dictionary[DeviceType.NVIP_2DN2002DIR2P] = "NVIP-2DN2002D/IR-2P";
            supported[DeviceType.NVIP_2DN2002DIR2P] = true;


            dictionary[DeviceType.NVIP_2DN5001C_RS] = "NVIP-2DN5001C-2P_RS";
            supported[DeviceType.NVIP_2DN5001C_RS] = true;

            dictionary[DeviceType.NVIP_5C2011DP] = "NVIP-5C7000D-P (NVIP-5C2011D-P)";
            supported[DeviceType.NVIP_5C2011DP] = true;


            dictionary[DeviceType.NVIP_2DN3002HIR2P] = "NVIP-2DN3002H/IR-2P";
            supported[DeviceType.NVIP_2DN3002HIR2P] = true;

            dictionary[DeviceType.NVIP_2DN3003HIR2P] = "NVIP-2DN3003H/IR-2P";
            supported[DeviceType.NVIP_2DN3003HIR2P] = true;

            dictionary[DeviceType.NVIP_2DN3004HIR2P] = "NVIP-2DN3004H/IR-2P";
            supported[DeviceType.NVIP_2DN3004HIR2P] = true;

            dictionary[DeviceType.NVIP_5DN3001HIRH2P] = "NVIP-5DN3001H/IRH-2P";
            supported[DeviceType.NVIP_5DN3001HIRH2P] = true;
            dictionary[DeviceType.NVIP_5DN4001VIRH2P] = "NVIP-5DN4001V/IRH-2P";
            supported[DeviceType.NVIP_5DN4001VIRH2P] = true;

            dictionary[DeviceType.NVIP_3C7000DP] = "NVIP-3C7000D-P";
            supported[DeviceType.NVIP_3C7000DP] = true;

            // Series membership is never taken from these keys; GetDeviceSeriesOfModel works only
            // from a model string. A name shaped like "NVIP-3DN7000C-1P" fails every series
            // pattern. In the compact form the digit after "DN" is 7, which only the switched-off
            // NVIP_7000 would accept, and the hyphenated form needs a hyphen after "DN". The call
            // therefore returns UNKNOWN.
            dictionary[DeviceType.NVIP_3DN7000C1P] = "NVIP-3DN7000C-1P";
            supported[DeviceType.NVIP_3DN7000C1P] = true;

            dictionary[DeviceType.NVIP_3DN7000VIRH2P] = "NVIP-3DN7000V/IRH-2P";
            supported[DeviceType.NVIP_3DN7000VIRH2P] = true;

            dictionary[DeviceType.NVIP_6DN7000C1P] = "NVIP-6DN7000C-1P";
            supported[DeviceType.NVIP_6DN7000C1P] = true;

            dictionary[DeviceType.NVIP_8DN7560HIRH2P] = "NVIP-8DN7560H/IRH-2P";
            supported[DeviceType.NVIP_8DN7560HIRH2P] = true;

            dictionary[DeviceType.NVIP_3DN7020DIR2P] = "NVIP-3DN7020D/IR-2P";
            supported[DeviceType.NVIP_3DN7020DIR2P] = true;

            dictionary[DeviceType.NVIP_2DN7120SD2P] = "NVIP-2DN7120SD-2P";
            supported[DeviceType.NVIP_2DN7120SD2P] = true;

            dictionary[DeviceType.NVIP_3DN7500VIRH2P] = "NVIP-3DN7500V/IRH-2P";
            supported[DeviceType.NVIP_3DN7500VIRH2P] = true;

            dictionary[DeviceType.NVIP_5DN7500VIRH2P] = "NVIP-5DN7500V/IRH-2P";
            supported[DeviceType.NVIP_5DN7500VIRH2P] = true;

            dictionary[DeviceType.NVIP_3DN7560HIRH2P] = "NVIP-3DN7560H/IRH-2P";
            supported[DeviceType.NVIP_3DN7560HIRH2P] = true;

            dictionary[DeviceType.NVIP_5DN7560HIRH2P] = "NVIP-5DN7560H/IRH-2P";
            supported[DeviceType.NVIP_5DN7560HIRH2P] = true;

            dictionary[DeviceType.NVIP_3DN7540DIRH2P] = "NVIP-3DN7540D/IRH-2P";
            supported[DeviceType.NVIP_3DN7540DIRH2P] = true;

            dictionary[DeviceType.NVIP_2DN7030SD2P] = "NVIP-2DN7030SD-2P";
            supported[DeviceType.NVIP_2DN7030SD2P] = true;

            dictionary[DeviceType.NVIP_3DN7040HIRH2P] = "NVIP-3DN7040H/IRH-2P";
            supported[DeviceType.NVIP_3DN7040HIRH2P] = true;

            dictionary[DeviceType.NVIP_3DN7540HIRH2P] = "NVIP-3DN7540H/IRH-2P";
            supported[DeviceType.NVIP_3DN7540HIRH2P] = true;

            dictionary[DeviceType.NVIP_3C7520VP] = "NVIP-3C7520V-P";
            supported[DeviceType.NVIP_3C7520VP] = true;

            dictionary[DeviceType.NVIP_3DN7030SD2P] = "NVIP-3DN7030SD-2P";
            supported[DeviceType.NVIP_3DN7030SD2P] = true;

            dictionary[DeviceType.NVIP_2DN7460HIR2P] = "NVIP-2DN7460H/IRH-2P";
            supported[DeviceType.NVIP_2DN7460HIR2P] = true;

            dictionary[DeviceType.NVIP_2DN7400C1P] = "NVIP-2DN7400C-1P";
            supported[DeviceType.NVIP_2DN7400C1P] = true;

            dictionary[DeviceType.NVIP_4DN7000C1P] = "NVIP-4DN7000C-1P";
            supported[DeviceType.NVIP_4DN7000C1P] = true;

            dictionary[DeviceType.NVIP_12DN7021VIR1P] = "NVIP-12DN7021V/IR-1P";
            supported[DeviceType.NVIP_12DN7021VIR1P] = true;

            dictionary[DeviceType.NVIP_12DN7023VIR1P] = "NVIP-12DN7023V/IR-1P";
            supported[DeviceType.NVIP_12DN7023VIR1P] = true;

            dictionary[DeviceType.NVIP_12DN7560VIRH2P] = "NVIP-12DN7560V/IRH-2P";
            supported[DeviceType.NVIP_12DN7560VIRH2P] = true;

            dictionary[DeviceType.NVIP_3DN7030SDIRH2P] = "NVIP-3DN7030SD/IRH-2P";
            supported[DeviceType.NVIP_3DN7030SDIRH2P] = true;

            dictionary[DeviceType.NVIP_8DN7560VIRH2P] = "NVIP-8DN7560V/IRH-2P";
            supported[DeviceType.NVIP_8DN7560VIRH2P] = true;

            dictionary[DeviceType.NVIP_4DN7540DIR2P] = "NVIP-4DN7540D/IR-2P";
            supported[DeviceType.NVIP_4DN7540DIR2P] = true;


            dictionary[DeviceType.NVIP_2DN5021H_IRH_1P_LPR] = "NVIP-2DN5021H/IRH-1P/LPR";
            supported[DeviceType.NVIP_2DN5021H_IRH_1P_LPR] = true;

            // Worked example for the optional leading 1 in the compact pattern.
            // "NVIP-12DN5060V/IRH-2P" checked against series 5 matches like this: [1]? takes "1",
            // the single digit takes "2", the letters take "DN", the series digit matches "5" and
            // the last three digits are "060". The result is NVIP_5000.
            dictionary[DeviceType.NVIP_12DN5060V_IRH_2P] = "NVIP-12DN5060V/IRH-2P";
            supported[DeviceType.NVIP_12DN5060V_IRH_2P] = true;

            dictionary[DeviceType.NVIP_3DN3010HIRH1P] = "NVIP-3DN3010H/IRH-1P";
            supported[DeviceType.NVIP_3DN3010HIRH1P] = true;

            dictionary[DeviceType.NVIP_3DN2010DIR1P] = "NVIP-3DN2010D/IR-1P";
            supported[DeviceType.NVIP_3DN2010DIR1P] = true;

            dictionary[DeviceType.NVIP_3DN4010VIRH1P] = "NVIP-3DN4010V/IRH-1P";
            supported[DeviceType.NVIP_3DN4010VIRH1P] = true;



            // Display names with a parenthesized alternative are stored as one plain string. No
            // code here splits or parses them.
            dictionary[DeviceType.NVIP_5DN5000D_IR_1P] = "NVIP-5DN5001D/IR-1P (NVIP-5DN5000D/IR-1P)";
            supported[DeviceType.NVIP_5DN5000D_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN5000D_IR_1P] = "NVIP-3DN5001D/IR-1P (NVIP-3DN5000D/IR-1P)";
            supported[DeviceType.NVIP_3DN5000D_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN5000D_IR_1P] = "NVIP-2DN5001D/IR-1P (NVIP-2DN5000D/IR-1P)";
            supported[DeviceType.NVIP_2DN5000D_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN5000H_IR_1P] = "NVIP-5DN5001H/IR-1P (NVIP-5DN5000H/IR-1P)";
            supported[DeviceType.NVIP_5DN5000H_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN5000H_IR_1P] = "NVIP-3DN5001H/IR-1P (NVIP-3DN5000H/IR-1P)";
            supported[DeviceType.NVIP_3DN5000H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN5000H_IR_1P] = "NVIP-2DN5001H/IR-1P (NVIP-2DN5000H/IR-1P)";
            supported[DeviceType.NVIP_2DN5000H_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN5020H_IR_1P] = "NVIP-5DN5021H/IRH-1P (NVIP-5DN5020H/IR-1P)";
            supported[DeviceType.NVIP_5DN5020H_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN5020H_IR_1P] = "NVIP-3DN5021H/IRH-1P (NVIP-3DN5020H/IR-1P)";
            supported[DeviceType.NVIP_3DN5020H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN5020H_IR_1P] = "NVIP-2DN5021H/IRH-1P (NVIP-2DN5020H/IR-1P)";
            supported[DeviceType.NVIP_2DN5020H_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN5040V_IR_1P] = "NVIP-5DN5041V/IRH-1P (NVIP-5DN5040V/IR-1P)";
            supported[DeviceType.NVIP_5DN5040V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN5040V_IR_1P] = "NVIP-3DN5041V/IRH-1P (NVIP-3DN5040V/IR-1P)";
            supported[DeviceType.NVIP_3DN5040V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN5040V_IR_1P] = "NVIP-2DN5041V/IRH-1P (NVIP-2DN5040V/IR-1P)";
            supported[DeviceType.NVIP_2DN5040V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN5000V_IR_1P] = "NVIP-2DN5001V/IRH-1P (NVIP-2DN5000V/IR-1P)";
            supported[DeviceType.NVIP_2DN5000V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN5000V_IR_1P] = "NVIP-3DN5001V/IRH-1P (NVIP-3DN5000V/IR-1P)";
            supported[DeviceType.NVIP_3DN5000V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN5020V_IR_1P] = "NVIP-2DN5021V/IR-1P (NVIP-2DN5020V/IR-1P)";
            supported[DeviceType.NVIP_2DN5020V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN5000V_IR_1P] = "NVIP-1DN5001V/IRH-1P (NVIP-1DN5000V/IR-1P)";
            supported[DeviceType.NVIP_1DN5000V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN5000H_IR_1P] = "NVIP-1DN5001H/IRH-1P (NVIP-1DN5000H/IR-1P)";
            supported[DeviceType.NVIP_1DN5000H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN5022SD_IRH_2P] = "NVIP-2DN5022SD/IRH-2";
            supported[DeviceType.NVIP_2DN5022SD_IRH_2P] = true;

            dictionary[DeviceType.NVIP_6DN5060V_IRH_2P] = "NVIP-6DN5060V/IRH-2P";
            supported[DeviceType.NVIP_6DN5060V_IRH_2P] = true;

            dictionary[DeviceType.NVIP_2DN5020SD_IRH_2] = "NVIP-2DN5020SD/IRH-2";
            supported[DeviceType.NVIP_2DN5020SD_IRH_2] = true;

            // Traced through GetDeviceSeriesOfModel, "NVIP-4DN5002H/IRH-1P" gives NVIP_5000.
            // Series 2 and 3 fail because the digit after "DN" is 5. Series 4 uses the hyphenated
            // form and fails because "DN" is not followed by a hyphen. Series 5 then matches on 5
            // and "002".
            dictionary[DeviceType.NVIP_4DN5002H_IRH_1P] = "NVIP-4DN5002H/IRH-1P";
            supported[DeviceType.NVIP_4DN5002H_IRH_1P] = true;

            dictionary[DeviceType.NVIP_4DN5042V_IRH_2P] = "NVIP-4DN5042V/IRH-2P";
            supported[DeviceType.NVIP_4DN5042V_IRH_2P] = true;

            dictionary[DeviceType.NVIP_T500XH_1P] = "NVIP-T500XH-1P";
            supported[DeviceType.NVIP_T500XH_1P] = true;

            dictionary[DeviceType.NVIP_6DN5021H_IRH_1P] = "NVIP-6DN5021H/IRH-1P";
            supported[DeviceType.NVIP_6DN5021H_IRH_1P] = true;

            dictionary[DeviceType.NVIP_2DN5022_DPT_2] = "NVIP-2DN5022/DPT-1";
            supported[DeviceType.NVIP_2DN5022_DPT_2] = true;

            dictionary[DeviceType.NVIP_T51_DPT_2] = "NVIP-T5X/DPT-1";
            supported[DeviceType.NVIP_T51_DPT_2] = true;

            dictionary[DeviceType.NVIP_6DN5022H_IRH_1P] = "NVIP-6DN5022H/IRH-1P";
            supported[DeviceType.NVIP_6DN5022H_IRH_1P] = true;

            dictionary[DeviceType.NVIP_2DN5120SD_IRH_2] = "NVIP-2DN5120SD/IRH-2";
            supported[DeviceType.NVIP_2DN5120SD_IRH_2] = true;

            dictionary[DeviceType.NVIP_3DN5030SD_IRH_2] = "NVIP-3DN5030SD/IRH-2";
            supported[DeviceType.NVIP_3DN5030SD_IRH_2] = true;

            dictionary[DeviceType.NVIP_4DN5002V_IRH_1P] = "NVIP-4DN5002V/IRH-1P";
            supported[DeviceType.NVIP_4DN5002V_IRH_1P] = true;



            // Like the other literal-true entries, this flag does not depend on test mode or
            // platform in server mode.
            dictionary[DeviceType.NVIP_2C5000ATM] = "NVIP-2C5000ATM";
            supported[DeviceType.NVIP_2C5000ATM] = true;

            // Gated on test mode, so with it off this type appears only in the name table.
            dictionary[DeviceType.tvtModel1] = "NVIP-model1";
            supported[DeviceType.tvtModel1] = Version.TestMode;

            dictionary[DeviceType.NVIP_1DN3020V_IR_1P] = "NVIP-1DN3020V";
            supported[DeviceType.NVIP_1DN3020V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3020V_IR_1P] = "NVIP-2DN3020V";
            supported[DeviceType.NVIP_2DN3020V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3040V_IR_1P] = "NVIP-1DN3040V";
            supported[DeviceType.NVIP_1DN3040V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3040V_IR_1P] = "NVIP-2DN3040V";
            supported[DeviceType.NVIP_2DN3040V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3000H_IR_1P] = "NVIP-1DN3000H";
            supported[DeviceType.NVIP_1DN3000H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3000H_IR_1P] = "NVIP-2DN3000H";
            supported[DeviceType.NVIP_2DN3000H_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3020H_IR_1P] = "NVIP-1DN3020H";
            supported[DeviceType.NVIP_1DN3020H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3020H_IR_1P] = "NVIP-2DN3020H";
            supported[DeviceType.NVIP_2DN3020H_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3000VIR1P] = "NVIP-1DN3000V";
            supported[DeviceType.NVIP_1DN3000VIR1P] = true;

            dictionary[DeviceType.NVIP_1DN3001VIR1P] = "NVIP-1DN3001V";
            supported[DeviceType.NVIP_1DN3001VIR1P] = true;

            dictionary[DeviceType.NVIP_2DN3000VIR1P] = "NVIP-2DN3000V";
            supported[DeviceType.NVIP_2DN3000VIR1P] = true;

            dictionary[DeviceType.NVIP_2DN3001VIR1P] = "NVIP-2DN3001V";
            supported[DeviceType.NVIP_2DN3001VIR1P] = true;

            dictionary[DeviceType.NVIP_1DN3040HIR1P] = "NVIP-1DN3040H";
            supported[DeviceType.NVIP_1DN3040HIR1P] = true;

            dictionary[DeviceType.NVIP_3DN3050H_IR_1P] = "NVIP-3DN3050H";
            supported[DeviceType.NVIP_3DN3050H_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3051H_IR_1P] = "NVIP-3DN3051H";
            supported[DeviceType.NVIP_3DN3051H_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3050V_IR_1P] = "NVIP-3DN3050V";
            supported[DeviceType.NVIP_3DN3050V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3051V_IR_1P] = "NVIP-3DN3051V";
            supported[DeviceType.NVIP_3DN3051V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3052V_IR_1P] = "NVIP-3DN3052V";
            supported[DeviceType.NVIP_3DN3052V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3052H_IR_1P] = "NVIP-3DN3052H";
            supported[DeviceType.NVIP_3DN3052H_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3000H_IR_1P_II] = "NVIP-1DN3000H-II";
            supported[DeviceType.NVIP_1DN3000H_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_3DN3011H_IR_1P] = "NVIP-3DN3011H";
            supported[DeviceType.NVIP_3DN3011H_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3012H_IR_1P] = "NVIP-3DN3012H";
            supported[DeviceType.NVIP_3DN3012H_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3012V_IR_1P] = "NVIP-3DN3012V";
            supported[DeviceType.NVIP_3DN3012V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3013V_IR_1P] = "NVIP-3DN3013V";
            supported[DeviceType.NVIP_3DN3013V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3014V_IR_1P] = "NVIP-3DN3014V";
            supported[DeviceType.NVIP_3DN3014V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3000V_IR_1P_II] = "NVIP-1DN3000V-II";
            supported[DeviceType.NVIP_1DN3000V_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_1DN3020H_IR_1P_II] = "NVIP-1DN3020H-II";
            supported[DeviceType.NVIP_1DN3020H_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_1DN3001V_IR_1P_II] = "NVIP-1DN3001V-II";
            supported[DeviceType.NVIP_1DN3001V_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_1DN3040V_IR_1P_II] = "NVIP-1DN3040V-II";
            supported[DeviceType.NVIP_1DN3040V_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_1DN3020V_IR_1P_II] = "NVIP-1DN3020V-II";
            supported[DeviceType.NVIP_1DN3020V_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_4DN3060H_IR_1P] = "NVIP-4DN3060H";
            supported[DeviceType.NVIP_4DN3060H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3060V_IR_1P] = "NVIP-4DN3060V";
            supported[DeviceType.NVIP_4DN3060V_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3061H_IR_1P] = "NVIP-4DN3061H";
            supported[DeviceType.NVIP_4DN3061H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3061V_IR_1P] = "NVIP-4DN3061V";
            supported[DeviceType.NVIP_4DN3061V_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3062V_IR_1P] = "NVIP-4DN3062V";
            supported[DeviceType.NVIP_4DN3062V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3000C_1P] = "NVIP-2DN3000C-1P";
            supported[DeviceType.NVIP_2DN3000C_1P] = true;

            dictionary[DeviceType.NVIP_2DN5002V_IRH_1P] = "NVIP-2DN5002V/IRH-1P";
            supported[DeviceType.NVIP_2DN5002V_IRH_1P] = true;

            dictionary[DeviceType.NVIP_2DN3030V_IR_1P] = "NVIP-2DN3030V";
            supported[DeviceType.NVIP_2DN3030V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3030H_IR_1P] = "NVIP-2DN3030H";
            supported[DeviceType.NVIP_2DN3030H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3031V_IR_1P] = "NVIP-2DN3031V";
            supported[DeviceType.NVIP_2DN3031V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3031H_IR_1P] = "NVIP-2DN3031H";
            supported[DeviceType.NVIP_2DN3031H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3032V_IR_1P] = "NVIP-2DN3032V";
            supported[DeviceType.NVIP_2DN3032V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3053H_IR_1P] = "NVIP-3DN3053H";
            supported[DeviceType.NVIP_3DN3053H_IR_1P] = true;

            // "NVIP-4DN3511H/IR-1P" resolves to NVIP_3000. Series 2 is tried first and fails at
            // the digit 3, then series 3 matches 3 followed by "511".
            dictionary[DeviceType.NVIP_4DN3511H_IR_1P] = "NVIP-4DN3511H/IR-1P";
            supported[DeviceType.NVIP_4DN3511H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3512H_IR_1P] = "NVIP-4DN3512H/IR-1P";
            supported[DeviceType.NVIP_4DN3512H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3513V_IR_1P] = "NVIP-4DN3513V/IR-1P";
            supported[DeviceType.NVIP_4DN3513V_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3514V_IR_1P] = "NVIP-4DN3514V/IR-1P";
            supported[DeviceType.NVIP_4DN3514V_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN3512H_IR_1P] = "NVIP-5DN3512H/IR-1P";
            supported[DeviceType.NVIP_5DN3512H_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN3512V_IR_1P] = "NVIP-5DN3512V/IR-1P";
            supported[DeviceType.NVIP_5DN3512V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3033V_IR_1P] = "NVIP-2DN3033V/IR-1P";
            supported[DeviceType.NVIP_2DN3033V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3034V_IR_1P] = "NVIP-2DN3034V/IR-1P";
            supported[DeviceType.NVIP_2DN3034V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3030H_IR_1P] = "NVIP-1DN3030H/IR-1P";
            supported[DeviceType.NVIP_1DN3030H_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3031H_IR_1P] = "NVIP-1DN3031H/IR-1P";
            supported[DeviceType.NVIP_1DN3031H_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3031V_IR_1P] = "NVIP-1DN3031V/IR-1P";
            supported[DeviceType.NVIP_1DN3031V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3032V_IR_1P] = "NVIP-1DN3032V/IR-1P";
            supported[DeviceType.NVIP_1DN3032V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3033V_IR_1P] = "NVIP-1DN3033V/IR-1P";
            supported[DeviceType.NVIP_1DN3033V_IR_1P] = true;

            dictionary[DeviceType.NVIP_1DN3034V_IR_1P] = "NVIP-1DN3034V/IR-1P";
            supported[DeviceType.NVIP_1DN3034V_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3513H_IR_1P] = "NVIP-4DN3513H/IR-1P";
            supported[DeviceType.NVIP_4DN3513H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3500C_2P] = "NVIP-4DN3500C-2P";
            supported[DeviceType.NVIP_4DN3500C_2P] = true;

            dictionary[DeviceType.NVIP_3DN3552H_IR_1P] = "NVIP-3DN3552H/IR-1P";
            supported[DeviceType.NVIP_3DN3552H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3515V_IR_1P] = "NVIP-4DN3515V/IR-1P";
            supported[DeviceType.NVIP_4DN3515V_IR_1P] = true;

            dictionary[DeviceType.NVIP_8DN3512V_IR_1P] = "NVIP-8DN3512V/IR-1P";
            supported[DeviceType.NVIP_8DN3512V_IR_1P] = true;

            dictionary[DeviceType.NVIP_8DN3512H_IR_1P] = "NVIP-8DN3512H/IR-1P";
            supported[DeviceType.NVIP_8DN3512H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3033V_IR_1P_II] = "NVIP-2DN3033V/IR-1P-II";
            supported[DeviceType.NVIP_2DN3033V_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_2DN3034V_IR_1P_II] = "NVIP-2DN3034V/IR-1P-II";
            supported[DeviceType.NVIP_2DN3034V_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_2DN3036V_IR_1P] = "NVIP-2DN3036V/IR-1P";
            supported[DeviceType.NVIP_2DN3036V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3038D_IR_1P] = "NVIP-2DN3038D/IR-1P";
            supported[DeviceType.NVIP_2DN3038D_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3516D_IR_1P] = "NVIP-4DN3516D/IR-1P";
            supported[DeviceType.NVIP_4DN3516D_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3037V_IR_1P] = "NVIP-2DN3037V/IR-1P";
            supported[DeviceType.NVIP_2DN3037V_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3517V_IR_1P] = "NVIP-4DN3517V/IR-1P";
            supported[DeviceType.NVIP_4DN3517V_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3552AH_IR_1P] = "NVIP-4DN3552AH/IR-1P";
            supported[DeviceType.NVIP_4DN3552AH_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3030H_IR_1P_II] = "NVIP-2DN3030H/IR-1P-II";
            supported[DeviceType.NVIP_2DN3030H_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_2DN3036H_IR_1P] = "NVIP-2DN3036H/IR-1P";
            supported[DeviceType.NVIP_2DN3036H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3031H_IR_1P_II] = "NVIP-2DN3031H/IR-1P-II";
            supported[DeviceType.NVIP_2DN3031H_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_2DN3031V_IR_1P_II] = "NVIP-2DN3031V/IR-1P-II";
            supported[DeviceType.NVIP_2DN3031V_IR_1P_II] = true;

            dictionary[DeviceType.NVIP_3DN3520SD_IR_2_II] = "NVIP-3DN3520SD/IR-2-II";
            supported[DeviceType.NVIP_3DN3520SD_IR_2_II] = true;

            dictionary[DeviceType.NVIP_2DN3031AH_IR_1P] = "NVIP-2DN3031AH/IR-1P";
            supported[DeviceType.NVIP_2DN3031AH_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3032AV_IR_1P] = "NVIP-2DN3032AV/IR-1P";
            supported[DeviceType.NVIP_2DN3032AV_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3034AV_IR_1P] = "NVIP-2DN3034AV/IR-1P";
            supported[DeviceType.NVIP_2DN3034AV_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN3500C_2P_II] = "NVIP-4DN3500C-2P-II";
            supported[DeviceType.NVIP_4DN3500C_2P_II] = true;

            // A name like "NVIP-2DN9001C-2P" has 9 in the series position. No series type supplies
            // 9, so GetDeviceSeriesOfModel returns UNKNOWN for it.
            dictionary[DeviceType.NVIP_2DN9001C_2P] = "NVIP-2DN9001C-2P";
            supported[DeviceType.NVIP_2DN9001C_2P] = true;

            dictionary[DeviceType.NVIP_5DN3611H_IR_1P] = "NVIP-5DN3611H/IR-1P (NVIP-5DN3611H/IR-1P/F)";
            supported[DeviceType.NVIP_5DN3611H_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN3615AV_IR_1P] = "NVIP-5DN3615AV/IR-1P (NVIP-5DN3615AV/IR-1P/F)";
            supported[DeviceType.NVIP_5DN3615AV_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3130H_IR_1P] = "NVIP-2DN3130H/IR1-1P";
            supported[DeviceType.NVIP_2DN3130H_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN3614V_IR_1P] = "NVIP-5DN3614V/IR-1P (NVIP-5DN3614V/IR-1P/F)";
            supported[DeviceType.NVIP_5DN3614V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3131H_IR_1P] = "NVIP-2DN3131H/IR-1P";
            supported[DeviceType.NVIP_2DN3131H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN3133V_IR_1P] = "NVIP-2DN3133V/IR-1P";
            supported[DeviceType.NVIP_2DN3133V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3520SD_IRH_2P] = "NVIP-3DN3520SD";
            supported[DeviceType.NVIP_3DN3520SD_IRH_2P] = true;

            dictionary[DeviceType.NVIP_2DN3134V_IR_1P] = "NVIP-2DN3134V/IR-1P";
            supported[DeviceType.NVIP_2DN3134V_IR_1P] = true;

            dictionary[DeviceType.NVIP_3DN3630SD_IRH_2] = "NVIP-3DN3630SD/IRH-2";
            supported[DeviceType.NVIP_3DN3630SD_IRH_2] = true;

            dictionary[DeviceType.NVIP_5DN3613V_IR_1P] = "NVIP-5DN3613V/IR-1P (NVIP-5DN3613V/IR-1P/F)";
            supported[DeviceType.NVIP_5DN3613V_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN3612H_IR_1P] = "NVIP-5DN3612H/IR-1P (NVIP-5DN3612H/IR-1P/F)";
            supported[DeviceType.NVIP_5DN3612H_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN3613AH_IR_1P_F] = "NVIP-5DN3613AH/IR-1P/F";
            supported[DeviceType.NVIP_5DN3613AH_IR_1P_F] = true;

            dictionary[DeviceType.NVIP_5DN3600C_2P_F] = "NVIP-5DN3600C-2P/F";
            supported[DeviceType.NVIP_5DN3600C_2P_F] = true;

            dictionary[DeviceType.NVIP_5DN3625AV_940IR_1P] = "NVIP-5DN3625AV/940IR-1P";
            supported[DeviceType.NVIP_5DN3625AV_940IR_1P] = true;


            // "NVIP-3SD-6300/30/F" fits the hyphenated pattern for series 6: digits "3", letters
            // "SD", a hyphen, then 6 and "300". The compact series 2, 3 and 5 patterns fail
            // because "SD" is followed by a hyphen, not a digit.
            dictionary[DeviceType.NVIP_3SD_6300_30_F] = "NVIP-3SD-6300/30/F";
            supported[DeviceType.NVIP_3SD_6300_30_F] = true;

            dictionary[DeviceType.NVIP_6DN3618V_IR_1P] = "NVIP-6DN3618V/IR-1P";
            supported[DeviceType.NVIP_6DN3618V_IR_1P] = true;

            dictionary[DeviceType.NVIP_6DN3618V_940IR_1P] = "NVIP-6DN3618V/940IR-1P";
            supported[DeviceType.NVIP_6DN3618V_940IR_1P] = true;

            // "NVIP-6F-6301" is both a fisheye name for IsFisheyeModel and a series 6 name. In
            // GetDeviceSeriesOfModel it reaches NVIP_6000 only after series 2 to 5 fail: the
            // compact forms stop at the hyphen and series 4 stops at the digit 6.
            dictionary[DeviceType.NVIP_6F_6301] = "NVIP-6F-6301";
            supported[DeviceType.NVIP_6F_6301] = true;

            // A model name without the "NVIP-" prefix, like this one, matches none of the series
            // patterns and is never a fisheye name, since every pattern is anchored on that
            // prefix.
            dictionary[DeviceType.IPN3402HD_6311IR] = "IPN3402HD-6311IR";
            supported[DeviceType.IPN3402HD_6311IR] = true;




            // Always offered in server mode and never in client mode, because the client build
            // clears every flag and does not re-enable this one.
            dictionary[DeviceType.RtspGeneric] = "RTSP";
            supported[DeviceType.RtspGeneric] = true;

            dictionary[DeviceType.ONVIF] = "ONVIF";
            // Depends on a count read at build time: OnvifCount 0 gives false, and any positive
            // count gives true. The flag changes only on the next rebuild, not when the count
            // changes.
            supported[DeviceType.ONVIF] = Version.OnvifCount > 0;

            dictionary[DeviceType.ONVIF_fisheye] = "ONVIF-fisheye";
            // Same rule as the entry above, using the fisheye count.
            supported[DeviceType.ONVIF_fisheye] = Version.FishEyeCount > 0;

            dictionary[DeviceType.MP3000] = "MP3000";
            supported[DeviceType.MP3000] = Version.TestMode;

            dictionary[DeviceType.HP4000EX] = "HP4000EX";
            supported[DeviceType.HP4000EX] = Version.TestMode;

            dictionary[DeviceType.FilePlayer] = "Media file";
            supported[DeviceType.FilePlayer] = Version.TestMode;

            dictionary[DeviceType.WebCam] = "WebCam";
            supported[DeviceType.WebCam] = Version.TestMode;

            // This name is reused in two places: the client build copies it into the
            // QuasarenClient entry, and ToString returns it for QuasarenClient in client mode.
            dictionary[DeviceType.DradeRa] = "Quasaren Server";
            supported[DeviceType.DradeRa] = true;

            dictionary[DeviceType.WebDevice] = "HTTP";
            supported[DeviceType.WebDevice] = true;

            // In server mode this type is offered only under test mode. The client build forces it
            // to true regardless.
            dictionary[DeviceType.QuasarenClient] = "Quasaren Server (Client mode)";
            supported[DeviceType.QuasarenClient] = Version.TestMode;

            dictionary[DeviceType.NVIP_2C2001D_PGO] = "NVIP-2C2001D-P/GO";
            supported[DeviceType.NVIP_2C2001D_PGO] = true;

            dictionary[DeviceType.NVIP_2C5005CZ_PGO] = "NVIP-2C5005CZ-P/GO";
            supported[DeviceType.NVIP_2C5005CZ_PGO] = true;

            dictionary[DeviceType.NVIP_2DN2001DIR_2PG] = "NVIP-2DN2001D/IR-2P/GO";
            supported[DeviceType.NVIP_2DN2001DIR_2PG] = true;

            dictionary[DeviceType.NVIP_NVRA0104GO] = "NVIP_NVRA0104/GO";
            // A literal false keeps the name available for display while excluding the type from
            // every flag-based list. The client build also leaves it false.
            supported[DeviceType.NVIP_NVRA0104GO] = false;

            dictionary[DeviceType.NVIP_NVRA0208GO] = "NVIP_NVRA0208/GO";
            supported[DeviceType.NVIP_NVRA0208GO] = false;

            dictionary[DeviceType.NVIP_2DN3001HIRH_2PGO] = "NVIP-2DN3001H/IRH-2P/GO";
            supported[DeviceType.NVIP_2DN3001HIRH_2PGO] = true;

            dictionary[DeviceType.NVIP_2DN4001VIRH_2PGO] = "NVIP-2DN4001V/IRH-2P/GO";
            supported[DeviceType.NVIP_2DN4001VIRH_2PGO] = true;



            // Offered in both modes: true here and re-enabled explicitly by the client build.
            dictionary[DeviceType.DvrHD] = "NHDR";
            supported[DeviceType.DvrHD] = true;

            // True here and re-enabled by the client build, so GetSeriesOfNvr includes it in
            // either mode.
            dictionary[DeviceType.nhdr4000v2] = "NHDR-4000 (beta)";
            supported[DeviceType.nhdr4000v2] = true;

            dictionary[DeviceType.DvrHDAnalog] = "NHDR Analog";
            supported[DeviceType.DvrHDAnalog] = Version.TestMode;

            dictionary[DeviceType.DvrH] = "DVR-H";
            // On a 32-bit platform this is true whether or not test mode is on. On any other
            // platform it is true only with test mode. A client build replaces this rule with the
            // Version.Is64bit check.
            supported[DeviceType.DvrH] = (Version.SystemPlatform == PlatformEnum.Platform32) || Version.TestMode;

            dictionary[DeviceType.DvrB] = "DVR-B";
            // Same rule as the entry above in server mode. The client build leaves it false, so
            // GetSeriesOfNvr drops it in client mode.
            supported[DeviceType.DvrB] = (Version.SystemPlatform == PlatformEnum.Platform32) || Version.TestMode;

            dictionary[DeviceType.Nvr4000] = "NVR-4000";
            supported[DeviceType.Nvr4000] = true;

            dictionary[DeviceType.nvr4000v2] = "NVR-4000 (beta)";
            supported[DeviceType.nvr4000v2] = true;

            dictionary[DeviceType.Nvr5000] = "NVR-5000";
            supported[DeviceType.Nvr5000] = true;

            // Fixed to false, so GetSeriesOfNvr lists this type but always filters it out, in both
            // modes.
            dictionary[DeviceType.Nvr7000] = "NVR-7000 old";
            supported[DeviceType.Nvr7000] = false;

            // Offered in server mode and re-enabled by the client build.
            dictionary[DeviceType.Nvr7000Rtsp] = "NVR-7000 Old";
            supported[DeviceType.Nvr7000Rtsp] = true;

            dictionary[DeviceType.HB7k] = "NVR-7000";
            supported[DeviceType.HB7k] = true;

            dictionary[DeviceType.Nvr6000] = "NVR-6000";
            supported[DeviceType.Nvr6000] = true;

            dictionary[DeviceType.Nhdr6000] = "NHDR-6000";
            supported[DeviceType.Nhdr6000] = true;

            dictionary[DeviceType.LAN_Controller] = "KDH-V1000/IOM (V-1000/IOM)";
            supported[DeviceType.LAN_Controller] = true;

            dictionary[DeviceType.LAN_Controller_V35] = "Lan Kontroler (V.3.5)";
            supported[DeviceType.LAN_Controller_V35] = true;


            // "NVIP-2H-4201/PIR" resolves to NVIP_4000 through the hyphenated form: digits "2",
            // letter "H", a hyphen, then 4 and "201". Series 2 is tried first but uses the compact
            // form, which needs the series digit straight after the letters, so it fails at the
            // hyphen.
            dictionary[DeviceType.NVIP_2H_4201_PIR] = "NVIP-2H-4201/PIR";
            supported[DeviceType.NVIP_2H_4201_PIR] = true;

            dictionary[DeviceType.NVIP_2VE_4201_PIR] = "NVIP-2VE-4201/PIR";
            supported[DeviceType.NVIP_2VE_4201_PIR] = true;

            dictionary[DeviceType.NVIP_4H_4201] = "NVIP-4H-4201";
            supported[DeviceType.NVIP_4H_4201] = true;

            dictionary[DeviceType.NVIP_4VE_4202] = "NVIP-4VE-4202";
            supported[DeviceType.NVIP_4VE_4202] = true;

            dictionary[DeviceType.NVIP_4VE_4202M] = "NVIP-4VE-4202M";
            supported[DeviceType.NVIP_4VE_4202M] = true;

            dictionary[DeviceType.NVIP_2H_4412M_F] = "NVIP-2H-4412M/F";
            supported[DeviceType.NVIP_2H_4412M_F] = true;

            dictionary[DeviceType.NVIP_2H_4201] = "NVIP-2H-4201";
            supported[DeviceType.NVIP_2H_4201] = true;

            dictionary[DeviceType.NVIP_2VE_4201] = "NVIP-2VE-4201";
            supported[DeviceType.NVIP_2VE_4201] = true;

            dictionary[DeviceType.NVIP_5H_4201] = "NVIP-5H-4201";
            supported[DeviceType.NVIP_5H_4201] = true;

            dictionary[DeviceType.NVIP_5VE_4201] = "NVIP-5VE-4201";
            supported[DeviceType.NVIP_5VE_4201] = true;


            dictionary[DeviceType.NVIP_5H_4202M] = "NVIP-5H-4202M";
            supported[DeviceType.NVIP_5H_4202M] = true;

            dictionary[DeviceType.NVIP_5VE_4202M] = "NVIP-5VE-4202M";
            supported[DeviceType.NVIP_5VE_4202M] = true;

            dictionary[DeviceType.NVIP_2ATM_4401] = "NVIP-2ATM-4401";
            supported[DeviceType.NVIP_2ATM_4401] = true;

            dictionary[DeviceType.NVIP_2V_4202] = "NVIP-2V-4202";
            supported[DeviceType.NVIP_2V_4202] = true;

            dictionary[DeviceType.NVIP_5H_4402_F] = "NVIP-5H-4402/F";
            supported[DeviceType.NVIP_5H_4402_F] = true;

            dictionary[DeviceType.NVIP_5VE_4402_F] = "NVIP-5VE-4402/F";
            supported[DeviceType.NVIP_5VE_4402_F] = true;

            dictionary[DeviceType.NVIP_5H_4202] = "NVIP-5H-4202";
            supported[DeviceType.NVIP_5H_4202] = true;

            dictionary[DeviceType.NVIP_5VE_4202] = "NVIP-5VE-4202";
            supported[DeviceType.NVIP_5VE_4202] = true;

            dictionary[DeviceType.NVIP_2Q_4201_PIR_W] = "NVIP-2Q-4201/PIR/W";
            supported[DeviceType.NVIP_2Q_4201_PIR_W] = true;

            dictionary[DeviceType.NVIP_5H_4231] = "NVIP-5H-4231";
            supported[DeviceType.NVIP_5H_4231] = true;

            dictionary[DeviceType.NVIP_5H_4232M] = "NVIP-5H-4232M";
            supported[DeviceType.NVIP_5H_4232M] = true;

            dictionary[DeviceType.NVIP_5VE_4231] = "NVIP-5VE-4231";
            supported[DeviceType.NVIP_5VE_4231] = true;

            dictionary[DeviceType.NVIP_5VE_4232] = "NVIP-5VE-4232";
            supported[DeviceType.NVIP_5VE_4232] = true;

            dictionary[DeviceType.NVIP_2VE_4231] = "NVIP-2VE-4231";
            supported[DeviceType.NVIP_2VE_4231] = true;

            dictionary[DeviceType.NVIP_2H_4231] = "NVIP-2H-4231";
            supported[DeviceType.NVIP_2H_4231] = true;


            dictionary[DeviceType.NVIP_2VE_4231_PIR] = "NVIP-2VE-4231/PIR";
            supported[DeviceType.NVIP_2VE_4231_PIR] = true;

            dictionary[DeviceType.NVIP_2H_4231_PIR] = "NVIP-2H-4231/PIR";
            supported[DeviceType.NVIP_2H_4231_PIR] = true;

            dictionary[DeviceType.NVIP_5H_4232] = "NVIP-5H-4232";
            supported[DeviceType.NVIP_5H_4232] = true;

            dictionary[DeviceType.NVIP_5VE_4232M] = "NVIP-5VE-4232M";
            supported[DeviceType.NVIP_5VE_4232M] = true;

            dictionary[DeviceType.NVIP_5H_4502M_F] = "NVIP-5H-4502M/F";
            supported[DeviceType.NVIP_5H_4502M_F] = true;

            dictionary[DeviceType.NVIP_5VE_4502M_F] = "NVIP-5VE-4502M/F";
            supported[DeviceType.NVIP_5VE_4502M_F] = true;

            dictionary[DeviceType.NVIP_5H_4501] = "NVIP-5H-4501";
            supported[DeviceType.NVIP_5H_4501] = true;

            dictionary[DeviceType.NVIP_5VE_4501] = "NVIP-5VE-4501";
            supported[DeviceType.NVIP_5VE_4501] = true;

            dictionary[DeviceType.NVIP_5H_4502M] = "NVIP-5H-4502M";
            supported[DeviceType.NVIP_5H_4502M] = true;

            dictionary[DeviceType.NVIP_5VE_4502M] = "NVIP-5VE-4502M";
            supported[DeviceType.NVIP_5VE_4502M] = true;

            dictionary[DeviceType.NVIP_2VE_4231_WL] = "NVIP-2VE-4231/WL";
            supported[DeviceType.NVIP_2VE_4231_WL] = true;

            dictionary[DeviceType.NVIP_2H_4231_WL] = "NVIP-2H-4231/WL";
            supported[DeviceType.NVIP_2H_4231_WL] = true;

            dictionary[DeviceType.NVIP_5F_4301] = "NVIP-5F-4301";
            supported[DeviceType.NVIP_5F_4301] = true;

            // As with other parenthesized names, the whole string, including the part in
            // parentheses, is the display and sort key.
            dictionary[DeviceType.NVIP_4DN2001H_IR_1P] = "NVIP-4DN2001H/IR-1P (NVIP-4DN2001H/IR-1P-II)";
            supported[DeviceType.NVIP_4DN2001H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN2001V_IR_1P] = "NVIP-4DN2001V/IR-1P (NVIP-4DN2001V/IR-1P-II)";
            supported[DeviceType.NVIP_4DN2001V_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN2002H_IR_1P] = "NVIP-4DN2002H/IR-1P (NVIP-4DN2002H/IR-1P-II)";
            supported[DeviceType.NVIP_4DN2002H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN2002V_IR_1P] = "NVIP-4DN2002V/IR-1P (NVIP-4DN2002V/IR-1P-II)";
            supported[DeviceType.NVIP_4DN2002V_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN2004H_IR_1P] = "NVIP-4DN2004H/IR-1P (NVIP-4DN2004H/IR-1P-II)";
            supported[DeviceType.NVIP_4DN2004H_IR_1P] = true;

            dictionary[DeviceType.NVIP_4DN2004V_IR_1P] = "NVIP-4DN2004V/IR-1P (NVIP-4DN2004V/IR-1P-II)";
            supported[DeviceType.NVIP_4DN2004V_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN2004H_IR_1P] = "NVIP-5DN2004H/IR-1P (NVIP-5DN2004H/IR-1P-II)";
            supported[DeviceType.NVIP_5DN2004H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN2006V_IR_1P] = "NVIP-2DN2006V/IR-1P (NVIP-2DN2006V/IR-1P-II)";
            supported[DeviceType.NVIP_2DN2006V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN2006H_IR_1P] = "NVIP-2DN2006H/IR-1P";
            supported[DeviceType.NVIP_2DN2006H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN2101H_IR_1P] = "NVIP-2DN2101H/IR-1P";
            supported[DeviceType.NVIP_2DN2101H_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN2101V_IR_1P] = "NVIP-2DN2101V/IR-1P";
            supported[DeviceType.NVIP_2DN2101V_IR_1P] = true;

            dictionary[DeviceType.NVIP_2DN2016AH_IR_1P] = "NVIP-2DN2016AH/IR-1P";
            supported[DeviceType.NVIP_2DN2016AH_IR_1P] = true;

            dictionary[DeviceType.NVIP_5DN2008V_IR_1P] = "NVIP-5DN2008V/IR-1P";
            supported[DeviceType.NVIP_5DN2008V_IR_1P] = true;

            dictionary[DeviceType.NVIP_9DN2018V_IR_1P] = "NVIP-9DN2018V/IR-1P";
            supported[DeviceType.NVIP_9DN2018V_IR_1P] = true;

            dictionary[DeviceType.NVIP_9F_4301] = "NVIP-9F-4301";
            supported[DeviceType.NVIP_9F_4301] = true;

            dictionary[DeviceType.NVIP_5H_6412M_F] = "NVIP-5H-6412M/F";
            supported[DeviceType.NVIP_5H_6412M_F] = true;

            dictionary[DeviceType.NVIP_5H_6422M_F] = "NVIP-5H-6422M/F";
            supported[DeviceType.NVIP_5H_6422M_F] = true;

            dictionary[DeviceType.NVIP_5VE_6402M_F] = "NVIP-5VE-6402M/F";
            supported[DeviceType.NVIP_5VE_6402M_F] = true;

            dictionary[DeviceType.NVIP_5VE_6401_F] = "NVIP-5VE-6401/F";
            supported[DeviceType.NVIP_5VE_6401_F] = true;

            dictionary[DeviceType.NVIP_2D_6402] = "NVIP-2D-6402";
            supported[DeviceType.NVIP_2D_6402] = true;

            dictionary[DeviceType.NVIP_2H_6201] = "NVIP-2H-6201";
            supported[DeviceType.NVIP_2H_6201] = true;

            dictionary[DeviceType.NVIP_2H_6202] = "NVIP-2H-6202";
            supported[DeviceType.NVIP_2H_6202] = true;

            dictionary[DeviceType.NVIP_2VE_6201] = "NVIP-2VE-6201";
            supported[DeviceType.NVIP_2VE_6201] = true;

            dictionary[DeviceType.NVIP_2VE_6202] = "NVIP-2VE-6202";
            supported[DeviceType.NVIP_2VE_6202] = true;

            dictionary[DeviceType.NVIP_4V_6201] = "NVIP-4V-6201";
            supported[DeviceType.NVIP_4V_6201] = true;

            dictionary[DeviceType.NVIP_4H_6202M] = "NVIP-4H-6202M";
            supported[DeviceType.NVIP_4H_6202M] = true;

            dictionary[DeviceType.NVIP_5H_6401_F] = "NVIP-5H-6401/F";
            supported[DeviceType.NVIP_5H_6401_F] = true;

            dictionary[DeviceType.NVIP_5V_6401_F] = "NVIP-5V-6401/F";
            supported[DeviceType.NVIP_5V_6401_F] = true;

            dictionary[DeviceType.NVIP_8H_6402M_F] = "NVIP-8H-6402M/F";
            supported[DeviceType.NVIP_8H_6402M_F] = true;

            dictionary[DeviceType.NVIP_2H_6401] = "NVIP-2H-6401";
            supported[DeviceType.NVIP_2H_6401] = true;

            dictionary[DeviceType.NVIP_2H_6402M] = "NVIP-2H-6402M";
            supported[DeviceType.NVIP_2H_6402M] = true;

            dictionary[DeviceType.NVIP_2VE_6402M] = "NVIP-2VE-6402M";
            supported[DeviceType.NVIP_2VE_6402M] = true;

            dictionary[DeviceType.NVIP_2V_6411] = "NVIP-2V-6411";
            supported[DeviceType.NVIP_2V_6411] = true;

            dictionary[DeviceType.NVIP_2V_6402M] = "NVIP-2V-6402M";
            supported[DeviceType.NVIP_2V_6402M] = true;

            dictionary[DeviceType.NVIP_2VE_6401] = "NVIP-2VE-6401";
            supported[DeviceType.NVIP_2VE_6401] = true;

            dictionary[DeviceType.NVIP_2V_6401] = "NVIP-2V-6401";
            supported[DeviceType.NVIP_2V_6401] = true;

            dictionary[DeviceType.NVIP_3SD_6200_20] = "NVIP-3SD-6200/20";
            supported[DeviceType.NVIP_3SD_6200_20] = true;

            dictionary[DeviceType.NVIP_5C_6400_F] = "NVIP-5C-6400/F";
            supported[DeviceType.NVIP_5C_6400_F] = true;

            dictionary[DeviceType.NVIP_5H_6402_F] = "NVIP-5H-6402/F";
            supported[DeviceType.NVIP_5H_6402_F] = true;

            dictionary[DeviceType.NVIP_5H_6402M_F] = "NVIP-5H-6402M/F";
            supported[DeviceType.NVIP_5H_6402M_F] = true;

            dictionary[DeviceType.NVIP_5V_6402_F] = "NVIP-5V-6402/F";
            supported[DeviceType.NVIP_5V_6402_F] = true;

            dictionary[DeviceType.NVIP_5V_6402M_F] = "NVIP-5V-6402M/F";
            supported[DeviceType.NVIP_5V_6402M_F] = true;

            dictionary[DeviceType.NVIP_8V_6402M_F] = "NVIP-8V-6402M/F";
            supported[DeviceType.NVIP_8V_6402M_F] = true;

            // No entry here affects the regex matching further down. Adding or renaming an entry
            // changes only display text and flag-based lists.
            dictionary[DeviceType.NVIP_2H_6601] = "NVIP-2H-6601 (NVIP-2H-6601-II)";
            supported[DeviceType.NVIP_2H_6601] = true;

            dictionary[DeviceType.NVIP_2VE_6601] = "NVIP-2VE-6601 (NVIP-2VE-6601-II)";
            supported[DeviceType.NVIP_2VE_6601] = true;

            dictionary[DeviceType.NVIP_2H_6602] = "NVIP-2H-6602 (NVIP-2H-6602-II)";
            supported[DeviceType.NVIP_2H_6602] = true;

            dictionary[DeviceType.NVIP_2VE_6602] = "NVIP-2VE-6602 (NVIP-2VE-6602-II)";
            supported[DeviceType.NVIP_2VE_6602] = true;

            dictionary[DeviceType.NVIP_2H_6602M] = "NVIP-2H-6602M";
            supported[DeviceType.NVIP_2H_6602M] = true;

            dictionary[DeviceType.NVIP_2VE_6602M] = "NVIP-2VE-6602M";
            supported[DeviceType.NVIP_2VE_6602M] = true;

            dictionary[DeviceType.NVIP_5H_6201] = "NVIP-5H-6201";
            supported[DeviceType.NVIP_5H_6201] = true;

            dictionary[DeviceType.NVIP_5H_6202] = "NVIP-5H-6202";
            supported[DeviceType.NVIP_5H_6202] = true;

            dictionary[DeviceType.NVIP_5H_6202M] = "NVIP-5H-6202M";
            supported[DeviceType.NVIP_5H_6202M] = true;

            dictionary[DeviceType.NVIP_5VE_6201] = "NVIP-5VE-6201";
            supported[DeviceType.NVIP_5VE_6201] = true;

            dictionary[DeviceType.NVIP_5VE_6202] = "NVIP-5VE-6202";
            supported[DeviceType.NVIP_5VE_6202] = true;

            dictionary[DeviceType.NVIP_5VE_6202M] = "NVIP-5VE-6202M";
            supported[DeviceType.NVIP_5VE_6202M] = true;

            dictionary[DeviceType.NVIP_6H_6922M_F_PRO] = "NVIP-6H-6922M/F-PRO";
            supported[DeviceType.NVIP_6H_6922M_F_PRO] = true;

            dictionary[DeviceType.NVIP_2H_6201_II] = "NVIP-2H-6201-II";
            supported[DeviceType.NVIP_2H_6201_II] = true;

            dictionary[DeviceType.NVIP_2H_6202_II] = "NVIP-2H-6202-II";
            supported[DeviceType.NVIP_2H_6202_II] = true;

            dictionary[DeviceType.NVIP_2VE_6201_II] = "NVIP-2VE-6201-II";
            supported[DeviceType.NVIP_2VE_6201_II] = true;

            dictionary[DeviceType.NVIP_2VE_6202_II] = "NVIP-2VE-6202-II";
            supported[DeviceType.NVIP_2VE_6202_II] = true;



            dictionary[DeviceType.NVIP_2Q_6101_PIR_W] = "NVIP-2Q-6101/PIR/W";
            supported[DeviceType.NVIP_2Q_6101_PIR_W] = true;

            dictionary[DeviceType.NVIP_2SD_6100_20_F] = "NVIP-2SD-6100/20/F";
            supported[DeviceType.NVIP_2SD_6100_20_F] = true;

            dictionary[DeviceType.NVIP_2VE_6501_F] = "NVIP-2VE-6501/F";
            supported[DeviceType.NVIP_2VE_6501_F] = true;

            dictionary[DeviceType.NVIP_2VE_6502M_F] = "NVIP-2VE-6502M/F";
            supported[DeviceType.NVIP_2VE_6502M_F] = true;

            dictionary[DeviceType.NVIP_2H_6502M_F] = "NVIP-2H-6502M/F";
            supported[DeviceType.NVIP_2H_6502M_F] = true;

            dictionary[DeviceType.NVIP_2H_6511_F] = "NVIP-2H-6511/F";
            supported[DeviceType.NVIP_2H_6511_F] = true;

            dictionary[DeviceType.KDH_KZ6000FR_IP] = "KDH-KZ6000FR-IP";
            supported[DeviceType.KDH_KZ6000FR_IP] = true;

            dictionary[DeviceType.NVIP_4C_6500_F] = "NVIP-4C-6500/F";
            supported[DeviceType.NVIP_4C_6500_F] = true;

            dictionary[DeviceType.NVIP_4H_6511_F] = "NVIP-4H-6511/F";
            supported[DeviceType.NVIP_4H_6511_F] = true;

            dictionary[DeviceType.NVIP_4H_6502M_F] = "NVIP-4H-6502M/F";
            supported[DeviceType.NVIP_4H_6502M_F] = true;

            dictionary[DeviceType.NVIP_4H_6522M_F] = "NVIP-4H-6522M/F";
            supported[DeviceType.NVIP_4H_6522M_F] = true;

            dictionary[DeviceType.NVIP_4H_6532M_F] = "NVIP-4H-6532M/F";
            supported[DeviceType.NVIP_4H_6532M_F] = true;

            dictionary[DeviceType.NVIP_4V_6511_F] = "NVIP-4V-6511/F";
            supported[DeviceType.NVIP_4V_6511_F] = true;

            dictionary[DeviceType.NVIP_4VE_6502M_F] = "NVIP-4VE-6502M/F";
            supported[DeviceType.NVIP_4VE_6502M_F] = true;

            dictionary[DeviceType.NVIP_4VE_6501_F] = "NVIP-4VE-6501/F";
            supported[DeviceType.NVIP_4VE_6501_F] = true;

            dictionary[DeviceType.NVIP_8H_6522M_F] = "NVIP-8H-6522M/F";
            supported[DeviceType.NVIP_8H_6522M_F] = true;

            dictionary[DeviceType.NVIP_8VE_6502M_F] = "NVIP-8VE-6502M/F";
            supported[DeviceType.NVIP_8VE_6502M_F] = true;

            dictionary[DeviceType.NVIP_2D_6502_F] = "NVIP-2D-6502/F";
            supported[DeviceType.NVIP_2D_6502_F] = true;

            dictionary[DeviceType.NVIP_2H_6732M_LPR] = "NVIP-2H-6732M/LPR";
            supported[DeviceType.NVIP_2H_6732M_LPR] = true;

            dictionary[DeviceType.NVIP_5H_6502M_F] = "NVIP-5H-6502M/F";
            supported[DeviceType.NVIP_5H_6502M_F] = true;

            dictionary[DeviceType.NVIP_5H_6522M_F] = "NVIP-5H-6522M/F";
            supported[DeviceType.NVIP_5H_6522M_F] = true;

            dictionary[DeviceType.NVIP_5VE_6502M_F] = "NVIP-5VE-6502M/F";
            supported[DeviceType.NVIP_5VE_6502M_F] = true;

            dictionary[DeviceType.NVIP_5V_6502M_F] = "NVIP-5V-6502M/F";
            supported[DeviceType.NVIP_5V_6502M_F] = true;

            dictionary[DeviceType.NVIP_4SD_6540_25_F] = "NVIP-4SD-6540/25/F (NVIP-4SD-6540/25/F-II)";
            supported[DeviceType.NVIP_4SD_6540_25_F] = true;

            dictionary[DeviceType.NVIP_8SD_6540_25_F] = "NVIP-8SD-6540/25/F";
            supported[DeviceType.NVIP_8SD_6540_25_F] = true;

            dictionary[DeviceType.NVIP_8SD_6550_32_F] = "NVIP-8SD-6550/32/F";
            supported[DeviceType.NVIP_8SD_6550_32_F] = true;

            dictionary[DeviceType.NVIP_2V_6501_F] = "NVIP-2V-6501/F";
            supported[DeviceType.NVIP_2V_6501_F] = true;

            dictionary[DeviceType.NVIP_2H_6231] = "NVIP-2H-6231";
            supported[DeviceType.NVIP_2H_6231] = true;

            dictionary[DeviceType.NVIP_2SD_6540_25_F] = "NVIP-2SD-6540/25/F";
            supported[DeviceType.NVIP_2SD_6540_25_F] = true;

            dictionary[DeviceType.NVIP_2V_6502M_F] = "NVIP-2V-6502M/F";
            supported[DeviceType.NVIP_2V_6502M_F] = true;

            dictionary[DeviceType.NVIP_2VE_6231] = "NVIP-2VE-6231";
            supported[DeviceType.NVIP_2VE_6231] = true;

            dictionary[DeviceType.NVIP_5V_6202M] = "NVIP-5V-6202M";
            supported[DeviceType.NVIP_5V_6202M] = true;

            dictionary[DeviceType.NVIP_4SD_6550_30_F] = "NVIP-4SD-6550/30/F";
            supported[DeviceType.NVIP_4SD_6550_30_F] = true;

            dictionary[DeviceType.NVIP_8H_6202M] = "NVIP-8H-6202M";
            supported[DeviceType.NVIP_8H_6202M] = true;

            dictionary[DeviceType.NVIP_8H_6211] = "NVIP-8H-6211";
            supported[DeviceType.NVIP_8H_6211] = true;

            dictionary[DeviceType.NVIP_8VE_6201] = "NVIP-8VE-6201";
            supported[DeviceType.NVIP_8VE_6201] = true;

            dictionary[DeviceType.NVIP_8VE_6202M] = "NVIP-8VE-6202M";
            supported[DeviceType.NVIP_8VE_6202M] = true;

            dictionary[DeviceType.NVIP_5H_6511F] = "NVIP-5H-6511/F";
            supported[DeviceType.NVIP_5H_6511F] = true;

            dictionary[DeviceType.NVIP_5VE_6501F] = "NVIP-5VE-6501/F";
            supported[DeviceType.NVIP_5VE_6501F] = true;

            dictionary[DeviceType.NVIP_2H_6232] = "NVIP-2H-6232";
            supported[DeviceType.NVIP_2H_6232] = true;

            dictionary[DeviceType.NVIP_2VE_6232] = "NVIP-2VE-6232";
            supported[DeviceType.NVIP_2VE_6232] = true;

            dictionary[DeviceType.NVIP_4H_6511_F_II] = "NVIP-4H-6511/F-II";
            supported[DeviceType.NVIP_4H_6511_F_II] = true;

            dictionary[DeviceType.NVIP_2H_6632M] = "NVIP-2H-6632M";
            supported[DeviceType.NVIP_2H_6632M] = true;

            dictionary[DeviceType.NVIP_2VE_6632M] = "NVIP-2VE-6632M";
            supported[DeviceType.NVIP_2VE_6632M] = true;

            dictionary[DeviceType.NVIP_4VE_6502M_F_II] = "NVIP-4VE-6502M/F-II";
            supported[DeviceType.NVIP_4VE_6502M_F_II] = true;

            dictionary[DeviceType.NVIP_4VE_6501_F_II] = "NVIP-4VE-6501/F-II";
            supported[DeviceType.NVIP_4VE_6501_F_II] = true;

            dictionary[DeviceType.NVIP_4H_6502M_F_II] = "NVIP-4H-6502M/F-II";
            supported[DeviceType.NVIP_4H_6502M_F_II] = true;

            dictionary[DeviceType.NVIP_6F_6301_II] = "NVIP-6F-6301-II";
            supported[DeviceType.NVIP_6F_6301_II] = true;

            dictionary[DeviceType.NVIP_4H_8002M] = "NVIP-4H-8002M";
            supported[DeviceType.NVIP_4H_8002M] = true;

            dictionary[DeviceType.NVIP_4V_8002M] = "NVIP-4V-8002M";
            supported[DeviceType.NVIP_4V_8002M] = true;

            dictionary[DeviceType.NVIP_3SD_8200_30] = "NVIP-3SD-8200/30";
            supported[DeviceType.NVIP_3SD_8200_30] = true;

            dictionary[DeviceType.NVIP_2H_8002M_LPR] = "NVIP-2H-8002M/LPR";
            supported[DeviceType.NVIP_2H_8002M_LPR] = true;

            // A model name may have no leading digits: "NVIP-H-8001/T" fits the hyphenated pattern
            // with [0-9]{0,2} matching nothing, letter "H", a hyphen, then 8 and "001".
            // GetDeviceSeriesOfModel returns NVIP_8000 for it.
            dictionary[DeviceType.NVIP_H_8001_T] = "NVIP-H-8001/T";
            supported[DeviceType.NVIP_H_8001_T] = true;

            dictionary[DeviceType.NVIP_H_8011_T] = "NVIP-H-8011/T";
            supported[DeviceType.NVIP_H_8011_T] = true;

            dictionary[DeviceType.NVIP_H_8021_T] = "NVIP-H-8021/T";
            supported[DeviceType.NVIP_H_8021_T] = true;

            dictionary[DeviceType.NVIP_H_8031_T] = "NVIP-H-8031/T";
            supported[DeviceType.NVIP_H_8031_T] = true;

            dictionary[DeviceType.NVIP_H_8041_T] = "NVIP-H-8041/T";
            supported[DeviceType.NVIP_H_8041_T] = true;

            dictionary[DeviceType.NVIP_2H_8912M_TS] = "NVIP-2H-8912M/TS";
            supported[DeviceType.NVIP_2H_8912M_TS] = true;

            // "NVIP-12F-8001" uses both allowed leading digits. IsFisheyeModel accepts it because
            // "12" is followed by "F-", and the series 8 pattern accepts it with "12", "F", a
            // hyphen and 8.
            dictionary[DeviceType.NVIP_12F_8001] = "NVIP-12F-8001";
            supported[DeviceType.NVIP_12F_8001] = true;

            // Offered only under test mode in server mode, and never in client mode.
            dictionary[DeviceType.Nvr6000Fake] = "Nvr 6000 Fake";
            supported[DeviceType.Nvr6000Fake] = Version.TestMode;

            // The seven series keys feed GetSeriesOfCameras. Their flags decide which series
            // GetDeviceSeriesOfModel can ever return.
            dictionary[DeviceType.NVIP_2000] = "NVIP-2000";
            supported[DeviceType.NVIP_2000] = true;

            dictionary[DeviceType.NVIP_3000] = "NVIP-3000";
            supported[DeviceType.NVIP_3000] = true;

            dictionary[DeviceType.NVIP_4000] = "NVIP-4000";
            supported[DeviceType.NVIP_4000] = true;

            dictionary[DeviceType.NVIP_5000] = "NVIP-5000";
            supported[DeviceType.NVIP_5000] = true;

            dictionary[DeviceType.NVIP_6000] = "NVIP-6000";
            supported[DeviceType.NVIP_6000] = true;

            // Because this is false, GetSeriesOfCameras returns six types in server mode. No model
            // name is ever classified as NVIP_7000, even though IsDeviceSubmodelCorrect has a case
            // for it.
            dictionary[DeviceType.NVIP_7000] = "NVIP-7000";
            supported[DeviceType.NVIP_7000] = false;

            dictionary[DeviceType.NVIP_8000] = "NVIP-8000";
            supported[DeviceType.NVIP_8000] = true;
        }

        /// <summary>
        /// Rewrites both tables for every defined enum member and then applies the hand-written
        /// list. Because every member is rewritten, the result does not depend on what an earlier
        /// rebuild, including a client-mode one, left behind.
        /// </summary>
        private static void SetDevicesSupportedByServer()
        {
            // Enum.GetValues returns the defined members in ascending order of underlying value;
            // the foreach casts each element back to DeviceType.
            Array values = Enum.GetValues(typeof(DeviceType));
            foreach (DeviceType value in values)
            {
                // The fallback name is the member's identifier from Enum.ToString, so a type
                // missing from the hand-written list still displays something and has a key for
                // every lookup.
                dictionary[value] = value.ToString();
                supported[value] = false;
            }
            // This must run after the seeding loop. In the other order the loop would reset every
            // flag the list sets back to false and replace every display name with the enum
            // identifier.
            SetSupportedDevices();
        }

        /// <summary>
        /// Builds the client-mode tables. The names come from the server table, but the flags are
        /// replaced with a short fixed set, so nearly every type, including all camera series and
        /// the generic RTSP and ONVIF entries, is switched off.
        /// </summary>
        private static void SetDevicesSupportedByClient()
        {
            // Run first to fill in every display name and make sure every key exists. Its flags
            // are discarded by the loop that follows.
            SetDevicesSupportedByServer();
            Array values = Enum.GetValues(typeof(DeviceType));
            foreach (DeviceType value in values)
            {
                // Clears every flag, including those the server table set to true or to
                // Version.TestMode, so only the explicit assignments below decide what is offered.
                supported[value] = false;
            }
            // Forced true here with no test-mode condition, unlike the server-mode entry for the
            // same type.
            supported[DeviceType.QuasarenClient] = true;
            supported[DeviceType.Nvr5000] = true;
            supported[DeviceType.Nvr7000Rtsp] = true;
            supported[DeviceType.HB7k] = true;

            // These device types are enabled unconditionally. The last one in this group is the
            // exception and depends on the build.
            supported[DeviceType.DvrHD] = true;
            supported[DeviceType.Nvr4000] = true;
            supported[DeviceType.DvrHDAnalog] = true;
            supported[DeviceType.Nvr6000] = true;
            supported[DeviceType.Nhdr6000] = true;
            // In client mode this depends only on Version.Is64bit: true when that is false and
            // false when it is true. The companion DvrB type stays false.
            supported[DeviceType.DvrH] = ! Version.Is64bit;

            // In client mode the server-as-client entry takes the server's display name, so both
            // entries show "Quasaren Server". This must come after SetDevicesSupportedByServer,
            // which writes the original name.
            dictionary[DeviceType.QuasarenClient] = dictionary[DeviceType.DradeRa];
            // These two are set after the name copy. With them the unconditional client set has
            // eleven types, plus DvrH when Version.Is64bit is false.
            supported[DeviceType.nhdr4000v2] = true;
            supported[DeviceType.nvr4000v2] = true;
        }

        /// <summary>
        /// Calling this again re-reads Root.ModeRun and every Version value used by the flags, then
        /// rewrites the same two dictionary objects in place rather than replacing them.
        /// </summary>
        public static void UpdateSupportedDevices()
        {
            // Any mode other than Client takes the server path.
            if (Root.ModeRun == ApplicationMode.Client)
                SetDevicesSupportedByClient();
            else
                SetDevicesSupportedByServer();
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Edits made through it change what ToString and
        /// GetTypeDeviceName return until the next rebuild overwrites the entry.
        /// </summary>
        public static Dictionary<DeviceType, string> Dictionary
        {
            get { return dictionary; }            
        }

        /// <summary>
        /// Returns the live flag dictionary. A caller's change is seen at once by every query
        /// method and lasts until the next rebuild.
        /// </summary>
        public static Dictionary<DeviceType, bool> Supported
        {
            get { return supported; }
        }

        /// <summary>
        /// Walks every defined DeviceType in Enum.GetValues order and keeps those flagged true. No
        /// numeric range is applied, unlike GetSupportedPCIDevices, so every flagged type is
        /// included. In client mode the result is just the client set.
        /// </summary>
        public static List<DeviceType> GetSupportedIpDevices()
        {
            var devices = new List<DeviceType>();
            foreach (DeviceType type in Enum.GetValues(typeof(DeviceType)))
            {
                // This lookup cannot throw for a defined member, because every rebuild seeds a key
                // for each of them.
                if(supported[type])
                    devices.Add(type);
            }
            return devices;
        }

        /// <summary>
        /// Same walk as GetSupportedIpDevices, restricted to a numeric range of the enum and
        /// returned in ascending order of underlying value.
        /// </summary>
        public static List<DeviceType> GetSupportedPCIDevices()
        {
            var devices = new List<DeviceType>();
            foreach (DeviceType type in Enum.GetValues(typeof(DeviceType)))
            {
                // Both conditions must hold, because the unbraced nested if acts as a logical AND.
                // The range includes DVR_HD and stops just before U_IP_DEVICE, which is itself
                // excluded.
                if ((type >= DeviceType.DVR_HD) && (type < DeviceType.U_IP_DEVICE))
                if (supported[type])
                    devices.Add(type);
            }
            return devices;
        }

        /// <summary>
        /// Keeps the flagged series types in the fixed order 2000 through 8000, and that order sets
        /// the matching priority in GetDeviceSeriesOfModel. With the server table this gives six
        /// types, since NVIP_7000 is false; in client mode it gives none, because the client build
        /// clears every series flag.
        /// </summary>
        public static DeviceType[] GetSeriesOfCameras()
        {
            return new DeviceType[] {DeviceType.NVIP_2000, 
                                     DeviceType.NVIP_3000, 
                                     DeviceType.NVIP_4000, 
                                     DeviceType.NVIP_5000,
                                     DeviceType.NVIP_6000,
                                     DeviceType.NVIP_7000,
                                     DeviceType.NVIP_8000 }.Where(x => supported[x]).ToArray();
        }

        /// <summary>
        /// Filters a fixed list of thirteen types by flag and keeps their order. In server mode
        /// Nvr7000 is always dropped, DvrHDAnalog needs test mode, and DvrH and DvrB need a 32-bit
        /// platform or test mode. In client mode Nvr7000 and DvrB are dropped and DvrH follows
        /// Version.Is64bit.
        /// </summary>
        public static DeviceType[] GetSeriesOfNvr()
        {
            return new DeviceType[] {DeviceType.Nvr4000,
                                     DeviceType.nvr4000v2,
                                     DeviceType.Nvr5000,
                                     DeviceType.Nvr6000,
                                     DeviceType.Nvr7000 ,
                                     DeviceType.Nvr7000Rtsp,
                                     DeviceType.HB7k,
                                     DeviceType.nhdr4000v2,
                                     DeviceType.Nhdr6000,
                                     DeviceType.DvrHD,
                                     DeviceType.DvrHDAnalog,
                                     DeviceType.DvrH,
                                     DeviceType.DvrB}.Where(x => supported[x]).ToArray();
        }

        /// <summary>
        /// Throws KeyNotFoundException only for a value with no key. After a rebuild that can only
        /// be a number outside the enum's defined members.
        /// </summary>
        public static string GetTypeDeviceName(DeviceType type) => dictionary[type];   

        /// <summary>
        /// Checks whether a model name belongs to the series of the given type. The series digit
        /// comes from the type and is spliced into one of two patterns, each anchored at the start
        /// and matched case-insensitively. Nothing after the matched prefix is checked, so any
        /// suffix is accepted.
        /// </summary>
        public static bool IsDeviceSubmodelCorrect(DeviceType type, string modelName)
        {
            // Default for types that are not one of the seven series. The character is spliced
            // into the character class, so such types use the hyphenated pattern with [x] and
            // match only names with x or X in the series position.
            char series = 'x';
            switch (type)
            {
                case DeviceType.NVIP_2000: series = '2'; break;
                case DeviceType.NVIP_3000: series = '3'; break;
                case DeviceType.NVIP_4000: series = '4'; break;
                case DeviceType.NVIP_5000: series = '5'; break;
                case DeviceType.NVIP_6000: series = '6'; break;
                case DeviceType.NVIP_7000: series = '7'; break;
                case DeviceType.NVIP_8000: series = '8'; break;
            }
            // Series 2, 3 and 5 use the compact form, where the letters are directly followed by
            // the series digit. For example, "NVIP-2DN3031H/IR-1P" with series 3 takes an empty
            // optional 1, digit 2, letters DN, series digit 3, then "031". The other series expect
            // a hyphen before the series digit: "NVIP-5H-6412M/F" with series 6 takes digits "5",
            // letter H, a hyphen, 6, then "412". Doubled braces in the interpolated string come
            // out as literal quantifier braces.
            string modelPattern = series == '2' || series == '3' || series == '5'
                                                ? $@"^NVIP-([1]?)([0-9]{{1}})([A-Z]{{1,3}})([{series}]{{1}})([0-9]{{3}})"
                                                : $@"^NVIP-([0-9]{{0,2}})([A-Z]{{1,3}})-([{series}]{{1}})([0-9]{{3}})";

            // Regex.IsMatch throws ArgumentNullException when the model name is null.
            return Regex.IsMatch(modelName, modelPattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Anchored at the start and case-insensitive: "NVIP-", up to two digits, then F and a
        /// hyphen. "NVIP-6F-6301" and "NVIP-12F-8001" match. "NVIP-5DN5001C-1P" does not, because D
        /// rather than F follows the digit.
        /// </summary>
        public static bool IsFisheyeModel(string modelName) => Regex.IsMatch(modelName, @"^NVIP-([0-9]{0,2})F-", RegexOptions.IgnoreCase);

        /// <summary>
        /// Tries the flagged series in order 2000 through 8000 and returns the first type whose
        /// pattern accepts the name. For example, "NVIP-5H-6412M/F" fails series 2 to 5 and matches
        /// series 6, giving NVIP_6000. In client mode the series list is empty, so every name gives
        /// UNKNOWN.
        /// </summary>
        public static DeviceType GetDeviceSeriesOfModel(string modelName)
        {
            DeviceType[] camerasTypes = GetSeriesOfCameras();
            foreach (DeviceType type in camerasTypes)
                if (IsDeviceSubmodelCorrect(type, modelName))
                    return type;
            // Also the result for a null-free name with no "NVIP-" prefix, or one whose series
            // digit belongs to no flagged series.
            return DeviceType.UNKNOWN;
        }
        
        /// <summary>
        /// Display text for the wrapped type, read from the shared name table at call time, so it
        /// follows any later rebuild.
        /// </summary>
        public override string ToString()
        {
            // In client mode QuasarenClient returns the DradeRa name read directly from that
            // entry, independent of what the QuasarenClient entry currently holds. Every other
            // case looks up its own entry, and Dictionary returns the same object as the field.
            if (Root.IsClientMode && deviceType == DeviceType.QuasarenClient)
                return dictionary[DeviceType.DradeRa];
            else
                return Dictionary[deviceType];
        }

        /// <summary>
        /// Orders by display text using String.CompareTo, which is culture-sensitive. For a null
        /// argument, obj?.ToString() is null and String.CompareTo returns a positive value, so null
        /// sorts first. Any other object is compared by its own ToString, and this instance's
        /// ToString throws if its type has no key.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.ToString().CompareTo(obj?.ToString());            
        }
    }
}
