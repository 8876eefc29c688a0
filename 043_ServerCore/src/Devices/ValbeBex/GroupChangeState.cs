/*
 * Turns one batch of access-group changes into per-controller bookkeeping for ValbeBex
 * controllers. Process runs four stages in order. First it adds, flags or removes one group
 * resource per controller that a group's rights reach. Next it gives group resources without a
 * valid index a per-controller index. Then it reference-counts the week and holiday schedule
 * resources those rights use, drops the unused ones and indexes the rest. Finally it stores the
 * change on the shared context and moves the context to NoChange. All the stages read and write
 * the shared Repositories, so each stage sees the resources that the earlier stages added or
 * removed.
 */
using Calsavex.NIS.Common.AccessGroups;
using Server.Core.AccessGroups;
using Server.Core.Cards;
using Server.Core.HolidaySchedules;
using Server.Core.Mappings;
using Server.Core.Repositories;
using Server.Core.WeekSchedules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server.Core.Devices.ValbeBex
{
    /// <summary>
    /// A ChangeState that handles one access-group change; an instance holds the change from
    /// construction and applies it through Process.
    /// </summary>
    class GroupChangeState : ChangeState
    {
        /// <summary>
        /// Rights are compared with this comparer in ProcessChanged, so "same right" means whatever
        /// ValbeBexAccessRightComparer treats as equal.
        /// </summary>
        static readonly IEqualityComparer<ValbeBexAccessRightCore> s_rightComparer = new ValbeBexAccessRightComparer();
        /// <summary>
        /// Group and week index allocation both register 0 and 1 as used through these two
        /// constants. Next therefore never hands out 0 or 1, which leaves them for the fixed
        /// assignments below.
        /// </summary>
        const short NeverWeekScheduleIndex = 0;
        const short AlwaysWeekScheduleIndex = 1;
        /// <summary>
        /// Has the same value as NeverWeekScheduleIndex. A group index of 0 set here can therefore
        /// never collide with an index handed out by Next.
        /// </summary>
        internal const short NoAccessIndex = 0;
        /// <summary>
        /// Has the same value as AlwaysWeekScheduleIndex, for the same reason: Next never hands out
        /// 1.
        /// </summary>
        const short FullAccessIndex = 1;

        /// <summary>
        /// The change is kept as given and only read later; the repositories go to the base class
        /// and are reached as Repositories.
        /// </summary>
        public GroupChangeState(RepositoryGroup repositories, RepositoryChangedEventArgs<AccessGroupCore> change)
            : base(repositories)
        {
            Change = change;
        }

        /// <summary>
        /// Set only by the constructor, so one instance always processes the same change.
        /// </summary>
        public RepositoryChangedEventArgs<AccessGroupCore> Change { get; private set; }

        public override bool Process(ChangeContext context)
        {
            // Added, changed and removed groups are handled before AssignGroupIndexes. That way
            // new resources, which start at -1, exist when indexes are handed out, and removed
            // resources no longer count as holding an index.
            ProcessAdded(Change.Added);
            ProcessChanged(Change.Changed);
            ProcessRemoved(Change.Removed);
            AssignGroupIndexes();

            // Week schedules are handled before holiday schedules, and each ends with its own
            // index pass. The two use separate repositories, so this order does not affect their
            // results.
            ProcessWeekScheduleResources(Change);
            ProcessHolidayScheduleResources(Change);
            ProcessCards(Change.Changed);

            // Publishes the group change on the context and replaces this state with NoChange.
            // Returning true reports that the change was handled.
            context.Change.AccessGroupsChange = Change;
            // Replacing the state means the next step of the state machine runs NoChange, not this
            // state again.
            context.State = new NoChange();

            return true;
        }

        /// <summary>
        /// Creates one group resource per controller that any of the group's rights name. For
        /// example, rights on controllers 3, 3 and 7 give two resources: (3, group id) and (7,
        /// group id). Each is created with -1 and true, and AssignGroupIndexes later treats -1 as a
        /// used index. A group with no ValbeBex rights gets no resources.
        /// </summary>
        private void ProcessAdded(IEnumerable<AccessGroupCore> added)
        {
            foreach (var group in added)
            {
                var rights = GetRights(group);
                var groups = rights.GroupBy(r => r.ControllerId);

                foreach (var g in groups)
                {
                    var resource = new ValbeBexGroupResource(
                        new ControllerResourceId(g.Key, group.Id),
                        -1,
                        true);

                    Repositories.AccessGroupResources.TryAdd(resource);
                }
            }
        }

        /// <summary>
        /// Compares each group's old and new rights with s_rightComparer. A controller that no
        /// longer appears in the new rights at all loses its resource. A controller that first
        /// appears in the new rights gets a new resource. A controller that already had rights and
        /// gains a right has its existing resource marked dirty.
        /// </summary>
        private void ProcessChanged(IEnumerable<Tuple<AccessGroupCore, AccessGroupCore>> changed)
        {
            foreach (var oldNewPair in changed)
            {
                var oldRights = GetRights(oldNewPair.Item1);
                var newRights = GetRights(oldNewPair.Item2);

                var setComparer = s_rightComparer;

                var deleted = oldRights.Except(newRights, setComparer);
                var added = newRights.Except(oldRights, setComparer);

                foreach (var group in deleted.GroupBy(dr => dr.ControllerId))
                {
                    // The resource stays when the controller still has any right in the new set.
                    // For example, old rights are {A1, A2, B1} and new rights are {A1}: B has
                    // nothing left, so (B, group id) is removed, while A keeps its resource.
                    if (newRights.Find(r => r.ControllerId == group.Key) == null)
                    {
                        var resourceId = new ControllerResourceId(group.Key, oldNewPair.Item1.Id);
                        var resource = Repositories.AccessGroupResources.Get(resourceId);
                        if (resource != null)
                        {
                            Repositories.AccessGroupResources.TryRemove(resource);
                        }
                    }
                }

                foreach (var group in added.GroupBy(ar => ar.ControllerId))
                {
                    // The resource id is keyed on the old group's id. The same id is used for both
                    // lookup and creation.
                    var resourceId = new ControllerResourceId(group.Key, oldNewPair.Item1.Id);
                    // The controller has no old right, so the group is new to it and gets a fresh
                    // resource. Otherwise the existing resource is kept and flagged, so that it
                    // keeps its index.
                    if (oldRights.Find(r => r.ControllerId == group.Key) == null)
                    {
                        var resource = new ValbeBexGroupResource(
                            resourceId,
                            -1,
                            true);

                        Repositories.AccessGroupResources.TryAdd(resource);
                    }
                    else
                    {
                        // The as-cast together with the null check skips a missing resource or one
                        // of another type.
                        var resource = Repositories.AccessGroupResources.Get(resourceId) as ValbeBexGroupResource;
                        if (resource != null)
                        {
                            resource.IsDirty = true;
                        }
                    }
                }

                // For Admin groups, every group resource with this group id is marked dirty,
                // whether or not that controller's rights changed.
                if (oldNewPair.Item2.Category == AccessGroupCategory.Admin)
                {
                    foreach (var resource in Repositories.AccessGroupResources.GetAll(r => r is ValbeBexGroupResource && ((ValbeBexGroupResource)r).GroupId == oldNewPair.Item2.Id))
                    {
                        ((ValbeBexGroupResource)resource).IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens every right from the group's ValbeBex permissions into a new list. Permissions
        /// that don't implement IValbeBexAccessPermission add nothing. The foreach casts each right
        /// to ValbeBexAccessRightCore.
        /// </summary>
        private List<ValbeBexAccessRightCore> GetRights(AccessGroupCore group)
        {
            var rights = new List<ValbeBexAccessRightCore>();

            foreach (var p in group.Permissions)
            {
                var valbeBexPermission = p as IValbeBexAccessPermission;
                if (valbeBexPermission != null)
                {
                    foreach (ValbeBexAccessRightCore rp in valbeBexPermission.AccessRights)
                    {
                        rights.Add(rp);
                    }
                }
            }

            return rights;
        }

        /// <summary>
        /// Removes every resource in AccessGroupResources whose ResourceId equals the removed
        /// group's id, on all controllers at once. The filter does not check the resource type.
        /// </summary>
        private void ProcessRemoved(IEnumerable<AccessGroupCore> removed)
        {
            foreach (var group in removed)
            {
                var existingResources = Repositories.AccessGroupResources.GetAll(r => r.Id.ResourceId == group.Id);
                Repositories.AccessGroupResources.TryRemove(existingResources);
            }
        }

        /// <summary>
        /// Allocates indexes separately for each controller, so two controllers may use the same
        /// index for different groups. The builder first registers -1, 0, 1, Maximum and every
        /// index that is already valid. The second pass then fills only the resources that have no
        /// valid index, so existing assignments never move.
        /// </summary>
        private void AssignGroupIndexes()
        {
            var resources = Repositories.AccessGroupResources.GetAll(r => r is ValbeBexGroupResource);
            var controllerResources = resources.GroupBy(r => r.Id.ControllerId);

            foreach (var group in controllerResources)
            {
                var indexProviderBuilder = new IndexProviderBuilder();
                // -1 is the value new group resources are created with in ProcessAdded and
                // ProcessChanged.
                indexProviderBuilder.AddUsed(-1);
                indexProviderBuilder.AddUsed(NeverWeekScheduleIndex);
                indexProviderBuilder.AddUsed(AlwaysWeekScheduleIndex);
                indexProviderBuilder.AddUsed(ValbeBexGroupResource.Maximum);

                foreach (var resource in group)
                {
                    var valbeBexResource = resource as ValbeBexGroupResource;
                    if (valbeBexResource.IsIndexValid)
                    {
                        indexProviderBuilder.AddUsed(valbeBexResource.GroupIndex);
                    }
                }

                IndexProvider indexProviver = indexProviderBuilder.Build();

                foreach (var resource in group)
                {
                    var valbeBexResource = resource as ValbeBexGroupResource;
                    if (!valbeBexResource.IsIndexValid)
                    {
                        // Groups with ids 306 and 307 get the fixed indexes NoAccessIndex (0) and
                        // FullAccessIndex (1). Next never hands those values out, so they can't
                        // clash with the other groups on the controller.
                        if (valbeBexResource.GroupId == 306)
                        {
                            valbeBexResource.GroupIndex = NoAccessIndex;
                        }
                        else if (valbeBexResource.GroupId == 307)
                        {
                            valbeBexResource.GroupIndex = FullAccessIndex;
                        }
                        else
                        {
                            // Each call gives the next index the provider hands out for this
                            // controller. Resources are filled in the order the grouping yields
                            // them.
                            valbeBexResource.GroupIndex = indexProviver.Next();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a reference count on each (controller, week schedule) pair named by a right. Added
        /// groups add references and removed groups drop them. A changed group first drops the
        /// references of its old rights and then adds those of its new rights. Pairs with no
        /// resource yet are created at -1 with one reference, and resources left unused are removed
        /// before indexing.
        /// </summary>
        void ProcessWeekScheduleResources(RepositoryChangedEventArgs<AccessGroupCore> e)
        {
            foreach (var group in e.Added)
            {
                foreach (var permission in group.Permissions)
                {
                    var valbeBexPermission = permission as IValbeBexAccessPermission;
                    if (valbeBexPermission != null)
                    {
                        foreach (var right in valbeBexPermission.AccessRights)
                        {
                            var resourceId = new ControllerResourceId(right.ControllerId, right.WeekScheduleId);
                            var resource = Repositories.WeekScheduleResources.Get(resourceId);
                            if (resource != null)
                            {
                                var valbeBexResource = resource as ValbeBexWeekScheduleResource;
                                // A right that repeats a pair adds one reference per occurrence,
                                // and it is dropped the same way. The counts therefore stay
                                // balanced when the same group is later removed.
                                valbeBexResource.AddReference();
                            }
                            else
                            {
                                var new_valbeBexResource = new ValbeBexWeekScheduleResource(resourceId, -1, true);
                                new_valbeBexResource.AddReference();
                                Repositories.WeekScheduleResources.TryAdd(new_valbeBexResource);
                            }
                        }
                    }
                }
            }

            foreach (var group in e.Removed)
            {
                foreach (var permission in group.Permissions)
                {
                    var valbeBexPermission = permission as IValbeBexAccessPermission;
                    if (valbeBexPermission != null)
                    {
                        foreach (var right in valbeBexPermission.AccessRights)
                        {
                            var resourceId = new ControllerResourceId(right.ControllerId, right.WeekScheduleId);
                            var resource = Repositories.WeekScheduleResources.Get(resourceId);
                            if (resource != null)
                            {
                                var valbeBexResource = resource as ValbeBexWeekScheduleResource;
                                valbeBexResource.RemoveReference();
                            }
                        }
                    }
                }
            }

            foreach (var oldNewPair in e.Changed)
            {
                // Old references are dropped in a loop of their own, before any new ones are
                // added, and the sweep runs only after both loops. For example, a group whose
                // right on controller 2 keeps week schedule 5 drops to zero and goes back to one.
                // Its resource is never swept, so it keeps its index.
                foreach (var permission in oldNewPair.Item1.Permissions)
                {
                    var valbeBexPermission = permission as IValbeBexAccessPermission;
                    if (valbeBexPermission != null)
                    {
                        foreach (var right in valbeBexPermission.AccessRights)
                        {
                            var resourceId = new ControllerResourceId(right.ControllerId, right.WeekScheduleId);
                            var resource = Repositories.WeekScheduleResources.Get(resourceId);
                            if (resource != null)
                            {
                                var valbeBexresource = resource as ValbeBexWeekScheduleResource;
                                valbeBexresource.RemoveReference();
                            }
                        }
                    }
                }
            }

            foreach (var oldNewPair in e.Changed)
            {
                foreach (var permission in oldNewPair.Item2.Permissions)
                {
                    var valbeBexPermission = permission as IValbeBexAccessPermission;
                    if (valbeBexPermission != null)
                    {
                        foreach (var right in valbeBexPermission.AccessRights)
                        {
                            var resourceId = new ControllerResourceId(right.ControllerId, right.WeekScheduleId);
                            var resource = Repositories.WeekScheduleResources.Get(resourceId);
                            if (resource != null)
                            {
                                var valbeBexResource = resource as ValbeBexWeekScheduleResource;
                                valbeBexResource.AddReference();
                            }
                            else
                            {
                                var new_valbeBexResource = new ValbeBexWeekScheduleResource(resourceId, -1, true);
                                new_valbeBexResource.AddReference();
                                Repositories.WeekScheduleResources.TryAdd(new_valbeBexResource);
                            }
                        }
                    }
                }
            }

            // ToList fixes the set of unused resources before any of them are removed.
            var unusedResources = Repositories.WeekScheduleResources.GetAll(r => r is ValbeBexWeekScheduleResource && !((ValbeBexWeekScheduleResource)r).IsUsed).ToList();
            Repositories.WeekScheduleResources.TryRemove(unusedResources);

            // Runs after the sweep, so removed schedules no longer hold indexes when new ones are
            // handed out.
            AssignWeekScheduleIndexes();
        }

        /// <summary>
        /// Works like AssignGroupIndexes, per controller: -1, 0, 1, Maximum and existing valid
        /// indexes are registered first. Only resources without a valid index then get one.
        /// </summary>
        private void AssignWeekScheduleIndexes()
        {
            var resources = Repositories.WeekScheduleResources.GetAll(r => r is ValbeBexWeekScheduleResource);
            var controllerResources = resources.GroupBy(r => r.Id.ControllerId);

            foreach (var group in controllerResources)
            {
                var indexProviderBuilder = new IndexProviderBuilder();
                indexProviderBuilder.AddUsed(-1);
                indexProviderBuilder.AddUsed(NeverWeekScheduleIndex);
                indexProviderBuilder.AddUsed(AlwaysWeekScheduleIndex);
                indexProviderBuilder.AddUsed(ValbeBexWeekScheduleResource.Maximum);

                foreach (var resource in group)
                {
                    var valbeBexResource = resource as ValbeBexWeekScheduleResource;
                    if (valbeBexResource.IsIndexValid)
                    {
                        indexProviderBuilder.AddUsed(valbeBexResource.ScheduleIndex);
                    }
                }

                IndexProvider indexProviver = indexProviderBuilder.Build();

                foreach (var resource in group)
                {
                    var valbeBexResource = resource as ValbeBexWeekScheduleResource;
                    if (!valbeBexResource.IsIndexValid)
                    {
                        // Schedule ids 301 and 302 are pinned to 0 and 1, which the builder has
                        // already registered as used. Every other schedule takes the next index
                        // from the provider.
                        if (valbeBexResource.ScheduleId == 301)
                        {
                            valbeBexResource.ScheduleIndex = 0;
                        }
                        else if (valbeBexResource.ScheduleId == 302)
                        {
                            valbeBexResource.ScheduleIndex = 1;
                        }
                        else
                        {
                            valbeBexResource.ScheduleIndex = indexProviver.Next();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same reference-counting steps as ProcessWeekScheduleResources. Here the key
        /// is the right's HolidayScheduleId, and resources live in HolidayScheduleResources.
        /// </summary>
        void ProcessHolidayScheduleResources(RepositoryChangedEventArgs<AccessGroupCore> e)
        {
            foreach (var group in e.Added)
            {
                foreach (var permission in group.Permissions)
                {
                    var valbeBexPermission = permission as IValbeBexAccessPermission;
                    if (valbeBexPermission != null)
                    {
                        foreach (var right in valbeBexPermission.AccessRights)
                        {
                            var resourceId = new ControllerResourceId(right.ControllerId, right.HolidayScheduleId);
                            var resource = Repositories.HolidayScheduleResources.Get(resourceId);
                            if (resource != null)
                            {
                                var valbeBexResource = resource as ValbeBexHolidayScheduleResource;
                                valbeBexResource.AddReference();
                            }
                            else
                            {
                                var new_valbeBexResource = new ValbeBexHolidayScheduleResource(resourceId, -1, true);
                                new_valbeBexResource.AddReference();
                                Repositories.HolidayScheduleResources.TryAdd(new_valbeBexResource);
                            }
                        }
                    }
                }
            }

            foreach (var group in e.Removed)
            {
                foreach (var permission in group.Permissions)
                {
                    var valbeBexPermission = permission as IValbeBexAccessPermission;
                    if (valbeBexPermission != null)
                    {
                        foreach (var right in valbeBexPermission.AccessRights)
                        {
                            var resourceId = new ControllerResourceId(right.ControllerId, right.HolidayScheduleId);
                            var resource = Repositories.HolidayScheduleResources.Get(resourceId);
                            if (resource != null)
                            {
                                var valbeBexResource = resource as ValbeBexHolidayScheduleResource;
                                valbeBexResource.RemoveReference();
                            }
                        }
                    }
                }
            }

            // Old references are again dropped before new ones are added. A holiday schedule that
            // a changed group keeps therefore never reaches the sweep with zero references.
            foreach (var oldNewPair in e.Changed)
            {
                foreach (var permission in oldNewPair.Item1.Permissions)
                {
                    var valbeBexPermission = permission as IValbeBexAccessPermission;
                    if (valbeBexPermission != null)
                    {
                        foreach (var right in valbeBexPermission.AccessRights)
                        {
                            var resourceId = new ControllerResourceId(right.ControllerId, right.HolidayScheduleId);
                            var resource = Repositories.HolidayScheduleResources.Get(resourceId);
                            if (resource != null)
                            {
                                var valbeBexresource = resource as ValbeBexHolidayScheduleResource;
                                valbeBexresource.RemoveReference();
                            }
                        }
                    }
                }
            }

            foreach (var oldNewPair in e.Changed)
            {
                foreach (var permission in oldNewPair.Item2.Permissions)
                {
                    var valbeBexPermission = permission as IValbeBexAccessPermission;
                    if (valbeBexPermission != null)
                    {
                        foreach (var right in valbeBexPermission.AccessRights)
                        {
                            var resourceId = new ControllerResourceId(right.ControllerId, right.HolidayScheduleId);
                            var resource = Repositories.HolidayScheduleResources.Get(resourceId);
                            if (resource != null)
                            {
                                var valbeBexResource = resource as ValbeBexHolidayScheduleResource;
                                valbeBexResource.AddReference();
                            }
                            else
                            {
                                var new_valbeBexResource = new ValbeBexHolidayScheduleResource(resourceId, -1, true);
                                new_valbeBexResource.AddReference();
                                Repositories.HolidayScheduleResources.TryAdd(new_valbeBexResource);
                            }
                        }
                    }
                }
            }

            // Only resources with no reference left are removed. The list is built in full before
            // removal starts.
            var unusedResources = Repositories.HolidayScheduleResources.GetAll(r => r is ValbeBexHolidayScheduleResource && !((ValbeBexHolidayScheduleResource)r).IsUsed).ToList();
            Repositories.HolidayScheduleResources.TryRemove(unusedResources);

            AssignHolidayScheduleIndexes();
        }

        /// <summary>
        /// Unlike the week and group passes, only -1 and Maximum are registered. Index 0 and 1 can
        /// therefore be handed out, and no schedule id gets a fixed index.
        /// </summary>
        private void AssignHolidayScheduleIndexes()
        {
            var resources = Repositories.HolidayScheduleResources.GetAll(r => r is ValbeBexHolidayScheduleResource);
            // Groups by the resource's ControllerId. Each controller has its own index space, as
            // in the other two passes.
            var controllerResources = resources.GroupBy(r => r.ControllerId);

            foreach (var group in controllerResources)
            {
                var indexProviderBuilder = new IndexProviderBuilder();
                indexProviderBuilder.AddUsed(-1);
                indexProviderBuilder.AddUsed(ValbeBexHolidayScheduleResource.Maximum);

                foreach (var resource in group)
                {
                    var valbeBexResource = resource as ValbeBexHolidayScheduleResource;
                    if (valbeBexResource.IsIndexValid)
                    {
                        indexProviderBuilder.AddUsed(valbeBexResource.ScheduleIndex);
                    }
                }

                IndexProvider indexProviver = indexProviderBuilder.Build();

                foreach (var resource in group)
                {
                    var valbeBexResource = resource as ValbeBexHolidayScheduleResource;
                    if (!valbeBexResource.IsIndexValid)
                    {
                        // Already valid indexes are never reassigned, so a holiday schedule's
                        // index stays fixed while the schedule remains in use.
                        valbeBexResource.ScheduleIndex = indexProviver.Next();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a change set from two new empty lists, with the removed-card list passed in both
        /// of the last two positions. The groups passed in are not read.
        /// </summary>
        RepositoryChangedEventArgs<CompositeCardCore> ProcessCards(IEnumerable<Tuple<AccessGroupCore, AccessGroupCore>> changed)
        {
            var changedCards = new List<Tuple<CompositeCardCore, CompositeCardCore>>();
            var removedCards = new List<CompositeCardCore>();

            return new RepositoryChangedEventArgs<CompositeCardCore>(
                changedCards,
                removedCards,
                removedCards);
        }
    }
}
