/*
 * Handles a batch of holiday schedule changes for ValbeBex devices and picks the next change
 * state. Process first marks the ValbeBex resources of edited schedules dirty, then drops the
 * resource entries of removed schedules, and finally repoints ValbeBex access rights that
 * referenced a removed schedule to the schedule stored under id 303. The schedule change is
 * recorded on the context either way. If any group was stored, control passes to a
 * GroupChangeState carrying those group updates; otherwise it passes to NoChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessGroups;
using Server.Core.AccessAreas;
using Server.Core.AccessGroups;
using Server.Core.Cards;
using Server.Core.CardFormats;
using Server.Core.HolidaySchedules;
using Server.Core.Mappings;
using Server.Core.Repositories;
using Server.Core.WeekSchedules;

namespace Server.Core.Devices.ValbeBex
{
    internal class HolidayScheduleChangeState : ChangeState
    {
        #region Ctor

        public HolidayScheduleChangeState(RepositoryGroup repositories, RepositoryChangedEventArgs<CompositeHolidayScheduleCore> change)
            : base(repositories)
        {
            Change = change;
        }

        #endregion

        #region Overrides of ChangeState

        public RepositoryChangedEventArgs<CompositeHolidayScheduleCore> Change { get; private set; }

        public override bool Process(ChangeContext context)
        {
            // Edited schedules are only flagged and removed ones lose their resource entries; the
            // group rewrite below looks only at the removed set.
            ProcessChanged(Change.Changed);
            ProcessRemoved(Change.Removed);

            RepositoryChangedEventArgs<AccessGroupCore> groupsChange = ProcessGroups(Change.Removed);

            // Set before the branch, so the schedule change travels with the context whichever
            // state follows.
            context.Change.HolidaySchedulesChange = Change;
            // True is returned only when TryUpdate stored at least one group; false pairs with
            // NoChange, whose own Process also returns false.
            if (groupsChange.HasChanged)
            {
                context.State = new GroupChangeState(Repositories, groupsChange);
                return true;
            }

            context.State = new NoChange();
            return false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clones every group whose ValbeBex rights reference a removed schedule and points those
        /// rights at schedule 303. The originals are passed to TryUpdate as the expected current
        /// values. With no removals it returns args with no changes, so HasChanged is expected to
        /// be false.
        /// </summary>
        private RepositoryChangedEventArgs<AccessGroupCore> ProcessGroups(IEnumerable<CompositeHolidayScheduleCore> removed)
        {
            if (removed.Count() > 0)
            {
                var nothing = Repositories.HolidaySchedules.Get(303L);
                var allGroups = Repositories.AccessGroups.GetAll();
                // Groups come straight from the repository, so only groups that currently
                // reference a removed id are cloned.
                var groups = FindGroupsFromSchedule(removed, allGroups);
                var newGroups = new List<AccessGroupCore>();
                foreach (AccessGroupCore g in groups)
                {
                    // The rewrite below works on these clones; the entries in groups are later
                    // handed to TryUpdate next to them as the expected current values.
                    newGroups.Add(new AccessGroupCore(g)); // cloning needed
                }

                foreach (AccessGroupCore ng in newGroups)
                {
                    foreach (Server.Core.AccessGroups.Permission p in ng.Permissions)
                    {
                        if (p is ValbeBexPermission card)
                        {
                            foreach (ValbeBexAccessRightCore right in card.Rights)
                            {
                                // Example: with schedules 5 and 8 removed, a right with
                                // HolidayScheduleId 8 gets the Id of nothing, while a right on
                                // schedule 4 is left as it is.
                                if (removed.FirstOrDefault(c => c.Id == right.HolidayScheduleId) != null)
                                {
                                    right.HolidayScheduleId = nothing.Id;
                                }
                            }
                        }
                    }
                }

                // Old and new groups are paired by walking both sequences in step, which relies on
                // newGroups having been filled in the order groups enumerates; the loop stops at
                // the shorter one.
                var oldGroupsEnum = groups.GetEnumerator();
                var newGroupsEnum = newGroups.GetEnumerator();
                var changes = new List<Tuple<AccessGroupCore, AccessGroupCore>>();
                while (oldGroupsEnum.MoveNext() && newGroupsEnum.MoveNext())
                {
                    // A group counts as changed only when TryUpdate stores the clone; groups whose
                    // update fails are left out of the result.
                    if (Repositories.AccessGroups.TryUpdate(oldGroupsEnum.Current.Id, newGroupsEnum.Current, oldGroupsEnum.Current))
                    {
                        changes.Add(Tuple.Create(oldGroupsEnum.Current, newGroupsEnum.Current));
                    }
                }

                var empty = new List<AccessGroupCore>();
                return new RepositoryChangedEventArgs<AccessGroupCore>(changes, empty, empty);
            }
            else
            {
                var empty = new List<AccessGroupCore>();
                return new RepositoryChangedEventArgs<AccessGroupCore>(new List<Tuple<AccessGroupCore, AccessGroupCore>>(), empty, empty);
            }
        }

        /// <summary>
        /// For each removed schedule, removes every holiday schedule resource whose ResourceId
        /// equals the schedule id, with no filter on resource type; an empty removal list does
        /// nothing.
        /// </summary>
        private void ProcessRemoved(IEnumerable<CompositeHolidayScheduleCore> removed)
        {
            foreach (CompositeHolidayScheduleCore composite in removed)
            {
                var resources = Repositories.HolidayScheduleResources.GetAll(r => r.Id.ResourceId == composite.Id);
                // registered schedule is also unregistered
                Repositories.HolidayScheduleResources.TryRemove(resources);
            }
        }

        /// <summary>
        /// Flags ValbeBex resources of a schedule as dirty only when its ValbeBex part actually
        /// differs. Edits that leave it equal cause no resend.
        /// </summary>
        private void ProcessChanged(IEnumerable<Tuple<CompositeHolidayScheduleCore, CompositeHolidayScheduleCore>> changed)
        {
            foreach (var oldNewPair in changed)
            {
                // Only the ValbeBex part of each composite is compared, so changes to its other
                // parts mark nothing dirty.
                var oldHs = oldNewPair.Item1.GetHolidaySchedule<ValbeBexHolidayScheduleCore>();
                var newHs = oldNewPair.Item2.GetHolidaySchedule<ValbeBexHolidayScheduleCore>();

                if (!oldHs.Equals(newHs))
                {
                    //Get dirty resources
                    var resurces = Repositories.HolidayScheduleResources.GetAll(r => r.Id.ResourceId == oldNewPair.Item2.Id)
                            .Where(r => r is ValbeBexHolidayScheduleResource)
                            .Select(r => (ValbeBexHolidayScheduleResource)r);
                    // Resources are matched by the new schedule's id and narrowed to ValbeBex
                    // ones, so other resource types of the same schedule keep their flag.
                    foreach (var r in resurces)
                    {
                        r.IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Collects every group that holds a ValbeBex permission with at least one right on any of
        /// the given schedules. The HashSet keeps each group once even when several schedules or
        /// permissions match. Break only ends the scan of one permission's rights, so later
        /// permissions are still checked.
        /// </summary>
        private static IEnumerable<AccessGroupCore> FindGroupsFromSchedule(
            IEnumerable<CompositeHolidayScheduleCore> schedules, IEnumerable<AccessGroupCore> groups)
        {
            var result = new HashSet<AccessGroupCore>();
            foreach (var removedResource in schedules)
            {
                foreach (var g in groups)
                {
                    foreach (var p in g.Permissions)
                    {
                        if (p is ValbeBexPermission card)
                        {
                            foreach (var right in card.Rights)
                            {
                                if (right.HolidayScheduleId == removedResource.Id)
                                {
                                    if (!result.Contains(g))
                                    {
                                        result.Add(g);
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
