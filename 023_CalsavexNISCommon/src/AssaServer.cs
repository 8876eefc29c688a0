/*
 * Represents one access-control server as a connectable system and keeps the application's stored
 * person records for it in step with person lists. Two paths write to that store:
 * ActualisePersonnel reads a person list with GetPersons and merges it into the stored records,
 * while EditPersonnel applies add, remove and update requests, first sending them through
 * SendPersonnelAndCards and only then changing local records. Both compare lists with the generic
 * Split helper, using MatchCards and MatchCategories for cards and categories, then save the
 * Persons store and rewrite each person's JPEG picture file stamped with the update time.
 * ActualisePersonnel, EditPersonnel and GetPersonnel check IsConnected before and again inside the
 * SyncRoot lock.
 */
using System;
using System.Collections.Generic;
using Logs.Enum;
using LogsTools = Utilities.LogsTools;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using Seldelor.Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaServer : SystemIP, IAccessControl, IPermission, IUpdateConfiguration
    {
        private object _syncRoot;
        /// <summary>
        /// Last access-category list, refreshed in ActualisePersonnel and read through
        /// GetAccessCategories, which substitutes a new empty list while it is null; excluded from
        /// serialization.
        /// </summary>
        [NonSerialized]
        private List<AccessCategory> categoryList;
        /// <summary>
        /// Counter appended by CreatePersonId so persons created in the same second get distinct
        /// ids; not serialized, so it starts at zero again after construction or deserialization.
        /// </summary>
        [NonSerialized]
        private int number;
        public AssaServer()
        {
            _syncRoot = new object();
        }

        public AssaServer(string name, string ip, int port, string login, string password, bool useAlarmApi) : base(name, ip, port)
        {
            _syncRoot = new object();
            Login = login;
            // Goes through DecryptedPassword, so the supplied password is stored only in encrypted
            // form and Password is left empty.
            DecryptedPassword = password;
            UseAlarmApi = useAlarmApi;
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Builds a new list from the base types without cant_communicate_with_device;
                // List.Remove drops only the first occurrence.
                var l = new List<LogType>();
                l.AddRange(base.PossibleLogTypes);
                l.Remove(LogType.cant_communicate_with_device);
                return l;
            }
        }
        #region login password
        public string Login { get; set; }

        public string Password { get; set; }

        public string PasswordEncrypted { get; set; }

        [XmlIgnore]
        public string DecryptedPassword
        {
            // A non-empty plain Password wins; otherwise PasswordEncrypted is decrypted, and an
            // empty value or any decryption failure yields an empty string rather than an
            // exception.
            get
            {
                if (!String.IsNullOrEmpty(Password))
                    return Password;
                if (String.IsNullOrEmpty(PasswordEncrypted))
                    return "";
                try { return SimpleEncryptor.DecryptFromString(PasswordEncrypted); }
                catch { return ""; }
            }
            set
            {
                // Empty input and a failed encryption both leave PasswordEncrypted empty.
                if (String.IsNullOrEmpty(value))
                    PasswordEncrypted = "";
                else
                    try { PasswordEncrypted = SimpleEncryptor.EncryptToString(value); }
                    catch { PasswordEncrypted = ""; }

                // Clearing the plain field makes the getter read the encrypted value from now on,
                // since a non-empty Password would take precedence.
                Password = "";
            }
        }

        public bool UseAlarmApi { get; set; }

        #endregion
        //=================================================================
        #region DoorOrder
        //=================================================================
        public void UnlockDoor(AssaDoor assaDoor)
        {
        }

        public void LockDoor(AssaDoor assaDoor)
        {
        }

        public void UnlockDoorTemporarily(AssaDoor assaDoor)
        {

        }

        public void ResetDoor(AssaDoor assaDoor)
        {

        }


        public void UnlockDoor(int idx)
        {

        }

        public void LockDoor(int idx)
        {

        }
        #endregion

        //=================================================================
        #region Alarm Orders
        //=================================================================


        public void Execute(AssaAlarmSystem system, AssaAlarmArea area, Order order)
        {

        }

        public void Execute(AssaAlarmSystem system, AssaAlarmArea area, AssaAlarmSection section, Order order)
        {

        }

        #endregion
        #region connect
        internal override bool ConnectIfShoudBe()
        {
            // With a permanent connection configured, a server that is not connected reports
            // failure here instead of letting the base class attempt a connection.
            if (!IsConnected && ifPermanentConnection)
                return false;
            return base.ConnectIfShoudBe();
        }

        public override bool Disconnect()
        {
            // Child controllers and alarm systems are disconnected and the connected state cleared
            // under the lock before the base disconnect runs.
            Disconnect(true);
            return base.Disconnect();
        }

        public void Disconnect(bool permament)
        {
            lock (SyncRoot)
                DisconnectAll(permament);
        }
        #endregion

        #region SerialNbSync
        public bool ActualisePersonnel(out AssaPersonnelInfo personnelInfo)
        {
            personnelInfo = null;
            // The first check avoids taking the lock when disconnected; the second, inside the
            // lock, catches a disconnect that happened while waiting for it.
            if (!IsConnected)
                return false;
            lock (SyncRoot)
            {
                if (!IsConnected)
                    return false;

                // Fractional seconds are dropped so every card and photo touched in this pass
                // carries the same whole-second timestamp.
                var updateTime = RoundToSeconds(DateTime.Now);
                return ActualisePersonnel(out personnelInfo, updateTime);
            }
        }

        public bool EditPersonnel(AssaEditPersonnelInfo info, out AssaPersonnelInfo personnelInfo)
        {
            personnelInfo = null;
            if (!IsConnected)
                return false;
            lock (SyncRoot)
            {
                if (!IsConnected)
                    return false;

                // Stored persons for this server, searched by Id in the loop below; Remove and
                // Update entries whose Id is not found are skipped rather than failing.
                var oldList = this.GetOldPersonnel();

                var removeList = new List<AssaPerson>();
                var addList = new List<AssaPerson>();
                var updateList = new List<Tuple<AssaPerson, AssaPerson>>();
                // An empty request returns false before anything is sent or changed.
                if (info.EditInfos == null || info.EditInfos.Count == 0)
                    return false;
                foreach (var editInfo in info.EditInfos)
                {
                    AssaPerson newPerson = null;
                    if (editInfo.PersonAction == AssaEditPersonInfo.Action.Remove)
                    {
                        // Removal marks the stored object itself, so the Deleted flag travels with
                        // it into SendPersonnelAndCards.
                        newPerson = oldList.Find((person) => person.Id == editInfo.Person.Id);
                        if (newPerson != null)
                        {
                            newPerson.Deleted = true;
                            removeList.Add(newPerson);
                        }
                    }
                    else if (editInfo.PersonAction == AssaEditPersonInfo.Action.Add)
                    {
                        newPerson = editInfo.Person;
                        addList.Add(newPerson);
                    }
                    else if (editInfo.PersonAction == AssaEditPersonInfo.Action.Update)
                    {
                        newPerson = oldList.Find((person) => person.Id == editInfo.Person.Id);
                        // The pair holds the stored person first and the edited one second;
                        // newPerson is then switched to the edited object so the picture step
                        // below applies to it.
                        var pair = new Tuple<AssaPerson, AssaPerson>(newPerson, editInfo.Person);
                        if (newPerson != null)
                            updateList.Add(pair);
                        newPerson = editInfo.Person;
                    }

                    // PictureAction Update leaves the picture untouched, Remove assigns the empty
                    // blob, and any other action copies the supplied picture.
                    if (newPerson != null && editInfo.PictureAction != AssaEditPersonInfo.Action.Update)
                    {
                        if (editInfo.PictureAction == AssaEditPersonInfo.Action.Remove)
                            newPerson.PictureBlob = AssaPerson.EmptyBlob;
                        else
                            newPerson.PictureBlob = editInfo.Picture;
                    }
                }
                var updateTime = RoundToSeconds(DateTime.Now);

                // Sending comes first; if it fails, local records and the store stay unchanged and
                // no personnel info is returned.
                if (!SendPersonnelAndCards(addList, removeList, updateList, updateTime))
                    return false;

                // The store is saved only when at least one add, remove or update was applied.
                if (EditPersonel(addList, removeList, updateList, updateTime))
                {
                    Persons.Instance.Save();
                }
                // GetPersonnel takes SyncRoot again; Monitor locks are re-entrant, so this does
                // not block the current thread.
                personnelInfo = GetPersonnel();
                return true;
            }
        }

        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.AssaAbloy;
        }


        public AssaPerson GetPerson(string personId)
        {
            // Matches on both the owning server Id and the PersonId string; returns null when no
            // stored person matches.
            var p = Persons.Instance.Find((person) => person is AssaPerson && ((AssaPerson)person).DeviceId == Id && ((AssaPerson)person).PersonId == personId);
            if (p == null)
                return null;
            return (AssaPerson)p;
        }
        /// <summary>
        /// Applies an edit locally in the order removals, additions, updates, and reports a change
        /// whenever any list is non-empty, even if an update altered nothing.
        /// </summary>
        private bool EditPersonel(List<AssaPerson> addList, List<AssaPerson> removeList, List<Tuple<AssaPerson, AssaPerson>> updateList, DateTime updateTime)
        {
            foreach (var person in removeList)
                RemovePerson(person);
            foreach (var person in addList)
                AddPerson(person, updateTime);
            foreach (var pair in updateList)
                ActualisePerson(pair.Item1, pair.Item2, updateTime);
            var changed = (addList.Count + removeList.Count + updateList.Count) > 0;

            return changed;
        }
        /// <summary>
        /// Merges the GetPersons list into the store: stored persons absent from it are removed,
        /// new ones added, and persons matched by PersonId updated in place; a null list returns
        /// false with nothing changed.
        /// </summary>
        private bool ActualisePersonnel(out AssaPersonnelInfo personnelInfo, DateTime updateTime)
        {
            personnelInfo = null;

            var personList = GetPersons();
            if (personList == null)
                return false;

            var oldList = this.GetOldPersonnel();

            List<AssaPerson> removeList, addList;
            List<Tuple<AssaPerson, AssaPerson>> updateList;
            // The stored list is the first argument, so its exclusive items become removals and
            // the fetched list's exclusive items become additions.
            Split(oldList, personList, (x, y) => { return x.PersonId == y.PersonId; }, out removeList, out addList, out updateList);
            if (ActualisePersonnel(addList, removeList, updateList, updateTime))
            {
                Persons.Instance.Save();
            }

            List<AssaPerson> newList;
            // Updates change stored objects in place, so the list is reloaded only when persons
            // were added or removed.
            if (addList.Count == 0 && removeList.Count == 0)
                newList = oldList;
            else
                newList = GetOldPersonnel();

            var cardFormats = new List<string>();
            // Rewrites the field with its own value, or with an empty list when it was null.
            categoryList = GetAccessCategories();
            cardFormats = GetCardFormats();
            personnelInfo = new AssaPersonnelInfo(newList, categoryList, cardFormats);
            return true;
        }
        /// <summary>
        /// Builds ids like &lt;yyyyMMdd_HHmmss&gt;_&lt;server Id&gt;_&lt;counter&gt;; with Id 7 and
        /// the counter at 2, the next person created in that second ends in _7_3.
        /// </summary>
        string CreatePersonId(DateTime date)
        {
            return String.Format("{0:yyyyMMdd_HHmmss}_{1}_{2}", date, Id, ++number);
        }
        /// <summary>
        /// Collects every person touched by the edit, marking deletions and merging updates, then
        /// gathers only new, deleted or changed cards for SetPersonsAndCards.
        /// </summary>
        private bool SendPersonnelAndCards(List<AssaPerson> addList, List<AssaPerson> removeList, List<Tuple<AssaPerson, AssaPerson>> updateList, DateTime updateTime)
        {
            var citedpersonList = new List<AssaPerson>();
            foreach (var person in addList)
            {
                // Added persons get a generated PersonId before sending, so their cards below are
                // stamped with it.
                person.PersonId = CreatePersonId(updateTime);
                citedpersonList.Add(person);
            }
            foreach (var person in removeList)
            {
                // Cards of removed persons are marked Deleted so the card loop below picks them
                // up.
                foreach (var card in person.Cards)
                {
                    var aCard = card as AssaCard;
                    if (aCard != null)
                        aCard.Deleted = true;
                }
            }
            citedpersonList.AddRange(removeList);
            foreach (var pair in updateList)
            {
                // An unchanged update is sent as is; otherwise JoinPersons builds a copy that
                // carries the card deletions and changes.
                if (pair.Item1.Equals(pair.Item2))
                    citedpersonList.Add(pair.Item2);
                else
                {
                    var newPerson = JoinPersons(pair.Item1, pair.Item2);
                    citedpersonList.Add(newPerson);

                }
            }

            var cardList = new List<AssaCard>();
            foreach (AssaPerson person in citedpersonList)
            {
                foreach (var c in person.Cards)
                {
                    var card = c as AssaCard;
                    if (card != null)
                    {
                        // Every card gets its owner's PersonId, including cards that are not
                        // queued.
                        card.PersonId = person.PersonId;
                        if (card.IsNew || card.Deleted || card.Changed)
                        {
                            card.PersonId = person.PersonId;
                            cardList.Add(card);
                            // The Changed flag is reset once the card is queued, so a later pass
                            // does not pick it up again unless it changes again.
                            if (card.Changed)
                                card.Changed = false;
                        }
                    }
                }
            }

            return SetPersonsAndCards(citedpersonList, cardList);
        }

        /// <summary>
        /// Returns a copy of the edited person whose card list holds only differences: stored-only
        /// cards marked Deleted, new cards, and edited versions of matched cards flagged Changed,
        /// while equal matched cards are left out. Example: stored {A, B} and edited {B', C}, with
        /// B' matching B but differing, give {A deleted, C, B' changed}.
        /// </summary>
        private static AssaPerson JoinPersons(AssaPerson person0, AssaPerson person1)
        {
            AssaPerson p = new AssaPerson(person1);
            p.Cards.Clear();

            List<ACCard> exclusive0, exclusive1;
            List<Tuple<ACCard, ACCard>> pairs;
            Split(person0.Cards, person1.Cards, MatchCards, out exclusive0, out exclusive1, out pairs);
            foreach (var card in exclusive0)
            {
                var c = card as AssaCard;
                if (c != null)
                    c.Deleted = true;
                p.Cards.Add(card);
            }
            p.Cards.AddRange(exclusive1);
            foreach (var pair in pairs)
            {
                var c0 = pair.Item1 as AssaCard;
                var c1 = pair.Item2 as AssaCard;
                if ((c0 != null) && (c1 != null) && !c0.Equals(c1))
                {
                    p.Cards.Add(c1);
                    c1.Changed = true;
                }
            }
            p.PictureBlob = person1.PictureBlob;
            return p;
        }

        /// <summary>
        /// Removes every stored person of this server, with their picture files, and returns
        /// whether there were any.
        /// </summary>
        public bool RemovePersonel()
        {
            var personList = GetOldPersonnel();
            var count = personList.Count;
            foreach (var person in personList)
                RemovePerson(person);
            return count > 0;
        }
        #endregion
        //=================================================================
        #region Protected
        //=================================================================


        protected override bool ForceConnect()
        {
            // Reports the current connection state without trying to connect.
            return IsConnected;
        }

        #endregion

        #region get/set
        //=================================================================
        #region set/get
        //=================================================================


        internal void DisconnectAll(bool permament)
        {
            // Children are found through AppObjects as objects parented to this server.
            foreach (var controller in GetOldControllers())
                controller.Disconnect();
            foreach (var alarmSystem in GetOldAlarmSystems())
                alarmSystem.Disconnect();

            // The server itself is marked as no longer connected only after its children.
            Kernel.Instance.SetState(this, State.connected, false);
        }



        private IEnumerable<AssaController> GetOldControllers()
        {
            return AppObjects.Instance.GetChildren<AssaController>(this);
        }

        private IEnumerable<AssaAlarmSystem> GetOldAlarmSystems()
        {
            return AppObjects.Instance.GetChildren<AssaAlarmSystem>(this);
        }

        private List<AssaPerson> GetOldPersonnel()
        {
            // UpgradeCards runs on each person before the list is returned, so every caller,
            // including the merge in ActualiseCards, works on upgraded cards.
            var list = Persons.Instance.FindAll((person) => person is AssaPerson && ((AssaPerson)person).DeviceId == Id).Cast<AssaPerson>().ToList();
            foreach (var person in list)
                person.UpgradeCards();
            return list;
        }

        public AssaPersonnelInfo GetPersonnel()
        {
            // Returns null when disconnected, checked before and again inside the lock.
            if (!IsConnected)
                return null;
            lock (SyncRoot)
            {
                if (!IsConnected)
                    return null;
                var categoryList = GetAccessCategories();
                var personList = GetOldPersonnel();
                var cardFormats = GetCardFormats();
                var personnelInfo = new AssaPersonnelInfo(personList, categoryList, cardFormats);
                return personnelInfo;
            }
        }


        private List<string> GetCardFormats()
        {
            var l = new List<string>();

            return l;
        }

        private List<AccessCategory> GetAccessCategories()
        {
            // A null cache gives a new empty list on each call, so callers never receive null.
            if (categoryList == null)
                return new List<AccessCategory>();
            else
                return categoryList;
        }
        /// <summary>
        /// Applies a GetPersons merge in the order additions, removals, updates; unlike
        /// EditPersonel, an update counts as a change only when ActualisePerson reports one.
        /// </summary>
        private bool ActualisePersonnel(List<AssaPerson> addList, List<AssaPerson> removeList, List<Tuple<AssaPerson, AssaPerson>> pairs, DateTime updateTime)
        {
            bool changed = (addList.Count + removeList.Count) > 0;

            foreach (var person in addList)
                AddPerson(person, updateTime);
            foreach (var person in removeList)
                RemovePerson(person);

            foreach (var pair in pairs)
                changed |= ActualisePerson(pair.Item1, pair.Item2, updateTime);
            return changed;
        }

        /// <summary>
        /// Copies the fields of person1 onto the stored person0: cards, categories, the name with
        /// Offset and card names, the PIN code and the picture.
        /// </summary>
        private bool ActualisePerson(AssaPerson person0, AssaPerson person1, DateTime updateTime)
        {
            var changed = ActualiseCards(person0, person1, updateTime);
            changed |= ActualiseCategories(person0, person1);
            // Offset and card names are refreshed only when the name differs.
            if (person0.Name != person1.Name)
            {
                person0.Name = person1.Name;
                person0.Offset = person1.Offset;
                foreach (var card in person0.Cards)
                    card.Name = person0.Name;
                changed = true;
            }
            // A PIN change is copied but does not by itself set the change flag.
            if (person0.PinCode != person1.PinCode)
            {
                person0.PinCode = person1.PinCode;
            }
            // The incoming blob is placed on the stored person so ActualisePhoto writes it, and a
            // null blob deletes an existing picture file; the blob is then set to null, so the
            // bytes are not kept on the stored object.
            person0.PictureBlob = person1.PictureBlob;
            changed |= ActualisePhoto(person0, updateTime);
            person0.PictureBlob = null;

            return changed;
        }


        private bool ActualiseCards(AssaPerson person0, AssaPerson person1, DateTime updateTime)
        {
            // The count returned by UpgradeCards is added to the list sizes, so an upgrade alone
            // also counts as a change.
            var changed = person0.UpgradeCards();
            List<ACCard> exclusive0, exclusive1;
            List<Tuple<ACCard, ACCard>> pairs;
            // Stored-only cards are dropped, new ones get fresh ids through AddCard, and matched
            // cards get the update time, FormatName and Inhibited copied.
            Split(person0.Cards, person1.Cards, MatchCards, out exclusive0, out exclusive1, out pairs);
            foreach (var card in exclusive0)
                person0.Cards.Remove(card);
            foreach (var card in exclusive1)
                AddCard(person0, (AssaCard)card, updateTime);
            foreach (var pair in pairs)
            {
                var card0 = (AssaCard)pair.Item1;
                var card1 = (AssaCard)pair.Item2;
                card0.UpdateDateTime = updateTime;
                card0.FormatName = card1.FormatName;
                card0.Inhibited = card1.Inhibited;
            }

            // Every matched pair counts, so a person with any matched card reports a change.
            return (changed + exclusive0.Count + exclusive1.Count + pairs.Count) > 0;
        }

        private bool ActualiseCategories(AssaPerson person0, AssaPerson person1)
        {
            List<AccessCategory> exclusive0, exclusive1;
            List<Tuple<AccessCategory, AccessCategory>> pairs;
            // The out arguments are swapped relative to their names: exclusive1 receives the
            // person0-only categories, which are removed, and exclusive0 receives the person1-only
            // ones, which are added.
            Split(person0.AccessCategories, person1.AccessCategories, MatchCategories, out exclusive1, out exclusive0, out pairs);
            foreach (var category in exclusive1)
                person0.AccessCategories.Remove(category);
            foreach (var category in exclusive0)
                person0.AccessCategories.Add(category);
            var count = 0;
            foreach (var pair in pairs)
            {
                // Matched categories that differ are overwritten in place through CopyFrom and
                // counted.
                if (!pair.Item1.Equals(pair.Item2))
                {
                    pair.Item1.CopyFrom(pair.Item2);
                    count++;
                }
            }
            return (exclusive0.Count + exclusive1.Count + count) > 0;
        }

        /// <summary>
        /// Assigns the owning server and a new kernel Id, links each card, registers the person,
        /// then writes the picture.
        /// </summary>
        private void AddPerson(AssaPerson person, DateTime updateTime)
        {
            person.DeviceId = Id;
            person.Id = Kernel.GetNewId();
            foreach (var card in person.Cards)
                LinkCard(person, (AssaCard)card, updateTime);
            Persons.Instance.AddPerson(person);
            ActualisePhoto(person, updateTime);
        }

        private void RemovePerson(AssaPerson person)
        {
            Persons.Instance.RemovePerson(person);
            if (person.HasPicture)
            {
                // A failure to delete the picture file is logged and does not undo the removal.
                try
                {
                    File.Delete(person.PicturePath);
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("ASSA ABLOY RemovePerson: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Acts on PictureBlob: null or zero-length deletes an existing file, and non-empty data is
        /// decoded and written as JPEG to PicturePath. Any picture present afterwards is stamped
        /// with updateTime and counts as a change; exceptions are logged and the flag reached so
        /// far is returned.
        /// </summary>
        private bool ActualisePhoto(AssaPerson person, DateTime updateTime)
        {
            bool changed = false;
            try
            {
                if (person.PictureBlob != null)
                {
                    if (person.PictureBlob.Length == 0)
                    {
                        if (person.HasPicture)
                        {
                            File.Delete(person.PicturePath);
                            changed = true;
                        }
                    }
                    else
                    {
                        using (var s = new MemoryStream(person.PictureBlob))
                        {
                            // Only the first frame is kept, so multi-frame input becomes a single
                            // JPEG; PreservePixelFormat keeps the source pixel format for the
                            // encoder.
                            var decoder = System.Windows.Media.Imaging.BitmapDecoder.Create(s, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
                            var encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                            encoder.Frames.Add(decoder.Frames[0]);
                            // FileMode.Create overwrites any previous picture at that path.
                            using (var fos = new FileStream(person.PicturePath, FileMode.Create))
                            {
                                encoder.Save(fos);
                            }
                        }
                    }
                }
                else if (person.HasPicture)
                {
                    File.Delete(person.PicturePath);
                    changed = true;
                }
                // Reached for newly written and already existing pictures alike, so a present
                // picture always reports a change.
                if (person.HasPicture)
                {
                    AddUpdateDateTimeToPhoto(person.PicturePath, updateTime);
                    changed = true;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("ASSA ABLOY ActualisePhoto: " + ex.Message);
            }
            return changed;
        }

        private void AddCard(AssaPerson person, AssaCard assaCard, DateTime updateTime)
        {
            LinkCard(person, assaCard, updateTime);
            person.Cards.Add(assaCard);
        }

        /// <summary>
        /// Gives the card a new kernel Id, the person's name, this server as its access-control
        /// parent and the update time; AddCard also appends it to the person.
        /// </summary>
        private void LinkCard(AssaPerson person, AssaCard assaCard, DateTime updateTime)
        {
            assaCard.Id = Kernel.GetNewId();
            assaCard.Name = person.Name;
            assaCard.ACParentId = Id;
            assaCard.UpdateDateTime = updateTime;
        }

        /// <summary>
        /// Compares two lists with match in O(n*m) time: each list0 item is paired with the first
        /// matching list1 item or put in exclusive0, and list1 items that match nothing go to
        /// exclusive1. Example: {A, B} and {B, C} compared by equality give exclusive0 {A},
        /// exclusive1 {C} and pairs {(B, B)}. Two list0 items may pair with the same list1 item.
        /// </summary>
        public static void Split<T1, T2>(IList<T1> list0, IList<T2> list1, Func<T1, T2, bool> match, out List<T1> exclusive0, out List<T2> exclusive1, out List<Tuple<T1, T2>> pairs)
        {
            exclusive0 = new List<T1>();
            exclusive1 = new List<T2>();
            pairs = new List<Tuple<T1, T2>>();
            for (int i = 0; i < list0.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < list1.Count; j++)
                {
                    if (match(list0[i], list1[j]))
                    {
                        pairs.Add(new Tuple<T1, T2>(list0[i], list1[j]));
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    exclusive0.Add(list0[i]);
                }
            }
            // The second pass only finds unmatched list1 items; all pairs come from the first
            // pass.
            for (int i = 0; i < list1.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < list0.Count; j++)
                {
                    if (match(list0[j], list1[i]))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    exclusive1.Add(list1[i]);
                }
            }
        }

        private static void AddUpdateDateTimeToPhoto(string photoFile, DateTime updateTime)
        {
            try
            {
                // The file is read into memory first, so the image does not hold the file open
                // when it is saved back over the same path.
                using (MemoryStream mSource = new MemoryStream(File.ReadAllBytes(photoFile)))
                {
                    using (var image = System.Drawing.Image.FromStream(mSource))
                    {
                        if (image.PropertyIdList.Contains(0x132))
                        {
                            var propertyItem = image.GetPropertyItem(0x132);
                            // The text ends with a null character, as ASCII property values are
                            // null-terminated.
                            var sourceDateTaken = updateTime.ToString("yyyy:MM:dd HH:mm:ss\0");
                            var byteSourceDateTaken = System.Text.Encoding.ASCII.GetBytes(sourceDateTaken);
                            propertyItem.Value = byteSourceDateTaken;
                            image.SetPropertyItem(propertyItem);
                            
                            image.Save(photoFile,System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                        else
                        {
                            var sourceDateTaken = updateTime.ToString("yyyy:MM:dd HH:mm:ss\0");
                            // PropertyItem has no public constructor, so the first existing item
                            // is reused and rewritten; an image without property items makes this
                            // throw, which is caught and logged below.
                            var propertyItem = image.PropertyItems.FirstOrDefault();
                            var byteSourceDateTaken = System.Text.Encoding.ASCII.GetBytes(sourceDateTaken);
                            propertyItem.Type = 2;
                            propertyItem.Id = 0x132;
                            propertyItem.Len = byteSourceDateTaken.Length;
                            propertyItem.Value = byteSourceDateTaken;
                            image.SetPropertyItem(propertyItem);
                            image.Save(photoFile, System.Drawing.Imaging.ImageFormat.Jpeg);                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("ASSA ABLOY AddUpdateDateTimeToPhoto: " + ex.Message);
            }
        }
        #endregion

        #region Match
        private static bool MatchCards(ACCard card0, ACCard card1)
        {
            // AssaCards must share both card number and FormatName; any other mix compares card
            // numbers only.
            if ((card0 is AssaCard) && (card1 is AssaCard))
                return (card0.CardNb == card1.CardNb) && (((AssaCard)card0).FormatName == ((AssaCard)card1).FormatName);
            else
                return (card0.CardNb == card1.CardNb);
        }

        private static bool MatchCategories(AccessCategory category0, AccessCategory category1)
        {
            // Ids decide only when both are non-zero; otherwise names decide, so a category with
            // Id 0 named Staff matches one with Id 5 named Staff.
            if ((category0.Id != 0) && (category1.Id != 0))
                return category0.Id == category1.Id;
            return category0.Name == category1.Name;
        }
        #endregion

        #region Tools
        private static DateTime RoundToSeconds(DateTime time)
        {
            // Formatting and parsing with the same pattern drops the fractional part, so
            // 14:03:07.842 becomes 14:03:07, and the result has DateTimeKind Unspecified.
            return DateTime.ParseExact(time.ToString("yyyy:MM:dd HH:mm:ss"), "yyyy:MM:dd HH:mm:ss", null);
        }
        #endregion
        #endregion

        #region IUpdateConfiguration
        public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            // Configuration changes are handed to a new AssaConfigurationUpdater built for this
            // server and the new elements.
            return new AssaConfigurationUpdater(this, newElements, progressReporter).Update(ref isActive, ref message);
        }
        #endregion

        #region interface IAccessControl members

        internal IEnumerable<AssaController> GetControllers()
        {
            return new List<AssaController>();
           
        }

        internal IEnumerable<AssaAlarmSystem> GetAlarmSystems()
        {
            return new List<AssaAlarmSystem>();
        }


        private bool SetPersonsAndCards(List<AssaPerson> persons, List<AssaCard> cards)
        {
            return false;
        }

        private List<AssaPerson> GetPersons()
        {
            return new List<AssaPerson>();
        }
        #endregion

    }
}
