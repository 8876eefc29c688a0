/*
 * Handles a repository change to composite week schedules as one step of a state-driven change
 * pipeline for ValbeBex devices. Process first flags the ValbeBex resources of changed schedules
 * as dirty, then drops the stored resources of removed schedules, then rewrites the access groups
 * whose ValbeBex rights point at a removed schedule. The schedule change is always recorded on the
 * shared ChangeContext. The next state is GroupChangeState when at least one group update is
 * accepted, and NoChange otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calsavex.NIS.Common.Repositories;

using Server.Core.AccessGroups;
using Server.Core.Mappings;
using Server.Core.Repositories;
using Server.Core.WeekSchedules;

namespace Server.Core.Devices.ValbeBex
{
    internal class WeekScheduleChangeState : ChangeState
    {
        public WeekScheduleChangeState(RepositoryGroup repositories, RepositoryChangedEventArgs<CompositeWeekScheduleCore> change) : base(repositories)
        {
            this.Change = change;
        }

        public RepositoryChangedEventArgs<CompositeWeekScheduleCore> Change { get; private set; }

        /// <summary>
        /// Returns true only when a group change follows, after setting context.State to the state
        /// that will handle it.
        /// </summary>
        public override bool Process(ChangeContext context)
        {
            this.ProcessChanged(Change.Changed);
            this.ProcessRemoved(Change.Removed);

            var groupChange = this.ProcessGroups(Change.Removed);

            context.Change.WeekSchedulesChange = this.Change;
            if (groupChange.HasChanged)
            {
                context.State = new GroupChangeState(this.Repositories, groupChange);
                return true;
            }
            else
            {
                context.State = new NoChange();
                return false;
            }
        }

        private void ProcessChanged(IEnumerable<Tuple<CompositeWeekScheduleCore, CompositeWeekScheduleCore>> changed)
        {
            foreach (var oldNewPair in changed)
            {
                var oldSchedule = oldNewPair.Item1.GetWeekSchedule<Server.Core.WeekSchedules.ValbeBexWeekScheduleCore>();
                var newSchedule = oldNewPair.Item2.GetWeekSchedule<Server.Core.WeekSchedules.ValbeBexWeekScheduleCore>();

                // A pair whose ValbeBex schedules compare equal needs no re-sending, so its
                // controller copies stay as they are.
                if (oldSchedule.Equals(newSchedule))
                    continue;

                // Only the ValbeBex resources of the new composite's id are flagged. Other
                // resource kinds with that id are not marked.
                var resources = this.Repositories.WeekScheduleResources
                    .GetAll(r => r.Id.ResourceId == oldNewPair.Item2.Id)
                    .Where(r => r is ValbeBexWeekScheduleResource)
                    .Select(r => (ValbeBexWeekScheduleResource)r);

                foreach (var resource in resources)
                {
                    resource.IsDirty = true;
                }
            }
        }

        private void ProcessRemoved(IEnumerable<CompositeWeekScheduleCore> removed)
        {
            foreach (var composite in removed)
            {
                var resources = this.Repositories.WeekScheduleResources
                    .GetAll(r => r.Id.ResourceId == composite.Id);

                // Removes resources of every kind stored under the composite's id, unlike
                // ProcessChanged, which touches only ValbeBex ones.
                this.Repositories.WeekScheduleResources.TryRemove(resources);
            }
        }

        /// <summary>
        /// Reports only changed pairs, with empty added and removed lists. With no removed
        /// schedules, it returns an entirely empty change.
        /// </summary>
        private RepositoryChangedEventArgs<AccessGroupCore> ProcessGroups(IEnumerable<CompositeWeekScheduleCore> removed)
        {
            if (removed.Count() > 0)
            {
                var allGroups = this.Repositories.AccessGroups.GetAll();

                var affectedGroups = FindGroupsFromSchedule(removed, allGroups);
                var updatedGroups = new List<AccessGroupCore>();

                foreach (var group in affectedGroups)
                {
                    // Edits are made on new AccessGroupCore instances built from each affected
                    // group, so the original instance remains the "before" half of each reported
                    // pair.
                    updatedGroups.Add(new AccessGroupCore(group));
                }

                foreach (var group in updatedGroups)
                {
                    foreach (var permission in group.Permissions)
                    {
                        if (permission is ValbeBexPermission pikoPermission)
                        {
                            foreach (var right in pikoPermission.Rights)
                            {
                                if (removed.FirstOrDefault(c => c.Id == right.WeekScheduleId) != null)
                                {
                                    // Any right that referred to a removed schedule is pointed at
                                    // schedule id 301 instead.
                                    right.WeekScheduleId = 301;
                                }
                            }
                        }
                    }
                }

                // Both sequences are walked in step. This pairs each original with its copy
                // because updatedGroups was filled in the enumeration order of the unmodified
                // affectedGroups set.
                var oldEnumerator = affectedGroups.GetEnumerator();
                var newEnumerator = updatedGroups.GetEnumerator();

                var changed = new List<Tuple<AccessGroupCore, AccessGroupCore>>();

                while (oldEnumerator.MoveNext() && newEnumerator.MoveNext())
                {
                    // Only groups that TryUpdate accepts are reported. A rejected update leaves
                    // that group out of the change.
                    if (this.Repositories.AccessGroups.TryUpdate(oldEnumerator.Current.Id, newEnumerator.Current, oldEnumerator.Current))
                    {
                        changed.Add(Tuple.Create(oldEnumerator.Current, newEnumerator.Current));
                    }
                }

                var empty = new List<AccessGroupCore>();

                return new RepositoryChangedEventArgs<AccessGroupCore>(changed, empty, empty);
            }
            else
            {
                var changed = new List<Tuple<AccessGroupCore, AccessGroupCore>>();
                var empty = new List<AccessGroupCore>();

                return new RepositoryChangedEventArgs<AccessGroupCore>(changed, empty, empty);
            }
        }

        /// <summary>
        /// Collects each group that has a ValbeBex right on any of the given schedules, without
        /// duplicates. For example, a group whose rights name removed schedules 5 and 7 is matched
        /// on both passes but stored once.
        /// </summary>
        private static IEnumerable<AccessGroupCore> FindGroupsFromSchedule(IEnumerable<CompositeWeekScheduleCore> schedules, IEnumerable<AccessGroupCore> groups)
        {
            var result = new HashSet<AccessGroupCore>();

            foreach (var schedule in schedules)
            {
                foreach (var group in groups)
                {
                    bool isFound = false;

                    foreach (var permissions in group.Permissions)
                    {
                        if (permissions is ValbeBexPermission valbeBex)
                        {
                            foreach (var r in valbeBex.Rights)
                            {
                                if (r.WeekScheduleId == schedule.Id)
                                {
                                    if (result.Contains(group) == false)
                                    {
                                        result.Add(group);
                                    }

                                    isFound = true;
                                }
                            }
                        }

                        // Once this group has matched, its remaining permissions are skipped.
                        // isFound resets for the next group.
                        if (isFound)
                            break;
                    }
                }
            }

            return result;
        }
    }
}
