/*
 * List of schedules whose add, remove and lookup operations lock on the collection itself. Add
 * makes each new schedule's identifier non-empty and unique and gives it a unique name before
 * storing it. The Find methods scan linearly and return the first match or null.
 */
using System;
using System.Collections.Generic;

namespace Quasaren.Common.Base.Schedule
{
    public class ScheduleCollection : List<Schedule>
    {
        /// <summary>
        /// Hides rather than overrides the List method, so the lock applies only when the call is
        /// made through a ScheduleCollection reference.
        /// </summary>
        public new void Remove(Schedule item)
        {
            lock (this)
            {
                base.Remove(item);
            }
        }

        public new void Add(Schedule item)
        {
            lock (this)
            {
                // Calling FindByGUID inside the lock works because C# locks are reentrant on the
                // same thread. New GUIDs are drawn until one differs from Guid.Empty and from
                // every stored identifier; the item passed in is changed in place.
                while ((item.Identifier.Equals(Guid.Empty) ) || 
                (FindByGUID(item.Identifier)!=null) )
                {
                    item.Identifier = Guid.NewGuid();
                }
                String originalItemName = item.Name;
                int i = 1;

                // A name clash gets a number suffix counting from 1. For example, with "Night" and
                // "Night 1" taken, the item becomes "Night 2"; the suffix is always added to the
                // original name, never to an already suffixed one.
                while ((FindByName(item.Name) != null))
                {
                    item.Name = String.Format("{0} {1}", originalItemName, i++);
                }



                base.Add(item);
            }
        }

        /// <summary>
        /// A schedule matches when IsNotEqual reports false for it; the first such one is returned.
        /// </summary>
        public Schedule FindByContent(Schedule sch)
        {
            lock (this)
            {
                foreach (Schedule s in this)
                    if (!s.IsNotEqual(sch)) return s;
            }
            return null;
        }

        public Schedule FindByGUID(Guid id)
        {
            lock (this)
            {
                foreach (Schedule s in this)
                    if (s.Identifier.Equals(id)) return s;
            }
            return null;
        }

        /// <summary>
        /// Names are compared with ==, an ordinal and case-sensitive match, so "night" and "Night"
        /// count as different.
        /// </summary>
        public Schedule FindByName(string name)
        {
            lock (this)
            {
                foreach (Schedule s in this)
                    if (s.Name == name) return s;
            }
            return null;

        }
    }
}
