/*
 * Holds the in-memory list of people loaded through the configuration base class and finds, adds,
 * updates and removes them by card, device id or name. Most methods take the lock on SyncRoot
 * before touching the list so edits and lookups from different threads don't interleave;
 * GetPersonsByDeviceId reads without it. A card update first looks the card up with
 * GetPersonByCard: a match is handed the card through UpdateIfMy, otherwise a new person built
 * around the card is appended. CheckAndDeleteCards prunes cards that are absent from a supplied
 * list and drops a person once their last card is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using Utilities;
using System.Xml.Serialization;
using System.IO;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Persons : ItemsConfigurationFromDataBase<Persons, Person, PersonsXml>
    {
        /// <summary>
        /// Static readonly, so the path is built once per AppDomain: the application base directory
        /// with "Panels\\" appended.
        /// </summary>
        public static readonly string PictureDirectory = AppDomain.CurrentDomain.BaseDirectory + "Panels\\";

        public Persons()
        {
            // CreateDirectory does nothing when the directory already exists, so creating several
            // instances is harmless.
            Directory.CreateDirectory(PictureDirectory);
        }
        private List<Person> _personList;
        /// <summary>
        /// LPersons and Items read and write the same backing field, so a list assigned through one
        /// is seen through the other; Items is XmlIgnore so XML output carries the list once, under
        /// LPersons.
        /// </summary>
        public List<Person> LPersons
        {
            get { return _personList; }
            set { _personList = value; }
        }

        [XmlIgnore]
        public override List<Person> Items 
        { 
            get { return _personList; } 
            set { _personList = value;}
        }
        protected override bool UseTypes
        {
            get { return true; }
        }

        /// <summary>
        /// List.Remove below drops only the first element equal to the argument and does nothing
        /// when none matches.
        /// </summary>
        public void AddPerson(Person person)
        {
            lock (SyncRoot)
            {
                LPersons.Add(person);
            }
        }

        public void RemovePerson(Person person)
        {
            lock (SyncRoot)
            {
                LPersons.Remove(person);
            }
        }

        /// <summary>
        /// FindAll returns a new list, so the caller can iterate it after the lock is released,
        /// though the Person objects in it are still shared.
        /// </summary>
        public List<Person> FindAll(Predicate<Person> match)
        {
            lock (SyncRoot)
            {
                return LPersons.FindAll(match);
            }
        }

        public Person Find(Predicate<Person> match)
        {
            lock (SyncRoot)
            {
                return LPersons.Find(match);
            }
        }
        /// <summary>
        /// update with KantechRestAPI
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public bool AddOrUpdateCardPerson(KantechRestACCard card)
        {
            // Lookup and insert run under one lock, so two events for the same unknown card cannot
            // both append a new person. The result is true on every path.
            lock (SyncRoot)
            {
                // This overload casts the match to KantechRestPerson, so a matching person of
                // another type comes back null and a new KantechRestPerson is appended.
                KantechRestPerson person = GetPersonByCard(card);
                if (person != null)
                {
                    person.UpdateIfMy(card);
                }
                else
                {
                    KantechRestPerson newUser = new KantechRestPerson();
                    newUser.AddCard(card);
                    LPersons.Add(newUser);
                }
                return true;
            }
        }

        /// <summary>
        /// update with service event
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public bool AddOrUpdateCardPerson(ACCard card)
        {
            lock (SyncRoot)
            {
                Person person = GetPersonByCard(card);
                if (person != null)
                {
                    person.UpdateIfMy(card);
                }
                else
                {
                    LPersons.Add(new Person(card));
                }
                return true;
            }
        }

        /// <summary>
        /// Same flow as the overload above, with the update flag passed through to UpdateIfMy; a
        /// new person is built the same way whatever the flag.
        /// </summary>
        public bool AddOrUpdateCardPerson(ACCard card, bool update)
        {
            lock (SyncRoot)
            {
                Person person = GetPersonByCard(card);
                if (person != null)
                {
                    person.UpdateIfMy(card, update);
                }
                else
                {
                    LPersons.Add(new Person(card));
                }
                return true;
            }
        }

        /// <summary>
        /// For each person that IsMyCard accepts for this id, a card survives only if some entry in
        /// oldCardsList holds its ACId text, Name and CardNb at positions 0, 1 and 2. Example:
        /// entry {"5","Door","1234"} keeps a card with ACId 5, Name "Door", CardNb "1234", while a
        /// card numbered "1235" is removed.
        /// </summary>
        public void CheckAndDeleteCards(long id, List<string[]> oldCardsList)
        {
            lock (SyncRoot)
            {
                if (LPersons != null && oldCardsList != null)
                {
                    for (int i = 0; i < LPersons.Count; i++)
                    {
                        if (LPersons[i].IsMyCard(id) && LPersons[i].Cards != null)
                        {
                            for (int k = 0; k < LPersons[i].Cards.Count; k++)
                            {
                                var card = LPersons[i].Cards[k];
                                var cardId = card.ACId.ToString();
                                var cardName = card.Name;
                                var cardNb = card.CardNb;

                                // Every entry needs at least three elements, because each one is
                                // indexed at 0, 1 and 2 as it is compared.
                                var x = oldCardsList.Cast<string[]>().Where(s => s[0] == cardId && s[1] == cardName && s[2] == cardNb).FirstOrDefault();
                                if (x == null)
                                {
                                    LPersons[i].Cards.Remove(card);
                                    // Stepping k back makes the loop revisit the slot that the
                                    // next card slid into after the removal.
                                    k--;
                                    if (LPersons[i].Cards.Count == 0)
                                    {
                                        LPersons.Remove(SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons[i]);
                                        // With the person gone, i-- revisits the index now holding
                                        // the next person, and break leaves the card loop for the
                                        // removed person.
                                        i--;
                                        break;
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first person whose IsMyCard accepts the card; no match returns null, and so
        /// does an exception, which is logged first.
        /// </summary>
        public KantechRestPerson GetPersonByCard(KantechRestACCard card)
        {
            lock (SyncRoot)
            {
                try
                {
                    for (int i = 0; i < LPersons.Count; i++)
                    {
                        if (LPersons[i].IsMyCard(card))
                        {
                            return LPersons[i] as KantechRestPerson;
                        }
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddLogToFile("GetPersonByCard " + ex.ToString());

                    return null;
                }
            }
        }

        /// <summary>
        /// As with the other lookups, a logged exception and a missing person both yield null, so
        /// callers cannot tell them apart.
        /// </summary>
        public Person GetPersonByCard(ACCard card)
        {
            lock (SyncRoot)
            {
                try
                {
                    for (int i = 0; i < LPersons.Count; i++)
                    {
                        if (LPersons[i].IsMyCard(card))
                        {
                            return LPersons[i];
                        }
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddLogToFile("GetPersonByCard " + ex.ToString());

                    return null;
                }
            }
        }

        /// <summary>
        /// Match is decided by IsMyCard with both the device id and the card id; the first
        /// accepting person wins.
        /// </summary>
        public Person GetPersonByCardId(long Id, long CardId)
        {
            lock (SyncRoot)
            {
                try
                {
                    for (int i = 0; i < LPersons.Count; i++)
                    {
                        if (LPersons[i].IsMyCard(Id, CardId))
                        {
                            return LPersons[i];
                        }
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddLogToFile("GetPersonByCard " + ex.ToString());

                    return null;
                }
            }
        }

        /// <summary>
        /// Match is decided by IsMyCard with the device id and the card number text.
        /// </summary>
        public Person GetPersonByCard(long Id, string cardNb)
        {
            lock (SyncRoot)
            {
                try
                {
                    for (int i = 0; i < LPersons.Count; i++)
                    {
                        if (LPersons[i].IsMyCard(Id, cardNb))
                        {
                            return LPersons[i];
                        }
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddLogToFile("GetPersonByCard " + ex.ToString());

                    return null;
                }
            }
        }

        public Person GetPersonByName(long Id, string name)
        {
            lock (SyncRoot)
            {
                try
                {
                    for (int i = 0; i < LPersons.Count; i++)
                    {
                        // Name is compared with ==, so the match is ordinal and case-sensitive.
                        if (LPersons[i].IsMyCard(Id) && LPersons[i].Name == name)
                        {
                            return LPersons[i];
                        }
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddLogToFile("GetPersonByCard " + ex.ToString());

                    return null;
                }
            }
        }

        /// <summary>
        /// No lock is taken here; on an exception the persons collected before it are still
        /// returned.
        /// </summary>
        public List<Person> GetPersonsByDeviceId(long Id)
        {
            List<Person> persons = new List<Person>();
            try
            {
                for (int i = 0; i < LPersons.Count; i++)
                {
                    if (LPersons[i].IsMyCard(Id))
                    {
                        persons.Add(LPersons[i]);
                    }
                }
                return persons;
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddLogToFile("GetPersonByCard " + ex.ToString());

                return persons;
            }
        }

        public DateTime GetUpdateDateTime(Person person, string cardNumber)
        {
            // A null person and a card number that isn't found both yield default(DateTime), which
            // is DateTime.MinValue.
            if (person == null) return new DateTime();
            lock (SyncRoot)
            {
                // check if card numbers the same
                var card = person.Cards.Where(c => c.CardNb == cardNumber).FirstOrDefault();
                if (card != null)
                {
                    return card.UpdateDateTime;
                }
            }
            return new DateTime();
        }
    }
}
