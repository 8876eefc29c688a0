/*
 * Holds a serializable user account record and the static license logic that decides which
 * KeyPolicy the program runs under. TorlarenLicense probes attached Rockey4ND hardware keys with
 * each candidate pass pair and verifies a key by its user id and a calculation run on the key. It
 * then builds a policy from the key's data, starting from a demo policy. When the probe ends with
 * an error code, it falls back to a License.dat file that is checked against the stored license
 * GUID and hardware id. StartRockeyTimer runs this check at once, then repeats it at random
 * intervals, applying the result to app objects and broadcasting it to all connections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Seldelor.Utilities.Bindable;

using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Entities;

using Translation;

using Utilities;
using Utilities.Communication;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [Obsolete("Use DorsaTor.Essential.User instead")]
    [System.Xml.Serialization.XmlType("User")]
    public class User : BindableBase
    {
        public User()
        {
        }

        public UserType Type { get; set; }
        public object Grants { get; set; }
        public long Id { get; set; }
        public string Login { get; set; }
        public string EncodedPass { get; set; }
        public List<IdBool_pair> MyPanelIds { get; set; }

        public string Title { get; set; }
        public string Department { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string email { get; set; }
        public string Description { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }

        public bool HasToCommentAlarm { get; set; }

        public bool canCloseApp { get; set; }

        public bool quickAccessToPanels { get; set; }
        public bool FilesOnServerAccess { get; set; }
        /// <summary>
        /// Specifies the access right for minimizing the application.
        /// </summary>
        public bool CanMinimize { get; set; }

        /// <summary>
        /// Specifies the allowed card types for card management.
        /// </summary>
        public List<CardSettings> CardTypes { get; set; }

        /// <summary>
        /// Defaults to true, so technical alarms are shown unless deserialized data or a caller
        /// turns them off.
        /// </summary>
        private bool showTechnicalAlarms = true;
        public bool ShowTechnicalAlarms
        {
            get { return showTechnicalAlarms; }
            set { showTechnicalAlarms = value; }
        }

        public bool ShowEventsMenu { get; set; }

        public DateTime FirstLoginDate { get; set; }

        /// <summary>
        /// Both durations are kept as XML duration text so the XmlSerializer can store them; the
        /// TimeSpan properties convert on every access.
        /// </summary>
        private string _passwordDurationString;
        private string _previousPasswordDurationString;

        /// <summary>
        /// Duration until the password needs to be exchanged.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan PasswordDuration
        {
            get { return System.Xml.XmlConvert.ToTimeSpan(PasswordDurationString); }
            set
            {
                // The TimeSpan is stored as its XML duration text, e.g. 90 days becomes "P90D";
                // when that text changes, a notification for HasPasswordDuration is raised as
                // well.
                if (this.SetProperty(ref _passwordDurationString, System.Xml.XmlConvert.ToString(value), "PasswordDuration"))
                {
                    OnPropertyChanged("HasPasswordDuration");
                }
            }
        }

        [System.Xml.Serialization.XmlElement("PasswordDuration")]
        public string PasswordDurationString
        {
            get
            {
                // An empty or missing value is replaced by the text for TimeSpan.Zero, so
                // PasswordDuration always has text to parse.
                if (string.IsNullOrEmpty(_passwordDurationString))
                {
                    _passwordDurationString = System.Xml.XmlConvert.ToString(TimeSpan.Zero);
                }
                return _passwordDurationString;
            }
            // Assigned directly without change notification; this is the setter the XML serializer
            // uses.
            set { _passwordDurationString = value; }
        }


        [System.Xml.Serialization.XmlElement("RememberPasswordDuration")]
        public string RememberPasswordDurationString
        {
            get
            {
                // Same lazy zero default as PasswordDurationString.
                if (string.IsNullOrEmpty(_previousPasswordDurationString))
                {
                    _previousPasswordDurationString = System.Xml.XmlConvert.ToString(TimeSpan.Zero);
                }
                return _previousPasswordDurationString;
            }
            set { _previousPasswordDurationString = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan RememberPasswordDuration
        {
            get
            {
                return System.Xml.XmlConvert.ToTimeSpan(RememberPasswordDurationString);
            }
            set
            {
                // Unlike PasswordDuration, no extra notification is raised here.
                this.SetProperty(ref _previousPasswordDurationString, System.Xml.XmlConvert.ToString(value), "RememberPasswordDuration");
            }
        }

        /// <summary>
        /// Filled only by SetDevices and not serialized; it stays null until that method runs.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<long> DevicesIds { get; private set; }

        /// <summary>
        /// Filled by SetAlarmExcludedDevices and not serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<long> AlarmExcludedDevicesIds { get; private set; }

        private bool _rememberPasswords;
        /// <summary>
        /// True if previous passwords will be remembered.
        /// </summary>
        public bool RememberPasswords
        {
            get { return _rememberPasswords; }
            set
            {
                this.SetProperty(ref _rememberPasswords, value, "RememberPasswords");
            }
        }

        private List<PasswordEntry> _previousPasswords;
        /// <summary>
        /// Saved previous passwords with there time from defining.
        /// </summary>
        /// <remarks>
        /// Property has to be deseriazable.
        /// Do not rename.
        /// </remarks>
        public List<PasswordEntry> PreviousPasswords
        {
            get
            {
                // Created on first read, so callers and the deserializer can add entries without a
                // null check.
                if (_previousPasswords == null)
                {
                    _previousPasswords = new List<PasswordEntry>();
                }
                return _previousPasswords;
            }
            set { _previousPasswords = value; }
        }

        public override string ToString()
        {
            return Login;
        }

        public void SetDevices(List<CommonSystem> commonSystems)
        {
            // Collects the ids of systems whose userList contains this user's Id, sorted
            // ascending; systems 7, 3 and 5 listing the user give [3, 5, 7].
            var systems = commonSystems.Where(x => x.userList.Contains(this.Id));
            this.DevicesIds = systems.Select(y => y.Id).OrderBy(x => x).ToList();
        }

        public void SetAlarmExcludedDevices(List<AlarmBarFilter> alarmBarFilters)
        {
            var filter = alarmBarFilters.FirstOrDefault(x => x.userId == this.Id);
            // When no filter belongs to this user, the previous list is kept; either way it passes
            // through EnsureList and is sorted ascending.
            if (filter != null)
            {
                this.AlarmExcludedDevicesIds = filter.ExcludedDeviceIds;
            }
            this.AlarmExcludedDevicesIds = this.AlarmExcludedDevicesIds.EnsureList().OrderBy(x => x).ToList();
        }
    }

    /// <summary>
    /// Four 16-bit values for one hardware key; only Pass1 and Pass2 are passed to the key library
    /// in this class.
    /// </summary>
    public class RockeyPassItem
    {
        public UInt16 Pass1 { get; private set; }

        public UInt16 Pass2 { get; private set; }

        public UInt16 Pass3 { get; private set; }

        public UInt16 Pass4 { get; private set; }
            

        public RockeyPassItem(UInt16 p1, UInt16 p2, UInt16 p3, UInt16 p4)
        {
            this.Pass1 = p1;
            this.Pass2 = p2;
            this.Pass3 = p3;
            this.Pass4 = p4;
        }

        /// <summary>
        /// Two-value form; Pass3 and Pass4 are set to zero.
        /// </summary>
        public RockeyPassItem(UInt16 p1, UInt16 p2)
        {
            this.Pass1 = p1;
            this.Pass2 = p2;
            this.Pass3 = 0;
            this.Pass4 = 0;
        }
    }

    /// <summary>
    /// All state is static: the candidate pass list, the last computed policy, the HID scratch list
    /// and the timer are shared process-wide.
    /// </summary>
    public class TorlarenLicense
    {
        /// <summary>
        /// Rebuilt by InitPass at the start of each policy check.
        /// </summary>
        public static List<RockeyPassItem> RockeyPass { get; private set; }

        /// <summary>
        /// Last policy computed by updateKeyPolicy; the timer handler applies and broadcasts it
        /// after each refresh.
        /// </summary>
        public static KeyPolicy keyPolicy { get; private set; }

        /// <summary>
        /// Expected user id on the key; both CheckKeyIfTORLAREN and GetValuesCalculation reject a
        /// key whose user id differs.
        /// </summary>
        static uint olduserid = 0x00000000;
        static ushort pass1a = 0x0000, pass1b = 0x0000, pass2a = 0x0000, pass2b = 0x0000;

        /// <summary>
        /// Set to keyTORLAREN by CheckKeyIfTORLAREN when a matching key is found; not reset
        /// afterwards.
        /// </summary>
        static byte keyType = 0;
        static byte keyTORLAREN = 1;

        /// <summary>
        /// Created by StartRockeyTimer; the elapsed handler writes its Interval, so the handler
        /// must not run before the timer exists.
        /// </summary>
        private static System.Timers.Timer rockeyTimer = null;

        private static void InitPass()
        {
            // Clears and refills the candidate list, so repeated checks never accumulate duplicate
            // entries.
            if (RockeyPass == null)
            {
                RockeyPass = new List<RockeyPassItem>();
            }

            if (RockeyPass.Count > 0)
            {
                RockeyPass.Clear();
            }

            RockeyPass.Add(new RockeyPassItem(0x0000, 0x0000));
            RockeyPass.Add(new RockeyPassItem(0x0000, 0x0000));
        }

        private static void ResetBuffer(ref byte[] buf)
        {
            // Zeroes the first 1000 bytes; the buffer must be at least that long or the loop
            // throws IndexOutOfRangeException.
            for (int i = 0; i < 1000; i++) buf[i] = 0;
        }

        public static void CheckAndSetHardwareId()
        {
            // Saves the current machine hardware id to the server settings when the stored id
            // equals the literal "HardwareKey" or differs; the License.dat check later compares
            // against this stored value.
            String newHardwareKey = Utilities.Tools.GetComputerHardwareKey.getHardwareID();

            if (SingletonServerSetting.Instance.HardwareId == "HardwareKey" || newHardwareKey != SingletonServerSetting.Instance.HardwareId)
            {
                SingletonServerSetting.Instance.HardwareId = Utilities.Tools.GetComputerHardwareKey.getHardwareID();
                SingletonServerSetting.Instance.Save();
            }
        }


        public static void updateKeyPolicy()
        {
            // The static keyPolicy is updated first, then the same object is published to
            // CurrentLicenseSetting.
            keyPolicy = getKeyPolicy();
            Calsavex.NIS.Common.ClientSide.CurrentLicenseSetting.Set(keyPolicy);
        }

        static private List<uint> HIDList;

        private static KeyPolicy getKeyPolicy()
        {
            InitPass();
            // The demo policy is returned unchanged when neither a key nor the file yields a
            // policy.
            KeyPolicy keyPolicy = new DemoLicense();
            UInt32 pErrCode = 0;

            // Candidates are tried in order. A failed key check records the library's error code
            // and moves on, while the first pass that opens a key ends the loop.
            foreach (var pass in RockeyPass)
            {
                Rockey4ND.KeyRockey4ND kr4nd = new Rockey4ND.KeyRockey4ND();

                if (CheckKeyIfTORLAREN(pass, kr4nd, ref keyType) == false)
                {
                    pErrCode = kr4nd.ErrorCode;
                    continue;
                }
                else
                {
                    if (kr4nd.Open(pass.Pass1, pass.Pass2))
                    {
                        byte[] buffer;
                        if (GetValuesCalculation(kr4nd, out buffer))
                        {
                            // The policy type is chosen from the mode byte read from the key data:
                            // PA and PA_TORLAREN get their own policies, and any other mode gets
                            // the all-devices policy.
                            byte licenseMode = LicenseHelper.readNrKeyTorlaren(buffer);
                            if (licenseMode == (byte)LicenseHelper.LicenseKeyMode.PA)
                            {
                                keyPolicy = new LimitedAvaibleDeviceKeyPolicy(buffer);
                            }
                            else if (licenseMode == (byte)LicenseHelper.LicenseKeyMode.PA_TORLAREN)
                            {
                                keyPolicy = new PATorlarenAvailableDeviceKeyPolicy(buffer);
                            }
                            else
                            {
                                keyPolicy = new AllAvaibleDeviceKeyPolicy(buffer);
                            }
                        }
                        // The error code is cleared once the key has opened, even if the
                        // calculation failed and the demo policy is kept, so the file fallback
                        // below is skipped.
                        pErrCode = 0;
                        kr4nd.Close();
                        break;
                    }
                }
            }
            if(RockeyPass.Count == 0)
            {
                LogsTools.AddLogToFile("Error Rockey4ND: List is empty");
            }

            // A non-zero error code left by the key probe triggers the License.dat fallback in the
            // application base directory.
            if (pErrCode != 0x0)
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\License.dat"))
                {
                    using (StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "\\License.dat"))
                    {
                        String text = sr.ReadToEnd();
                        // The file is decrypted once to read its embedded license GUID and
                        // hardware id; a decryption failure yields null and returns the current
                        // policy early, skipping the error log below.
                        var result = new PATorlarenAvailableDeviceKeyPolicy();
                        result = checkRightLicenseFile(result, text);
                        if (result == null)
                        {
                            LogsTools.AddLogToFile(dictionary.Instance["License"] + ": " + dictionary.Instance["Not found required files"]);
                            return keyPolicy;
                        }
                        else
                        {
                            // Only when both values equal the stored settings is the file
                            // decrypted again and used as the policy; otherwise the mismatch
                            // reason is logged and the current policy stays.
                            if (SingletonServerSetting.Instance.LicenseGuid == result.noHardwareKeyInfo.licenseGuid && SingletonServerSetting.Instance.HardwareId == result.noHardwareKeyInfo.hardwareId)
                            {
                                keyPolicy = result.decryptLicense(text) as PATorlarenAvailableDeviceKeyPolicy;
                            }
                            else
                            {
                                LogsTools.AddLogToFile(dictionary.Instance["License"] + ": " + checkReasonBadLicense(result));
                            }
                        }
                    }
                    
                    
                }
                else
                {
                    LogsTools.AddLogToFile(dictionary.Instance["License"] + ": " + dictionary.Instance["Not found required files"]);
                }

                // Error code 3 is not written to the log; every other non-zero code is.
                if(pErrCode != 0x3)  
                    LogsTools.AddLogToFile("Error Rockey4ND:  " + pErrCode.ToString());
            }

            return keyPolicy;
        }

        /// <summary>
        /// Any exception from decryption becomes null, as does a result of another policy type.
        /// </summary>
        private static PATorlarenAvailableDeviceKeyPolicy checkRightLicenseFile(PATorlarenAvailableDeviceKeyPolicy tmp, String licenseText)
        {
            try
            {
                return tmp.decryptLicense(licenseText) as PATorlarenAvailableDeviceKeyPolicy;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reports the first mismatch found: a wrong GUID is reported before a wrong hardware id,
        /// and when both match the generic reason is returned.
        /// </summary>
        private static String checkReasonBadLicense(PATorlarenAvailableDeviceKeyPolicy tmp)
        {
            if (SingletonServerSetting.Instance.LicenseGuid != tmp.noHardwareKeyInfo.licenseGuid)
                return dictionary.Instance["WrongLicenseKey"];
            if (SingletonServerSetting.Instance.HardwareId != tmp.noHardwareKeyInfo.hardwareId)
                return dictionary.Instance["WrongHardwareKey"];
            return dictionary.Instance["Other"];
        }

        /// <summary>
        /// With HID already set, the method returns true at once without probing. Otherwise each
        /// connected key found for the pass pair is opened in turn and its user id is read. The
        /// first key whose id equals olduserid keeps its HID in kr4nd, so the caller's Open targets
        /// that key. Keys that fail to open, read or match reset HID to zero and are closed.
        /// </summary>
        private static bool CheckKeyIfTORLAREN(RockeyPassItem pass, Rockey4ND.KeyRockey4ND kr4nd, ref byte kType)
        {
            if (kr4nd.HID == 0)
            {
                uint rUserID = 0;

                // HIDList is static scratch space; it is cleared on both the success and the
                // failure exit, so the next call starts empty.
                if (HIDList == null)
                    HIDList = new List<uint>();

                if (kr4nd.IsKeyConnected(pass.Pass1, pass.Pass2))
                    HIDList.Add(kr4nd.HID);

                while (kr4nd.FindNext(pass.Pass1, pass.Pass2))
                {
                    HIDList.Add(kr4nd.HID);
                }

                foreach (var hid in HIDList)
                {
                    kr4nd.HID = hid;
                    if (kr4nd.Open(pass.Pass1, pass.Pass2))
                    {
                        if (kr4nd.ReadUserID(ref rUserID))
                        {
                            if (rUserID == olduserid)
                            {
                                HIDList.Clear();
                                kr4nd.Close();
                                if (rUserID == olduserid)
                                {
                                    kType = keyTORLAREN;
                                }
                                return true;
                            }
                            else
                                kr4nd.HID = 0;
                        }
                        else
                            kr4nd.HID = 0;
                    }
                    else
                        kr4nd.HID = 0;
                    kr4nd.Close();
                }
                HIDList.Clear();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the opened key: its user id must equal olduserid and its 1000-byte user data zone
        /// must read. A calculation run on the key over the four bytes at offset 820 must then
        /// reproduce the four bytes stored at offset 955. Only then is true returned, and the
        /// caller builds the policy from buffer.
        /// </summary>
        private static bool GetValuesCalculation(Rockey4ND.KeyRockey4ND kr4nd, out byte[] buffer)
        {
            buffer = new byte[1000];
            UInt16[] rRes = new UInt16[4];
            UInt16[] rptr = new UInt16[4];
            uint rUserID = 0;

            if (!kr4nd.ReadUserID(ref rUserID))
            {
                return false;
            }

            if (rUserID != olduserid)
            {
                return false;
            }

            ResetBuffer(ref buffer);
            if (!kr4nd.ReadUDZ(0, 1000, ref buffer))
            {
                return false;
            }

            for (int i = 0; i < 4; i++)
            {
                // Each byte is widened to a 16-bit value; the four inputs and the four expected
                // results are compared element by element below.
                rRes[i] = buffer[820 + i];
            }

            for (int i = 0; i < 4; i++)
            {
                rptr[i] = buffer[955 + i];
            }

            kr4nd.StartingPoint = 12;

            if (!kr4nd.Calculate3(3, ref rRes[0], ref rRes[1], ref rRes[2], ref rRes[3]))
            {
                return false;
            }

            // All four calculated values must equal the stored ones; a single difference fails the
            // check.
            if (rRes[0] == rptr[0] && rRes[1] == rptr[1] && rRes[2] == rptr[2] && rRes[3] == rptr[3])
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// The handler is invoked directly once before being attached, so the first check runs
        /// synchronously on the caller. It also sets Interval before the timer is enabled, so the
        /// first timed run comes 30 to 90 seconds later.
        /// </summary>
        public static void StartRockeyTimer()
        {
            rockeyTimer = new System.Timers.Timer();
            rockeyTimer_Elapsed(null, null);
            rockeyTimer.Elapsed += new System.Timers.ElapsedEventHandler(rockeyTimer_Elapsed);
            rockeyTimer.Enabled = true;
        }

        /// <summary>
        /// Refreshes the policy, applies it to app objects, schedules the next run at a random
        /// interval and sends the policy to all connections.
        /// </summary>
        static void rockeyTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            updateKeyPolicy();

            keyPolicy.SetLicenseToAppObjects();
            rockeyTimer.Interval = GenerateRandomInterval();

            Kernel.Instance.Connections.SendToAll(MessageType.RockeyLicence, keyPolicy);
        }

        /// <summary>
        /// Returns 30,000 to just under 90,000 ms: NextDouble gives [0, 1), to which 0.5 is added
        /// before multiplying by 60,000; e.g. 0.25 yields 0.75 * 60,000 = 45,000 ms.
        /// </summary>
        private static int GenerateRandomInterval()
        {
            Random rnd = new Random();
            return (int)((rnd.NextDouble() + 0.5)*60*1000);
        }


    }

}
