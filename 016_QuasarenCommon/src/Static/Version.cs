/*
 * Holds the program version 1.54.1 as constants and exposes it as a System.Version, a display
 * string and a seven-digit index. It also holds the process bitness, a test-mode flag and licensed
 * device counts. The count getters never report less than 1, while their setters store any value.
 */
using System;
using System.Diagnostics;
using Quasaren.Common.Static;

namespace Quasaren.Common.Static
{
    public static class Version
    {
        #region Data
        private const int versionNr = 1;
        private const int subVersionNr = 54;

        private const int revisionNr = 1;

        private static System.Version version;
        private static int rtspCount = 1;
        private static int fishEyeCount = 1;
        private static int onvifCount = 0;
        public static bool IsTestMod = false;
        public static bool IsAllowMac = false;
        public static int PtzIdleTime = 5;
        public static bool IsQUASARENKey = false;
        #endregion // Data

        #region Public Properties

        public static bool TestMode
        {
            // An attached debugger forces test mode on regardless of IsTestMod; the setter only
            // changes IsTestMod.
            get { return Debugger.IsAttached ? true : IsTestMod; }
            set { IsTestMod = value; }
        }

        public static int VersionNr => versionNr;

        public static int SubVersionNr => subVersionNr;

        public static int RevisionNr => revisionNr;

        public static System.Version QuasarenVersion
        {
            get
            {
                // Built on first read and reused afterward.
                if (version == null)
                    version = new System.Version(VersionNr, subVersionNr, revisionNr);

                return version;
            }
        }

        /// <summary>
        /// Appends " x64" in a 64-bit process and the test-mode marker when TestMode is true,
        /// giving for example "1.54.1 x64".
        /// </summary>
        public static string VersionWithPlatformAndTestMode
        {
            get
            {
                string version = GetVersion();

                if (Version.SystemPlatform == 64)
                    version += " x64";

                if (Version.TestMode)
                    version += " -=TEST MODE=-";

                return version;
            }
        }
        #endregion // Public Properties

        #region Public Static Methods

        public static string GetVersion()
        {
            string version = VersionNr.ToString();
            // The sub-version is padded to two digits, so 5 would show as 05; the revision is not
            // padded.
            version += "." + subVersionNr.ToString("D2");
            version += "." + revisionNr;

            return version;
        }

        public static int GetIndexVersion()
        {
            // Concatenates the major number with the sub-version and revision, each padded to
            // three digits: 1, 054 and 001 give 1054001.
            return Convert.ToInt32(VersionNr.ToString() + subVersionNr.ToString("D3") + revisionNr.ToString("D3"));
        }

        /// <summary>
        /// Reverses GetIndexVersion for seven-digit values: 1054001 splits into 1, 054 and 001 and
        /// returns "1.54.1". Any other length returns an empty string.
        /// </summary>
        public static string ConvertIndexToString(int index)
        {
            if (index.ToString().Length != 7)
                return "";

            var v1 = Convert.ToInt32(index.ToString().Substring(0, 1));
            var v2 = Convert.ToInt32(index.ToString().Substring(1, 3));
            var v3 = Convert.ToInt32(index.ToString().Substring(4, 3));

            return v1.ToString() + "." + v2.ToString() + "." + v3.ToString();
        }
        #endregion // Public Static Methods

        #region Platform
        public static int SystemPlatform
        {
            get
            {
                // Pointer size in bits: 64 in a 64-bit process, 32 in a 32-bit one.
                return IntPtr.Size * 8;
            }
        }

        public static bool Is64bit
        {
            get
            {
                if (SystemPlatform == 64)
                    return true;

                return false;
            }
        }
        #endregion // Platform

        #region Keys

        /// <summary>
        /// Reads are floored at 1, so a stored value of 0 or less still reads as 1.
        /// </summary>
        public static int RtspCount
        {
            get
            {
                if (rtspCount < 1) // minVal
                    return 1; // minVal
                else
                    return rtspCount;
            }
            set
            {
                rtspCount = value;
            }
        }

        public static int FishEyeCount
        {
            get
            {
                if (fishEyeCount < 1) // minVal
                    return 1; // minVal
                else
                    return fishEyeCount;
            }
            set
            {
                fishEyeCount = value;
            }
        }

        public static int OnvifCount
        {
            get
            {
                // onvifCount starts at 0, so OnvifCount reads as 1 until a larger value is set.
                if (onvifCount < 1) // minVal
                    return 1; // minVal
                else
                    return onvifCount;
            }
            set
            {
                onvifCount = value;
            }
        }

        public static void ShowLimitMessage()
        {
            // Shows the StaticTexts upgrade-key message through NMessageBox.ShowF.
            Quasaren.Forms.NBase_GUI.Forms.NMessageBox.ShowF(Quasaren.Common.Static.StaticTexts.text_PleaseUpgradeQuasarenKey);
        }
        #endregion

        public static string Lang { get; set; }
    }
}
