/*
 * Carries access-area changes into the reader rights that ValbeBex access groups hold for those
 * areas. One constructor takes an area change as given. The other builds an area change from
 * removed ValbeBex doors: it strips each door's id from every area that lists it and writes the
 * trimmed areas to the repository during construction. Process compares the old and new door ids
 * of each changed area and rewrites the matching group permissions on copies of the groups. It
 * then stores those copies with TryUpdate, records the area change on the context, and moves the
 * context to GroupChangeState or NoChange.
 */
#region Using Statements

using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.Repositories;
using Server.Core.AccessAreas;
using Server.Core.AccessGroups;
using Server.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Server.Core.Devices.ValbeBex
{
    internal class AreaChangeState : ChangeState
    {
        #region Constructors

        public AreaChangeState(RepositoryGroup repositories, RepositoryChangedEventArgs<AccessAreaCore> change)
            : base(repositories)
        {
            // GroupChange starts as None, so only the groups that Process itself rewrites are
            // passed on.
            AreaChange = change;
            GroupChange = RepositoryChangedEventArgs<AccessGroupCore>.None;
        }

        public AreaChangeState(
            RepositoryGroup repositories,
            RepositoryChangedEventArgs<AppObject> integrationChange,
            RepositoryChangedEventArgs<AccessGroupCore> groupChange
        )
            : base(repositories)
        {
            // CreateAreaChange writes the trimmed areas to the repository here, before Process
            // runs; GroupChange is assigned afterwards because CreateAreaChange does not read it.
            AreaChange = CreateAreaChange(integrationChange);
            GroupChange = groupChange;
        }

        #endregion

        #region ChangeState Members

        #region Properties

        public RepositoryChangedEventArgs<AccessGroupCore> GroupChange { get; private set; }

        public RepositoryChangedEventArgs<AccessAreaCore> AreaChange { get; private set; }

        #endregion

        #region Methods

        public override bool Process(ChangeContext context)
        {
            // ProcessChanged reads GroupChange as well as the area pairs, so both constructors
            // must set it before Process is called.
            var groupChange = ProcessChanged(AreaChange.Changed);

            // The area change is recorded on the context whether or not any group was touched.
            context.Change.AccessAreasChange = AreaChange;

            // The result also holds the constructor's GroupChange entries, so they reach
            // GroupChangeState together with the groups rewritten here.
            if (groupChange.HasChanged)
            {
                context.State = new GroupChangeState(Repositories, groupChange);
                return true;
            }

            context.State = new NoChange();
            return false;
        }

        #endregion

        #endregion

        #region Class Members

        #region AreaEntry

        /// <summary>
        /// Holds the readers of one door on its controller; rights are matched by controller id and
        /// reader id only, and DoorId plays no part in matching.
        /// </summary>
        private class AreaEntry
        {
            #region Properties

            public long ControllerId { get; set; }

            public long DoorId { get; set; }

            public List<long> ReaderIds { get; set; }

            #endregion

            #region Methods

            public bool Applies(ValbeBexAccessRightCore right)
            {
                // Example: an entry with ControllerId 5 and ReaderIds {7, 8} applies to a right
                // for controller 5, reader 8, but not to one for controller 6, reader 8.
                return ControllerId == right.ControllerId && ReaderIds.Contains(right.ReaderId);
            }

            public List<ValbeBexAccessRightCore> CreateRights()
            {
                // Builds one right per reader with the same two fixed values; an entry with no
                // readers yields an empty list.
                var result = new List<ValbeBexAccessRightCore>(ReaderIds.Count);

                foreach (var id in ReaderIds)
                {
                    result.Add(new ValbeBexAccessRightCore(ControllerId, id, 301, 303));
                }

                return result;
            }

            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only Removed integrations that are ValbeBexDoor objects are used; Added and Changed
        /// integrations are ignored. Each affected area is copied once, and the untouched original
        /// is kept as Item1, both as the expected value for TryUpdate and as the old side for the
        /// later diff.
        /// </summary>
        private RepositoryChangedEventArgs<AccessAreaCore> CreateAreaChange(RepositoryChangedEventArgs<AppObject> integrationChange)
        {
            var resultDict = new Dictionary<long, Tuple<AccessAreaCore, AccessAreaCore>>();

            foreach (var integration in integrationChange.Removed)
            {
                if (integration is ValbeBexDoor valbeBexDoor)
                {
                    foreach (var area in Repositories.AccessAreas.GetAll(a =>
                        a is ValbeBexAccessAreaCore && ((ValbeBexAccessAreaCore)a).DoorIds.Contains(valbeBexDoor.Id)))
                    {
                        // Keying by area id merges doors from the same area: removing doors 3 and
                        // 4 from area 10 yields one pair, the original and one copy without 3 and
                        // 4.
                        if (!resultDict.TryGetValue(area.Id, out var update))
                        {
                            update = Tuple.Create(
                                area,
                                (AccessAreaCore)new ValbeBexAccessAreaCore((IValbeBexAccessArea)area)
                            );
                            resultDict.Add(area.Id, update);
                        }

                        ((ValbeBexAccessAreaCore)update.Item2).DoorIds.Remove(valbeBexDoor.Id);
                    }
                }
            }

            foreach (var changed in resultDict)
            {
                // The TryUpdate result is not checked here, so every pair stays in the returned
                // change whether or not the store accepted it.
                Repositories.AccessAreas.TryUpdate(changed.Key, changed.Value.Item2, changed.Value.Item1);
            }

            // Only the Changed side is filled; Added and Removed come from None.
            return new RepositoryChangedEventArgs<AccessAreaCore>(
                resultDict.Values,
                RepositoryChangedEventArgs<AccessAreaCore>.None.Added,
                RepositoryChangedEventArgs<AccessAreaCore>.None.Removed
            );
        }

        /// <summary>
        /// Only pairs whose old and new sides are both ValbeBex areas are handled; other pairs are
        /// skipped.
        /// </summary>
        private RepositoryChangedEventArgs<AccessGroupCore> ProcessChanged(IEnumerable<Tuple<AccessAreaCore, AccessAreaCore>> changedAreas)
        {
            var resultDict = new Dictionary<long, Tuple<AccessGroupCore, AccessGroupCore>>();
            foreach (var areaPair in changedAreas)
            {
                if (areaPair.Item1 is ValbeBexAccessAreaCore && areaPair.Item2 is ValbeBexAccessAreaCore)
                {
                    ValbeBexAccessAreaCore oldArea = (ValbeBexAccessAreaCore)areaPair.Item1;
                    ValbeBexAccessAreaCore newArea = (ValbeBexAccessAreaCore)areaPair.Item2;

                    // Example: old door ids {1, 2, 3} and new {2, 4} give removed {1, 3} and added
                    // {4}.
                    IEnumerable<long> removedIds = oldArea.DoorIds.Except(newArea.DoorIds);
                    IEnumerable<long> addedIds = newArea.DoorIds.Except(oldArea.DoorIds);

                    // Groups are looked up by the old area's id.
                    IEnumerable<AccessGroupCore> groups = FindGroups(areaPair.Item1);
                    // Entries are built only for doors whose controller resolves to a ValbeBex
                    // controller; other door ids are silently skipped.
                    List<AreaEntry> areasToRemove = CreateEntries(removedIds);
                    List<AreaEntry> areasToAdd = CreateEntries(addedIds);

                    // Each group is copied once across all changed areas, so a group that refers
                    // to two changed areas gets both edits on the same copy.
                    foreach (var group in groups)
                    {
                        if (!resultDict.TryGetValue(group.Id, out var tuple))
                        {
                            tuple = Tuple.Create(
                                group,
                                new AccessGroupCore(group)
                            );
                            resultDict.Add(group.Id, tuple);
                        }

                        // Walking backwards keeps RemoveAt(i) from skipping the permission that
                        // follows.
                        for (int i = tuple.Item2.Permissions.Count - 1; i >= 0; i--)
                        {
                            if (tuple.Item2.Permissions[i] is ValbeBexAreaPermission permission && permission.AccessAreaId == oldArea.Id)
                            {
                                // Walks backwards for the same reason; the break removes a right
                                // once even when several entries apply to it.
                                for (int j = permission.Rights.Count - 1; j >= 0; j--)
                                {
                                    for (int k = 0; k < areasToRemove.Count; k++)
                                    {
                                        if (areasToRemove[k].Applies(permission.Rights[j]))
                                        {
                                            permission.Rights.RemoveAt(j);
                                            break;
                                        }
                                    }
                                }

                                // Rights for added doors are appended after the removals. Example:
                                // a door with readers 7 and 8 on controller 5 adds rights for (5,
                                // 7) and (5, 8).
                                for (int k = 0; k < areasToAdd.Count; k++)
                                {
                                    permission.Rights.AddRange(areasToAdd[k].CreateRights());
                                }

                                // A permission left with no rights is dropped from the group copy.
                                if (permission.Rights.Count == 0)
                                {
                                    tuple.Item2.Permissions.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }

            // Each group is written back with its original as the expected value for TryUpdate. A
            // group changed by another writer meanwhile is not stored, so it is not reported.
            foreach (var changed in resultDict.ToList())
            {
                if (!Repositories.AccessGroups.TryUpdate(changed.Key, changed.Value.Item2, changed.Value.Item1))
                {
                    resultDict.Remove(changed.Key);
                }
            }

            // The caller's group changes come first and the rewritten groups follow; the two lists
            // are joined as they are.
            var list = new List<Tuple<AccessGroupCore, AccessGroupCore>>(GroupChange.Changed);
            list.AddRange(resultDict.Values);

            return new RepositoryChangedEventArgs<AccessGroupCore>(list, GroupChange.Added, GroupChange.Removed);
        }

        /// <summary>
        /// For each door id, resolves the door's controller and collects that controller's readers
        /// whose ParentId is the door id. Doors that are missing or whose controller is not a
        /// ValbeBex controller yield no entry.
        /// </summary>
        private List<AreaEntry> CreateEntries(IEnumerable<long> doorIds)
        {
            var result = new List<AreaEntry>();

            // The integration list is fetched once and reused for every door.
            var integrations = Repositories.Integrations.GetAll();
            foreach (long id in doorIds)
            {
                if (FindController(id) is ValbeBexControllerBase valbeBexController)
                {
                    var ids = FindReaders(valbeBexController, integrations)
                        .Where(r => r.ParentId == id)
                        .Select(r => r.Id);
                    var entry = new AreaEntry()
                    {
                        ControllerId = valbeBexController.Id,
                        DoorId = id,
                        ReaderIds = ids.ToList()
                    };
                    result.Add(entry);
                }
            }

            return result;
        }

        private ValbeBexControllerBase FindController(long doorId)
        {
            var door = Repositories.Integrations.Get(doorId);
            // A missing door returns null, so CreateEntries skips it.
            if (door == null)
            {
                return null;
            }

            // Throws InvalidCastException when the id resolves to something other than a
            // ValbeBexDoor.
            ValbeBexDoor valbeBexDoor = (ValbeBexDoor)door;

            // Returns null when ContID does not resolve to a ValbeBexControllerBase.
            return Repositories.Integrations.Get(valbeBexDoor.ContID) as ValbeBexControllerBase;
        }

        /// <summary>
        /// The break after the first match lists each group at most once, however many permissions
        /// it has for the area.
        /// </summary>
        private IEnumerable<AccessGroupCore> FindGroups(AccessAreaCore area)
        {
            var list = new List<AccessGroupCore>();
            foreach (var group in Repositories.AccessGroups.GetAll())
            {
                foreach (var permission in group.Permissions)
                {
                    if (permission is ValbeBexAreaPermission p && p.AccessAreaId == area.Id)
                    {
                        list.Add(group);
                        break;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Scans every element for readers whose ContID is the controller's id; the door filter is
        /// applied by the caller.
        /// </summary>
        private static List<ValbeBexReader> FindReaders(ValbeBexControllerBase controller, IEnumerable<AppObject> elements)
        {
            return elements
                .Where(e => e is ValbeBexReader && ((ValbeBexReader)e).ContID == controller.Id)
                .Select(e => (ValbeBexReader)e)
                .ToList();
        }
        #endregion

        #endregion
    }
}
