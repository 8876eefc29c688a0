/*
 * Drives an alarm control panel over a single TCP connection and mirrors its users, states and
 * events into the application. ForceConnect opens the socket, reads the model and clock, checks
 * the configured user code, seeds the last event and loads users, then starts a background thread
 * that keeps polling changed states and walking the event log. Every request goes through
 * SendAndReadAswer, which holds the device lock, adjusts frames for the "Integra 256" model and
 * accepts the first reply frame that passes its checks; a failed exchange closes the socket and
 * marks the device and its children disconnected. Replies become states on child partitions,
 * zones, outputs and doors, logs in Kernel, and Personnel entries in the shared Persons store. The
 * user code and prefix are kept encrypted and sent inside requests.
 */
using Seldelor.Utilities;
using Logs.Enum;
using Newtonsoft.Json;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Utilities;
using Utilities.ExtensionMethods;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Marked serializable while the socket and stream fields are excluded, so a stored device
    /// carries its name, address, codes and timeout but never a live connection.
    /// </summary>
    [Serializable]
    public class IntegraEthn : SystemIP, IAccessControl, IPermission, IDisposable, IUpdateConfiguration, IAlarmSystem
    {
        /// <summary>
        /// Model text: "?" from the named constructor, then "Integra " plus a size from
        /// GetBasicData, possibly replaced by "Integra 256" in checkIfIntegraIs256. Only the exact
        /// value "Integra 256" changes behaviour: it adds a framing byte in SendAndReadAswer and
        /// selects the 256 variants of the zone and output commands.
        /// </summary>
        private string centralType;
        /// <summary>
        /// Replaced by setNetworkStream on every connection attempt and closed by CloseConnection;
        /// excluded from serialization along with the stream.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        TcpClient tcpClient;

        /// <summary>
        /// Shared by send and ReadPacket; its read and write timeouts are copied from TimeOut when
        /// the connection opens.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        NetworkStream networkStream;

        /// <summary>
        /// Zero means unset, in which case TimeOut reports its default instead.
        /// </summary>
        int _timeOut;
        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Satel;
        }
        /// <summary>
        /// Releases the stream before the client; with disposing false nothing is touched, as the
        /// class holds no unmanaged fields of its own.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (networkStream != null)
                    networkStream.Dispose();
                if (tcpClient != null)
                    tcpClient.Close();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared in this class, so suppressing finalization only matters if
            // a subclass adds one.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Plain-text prefix; while it is non-empty it takes precedence over EncryptedPrefix in
        /// DecryptedPrefix, and ForceConnect moves it into the encrypted form, which clears it.
        /// </summary>
        public string Prefix { get; set; }
        public string EncryptedPrefix { get; set; }

        /// <summary>
        /// Not written to XML: only Prefix and EncryptedPrefix are stored, and this property
        /// derives the working value from them.
        /// </summary>
        [XmlIgnore]
        public string DecryptedPrefix
        {
            get
            {
                // A non-empty plain value is returned as is, without looking at EncryptedPrefix at
                // all.
                if (!string.IsNullOrEmpty(Prefix))
                    return Prefix;
                if (string.IsNullOrEmpty(EncryptedPrefix))
                    return "";
                // A value that fails to decrypt yields an empty prefix instead of an exception, so
                // commands then go out with only the user code.
                try
                {
                    return SimpleEncryptor.DecryptFromString(EncryptedPrefix);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                // Null or empty clears the stored cipher text; any other value is encrypted, and
                // an encryption failure also leaves the stored text empty.
                if (string.IsNullOrEmpty(value))
                    EncryptedPrefix = "";
                else
                {
                    try
                    {
                        EncryptedPrefix = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        EncryptedPrefix = "";
                    }
                }
                // Emptying the plain field makes the getter read the encrypted value from now on,
                // so assigning DecryptedPrefix = Prefix converts a plain value into the encrypted
                // form.
                Prefix = "";
            }
        }
        /// <summary>
        /// Plain-text user code with the same precedence over EncryptedUserCode that Prefix has
        /// over EncryptedPrefix.
        /// </summary>
        public string UserCode { get; set; }
        public string EncryptedUserCode { get; set; }

        /// <summary>
        /// Same precedence, failure handling and clearing rules as DecryptedPrefix; this is the
        /// code sent with user and control requests.
        /// </summary>
        [XmlIgnore]
        public string DecryptedUserCode
        {
            get
            {
                if (!string.IsNullOrEmpty(UserCode))
                    return UserCode;
                if (string.IsNullOrEmpty(EncryptedUserCode))
                    return "";
                try
                {
                    return SimpleEncryptor.DecryptFromString(EncryptedUserCode);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    EncryptedUserCode = "";
                else
                {
                    try
                    {
                        EncryptedUserCode = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        EncryptedUserCode = "";
                    }
                }
                // As with the prefix, the plain field is emptied so later reads come from
                // EncryptedUserCode.
                UserCode = "";
            }
        }

        /// <summary>
        /// Taken by the bulk user reload, the single-user refresh and getPersons while they read or
        /// rewrite the shared Persons list, so those three do not interleave.
        /// </summary>
        private object lockForPerson = new object();
        /// <summary>
        /// True until a failed connection attempt has been logged; a successful connect sets it
        /// back, so a run of failed retries produces a single ConnectionTrial log.
        /// </summary>
        private bool setFirstTimeofConnectionError = true;

        /// <summary>
        /// Leaves centralType null until a connection attempt sets it.
        /// </summary>
        public IntegraEthn()
        {

        }
        /// <summary>
        /// centralType starts as "?", so no 256-specific framing is applied before the model has
        /// been read.
        /// </summary>
        public IntegraEthn(string name, string ip, int port) :
            base(name, ip, port)
        {
            centralType = "?";
        }

        /// <summary>
        /// Event path: the event's SourceNb is taken as a user number, and that user is read from
        /// the panel only when connected and when no entry with that number exists for this device
        /// yet.
        /// </summary>
        internal void AskForNewUser(IntegraEvent integraEvent)
        {
            if (IsConnected && !CheckIfUserExists(integraEvent.SourceNb))
            {
                ReadPersonnel(integraEvent.SourceNb);
            }
        }

        /// <summary>
        /// Matches only objects whose exact type is Personnel, not subclasses, with the given
        /// number and this device's Id.
        /// </summary>
        private bool CheckIfUserExists(int number)
        {
            var userExists = Persons.Instance.LPersons.OfType<Personnel>().Where(p => p != null && p.GetType() == typeof(Personnel) && p.number == number && p.deviceId == Id);

            if (userExists.Count() == 0 || userExists == null)
                return false;

            return true;
        }

        /// <summary>
        /// Removes the stored entry for SourceNb locally without asking the panel; unlike
        /// DeletePerson, no Save call follows.
        /// </summary>
        internal void AskForRemoveUser(IntegraEvent integraEvent)
        {
            if (CheckIfUserExists(integraEvent.SourceNb))
                Persons.Instance.LPersons.RemoveAll(xx => xx is Personnel && xx.GetType() == typeof(Personnel) && (xx as Personnel).deviceId == Id && (xx as Personnel).number == integraEvent.SourceNb);
        }

        /// <summary>
        /// Bulk reload of every user of this device. number is the code owner's user number from
        /// ReadSelfInfor and goes into the list request; the reply needs more than two bytes and
        /// 0xE2 at index 2 before processPersonelListr walks it. Any failure yields the generic
        /// loading error text.
        /// </summary>
        private bool ReadPersonelListr(int number, out string errorDescription, ref bool isActive, progressReportDel progressReporter = null)
        {
            bool result = false;

            errorDescription = "";

            byte[] buff = null;

            if (IsConnected) { buff = SendAndReadAswer(IntegraProtocol.ReadUsersList(DecryptedUserCode, number), "ReadPersonelListr"); }

            // The connection is checked again because a failed exchange clears the connected
            // state, after which each per-user request would only return null.
            if (buff != null && buff.Length > 2 && buff[2] == 0xE2)
            {
                if (IsConnected)
                    result = processPersonelListr(buff, ref isActive, progressReporter);
            }

            if (!result)
                errorDescription = Translation.dictionary.Instance["Operation failed. Error loading data."];

            return result;
        }


        /// <summary>
        /// Reads bytes 34 to 63 of the list reply as an occupancy map. For each set slot it reads
        /// the user record, then card, then locks, stopping with false at the first failure so the
        /// store keeps its previous users. Only after the whole map has been walked is this
        /// device's entry set swapped for the new list and saved.
        /// </summary>
        private bool processPersonelListr(byte[] result, ref bool isActive, progressReportDel progressReporter = null)
        {
            List<Person> newPersons = new List<Person>();
            // Snapshot taken before any request, so records read back can be matched to stored
            // entries by number and keep their Id.
            List<Person> oldPersons = getPersons();
            // At least 64 bytes are needed because the occupancy map ends at index 63.
            if (result != null && result.Length >= (30 + 34))
            {
                int userNumber = 1;
                // Starts at 1, one more than the number of set bits, so the percentage stays below
                // 100: with 3 users the reports are 25, 50 and 75.
                int numberOfPersons = 1;
                int numberOfCurrentPerson = 0;
                for (int i = 0; i < 30; i++)
                {
                    numberOfPersons += Tools.NumberOfSetBits(result[i + 34]);
                }
                for (int i = 0; i < 30; i++)
                {
                    // Characters are visited from index 7 down to 0, and userNumber advances on
                    // every position, so slot numbers run from 1 to 240 in visiting order.
                    string tmp = result[i + 34].DecToBinary();
                    for (int j = 7; j >= 0; j--)
                    {
                        // Clearing isActive from another thread stops the scan between slots and
                        // returns true without touching the store, so a cancelled reload keeps the
                        // previous users.
                        if (isActive)
                        {
                            if (tmp[j] == '1')
                            {
                                numberOfCurrentPerson += 1;
                                Personnel person = null;

                                // Gives null for an error reply, a reply of another kind or a
                                // record too short to decode, which aborts the whole reload.
                                person = ReadPersonnelr(userNumber, oldPersons);

                                if (person != null)
                                {
                                    newPersons.Add(person);
                                }
                                else return false;

                                if (ReadCardr(person) == false)
                                    return false;

                                if (ReadLocksr(person) == false)
                                    return false;

                                if (progressReporter != null)
                                    progressReporter((numberOfCurrentPerson * 100) / numberOfPersons);
                            }
                            userNumber += 1;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                // Every Personnel of this device, subclasses included, is removed and the freshly
                // read list added, so users deleted on the panel disappear here as well.
                lock (lockForPerson)
                {
                    Persons.Instance.LPersons.RemoveAll(currentPerson => currentPerson is Personnel && (currentPerson as Personnel).deviceId == Id);
                    Persons.Instance.LPersons.AddRange(newPersons);
                    Persons.Instance.Save();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the request by hand rather than through IntegraProtocol: command byte, four code
        /// bytes, user number. The user number is cast to a byte, so only numbers up to 255 are
        /// sent intact.
        /// </summary>
        private bool ReadLocksr(Personnel person)
        {
            // The code is padded to eight characters with 'F' and split into four hex pairs, so
            // "1234" becomes 0x12 0x34 0xFF 0xFF. Characters past the eighth are dropped, and a
            // non-hex character makes Convert.ToByte throw FormatException.
            string userCode = DecryptedUserCode.PadRight(8, 'F');

            byte[] readLocksMsg = new byte[]{0xE3,
                Convert.ToByte(userCode.Substring(0,2), 16),
                Convert.ToByte(userCode.Substring(2,2),16),
                Convert.ToByte(userCode.Substring(4,2),16),
                Convert.ToByte(userCode.Substring(6,2),16),
                (byte)person.number};

            byte[] result = null;

            if (IsConnected)
            {
                result = SendAndReadAswer(readLocksMsg, "ReadLocksr");
            }

            // Only a reply echoing the command counts; an error reply fails the reload.
            if (result != null && result.Length > 2 && result[2] == 0xE3)
            {
                processLocks(result, person);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the eight bytes after the echoed user number into UserLocks; a reply for another
        /// user number, or of another kind, leaves the old UserLocks in place.
        /// </summary>
        private void processLocks(byte[] result, Personnel person)
        {
            if (result != null && result[2] == 0xE3 && result[3] == person.number)
            {
                if (person != null)
                {
                    person.UserLocks = new byte[8];
                    Array.Copy(result, 4, person.UserLocks, 0, 8);
                }
            }
        }

        /// <summary>
        /// The extra byte 0x31 after the code is echoed at index 3 of the reply and must match
        /// together with the command byte.
        /// </summary>
        private bool ReadCardr(Personnel person)
        {
            string userCode = DecryptedUserCode.PadRight(8, 'F');

            byte[] cardMessege = new byte[] { 0xE8,
                Convert.ToByte(userCode.Substring(0,2),16),
                Convert.ToByte(userCode.Substring(2,2),16),
                Convert.ToByte(userCode.Substring(4,2),16),
                Convert.ToByte(userCode.Substring(6,2),16),
               0x31,
               (byte)person.number};

            byte[] result = null;
            if (IsConnected)
            {
                result = SendAndReadAswer(cardMessege, "ReadCardr");
            }
            if (result != null && result[2] == 0xE8 && result[3] == 0x31)
            {
                processCard(result, person);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Card data sits at bytes 5 to 9, after the user number at index 4. Both forms are stored:
        /// CardNumber as the DecToHex text of each byte in order, cardNumber as a 40-bit big-endian
        /// value, so bytes 00 00 01 02 03 give 66051. Five zero bytes mean no card and store "" and
        /// 0.
        /// </summary>
        private void processCard(byte[] result, Personnel person)
        {
            if (result != null && result[2] == 0xE8)
            {
                if (person != null)
                {
                    if (result[4] == person.number)
                    {
                        if ((result[5] != 0) || (result[6] != 0) || (result[7] != 0) || (result[8] != 0) || (result[9] != 0))
                        {
                            person.CardNumber = result[5].DecToHex() + result[6].DecToHex() + result[7].DecToHex() + result[8].DecToHex() + result[9].DecToHex();
                            // Each byte is widened to long before shifting, so the byte at index 5
                            // lands in bits 32 to 39 without overflowing an int.
                            person.cardNumber = result[9] + ((long)result[8] << 8) + ((long)result[7] << 16) + ((long)result[6] << 24) + ((long)result[5] << 32);
                        }
                        else
                        {
                            person.CardNumber = "";
                            person.cardNumber = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one user record for the bulk reload; oldList lets the result keep the Id of a
        /// matching stored entry.
        /// </summary>
        private Personnel ReadPersonnelr(int number, List<Person> oldList)
        {
            byte[] buff = null;

            if (IsConnected)
            {
                buff = SendAndReadAswer(IntegraProtocol.readUser(DecryptedUserCode, number), "ReadPersonnelr");
            }

            return processPersonelInformation(buff, oldList);
        }
        /// <summary>
        /// Decodes a user record reply, 0xE1 at index 2, into a Personnel. Layout: number at 3,
        /// four partition bytes at 4, type in the low nibble of byte 8 and zone isolation in its
        /// bit 5, time at 9, temporary time at 10, three rights bytes at 11, a 16-byte name at 14
        /// decoded with the system default encoding and trimmed, and two flags in byte 30. An error
        /// reply, any other reply and any exception all give null.
        /// </summary>
        private Personnel processPersonelInformation(byte[] result, List<Person> oldList)
        {
            Personnel tmpPersonel = null;
            try
            {
                // An error reply leaves the result null, the same outcome as any reply that does
                // not match below.
                if (result != null && result[2] == 0xEF)
                    tmpPersonel = null;
                if (result != null && result[2] == 0xE1)
                {
                    // A stored entry of exact type Personnel with the same number and device is
                    // reused, so its Id and the fields the reply does not carry stay as they were.
                    tmpPersonel = oldList.Select(xxx => new { xxx, personnel = xxx as Personnel })
                        .Where(a => a.personnel != null && a.xxx.GetType() == typeof(Personnel) && a.personnel.number == result[3] && a.personnel.deviceId == Id).Select(a => a.xxx).FirstOrDefault() as Personnel;
                    if (tmpPersonel == null)
                    {
                        Personnel personnel = new Personnel();
                        // A user not seen before gets a fresh Id from Kernel.
                        personnel.Id = Kernel.GetNewId();
                        personnel.number = result[3];
                        personnel.UserPartitions = new byte[4];
                        Array.Copy(result, 4, personnel.UserPartitions, 0, 4);
                        personnel.zoneIsolating = result[8].IsBitSet(5);
                        personnel.time = result[9];
                        personnel.temptime = result[10];
                        personnel.UserRights = new byte[3];
                        Array.Copy(result, 11, personnel.UserRights, 0, 3);
                        personnel.Name = System.Text.Encoding.Default.GetString(result, 14, 16).Trim();
                        personnel.simpleUser = result[30].IsBitSet(7);
                        personnel.masterUser = result[30].IsBitSet(6);
                        personnel.deviceId = Id;
                        personnel.typePerson = (byte)(result[8] & 0x0f);
                        return personnel;
                    }
                    else
                    {
                        // The reply's fields are written onto the CloneBinary result rather than
                        // onto the stored entry itself; the caller then replaces the stored entry
                        // by Id.
                        Personnel personnel = Cloner.CloneBinary(tmpPersonel);
                        personnel.UserPartitions = new byte[4];
                        Array.Copy(result, 4, personnel.UserPartitions, 0, 4);
                        personnel.zoneIsolating = result[8].IsBitSet(5);
                        personnel.time = result[9];
                        personnel.temptime = result[10];
                        personnel.UserRights = new byte[3];
                        Array.Copy(result, 11, personnel.UserRights, 0, 3);
                        personnel.Name = System.Text.Encoding.Default.GetString(result, 14, 16).Trim();
                        personnel.simpleUser = result[30].IsBitSet(7);
                        personnel.masterUser = result[30].IsBitSet(6);
                        personnel.deviceId = Id;
                        personnel.typePerson = (byte)(result[8] & 0x0f);
                        return personnel;
                    }
                }
            }
            catch
            {
            }

            return null;
        }
        /// <summary>
        /// Only IntegraPartition children are updated; a number with no matching partition is
        /// skipped.
        /// </summary>
        private void setPartitionIfAdminHasAccess(int number, bool access)
        {
            var partition = getPartitionByNumber(number) as IntegraPartition;
            if (partition != null)
            {
                partition.adminHasAccessToPartition = access;
            }
        }
        /// <summary>
        /// Expects exactly four bytes, that is 32 flags; the IsBitSet test for bit i of byte k goes
        /// to partition 8k+i+1, so bit 0 of the second byte is partition 9. Any other length
        /// changes nothing.
        /// </summary>
        private void getActivePartitionForAdmin(byte[] data)
        {
            int partitionNumber = 0;
            if (data.Length == 4)
            {
                foreach (byte b in data)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        partitionNumber++;
                        setPartitionIfAdminHasAccess(partitionNumber, b.IsBitSet(i));
                    }
                }
            }
        }
        /// <summary>
        /// Asks the panel about the configured code's own user. On success it records which
        /// partitions that user may reach and returns the user number from byte 3. Without a reply
        /// it returns null with a connection error text; any other reply, including an error reply,
        /// gives a permissions text.
        /// </summary>
        private int? ReadSelfInfor(out string errorDescription)
        {
            errorDescription = "";

            byte[] buff = null;

            if (IsConnected) { buff = SendAndReadAswer(IntegraProtocol.ReadSelfInfo(DecryptedUserCode), "ReadSelfInfor"); }

            // At least ten bytes are needed to reach the last partition byte at index 9.
            if (buff != null && buff.Length >= 10 && buff[2] == 0xE0 && IsConnected)
            {
                byte number = buff[3];
                byte[] part = new byte[4];
                Array.Copy(buff, 6, part, 0, 4);
                getActivePartitionForAdmin(part);
                return number;
            }
            else
            {
                if (buff == null)
                    errorDescription = Translation.dictionary.Instance["Error connection"];
                else
                    errorDescription = Translation.dictionary.Instance["Operation failed. User has not sufficient permissions. Set other user code in Devices."];
            }
            return null;
        }

        /// <summary>
        /// Deletes on the panel first; the local entry is removed and the store saved only when the
        /// panel confirms, so a refused delete leaves both sides unchanged. A null person, a lost
        /// connection and a refusal each produce their own error text.
        /// </summary>
        public bool DeletePerson(Personnel person, out string errorDescription)
        {
            errorDescription = "";
            if (person != null)
            {
                int nb = person.number;
                if (IsConnected)
                {
                    byte[] result = SendAndReadAswer(IntegraProtocol.DeletePerson(nb, DecryptedUserCode), "DeletePerson");
                    if (processResultOperation(result))
                    {
                        Persons.Instance.LPersons.RemoveAll(xx => xx is Personnel && xx.GetType() == typeof(Personnel) && (xx as Personnel).deviceId == Id && (xx as Personnel).number == nb);
                        Persons.Instance.Save();
                        return true;
                    }
                    else
                    {
                        errorDescription = Translation.dictionary.Instance["Operation failed. Refresh users list."];
                    }
                }
                else
                {
                    errorDescription = Translation.dictionary.Instance["Communication error"];
                }
            }
            else
            {
                errorDescription = Translation.dictionary.Instance["bad data."];
            }
            return false;
        }

        /// <summary>
        /// Full user refresh: ReadSelfInfor supplies the code owner's number that the list request
        /// needs, and its error text is returned unchanged when it fails. isActive lets the caller
        /// stop the scan part way.
        /// </summary>
        public bool UpdateAllUser(progressReportDel progressReporter, out string error, ref bool isActive)
        {
            string error2;
            int? result = ReadSelfInfor(out error2);
            if (result.HasValue)
            {
                string error1;
                if (!ReadPersonelListr(result.Value, out error1,ref isActive, progressReporter))
                {
                    error = error1;
                    return false;
                }

                error = "";
                return true;
            }
            error = error2;
            return false;
        }

        /// <summary>
        /// A result reply carries 0xEF at index 2 and a code at index 3; codes 0 and 0xFF count as
        /// success, any other code and any other reply as failure.
        /// </summary>
        private bool processResultOperation(byte[] result)
        {
            if (result != null && result[2] == 0xEF)
            {
                int code = result[3];
                switch (code)
                {
                    case 0:
                        return true;
                    case 0xff:
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }


        /// <summary>
        /// Writes the user record, then locks, then card number, all under the device lock so no
        /// other thread's exchange runs in between. Locks and card are written only if the record
        /// write succeeded; their failures append text to the message instead of stopping. The user
        /// is then read back, and true comes only when all three writes succeeded.
        /// </summary>
        public bool EditPersonAndCardAndLocks(Personnel p, out string error)
        {
            error = "";
            if (p != null)
            {
                lock (this)
                {
                    // getNewPassword supplies the password field sent with the record.
                    byte[] msg = SendAndReadAswer(IntegraProtocol.EditPerson(DecryptedUserCode, p.number, p.getNewPassword(), p.UserPartitions,
                        p.typePerson, p.time, p.temptime, p.UserRights, p.Name, p.zoneIsolating, p.simpleUser, p.masterUser), "EditPerson");
                    bool ok = processResultOperation(msg);
                    if (ok)
                    {
                        string str = Translation.dictionary.Instance["User has been changed. "];
                        byte[] msg1 = SendAndReadAswer(IntegraProtocol.EditLocks(DecryptedUserCode, p.number, p.UserLocks), "WriteLocksForNewPerson");
                        bool ok1 = processResultOperation(msg1);
                        if (!ok1)
                            str += Translation.dictionary.Instance["Keypad/reader assignment error. "];

                        byte[] msg2 = SendAndReadAswer(IntegraProtocol.WriteCardNumber(DecryptedUserCode, p.number, p.cardNumber), "WriteLocksForNewPerson");

                        // The card write reply is checked by IntegraProtocol.processResultCard
                        // against the user number, not by processResultOperation.
                        bool ok2 = IntegraProtocol.processResultCard(msg2, p.number);

                        if (!ok2)
                            str += Translation.dictionary.Instance["Card number assignment error. "];

                        error = str;

                        // Reading back updates the stored entry even when the lock or card write
                        // failed.
                        ReadPersonnel(p.number);

                        return ok2 && ok1 && ok;
                    }
                    error = Translation.dictionary.Instance["Operation failed."];
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes a user from the panel only if it is already stored; unknown users are left to
        /// AskForNewUser.
        /// </summary>
        internal void AskForChangeOfUser(IntegraEvent integraEvent)
        {
            if (CheckIfUserExists(integraEvent.SourceNb))
                ReadPersonnel(integraEvent.SourceNb);
        }

        /// <summary>
        /// Returns a new list built under lockForPerson, so callers can iterate it while the shared
        /// list is rewritten.
        /// </summary>
        private List<Person> getPersons()
        {
            List<Person> persons = new List<Person>();

            lock (lockForPerson)
            {
                persons = Persons.Instance.LPersons.Where(xx => xx is Personnel && (xx as Personnel).deviceId == Id).ToList();
            }

            return persons;
        }

        /// <summary>
        /// Single-user refresh by number: reads the record, then card and locks, then replaces the
        /// stored entry with the same Id and saves. Card and lock failures are not reported; those
        /// fields keep whatever the object already held. The store is updated only if the
        /// connection survived the reads.
        /// </summary>
        private void ReadPersonnel(int idx)
        {
            if (IsConnected)
            {
                byte[] result = SendAndReadAswer(IntegraProtocol.readUser(DecryptedUserCode, idx), "ReadPersonnel");
                List<Person> oldPersons = getPersons();
                var p = processPersonelInformation(result, oldPersons);
                if (p != null)
                {
                    ReadCard(p);
                    ReadLocks(p);
                    if (IsConnected)
                    {
                        lock (lockForPerson)
                        {
                            // Removal by Id covers both a refreshed user and a new one, whose
                            // fresh Id matches nothing and removes nothing.
                            Persons.Instance.LPersons.RemoveAll(x => x.Id == p.Id);
                            Persons.Instance.LPersons.Add(p);
                            Persons.Instance.Save();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the IntegraProtocol builder and hands the reply straight to processLocks, which
        /// ignores a null or non-matching reply.
        /// </summary>
        private void ReadLocks(Personnel p)
        {
            if (IsConnected)
            {
                byte[] result = SendAndReadAswer(IntegraProtocol.ReadUserLocks(DecryptedUserCode, p.number), "ReadLocks");

                processLocks(result, p);
            }
        }

        /// <summary>
        /// Same pattern as ReadLocks: a null or non-matching reply leaves the card fields
        /// unchanged.
        /// </summary>
        private void ReadCard(Personnel p)
        {

            if (IsConnected)
            {
                byte[] result = SendAndReadAswer(IntegraProtocol.ReadCard(DecryptedUserCode, p.number), "ReadCard");

                processCard(result, p);
            }
        }

        /// <summary>
        /// Creates the user in the first free slot. ReadSelfInfor supplies the code owner's number
        /// for the list request, ReadPersonelList finds the free slot, and that slot becomes
        /// person.number before the create request. Locks and card follow as in
        /// EditPersonAndCardAndLocks, and the new user is read back into the store. A refused
        /// create is reported as a password already in use.
        /// </summary>
        public bool CreateNewPerson(Personnel person, out string error)
        {
            if (person != null)
            {
                // error is set here; when the number is null its text is what the caller receives.
                int? number = ReadSelfInfor(out error);
                if (number != null)
                {
                    lock (this)
                    {
                        // The slot comes from returnLastIndexNumber, which gives 0 for an unusable
                        // reply.
                        int number2 = ReadPersonelList(number.Value);
                        person.number = number2;

                        byte[] msg = SendAndReadAswer(IntegraProtocol.CreatePerson(DecryptedUserCode, person.Name, person.number, person.getNewPassword(),
                            person.UserRights, person.typePerson, person.time, person.temptime, person.UserPartitions, person.zoneIsolating, person.simpleUser, person.masterUser), "CreatePerson");
                        bool ok = processResultOperation(msg);
                        if (ok)
                        {
                            string str = Translation.dictionary.Instance["User has been created. "];
                            byte[] msg1 = SendAndReadAswer(IntegraProtocol.EditLocks(DecryptedUserCode, person.number, person.UserLocks), "WriteLocksForNewPerson");
                            bool ok1 = processResultOperation(msg1);
                            if (!ok1)
                                str += Translation.dictionary.Instance["Keypad/reader assignment error. "];

                            byte[] msg2 = SendAndReadAswer(IntegraProtocol.WriteCardNumber(DecryptedUserCode, person.number, person.cardNumber), "WriteLocksForNewPerson");

                            bool ok2 = IntegraProtocol.processResultCard(msg2, person.number);

                            if (!ok2)
                                str += Translation.dictionary.Instance["Card number assignment error. "];

                            error = str;

                            ReadPersonnel(number2);

                            return ok2 && ok1 && ok;
                        }
                        error = Translation.dictionary.Instance["Operation failed. The password is already in use."];
                    }
                }
            }
            else
                error = Translation.dictionary.Instance["Operation failed."];
            return false;
        }

        /// <summary>
        /// Returns the first free slot instead of loading users; it sends without checking
        /// IsConnected, and SendAndReadAswer then returns null when disconnected.
        /// </summary>
        public int ReadPersonelList(int number)
        {
            byte[] buff = SendAndReadAswer(IntegraProtocol.ReadUsersList(DecryptedUserCode, number), "ReadPersonelList");

            return returnLastIndexNumber(buff);
        }

        /// <summary>
        /// Walks the occupancy bits from byte 4 and returns the 1-based slot of the first clear
        /// position, visiting each byte's characters from index 7 down as the bulk reload does. If
        /// the first two positions visited are set and the third is clear, it returns 3. A reply
        /// that fails the checks, or a map with every bit set, gives 0.
        /// </summary>
        private int returnLastIndexNumber(byte[] result)
        {
            if (result != null && result.Length > (30 + 4) && result[2] == 0xE2)
            {
                int userNumber = 1;
                for (int i = 0; i < 30; i++)
                {
                    string tmp = result[i + 4].DecToBinary();
                    for (int j = 7; j >= 0; j--)
                    {
                        if (tmp[j] != '1')
                            return userNumber;
                        userNumber++;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Arms with the stored prefix and code joined. IsConnected is tested before taking the
        /// lock, to avoid waiting on a dead device, and again inside, because another thread
        /// holding the lock may have dropped the connection. A refused command and a missing
        /// connection are both logged against the partition.
        /// </summary>
        public void ArmPartition(int idx)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        string codeWithPrefix = DecryptedPrefix + DecryptedUserCode;
                        byte[] result = SendAndReadAswer(IntegraProtocol.ArmPartition(idx, codeWithPrefix), "ArmPartition");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            getPartitionLog(idx, LogType.Arming, Translation.dictionary.Instance["Error"]);
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            // Logged outside the lock; getPartitionLog does nothing if no child partition has this
            // number.
            if (connectionError)
                getPartitionLog(idx, LogType.Arming, Translation.dictionary.Instance["Error connection. Device is not connected"]);
        }

        /// <summary>
        /// Searches this device's children by PartitionNb; null when none matches.
        /// </summary>
        private Partition getPartitionByNumber(int number)
        {
            return AppObjects.Instance
                .GetAppObjectsForParentId(Id).Where(xx => xx is Partition && ((Partition)xx).PartitionNb == number).Select(xx => xx as Partition).FirstOrDefault();
        }

        /// <summary>
        /// Same flow as the overload above, but with a prefix and code supplied by the caller.
        /// </summary>
        public void ArmPartition(int idx, string prefixWithCode)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        byte[] result = SendAndReadAswer(IntegraProtocol.ArmPartition(idx, prefixWithCode), "ArmPartition2");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            getPartitionLog(idx, LogType.Arming, Translation.dictionary.Instance["Error"]);
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            if (connectionError)
                getPartitionLog(idx, LogType.Arming, Translation.dictionary.Instance["Error connection. Device is not connected"]);
        }

        /// <summary>
        /// Logs with the current time and the partition's name; messages for partition numbers with
        /// no child are dropped.
        /// </summary>
        private void getPartitionLog(int idx, LogType logtype, string description)
        {
            Partition partition = getPartitionByNumber(idx);
            if (partition != null)
                Kernel.Instance.AddLog(new DeviceLog(logtype, partition, partition.Name, description, DateTime.Now, true));
        }
        /// <summary>
        /// Sends the first-code arming request with the time value passed through unchanged; a
        /// refusal or lost connection is logged under EnterFirstCodeToArming.
        /// </summary>
        public void EnterFirstCodeToArm(int idx, string prefixWithCode, int time)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        byte[] result = SendAndReadAswer(IntegraProtocol.EnterFirstCodeToArm(idx, prefixWithCode, time), "EnterFirstCodeToArm");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            getPartitionLog(idx, LogType.EnterFirstCodeToArming, Translation.dictionary.Instance["Error"]);
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            if (connectionError)
                getPartitionLog(idx, LogType.EnterFirstCodeToArming, Translation.dictionary.Instance["Error connection. Device is not connected"]);
        }

        /// <summary>
        /// Same flow as EnterFirstCodeToArm; failures are logged under the same
        /// EnterFirstCodeToArming type as the arming variant.
        /// </summary>
        public void EnterFirstCodeToDisarm(int idx, string prefixWithCode, int time)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        byte[] result = SendAndReadAswer(IntegraProtocol.EnterFirstCodeToDisarm(idx, prefixWithCode, time), "EnterFirstCodeToDisarm");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            getPartitionLog(idx, LogType.EnterFirstCodeToArming, Translation.dictionary.Instance["Error"]);
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            if (connectionError)
                getPartitionLog(idx, LogType.EnterFirstCodeToArming, Translation.dictionary.Instance["Error connection. Device is not connected"]);
        }
        /// <summary>
        /// Passes a fixed 20 as the time argument to IntegraProtocol.CancelFirstCode; failures are
        /// logged as CancelFirstCode.
        /// </summary>
        public void CancelFirstCode(int idx, string prefixWithCode)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        byte[] result = SendAndReadAswer(IntegraProtocol.CancelFirstCode(idx, prefixWithCode, 20), "CancelFirstCode");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            getPartitionLog(idx, LogType.CancelFirstCode, Translation.dictionary.Instance["Error"]);
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            if (connectionError)
                getPartitionLog(idx, LogType.CancelFirstCode, Translation.dictionary.Instance["Error connection. Device is not connected"]);
        }

        /// <summary>
        /// Caller-supplied code variant; refusals and connection loss are logged as Disarming
        /// against the partition.
        /// </summary>
        public void DisarmPartition(int idx, string prefixWithCode)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        byte[] result = SendAndReadAswer(IntegraProtocol.DisarmPartition(idx, prefixWithCode), "DisarmPartition");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            getPartitionLog(idx, LogType.Disarming, Translation.dictionary.Instance["Error"]);
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            if (connectionError)
                getPartitionLog(idx, LogType.Disarming, Translation.dictionary.Instance["Error connection. Device is not connected"]);
        }
        /// <summary>
        /// Clears the alarm of one partition with the caller's code; failures are logged as
        /// ClearAlarm against that partition.
        /// </summary>
        public void ClearAlarm(int idx, string prefixWithCode)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        byte[] result = SendAndReadAswer(IntegraProtocol.ClearAlarm(idx, prefixWithCode), "ClearAlarm");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            getPartitionLog(idx, LogType.ClearAlarm, Translation.dictionary.Instance["Error"]);
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            if (connectionError)
                getPartitionLog(idx, LogType.ClearAlarm, Translation.dictionary.Instance["Error connection. Device is not connected"]);
        }
        /// <summary>
        /// Disarms with the stored prefix and code, logging failures like the overload that takes a
        /// code.
        /// </summary>
        public void DisarmPartition(int idx)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        string codeWithPrefix = DecryptedPrefix + DecryptedUserCode;
                        byte[] result = SendAndReadAswer(IntegraProtocol.DisarmPartition(idx, codeWithPrefix), "DisarmPartition2");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            getPartitionLog(idx, LogType.Disarming, Translation.dictionary.Instance["Error"]);
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            if (connectionError)
                getPartitionLog(idx, LogType.Disarming, Translation.dictionary.Instance["Error connection. Device is not connected"]);
        }

        /// <summary>
        /// Clears all alarms at once; the reply is not checked and nothing is logged, unlike the
        /// per-partition overload.
        /// </summary>
        public void ClearAlarm(string codeWithPrefix)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        SendAndReadAswer(IntegraProtocol.ClearAllAlarm(codeWithPrefix), "ClearAlarm()");
                    }
                }
            }
        }

        /// <summary>
        /// Failures are logged against the device itself, not a partition, under Synchronization;
        /// the stored prefix and code go with the request.
        /// </summary>
        protected override void SetTimeOnDevice(DateTime time)
        {
            bool connectionError = false;
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        byte[] result = SendAndReadAswer(IntegraProtocol.SetTime(DecryptedPrefix, DecryptedUserCode, time), "set time");
                        if (!IntegraProtocol.checkIfResponseIsPositiveForSendingCommand(result))
                            Kernel.Instance.AddLog(new DeviceLog(LogType.Synchronization, this, Name, Translation.dictionary.Instance["Error"], DateTime.Now, true));
                    }
                    else connectionError = true;
                }
            }
            else connectionError = true;

            if (connectionError)
                Kernel.Instance.AddLog(new DeviceLog(LogType.Synchronization, this, Name, Translation.dictionary.Instance["Error connection. Device is not connected"], DateTime.Now, true));
        }

        /// <summary>
        /// Hands the work to SatelConfigurationUpdater together with this device and the model
        /// string read at connection; isActive and message are shared by reference with the
        /// updater.
        /// </summary>
        public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            SatelConfigurationUpdater configUpdater = new SatelConfigurationUpdater(newElements, progressReporter, Id, this, centralType);
            return configUpdater.Update(ref isActive, ref message);
        }

        /// <summary>
        /// The reply is discarded and no failure is logged; a lost connection simply sends nothing.
        /// </summary>
        public void ArmAllPartitions(string prefixWithCode)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        SendAndReadAswer(IntegraProtocol.ArmAllPartitions(prefixWithCode), "ArmAllPartitions()");
                    }
                }
            }
        }
        /// <summary>
        /// Same as ArmAllPartitions: reply discarded, nothing logged.
        /// </summary>
        public void DisarmAllPartitions(string prefixWithCode)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        SendAndReadAswer(IntegraProtocol.DisarmAllPartitions(prefixWithCode), "DisarmAllPartitions");
                    }
                }
            }
        }
        /// <summary>
        /// The exact model string "Integra 256" selects the 256 variant of the command; every other
        /// model uses the standard one. The reply is discarded.
        /// </summary>
        internal void BypassZone(int detectorNb)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        if (centralType == "Integra 256")
                        {
                            SendAndReadAswer(IntegraProtocol.BypassZone256(detectorNb, DecryptedPrefix, DecryptedUserCode), "BypassZone256");
                        }
                        else
                        {
                            SendAndReadAswer(IntegraProtocol.BypassZone(detectorNb, DecryptedPrefix, DecryptedUserCode), "BypassZone");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Model selection as in BypassZone; the reply is discarded.
        /// </summary>
        internal void UnbypassZone(int detectorNb)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        if (centralType == "Integra 256")
                        {
                            SendAndReadAswer(IntegraProtocol.UnbypassZone256(detectorNb, DecryptedPrefix, DecryptedUserCode), "UnbypassZone256");
                        }
                        else
                        {
                            SendAndReadAswer(IntegraProtocol.UnbypassZone(detectorNb, DecryptedPrefix, DecryptedUserCode), "UnbypassZone");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Model selection as in BypassZone; the output number is passed through and the reply
        /// discarded.
        /// </summary>
        internal void TurnOnOutput(int nb)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        if (centralType == "Integra 256")
                        {
                            SendAndReadAswer(IntegraProtocol.TurnOnOutput256(nb, DecryptedPrefix, DecryptedUserCode), "TurnOnOutput256");
                        }
                        else
                        {
                            SendAndReadAswer(IntegraProtocol.TurnOnOutput(nb, DecryptedPrefix, DecryptedUserCode), "TurnOnOutput");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Model selection as in BypassZone; the reply is discarded.
        /// </summary>
        internal void TurnOffOutput(int nb)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        if (centralType == "Integra 256")
                        {
                            SendAndReadAswer(IntegraProtocol.TurnOffOutput256(nb, DecryptedPrefix, DecryptedUserCode), "TurnOffOutput256");
                        }
                        else
                        {
                            SendAndReadAswer(IntegraProtocol.TurnOffOutput(nb, DecryptedPrefix, DecryptedUserCode), "TurnOffOutput");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends with the stored prefix and code; the reply is discarded.
        /// </summary>
        public void UnlockDoor(int idx)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        SendAndReadAswer(IntegraProtocol.UnlockDoor(idx, DecryptedPrefix, DecryptedUserCode), "UnlockDoor");
                    }
                }
            }
        }

        public void LockDoor(int idx)
        {

        }

        /// <summary>
        /// Marks the device and its children disconnected before closing the socket, both under the
        /// device lock so no exchange runs on a half-closed stream; the base class then completes
        /// the disconnect.
        /// </summary>
        public override bool Disconnect()
        {
            lock (this)
            {
                SetDisconnectedState();
                CloseConnection();
            }

            return base.Disconnect();
        }

        /// <summary>
        /// True while the polling thread runs; ForceConnect skips its whole attempt meanwhile, so a
        /// second connection and a second thread are not started.
        /// </summary>
        bool IsAliveAsking = false;

        /// <summary>
        /// Connection sequence in an order each step relies on: TCP connect, basic data with model
        /// and panel time, user code check, version check, then seeding lastEvent from the newest
        /// event. Only when all pass is the device logged as connected, the clock checked, users
        /// loaded, children set and all states polled before the polling thread starts. It returns
        /// true in every case; success shows in the device state.
        /// </summary>
        protected override bool ForceConnect()
        {
            // Stays true unless the whole sequence succeeds, so here true means failure and
            // triggers the single ConnectionTrial log below.
            bool result = true;

            string err = Translation.dictionary.Instance["Unexpected response"];

            bool isConnectionOk = false;
            // Moves plain-text values into the encrypted properties; the setters then empty
            // UserCode and Prefix.
            if (!string.IsNullOrEmpty(UserCode))
                DecryptedUserCode = UserCode;
            if (!string.IsNullOrEmpty(Prefix))
                DecryptedPrefix = Prefix;
            if (!IsAliveAsking)
            {
                try
                {
                    isConnectionOk = setConnection(ref err);
                }
                catch (Exception ex)
                {
                    err = ex.Message;
                    // A throwing connect leaves isConnectionOk false and closes whatever was
                    // opened.
                    CloseConnection();
                }
                DateTime integraTime;
                // GetBasicData runs first because it sets centralType, which SendAndReadAswer
                // consults for every later frame.
                if (isConnectionOk && GetBasicData(out integraTime))
                {
                    if (checkIfPasswordIsValid())
                    {
                        // AssignLastEvent sets the starting point for AskForEvents, so events
                        // already in the panel's log before this connection are not logged again.
                        if (checkIfIntegraIs256() && AssignLastEvent())
                        {
                            // A success re-arms the one-time failure log for the next outage.
                            setFirstTimeofConnectionError = true;
                            result = false;
                            AddLogAndSetDeviceState(LogType.Connected);


                            CheckTimeSynchronization(integraTime, 60);
                            ReadPersons();
                            // ReadPersons can drop the connection, hence the check before children
                            // are enabled and polling starts.
                            if (IsConnected)
                            {
                                SetAllChildren(true);
                                AskForAllStates();
                                StartAskingForStateAndEvents();
                            }
                        }
                    }
                    else
                        err = Translation.dictionary.Instance["Incorrect user code"];
                }
                if (result && setFirstTimeofConnectionError)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.ConnectionTrial, this, Name, err, DateTime.Now, true));
                    setFirstTimeofConnectionError = false;
                }
            }
            else
            {
                // While polling runs, a reconnect request only writes a note to the log file.
                LogsTools.AddLogToFile(Name + "is alive asking ");
            }
            return true;
        }
        // timeout in milliseconds
        public int TimeOut
        {
            // An unset field falls back to 6000.
            get
            {
                if (_timeOut == 0)
                {
                    return 6000;
                }
                else
                {
                    return _timeOut;
                }
            }
            // A new value applies only to streams opened afterwards, because setNetworkStream
            // copies it when connecting.
            set
            {
                _timeOut = value;
            }
        }

        /// <summary>
        /// A false result from setNetworkStream is reported as a timeout text; exceptions are left
        /// for ForceConnect to catch.
        /// </summary>
        public bool setConnection(ref string error)
        {
            bool result = false;
            if(setNetworkStream())
            {
                result = true;
            }
            else
            {
                error = Translation.dictionary.Instance["Timeout"];
            }

            return result;
        }

        /// <summary>
        /// Creates a fresh client for every attempt and waits one second for the connect; on
        /// timeout it returns false. A refused connection faults the connect task, and Wait
        /// rethrows that as AggregateException, which ForceConnect catches. On success the stream
        /// gets TimeOut for both reads and writes.
        /// </summary>
        private bool setNetworkStream()
        {
            tcpClient = new TcpClient();
            if(tcpClient.ConnectAsync(IP, Port).Wait(1000))
            {
                networkStream = tcpClient.GetStream();
                networkStream.ReadTimeout = TimeOut;
                networkStream.WriteTimeout = TimeOut;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Connection-time user load; progress is not reported and the scan cannot be cancelled,
        /// since isActive is a local that stays true.
        /// </summary>
        private void ReadPersons()
        {
            string error;
            int? number = ReadSelfInfor(out error);
            if (IsConnected && number.HasValue)
            {
                bool t = true;
                ReadPersonelListr(number.Value, out error, ref t);
            }
        }
       
        /// <summary>
        /// Sends a hand-built self-info request flagged as a first read, so it goes out before
        /// IsConnected is set. An echoed 0xE0 means the code was accepted; an error reply or no
        /// reply means it was not.
        /// </summary>
        private bool checkIfPasswordIsValid()
        {
            string userCode = DecryptedUserCode.PadRight(8, 'F');

            byte[] msgToSend = new byte[]{0xE0 ,
                Convert.ToByte( userCode.Substring(0,2),16),
                Convert.ToByte(userCode.Substring(2,2),16),
                Convert.ToByte(userCode.Substring(4,2),16),
                Convert.ToByte(userCode.Substring(6,2),16)};
            byte[] result = SendAndReadAswer(msgToSend, "ReadSelfInfor", true);

            if (result != null)
            {
                if (result[2] == 0xE0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Store lookup only, with no request to the panel; null when no exact Personnel with this
        /// number and device exists.
        /// </summary>
        public Personnel getPersonel(int number)
        {
            Personnel tmpPersonel = Persons.Instance.LPersons.Select(xxx => new { xxx, personnel = xxx as Personnel })
                .Where(a => a.personnel != null && (a.xxx.GetType() == typeof(Personnel) && a.personnel.number == number && a.personnel.deviceId == Id)).Select(a => a.xxx).FirstOrDefault() as Personnel;
            return tmpPersonel as Personnel;
        }

        /// <summary>
        /// Asks for the version on every call; byte 3 equal to 0x48, 0x42 or 0x43 counts as a plus
        /// model, which makes AskForAllStates poll three more state commands.
        /// </summary>
        private bool checkIfIsPlus()
        {
            bool isPlus = false;
            byte[] buff = SendAndReadAswer(IntegraProtocol.getIntegraVersion(), "getIntegraVersion", true);
            if (buff != null && buff.Length > 3)
            {
                if (buff[3] == 0x48 || buff[3] == 0x42 || buff[3] == 0x43)
                {
                    isPlus = true;
                }
            }
            return isPlus;
        }

        /// <summary>
        /// Returns true for any version reply longer than three bytes, so in ForceConnect it works
        /// as a reachability check; byte 3 equal to 0x48 also sets centralType to "Integra 256",
        /// overriding the value from GetBasicData.
        /// </summary>
        private bool checkIfIntegraIs256()
        {
            bool isIntegra256 = false;
            byte[] buff = SendAndReadAswer(IntegraProtocol.getIntegraVersion(), "getIntegraVersion", true);
            if (buff != null && buff.Length > 3)
            {
                isIntegra256 = true;
                if (buff[3] == 0x48)
                {
                    centralType = "Integra 256";
                }
            }
            return isIntegra256;
        }

        /// <summary>
        /// Reads the model from the low nibble of byte 11 and the panel clock from the seven bytes
        /// starting at index 3. Nibbles 0 to 4 and 8 map to model sizes and accept the connection;
        /// any other nibble leaves centralType as the bare "Integra " and rejects it, and a reply
        /// of 11 bytes or fewer rejects without changing centralType.
        /// </summary>
        private bool GetBasicData(out DateTime integraTime)
        {
            bool result = false;
            integraTime = DateTime.MinValue;
            byte[] buff = SendAndReadAswer(IntegraProtocol.getBasicData(), "getBasicData()", true);
            if (buff != null && buff.Length > 11)
            {
                int i = buff[11] & 0x0F;
                centralType = "Integra ";
                switch (i)
                {
                    case 0:
                        centralType += "24";
                        break;
                    case 1:
                        centralType += "32";
                        break;
                    case 2:
                        centralType += "64";
                        break;
                    case 3:
                        centralType += "128";
                        break;
                    case 4:
                        centralType += "WRL";
                        break;
                    case 8:
                        centralType += "256";
                        break;
                    default:
                        break;
                }
                if (i == 0 || i == 1 || i == 2 || i == 3 || i == 4 || i == 8)
                {
                    integraTime = DateFromByteBuf(buff, 3);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Each byte is rendered as two hex digits and parsed as decimal, so every byte carries two
        /// decimal digits: 0x15 reads as 15, and the year joins the digits of the first two bytes.
        /// A byte with a digit above 9, such as 0x1A, or a value out of range for DateTime returns
        /// DateTime.MinValue.
        /// </summary>
        private DateTime DateFromByteBuf(byte[] buf, int start)
        {
            try
            {
                return new DateTime(
                    Convert.ToInt16(ByteToString(buf[start]) + ByteToString(buf[start + 1])),
                    Convert.ToInt16(ByteToString(buf[start + 2])),
                    Convert.ToInt16(ByteToString(buf[start + 3])),
                    Convert.ToInt16(ByteToString(buf[start + 4])),
                    Convert.ToInt16(ByteToString(buf[start + 5])),
                    Convert.ToInt16(ByteToString(buf[start + 6])));
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Same read as GetBasicData without the model check; sent as a first read, so it needs
        /// only an open stream, not IsConnected.
        /// </summary>
        public DateTime GetIntegraTime()
        {
            byte[] buff = SendAndReadAswer(IntegraProtocol.getBasicData(), "getBasicData()", true);
            if (buff != null && buff.Length > 11)
            {
                return DateFromByteBuf(buff, 3);
            }
            return DateTime.MinValue;
        }
        /// <summary>
        /// Two uppercase hex digits, high nibble first: 0x3C gives "3C".
        /// </summary>
        private string ByteToString(byte number)
        {
            char[] chars = new char[]{'0','1','2','3','4','5','6',
                                '7','8','9','A','B','C','D','E',
                                'F'};
            return chars[number >> 4].ToString() + chars[number & 0x0f].ToString();
        }
        /// <summary>
        /// Decides whether a reply frame answers the sent frame as packed, comparing byte 2 of
        /// each, the position other methods read reply commands from. Commands up to 0x2F and a few
        /// others need the reply to echo the command; a set of commands accept only the result
        /// reply 0xEF; 0xE0 to 0xE3 and 0xEE accept either the echo or 0xEF. A command in no list
        /// rejects every reply.
        /// </summary>
        private bool responeIsValid(byte[] msg, byte[] response)
        {
            if (msg != null && msg.Length >= 6 && response != null && msg.Length >= 6)
            {
                if ((msg[2] <= 0x2f) || (msg[2] == 0x7c) || (msg[2] == 0x7d) || (msg[2] == 0x7e) || (msg[2] == 0x7f) || (msg[2] == 0x8c) || (msg[2] == 0x8f) || (msg[2] == 0xe8))
                {
                    if (msg[2] == response[2])
                        return true;
                    return false;
                }
                else
                {
                    switch (msg[2])
                    {
                        case 0x8c:
                        case 0x8f:
                        case 0x92:
                        case 0x93:
                        case 0x94:
                        case 0x95:
                        case 0x96:
                        case 0x97:
                        case 0x98:
                        case 0x99:
                        case 0x9a:
                        case 0x9b:
                        case 0x9c:
                        case 0x9d:
                        case 0x9e:
                        case 0x9f:
                        case 0xe8:
                        case 0xeb:
                        case 0xec:
                        case 0xed:
                            break;
                        case 0x80:
                        case 0x81:
                        case 0x82:
                        case 0x83:
                        case 0x84:
                        case 0x85:
                        case 0x86:
                        case 0x87:
                        case 0x88:
                        case 0x89:
                        case 0x8a:
                        case 0x8b:
                        case 0x8d:
                        case 0x8e:
                        case 0x90:
                        case 0x91:
                        case 0xa0:
                        case 0xa1:
                        case 0xa2:
                        case 0xa3:
                        case 0xe4:
                        case 0xe5:
                        case 0xe6:
                        case 0xe7:
                        case 0xe9:
                        case 0xea:
                            {
                                if (response[2] == 0xef)
                                    return true;
                                return false;
                            }
                        case 0xee:
                            {
                                if (response[2] == 0xef || response[2] == 0xee)
                                    return true;
                                return false;
                            }
                        case 0xe0:
                            {
                                if (response[2] == 0xef || response[2] == 0xe0)
                                    return true;
                                return false;
                            }
                        case 0xe1:
                            {
                                if (response[2] == 0xef || response[2] == 0xe1)
                                    return true;
                                return false;
                            }
                        case 0xe2:
                            {
                                if (response[2] == 0xef || response[2] == 0xe2)
                                    return true;
                                return false;
                            }
                        case 0xe3:
                            {
                                if (response[2] == 0xef || response[2] == 0xe3)
                                    return true;
                                return false;
                            }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The one path for every exchange. It holds the device lock across the write and the read,
        /// so one caller's reply cannot be taken by another caller's request; callers already
        /// holding the lock re-enter it. isReadFirstTime lets the connection sequence talk before
        /// IsConnected is set; otherwise a disconnected device returns null without sending.
        /// </summary>
        public byte[] SendAndReadAswer(byte[] msg, string msgDescription, bool isReadFirstTime = false)
        {
            byte[] msgToWrite = null;
            byte[] result = null;
            lock (this)
            {
                // CanWrite is false once the stream has been closed, so a stream closed by
                // CloseConnection is not written to.
                if ((IsConnected || isReadFirstTime) && (networkStream != null && networkStream.CanWrite))
                {

                    if (centralType == "Integra 256")
                    {
                        // For the "Integra 256" model, commands 0 to 8, 23, 38 and 0x7F get a zero
                        // byte inserted after the command, so { 0x7F } goes out as { 0x7F, 0x00 }.
                        if ((msg[0] >= 0 && msg[0] <= 8) || msg[0] == 23 || msg[0] == 38 || msg[0] == 0x7f)
                        {
                            List<byte> lst = msg.ToList<byte>();
                            lst.Insert(1, 0);
                            msg = lst.ToArray();
                        }
                    }
                    // PackFrame wraps the raw command; replies are later matched against this
                    // packed form, not against msg.
                    msgToWrite = IntegraProtocol.PackFrame(msg, msg.Length);
                    result = TrySendAndReadSpecificTimes(msgToWrite);
                }
            }
            return result;
        }

        /// <summary>
        /// Makes one write and one read. Any failure, whether the write throws or no acceptable
        /// reply arrives, closes the socket and, if the device was connected, marks it and its
        /// children disconnected, so later calls return null until a reconnect.
        /// </summary>
        private byte[] TrySendAndReadSpecificTimes(byte[] buf)
        {
            LogsTools.AddLogToFile("write: " + buf.Length + " bytes", Name, false);
            if (send(buf))
            {
                byte[] result = ReadPacket(buf);
                LogsTools.AddLogToFile("read: " + DisplayTool.getStingValueFromArray(result), Name, false);
                if (result != null)
                {
                    return result;
                }
            }

            try
            {
                CloseConnection();
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("TrySendAndReadSpecificTimes:  " + ex.ToString(), Name, false);
            }

            if (IsConnected)
            {
                LogsTools.AddLogToFile("SetDisconnectedState  ", Name);
                SetDisconnectedState();
            }
            return null;
        }

        /// <summary>
        /// Clears the connected state on the device and all its children; the ConnectionLost log is
        /// skipped when ifPermanentConnection is set.
        /// </summary>
        private void SetDisconnectedState()
        {
            Kernel.Instance.SetState(this, State.connected, false);
            SetAllChildrenDisconnected();
            if (!ifPermanentConnection)
                Kernel.Instance.AddLog(new DeviceLog(LogType.Disconnected, this, Name, Translation.dictionary.Instance["ConnectionLost"], DateTime.Now, true));
        }

        /// <summary>
        /// One Read of up to 1024 bytes, bounded by the stream's ReadTimeout. The bytes are split
        /// into frames; each frame goes through RemoveFEfromMessage, must pass the prefix, postfix
        /// and CRC checks and must match the request, and the first that does is returned. A
        /// timeout or closed stream throws, is logged and gives null, as does a read with no
        /// matching frame.
        /// </summary>
        private byte[] ReadPacket(byte[] writeMsg)
        {
            byte[] buf = new byte[1024];            
            try
            {
                int nBytesRead = networkStream.Read(buf, 0, buf.Length);
                byte[] rData = GenericStatic.SubArray(buf, 0, nBytesRead);
                List<SatelFrame> lstFrames = SatelFrameTools.CreatFrames(rData);

                foreach (SatelFrame frame in lstFrames)
                {
                    byte[] i = frame.Data;
                    i = IntegraProtocol.RemoveFEfromMessage(i);
                    if (IntegraProtocol.CheckPrefixAndPostFix(i) && IntegraProtocol.CheckCRC(i))
                    {
                        if (responeIsValid(writeMsg, i))
                        {
                            return i;
                        }
                    }
                }
                LogsTools.AddLogToFile("error response " + DisplayTool.getStingValueFromArray(rData), Name, false);
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("read packet :  " + ex.ToString(), Name, false);
            }
            return null;
        }
        /// <summary>
        /// Closes both objects but keeps the references; the next setNetworkStream replaces them.
        /// </summary>
        private void CloseConnection()
        {
            if (networkStream != null)
                networkStream.Close();
            if (tcpClient != null)
                tcpClient.Close();
        }
        /// <summary>
        /// Write errors, including a write timeout, are logged and turned into false, which
        /// TrySendAndReadSpecificTimes treats as a lost connection.
        /// </summary>
        private bool send(byte[] buf)
        {
            try
            {
                networkStream.Write(buf, 0, buf.Length);
                return true;
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("send error: " + ex.ToString(), Name, false);
            }
            return false;
        }

        /// <summary>
        /// Runs the orders offered by PossibleOrders with the code from getCodeWithPrefix; kinds
        /// not listed are ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            string codeWithPrefix = getCodeWithPrefix(order);
            switch (order.Kind)
            {
                case OrderKind.armAll:
                    ArmAllPartitions(codeWithPrefix);
                    break;
                case OrderKind.disarmAll:
                    DisarmAllPartitions(codeWithPrefix);
                    break;
                case OrderKind.clearAlarm:
                    ClearAlarm(codeWithPrefix);
                    break;
                case OrderKind.setTime:
                    SetTime(order);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Defaults to the stored prefix and code; a PinRequiredOrder that requires or declares its
        /// own code replaces it with that code.
        /// </summary>
        internal string getCodeWithPrefix(Order order)
        {
            string codeWithPrefix = DecryptedPrefix + DecryptedUserCode;
            PinRequiredOrder po = order as PinRequiredOrder;
            if (po != null)
                if (po.CodeWithPrefixIsRequired || po.CodeWithPrefixIsDeclared)
                    codeWithPrefix = (order as PinRequiredOrder).CodeWithPrefix;
            return codeWithPrefix;
        }

        /// <summary>
        /// Adds this panel's event log types in front of the base class list; a new list is built
        /// on every read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> list = new List<LogType>() {  LogType.PartitionArming,
                LogType.FirstCodeToDisarming,
                   LogType.Opening,
                LogType.PartitionDisarming,
               LogType.Fire, LogType.TemporaryEntryDelay, LogType.Sabotage, LogType.Alarm };
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }


        /// <summary>
        /// damage is set and cleared by GotTroublePart1.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> list = new List<State>() { State.damage };
                list.AddRange(base.PossibleStates);
                return list;
            }
        }

        /// <summary>
        /// Only the four kinds DoCommand handles; the base list is not added, unlike in the other
        /// two properties.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> list = new List<Order>() {
                    new PinRequiredOrder(OrderKind.armAll),
                    new PinRequiredOrder(OrderKind.disarmAll),
                    new PinRequiredOrder(OrderKind.clearAlarm),
                    new TimeSetOrder(OrderKind.setTime)
                };

                return list;
            }
        }
        /// <summary>
        /// Sets IsAliveAsking before the thread starts, so a reconnect attempt right away already
        /// sees it; as a background thread it does not keep the process alive.
        /// </summary>
        private void StartAskingForStateAndEvents()
        {
            IsAliveAsking = true;
            System.Threading.Thread th1 = new System.Threading.Thread(AskingForStatesAndEvents);
            th1.IsBackground = true;
            th1.Start();
        }

        /// <summary>
        /// Decodes an event reply, 0x8C at index 2, longer than 13 bytes and with both bits of 0x30
        /// set in byte 3; anything else gives null. Time is minutes since midnight in 12 bits from
        /// the low nibble of byte 5 and byte 6: 0x34 and 0xB0 give 1200 minutes, so hour 20 and
        /// minute 0, with month 3 from the high nibble. The index is three bytes, byte 11 highest,
        /// byte 13 middle, byte 12 lowest.
        /// </summary>
        public IntegraEvent DecodeEvent(byte[] buf)
        {
            IntegraEvent ev = null;

            try
            {
                if (buf != null && buf.Length > 13 && (buf[3] & 0x30) == 0x30 && buf[2] == 0x8c)
                {
                    ev = new IntegraEvent();
                    ev.Idx = (buf[11] << 16) + (buf[12]) + (buf[13] << 8);
                    // Only two year bits are sent, counted from the start of the current four-year
                    // block; a year past the current one belongs to the previous block. In 2025 the
                    // base is 2024, so the bits 2 give 2022.
                    ev.Year = DateTime.Now.Year - (DateTime.Now.Year % 4) + (buf[3] >> 6);
                    if (ev.Year > DateTime.Now.Year)
                        ev.Year -= 4;
                    ev.EventClass = buf[4] >> 5;
                    ev.Day = buf[4] & 0x1F;
                    ev.Month = buf[5] >> 4;
                    ev.Hour = (((buf[5] & 0x0f) << 8) + buf[6]) / 60;
                    ev.Minute = (((buf[5] & 0x0f) << 8) + buf[6]) % 60;
                    // Byte 7 packs the partition in its top five bits, the restore flag in bit 2
                    // and the high two bits of the 10-bit event code; byte 10 packs a 3-bit object
                    // number and a 5-bit user number.
                    ev.PartitionNb = buf[7] >> 3;
                    ev.Restore = ((buf[7] & 0x04) == 0x04);
                    ev.EventCode = ((buf[7] & 0x03) << 8) + buf[8];
                    ev.SourceNb = buf[9];
                    ev.ObjectNb = buf[10] >> 5;
                    ev.UserNb = buf[10] & 0x1F;
                    // An impossible month is only logged; the event is still returned.
                    if (ev.Month > 12 || ev.Month < 1)
                    {
                        LogsTools.AddLogToFile("error month!!!: " + BitAndBytes.GetDecimalString(buf, " "));
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Integra.DecodeEvent: " + Name, ex);
            }

            return ev;
        }

        /// <summary>
        /// Reads the newest event as a first read during connection; false when no decodable event
        /// came back, which stops the connection sequence.
        /// </summary>
        public bool AssignLastEvent()
        {
            IntegraEvent ev = DecodeEvent(SendAndReadAswer(IntegraProtocol.getLastEvent(), "getLastEvent2", true));
            if (ev != null)
            {
                lastEvent = ev;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Newest event already handled; AskForEvents stops walking back when it reaches this
        /// index, and SaveEvent advances it.
        /// </summary>
        IntegraEvent lastEvent = null;

        /// <summary>
        /// Loop of the polling thread: ten rounds of a changed-state poll and an event read, each
        /// followed by a one-second pause, then a full state poll, repeated while connected, so one
        /// cycle takes at least 21 seconds. Any exception ends the thread after logging, and
        /// finally clears IsAliveAsking so ForceConnect can run again.
        /// </summary>
        private void AskingForStatesAndEvents()
        {
            try
            {
                while (IsConnected)
                {
                    if (IsConnected)
                        SetAllChildren(true);

                    int i = 0;
                    while (i < 10)
                    {
                        if (IsConnected)
                        {
                            AskForStates();
                            sleep();
                        }
                        else return;

                        if (IsConnected)
                        {
                            AskForEvents();
                            sleep();
                        }
                        else return;

                        i++;
                    }
                    if (IsConnected)
                    {
                        AskForAllStates();
                        sleep();
                    }
                    else return;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("SATEL Comunication ERROR!" + ex.ToString());
            }
            finally
            {
                IsAliveAsking = false;
            }

        }

        private void sleep()
        {
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// Walks back from the newest event until it meets lastEvent, an index of 0, or 330
        /// iterations. On iterations 0, 10, 20 and so on it polls changed states instead of
        /// stepping back, so at most 297 events are collected per call. The stack then replays them
        /// oldest first, so logs appear in order and lastEvent ends on the newest.
        /// </summary>
        public void AskForEvents()
        {
            int i = 0;
            Stack<IntegraEvent> integraEvents = new Stack<IntegraEvent>();
            if (IsConnected)
            {
                IntegraEvent ev = DecodeEvent(SendAndReadAswer(IntegraProtocol.getLastEvent(), "getLastEvent", false));

                // If the iteration limit stops the walk, events older than those collected are not
                // saved later, because lastEvent moves to the newest saved one.
                while (ev != null && !IsThisLastEvent(ev) && i < 330)
                {
                    if (IsConnected)
                    {
                        if (i % 10 == 0)
                        {
                            AskForStates();
                        }
                        else
                        {
                            integraEvents.Push(ev);
                            ev = DecodeEvent(SendAndReadAswer(IntegraProtocol.getEventBefore(ev), "getEventBefore", false));
                        }

                        i++;
                    }
                    else return;
                }
                while (integraEvents.Count > 0)
                {
                    SaveEvent(integraEvents.Pop());
                }
            }
        }

        /// <summary>
        /// Event partition numbers count from 0 and child partitions from 1, hence the +1; a match
        /// gets an Alarm log and the alarmProgram state.
        /// </summary>
        private Log GetPartitionEvent(IntegraEvent integraEvent)
        {
            Log log = null;
            var partition = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(p => p is IntegraPartition && ((IntegraPartition)p).PartitionNb == integraEvent.PartitionNb + 1).Select(p => p as IntegraPartition).FirstOrDefault();
            if (partition != null)
            {
                string description = integraEvent.GetEventDescription(this);
                log = new Alarm(integraEvent.GetLogType, partition, partition.Name, description, integraEvent.EvDateTime, null);
                Kernel.Instance.SetState(partition, State.alarmProgram, true);
            }

            return log;
        }

        /// <summary>
        /// The door number is SourceNb minus 129 and must be positive, so SourceNb 130 maps to door
        /// 1.
        /// </summary>
        private Log GetDoorEvent(IntegraEvent integraEvent)
        {
            Log log = null;
            int nb = integraEvent.SourceNb - 129;
            if (nb > 0)
            {
                var door = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(p => p is IntegraDoor && ((IntegraDoor)p).DoorNb == nb).Select(p => p as IntegraDoor).FirstOrDefault();
                if (door != null)
                {
                    string description = integraEvent.GetEventDescription(this);
                    log = new Alarm(integraEvent.GetLogType, door, door.Name, description, integraEvent.EvDateTime, null);
                    Kernel.Instance.SetState(door, State.alarmProgram, true);
                }
            }

            return log;
        }

        /// <summary>
        /// Event code 423 can give two logs, one for the partition and one for the door, each only
        /// if a matching child exists; every other code goes through IntegraEvent.GetLog, and door
        /// states are updated only when a log resulted. lastEvent advances even when nothing was
        /// logged.
        /// </summary>
        public void SaveEvent(IntegraEvent integraEvent)
        {
            bool personKnown;
            if (integraEvent.EventCode == 423)
            {
                Log log1 = GetPartitionEvent(integraEvent);
                if (log1 != null)
                    Kernel.Instance.AddLog(log1);

                Log log2 = GetDoorEvent(integraEvent);
                if (log2 != null)
                    Kernel.Instance.AddLog(log2);
            }
            else
            {
                Log log = integraEvent.GetLog(this, out personKnown);
                if (log != null)
                {
                    Kernel.Instance.AddLog(log);
                    showStateForDoorElementFromEvent(integraEvent);
                }
            }
            lastEvent = integraEvent;
        }

        /// <summary>
        /// Code 422 takes the door from PartitionNb, shifted by 32 for a restore event; codes 0x49
        /// and 0x55 take it from SourceNb minus 129. The first two set accessGranted and start the
        /// door's ReturnAfter5Sec on the thread pool without awaiting it; 0x55 sets alarmProgram
        /// instead.
        /// </summary>
        private void showStateForDoorElementFromEvent(IntegraEvent integraEvent)
        {
            if (integraEvent.EventCode == 422)//Enter
            {
                int doorNB = integraEvent.PartitionNb;
                if (integraEvent.Restore)
                {
                    doorNB = integraEvent.PartitionNb + 32;
                }
                IntegraDoor integraDoor = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is IntegraDoor && ((IntegraDoor)ob).DoorNb == doorNB).Select(ob => ob as IntegraDoor)
                    .FirstOrDefault();

                if (integraDoor != null)
                {
                    Kernel.Instance.SetState(integraDoor, State.accessGranted, true);
                    System.Threading.Tasks.Task.Run(integraDoor.ReturnAfter5Sec);
                }
            }
            else if (integraEvent.EventCode == 0x49)//Exit
            {
                int doorNB = integraEvent.SourceNb - 129;
                if (doorNB >= 0)
                {
                    IntegraDoor integraDoor = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is IntegraDoor && ((IntegraDoor)ob).DoorNb == doorNB).Select(ob => ob as IntegraDoor)
                        .FirstOrDefault();

                    if (integraDoor != null)
                    {
                        Kernel.Instance.SetState(integraDoor, State.accessGranted, true);
                        System.Threading.Tasks.Task.Run(integraDoor.ReturnAfter5Sec);
                    }
                }
            }
            else if (integraEvent.EventCode == 0x55)//Pass mode
            {
                int doorNB = integraEvent.SourceNb - 129;
                if (doorNB >= 0)
                {
                    IntegraDoor integraDoor = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is IntegraDoor && ((IntegraDoor)ob).DoorNb == doorNB).Select(ob => ob as IntegraDoor)
                            .FirstOrDefault();
                    if (integraDoor != null)
                    {
                        Kernel.Instance.SetState(integraDoor, State.alarmProgram, true);
                    }
                }
            }
        }
        /// <summary>
        /// An index of 0 also ends the walk, whatever lastEvent holds.
        /// </summary>
        private bool IsThisLastEvent(IntegraEvent ev)
        {
            return ((lastEvent != null) && (lastEvent.Idx == ev.Idx)) || ev.Idx == 0;
        }
        /// <summary>
        /// Polls every state command from 0 up to 38, or up to 41 on plus models, one request each;
        /// checkIfIsPlus adds a version request to every call.
        /// </summary>
        private void AskForAllStates()
        {
            int maxNb = 39;
            if (checkIfIsPlus())
                maxNb = 42;
            for (int i = 0; i < maxNb; i++)
            {
                if (IsConnected)
                    AskForStates(i);
                else return;
            }
        }
        /// <summary>
        /// Requests only changed ids below 26, plus 27 and 40; other flagged ids are skipped.
        /// </summary>
        private void AskForStates()
        {
            List<byte> list = GetChangedStateList();

            if (IsConnected)
            {
                foreach (byte i in list)
                {
                    if (i < 26)
                    {
                        if (IsConnected)
                            AskForStates(i);
                        else return;
                    }
                    else if (i == 27 || i == 40)
                    {
                        if (IsConnected)
                            AskForStates(i);
                        else return;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the 0x7F query and turns the bit field in its reply into the list of state command
        /// ids whose data changed.
        /// </summary>
        private List<byte> GetChangedStateList()
        {
            List<byte> list = new List<byte>();
            // message 7f contain 40 or 48 bytes. Every byte indicates if state connected with it changed. 
            //MaxBytesCount = Health + OutputP1 + PartitionP1 + ZoneP1 + ZoneP2 + PartitionP2 + ZoneP3 + PartitionP3 + ZoneP4 + PartitionP4 + OutputP2 + OutputP3 + DoorP1 +
            //DoorP2 + DoorP3 + AlarmInformation1 + ZonePlusP1 + ZonePlusP2 + PartitionPlusP1 + PartitionPlusP2 + ZoneMaskedStatus = 48 bytes.
            //MinBytesCount = 40 bytes without ZoneP2 and PartitionP2 (because of "8 wireless zones" function)

            if (IsConnected)
            {
                byte[] buf = SendAndReadAswer(new byte[] { 0x7F }, "GetChangedStateList");

                if (buf != null && buf.Length > 2 && buf[2] == 0x7F)
                {
                    // The flag count comes from the reply length, (length - 1 - 6) × 8: a 12-byte
                    // reply gives 40 flags, a 13-byte reply 48, and any length outside that range
                    // returns an empty list.
                    int bytesCount = ((buf.Length - 1) - 6) * 8;
                    if (bytesCount >= 40 && bytesCount <= 48)
                    {
                        for (byte i = 0; i < bytesCount; i++)
                        {
                            if (StateIdHasChanged(i, buf))
                            {
                                list.Add(i);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Flag i is bit i % 8 of byte i / 8 + 3, so id 27 is bit 3 of byte 6.
        /// </summary>
        private bool StateIdHasChanged(byte i, byte[] buf)
        {
            return (((buf[((int)System.Math.Truncate((decimal)(i / 8))) + 3] >> (i % 8)) & 0x1) == 1);
        }

        /// <summary>
        /// The command id alone forms the request; the reply's command byte, not the id asked for,
        /// decides how it is decoded.
        /// </summary>
        private void AskForStates(int command)
        {
            byte[] msg = new byte[] { (byte)command };
            byte[] buf = SendAndReadAswer(msg, "AskForStates");

            if (buf != null)
                DecodeStateMsg(buf);
        }

        /// <summary>
        /// Maps a state reply's command byte to the children and state it updates: 0 to 8 and 40
        /// are zones, 10 to 22 partitions, 23 outputs, 24 and 25 doors, 27 device trouble. Commands
        /// 2 to 5 all mean alarm, and the command byte is passed on so the zone handler can tell
        /// which alarm flag changed.
        /// </summary>
        private void DecodeStateMsg(byte[] buf)
        {
            switch (buf[2])
            {

                case 0:
                    GotZoneState(buf, State.violation, buf[2]);
                    break;
                case 1:
                    GotZoneState(buf, State.sabotage, buf[2]);
                    break;
                case 2:
                    GotZoneState(buf, State.alarm, buf[2]);
                    break;
                case 4:
                    GotZoneState(buf, State.alarm, buf[2]);
                    break;
                case 3:
                    GotZoneState(buf, State.alarm, buf[2]);
                    break;
                case 5:
                    GotZoneState(buf, State.alarm, buf[2]);
                    break;
                case 6:
                    GotZoneState(buf, State.bypass, buf[2]);
                    break;
                case 7:
                    GotZoneState(buf, State.openToLong, buf[2]);
                    break;
                case 8:
                    GotZoneState(buf, State.openToLong, buf[2]);
                    break;
                case 10:
                    GotPartitionState(buf, State.armed, buf[2]);
                    break;
                case 14:
                    GotPartitionState(buf, State.entryDelay, buf[2]);
                    break;
                case 15:
                    GotPartitionState(buf, State.exitDelay, buf[2]);
                    break;
                case 16:
                    GotPartitionState(buf, State.exitDelay, buf[2]);
                    break;
                case 18:
                    GotPartitionState(buf, State.bypass, buf[2]);
                    break;
                case 19:
                    GotPartitionState(buf, State.alarm, buf[2]);
                    break;
                case 20:
                    GotPartitionState(buf, State.alarm, buf[2]);
                    break;
                case 21:
                    GotPartitionState(buf, State.alarm, buf[2]);
                    break;
                case 22:
                    GotPartitionState(buf, State.alarm, buf[2]);
                    break;
                case 23:
                    GotOutputState(buf, State.on);
                    break;
                case 24:
                    GotDoorState(buf, State.closed);
                    break;
                case 25:
                    GotDoorState(buf, State.openToLong);
                    break;
                case 27:
                    GotTroublePart1(buf);
                    break;
                case 28:
                    GotTroublePart2();
                    break;
                case 29:
                    GotTroublePart3();
                    break;
                case 30:
                    GotTroublePart4();
                    break;
                case 31:
                    GotTroublePart5();
                    break;
                case 40:
                    GotZoneState(buf, State.masked, buf[2]);
                    break;
                case 9:
                case 11:
                case 12:
                case 13:
                    break;
                default:
                    Console.WriteLine("SATEL unknown message type  " + buf[2].ToString());
                    break;
            }
        }

        /// <summary>
        /// Any non-zero byte among the 47 at indexes 3 to 49 sets damage on the device; all zero
        /// clears it. The reply must be at least 50 bytes long.
        /// </summary>
        private void GotTroublePart1(byte[] buf)
        {
            bool troubleFound = false;
            for (int i = 0; i < 47; i++)
            {
                if (buf[i + 3] != 0)
                {
                    troubleFound = true;
                }
            }

            Kernel.Instance.SetState(this, State.damage, troubleFound);
        }

        private void GotTroublePart2()
        {

        }
        private void GotTroublePart3()
        {

        }
        private void GotTroublePart4()
        {

        }
        private void GotTroublePart5()
        {

        }

        /// <summary>
        /// Reads eight bytes from index 3 as 64 door flags numbered from 0, unlike zones and
        /// outputs, which start at 1. For closed the flag is inverted, so a set bit in command 24
        /// clears the closed state.
        /// </summary>
        private void GotDoorState(byte[] buf, State newState)
        {
            List<IntegraDoor> list = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is IntegraDoor).Select(ob => ob as IntegraDoor).ToList();
            int doorNb = 0;
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    IntegraDoor integraDoor = list.Where(ob => ob.DoorNb == doorNb).FirstOrDefault();
                    if (integraDoor != null)
                    {
                        bool val = (((buf[i + 3] >> j) & 0x1) == 1);
                        if (newState == State.closed)
                        {
                            Kernel.Instance.SetState(integraDoor, newState, !val);
                        }
                        else
                        {
                            Kernel.Instance.SetState(integraDoor, newState, val);
                        }
                    }
                    doorNb++;
                }
            }
        }
        /// <summary>
        /// Every byte from index 3 except the last four is read as eight output flags numbered from
        /// 1; a 23-byte reply covers 16 bytes, outputs 1 to 128.
        /// </summary>
        private void GotOutputState(byte[] buf, State newState)
        {
            int count = buf.Length - 7;
            List<IntegraOutput> list = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is IntegraOutput).Select(ob => ob as IntegraOutput).ToList();
            int outputNb = 0;
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    outputNb++;
                    IntegraOutput integraOutput = list.Where(ob => ob.Nb == outputNb).FirstOrDefault();
                    if (integraOutput != null)
                        Kernel.Instance.SetState(integraOutput, newState, (((buf[i + 3] >> j) & 0x1) == 1));
                }
            }
        }
        /// <summary>
        /// Same layout as outputs, with zones numbered from 1. For alarm commands the detector
        /// keeps four flags, one for each of commands 2, 3, 4 and 5; alarm is switched on when any
        /// is set and off only when all four are clear. So if command 2 clears while command 4
        /// still reports memory, the detector stays in alarm.
        /// </summary>
        private void GotZoneState(byte[] buf, State newState, byte cmdType)
        {
            int count = buf.Length - 7;
            List<IntegraDetector> list = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is IntegraDetector).Select(ob => ob as IntegraDetector).ToList();
            int zoneNb = 0;
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    zoneNb++;
                    IntegraDetector integraDetector = list.Where(ob => ob.DetectorNb == zoneNb).FirstOrDefault();
                    if (integraDetector != null)
                    {
                        bool val = (((buf[i + 3] >> j) & 0x1) == 1);

                        if (newState == State.alarm)
                        {
                            if (val)
                            {
                                if (cmdType == 2)
                                {
                                    integraDetector.alarm = true;
                                }
                                else if (cmdType == 4)
                                {
                                    integraDetector.alarmMemory = true;
                                }
                                else if (cmdType == 3)
                                {
                                    integraDetector.alarmTamper = true;
                                }
                                else if (cmdType == 5)
                                {
                                    integraDetector.alarmTamperMemory = true;
                                }

                                // Set only when not already active, so repeated polls that still
                                // report the bit do not set it again.
                                if (!integraDetector.HasActive(State.alarm))
                                    Kernel.Instance.SetState(integraDetector, State.alarm, true);
                            }
                            else
                            {
                                if (cmdType == 2)
                                {
                                    integraDetector.alarm = false;
                                }
                                else if (cmdType == 4)
                                {
                                    integraDetector.alarmMemory = false;
                                }
                                else if (cmdType == 3)
                                {
                                    integraDetector.alarmTamper = false;
                                }
                                else if (cmdType == 5)
                                {
                                    integraDetector.alarmTamperMemory = false;
                                }
                                if (!integraDetector.alarm && !integraDetector.alarmMemory && !integraDetector.alarmTamper && !integraDetector.alarmTamperMemory && integraDetector.HasActive(State.alarm))
                                    Kernel.Instance.SetState(integraDetector, State.alarm, false);
                            }
                        }
                        else
                            Kernel.Instance.SetState(integraDetector, newState, val);
                    }
                }
            }
        }
        /// <summary>
        /// Reads four bytes from index 3 as partitions 1 to 32. Alarm and exit delay go through the
        /// partition's own CheckIfInAlarm and CheckIfInExitDeleay with the command byte, armed also
        /// updates the partition's detectors, and any other state is set straight from the bit.
        /// </summary>
        private void GotPartitionState(byte[] buf, State newState, byte cmdType)
        {
            List<IntegraPartition> list = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is IntegraPartition).Select(ob => ob as IntegraPartition).ToList();
            int partitionNb = 0;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    partitionNb++;
                    IntegraPartition integraPartition = list.Where(ob => ob.PartitionNb == partitionNb).FirstOrDefault();
                    if (integraPartition != null)
                    {
                        bool val = (((buf[i + 3] >> j) & 0x1) == 1);
                        switch (newState)
                        {
                            case State.alarm:
                                {
                                    bool active = integraPartition.CheckIfInAlarm(val, cmdType);
                                    Kernel.Instance.SetState(integraPartition, newState, active);
                                }
                                break;
                            case State.armed:
                                SetPartitionArmState(integraPartition, val);
                                break;
                            case State.exitDelay:
                                {
                                    Kernel.Instance.SetState(integraPartition, newState, integraPartition.CheckIfInExitDeleay(val, cmdType));
                                }
                                break;
                            default:
                                Kernel.Instance.SetState(integraPartition, newState, val);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Includes subclasses of Personnel, unlike exact-type lookups such as getPersonel.
        /// </summary>
        public List<Personnel> GetSatelPersonnel()
        {
            return Persons.Instance.LPersons.Where(xx => xx is Personnel && ((Personnel)xx).deviceId == Id).Select(xx => xx as Personnel).ToList();
        }

        /// <summary>
        /// Detectors whose PartitionNb matches get the same armed state as their partition.
        /// </summary>
        private void SetPartitionArmState(IntegraPartition partition, bool val)
        {
            Kernel.Instance.SetState(partition, State.armed, val);
            foreach (IntegraDetector integraDetector in AppObjects.Instance.GetAppObjectsForParentId(Id).Where(ob => ob is IntegraDetector && ((IntegraDetector)ob).PartitionNb == partition.PartitionNb).Select(ob => ob as IntegraDetector).ToList())
            {
                Kernel.Instance.SetState(integraDetector, State.armed, val);
            }
        }

        /// <summary>
        /// Drops every Personnel of this device from the store without saving it; true if anything
        /// was removed.
        /// </summary>
        public bool RemovePersonel()
        {
            return Persons.Instance.LPersons.RemoveAll(currentPerson => currentPerson is Personnel && (currentPerson as Personnel).deviceId == Id) > 0;
        }

    }
}
