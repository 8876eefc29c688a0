/*
 * Keeps the shared Persons list in step with one lock server's user store. The parameterless
 * Synchronize pulls the server's users into the list, while the list overload pushes added,
 * modified or removed persons to the server and changes the local list only when the server call
 * returns an empty string. Both save the Persons singleton at the end, so their changes reach
 * every other user of that list.
 */
using Calteto;
using Calteto.CaltetoDB.Users;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Mirrors the users of one lock server (caltetoId) into the shared person list and pushes local
    /// edits back to that server.
    /// </summary>
    internal class CaltetoUsersSynchronizer
    {
        /// <summary>
        /// Scopes every match and removal in the pull to persons tagged with this id.
        /// </summary>
        private long caltetoId;

        private CaltetoServer caltetoServer;

        public CaltetoUsersSynchronizer(long caltetoId, CaltetoServer caltetoServer)
        {
            this.caltetoId = caltetoId;
            this.caltetoServer = caltetoServer;
        }

        /// <summary>
        /// This is a pull from the server: matching persons are updated, new users are added, and
        /// persons of this caltetoId absent on the server are removed. Persons of other caltetoIds are
        /// left untouched.
        /// </summary>
        public bool Synchronize()
        {
            List<Person> persons = Persons.Instance.LPersons;
            List<CaltetoDBUser> caltetoUsers = GetCaltetoUsers();
            foreach (CaltetoDBUser user in caltetoUsers)
            {
                CaltetoPerson person;
                // Users are matched by ExtUserID within this caltetoId only, so the same ExtUserID
                // under another server is a different person.
                person = (from x in persons.OfType<CaltetoPerson>().Where(x => x.CaltetoId == caltetoId && x.ExtUserID == user.ExtUserID) select x).FirstOrDefault();
                if (person != null)
                {
                    person.SetPerson(user);
                }
                else
                {
                    person = new CaltetoPerson(user) { CaltetoId = caltetoId };
                    persons.Add(person);
                }
            }
            // The first loop gave each server user a local match, so a larger local count means
            // stale entries: local A, B, D against server A, B, C becomes A, B, D, C, and 4 > 3
            // triggers removal of D.
            if (persons.OfType<CaltetoPerson>().Where(x => x.CaltetoId == caltetoId).Count() > caltetoUsers.Count())
            {
                List<CaltetoPerson> toRemove = new List<CaltetoPerson>();
                foreach (CaltetoPerson person in persons.OfType<CaltetoPerson>().Where(x => x.CaltetoId == caltetoId))
                {
                    if (caltetoUsers.Find(x => x.ExtUserID == person.ExtUserID) == null)
                        toRemove.Add(person);
                }
                foreach (CaltetoPerson person in toRemove)
                {
                    persons.Remove(person);
                }
            }
            // No branch sets false; an exception from the server call propagates instead.
            bool retVal = true;
            Persons.Instance.Save();
            return retVal;
        }

        /// <summary>
        /// Persons are matched by Id among the local CaltetoPerson entries: a match marked MODIFIED
        /// is updated, one marked REMOVED is deleted, any other match is skipped, and no match
        /// means an insert. retVal is overwritten by each server call, so the string returned is
        /// the last call's result, with empty meaning success.
        /// </summary>
        public string Synchronize(List<CaltetoPerson> persons)
        {
            string retVal = "";
            List<Person> source = Persons.Instance.LPersons;
            foreach (var person in persons)
            {
                var p = source.OfType<CaltetoPerson>().ToList().Find(x => x.Id == person.Id);
                if (p != null)
                {
                    if (person.Changed == PersonModified.MODIFIED)
                    {
                        CaltetoDBUser sdbu = person.ToCaltetoDBUser();
                        // The server receives both the edited user and the current local copy.
                        retVal = caltetoServer.CaltetoDBUserUpdate(sdbu, p.ToCaltetoDBUser());
                        // On success the local copy is refreshed from the server, not from the
                        // edited person.
                        if (string.IsNullOrEmpty(retVal))
                            p.SetPerson(caltetoServer.GetCaltetoUser(sdbu.ExtUserID));
                    }
                    else if (person.Changed == PersonModified.REMOVED)
                    {
                        // The delete request carries only ExtUserID.
                        retVal = caltetoServer.CaltetoDBUserDelete(new CaltetoDBUser() { ExtUserID = person.ExtUserID });
                        if (string.IsNullOrEmpty(retVal))
                            source.Remove(source.Find(x => x.Id == person.Id));
                    }
                }
                else
                {
                    // Id and ExtUserID are assigned before the insert and stay on the person even
                    // if it fails; for Id 42 the ExtUserID is SU42.
                    person.Id = Kernel.GetNewId();
                    person.ExtUserID = "SU" + person.Id.ToString();
                    retVal = caltetoServer.CaltetoDBUserInsert(person.ToCaltetoDBUser());
                    // The person is refreshed from the server before joining the local list.
                    if (string.IsNullOrEmpty(retVal))
                    {
                        person.SetPerson(caltetoServer.GetCaltetoUser(person.ExtUserID));
                        source.Add(person);
                    }
                }
            }
            // Saves even when every server call failed.
            Persons.Instance.Save();
            return retVal;
        }

        private List<CaltetoDBUser> GetCaltetoUsers()
        {
            List<CaltetoDBUser> retVal;
            retVal = caltetoServer.GetCaltetoUsers();
            return retVal;
        }
    }
}
