/*
 * Reacts to ValbeBex controllers being added to or removed from the integrations and rewrites the
 * access groups that depend on them. Removal strips non-area permissions naming the controller
 * from clones of the affected groups. The groups stored under 306 and 307 are always cloned too,
 * and each added controller gets one permission per reader parent in both. All clones are then
 * written with TryUpdate against their originals, and the stored ones travel with the integration
 * change to an AreaChangeState, which Process always selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessGroups;
using Server.Core.AccessGroups;
using Server.Core.Repositories;
using Server.Core.Mappings;

namespace Server.Core.Devices.ValbeBex
{
    internal class IntegrationChangeState : ChangeState
    {
        #region Ctor

        public IntegrationChangeState(RepositoryGroup repositories, RepositoryChangedEventArgs<AppObject> change) 
            : base(repositories)
        {
            Change = change;
        }

        #endregion

        #region Overrides of ChangeState

        public RepositoryChangedEventArgs<AppObject> Change { get; private set; }

        public override bool Process(ChangeContext context)
        {
            // Keyed by group id, each entry pairs the repository original with the clone that
            // gathers every edit to that group.
            var replaced = ProcessRemoved(Change.Removed); // replaced old groups

            // do this always as we need this for Areas and other groups may need changes too
            if (!replaced.TryGetValue(306L, out var noAccessGroup))
            {
                // Reached only when removal did not already clone this group; reusing an existing
                // entry keeps removal edits and added permissions in one clone instead of two
                // clones competing in TryUpdate.
                var orig = Repositories.AccessGroups.Get(306L);
                var clone = new AccessGroupCore(orig);
                noAccessGroup = Tuple.Create(orig, clone);
                replaced.Add(306L, noAccessGroup);
            }

            if (!replaced.TryGetValue(307L, out var fullAccessGroup))
            {
                var orig = Repositories.AccessGroups.Get(307L);
                var clone = new AccessGroupCore(orig);
                fullAccessGroup = Tuple.Create(orig, clone);
                replaced.Add(307L, fullAccessGroup);
            }

            // Runs after both entries exist, so added readers are granted into the same clones
            // that TryUpdate writes below.
            ProcessAdded(Change.Added, noAccessGroup.Item2, fullAccessGroup.Item2);

            // Each update passes the untouched original as the expected current value alongside
            // the edited clone. A group changed by another writer meanwhile is not stored, so it
            // is not passed on as replaced.
            foreach (var o in replaced.ToList())
            {
                // Iterating over a ToList copy lets failed entries be removed from the dictionary
                // inside the loop without breaking the enumeration.
                if (!Repositories.AccessGroups.TryUpdate(o.Key, o.Value.Item2, o.Value.Item1))
                {
                    replaced.Remove(o.Key);
                }
            }

            // Stored pairs become the changed list; added and removed come from the None instance,
            // so the areas state receives group updates only.
            var replacedArgs = new RepositoryChangedEventArgs<AccessGroupCore>(replaced.Values, RepositoryChangedEventArgs<AccessGroupCore>.None.Added, RepositoryChangedEventArgs<AccessGroupCore>.None.Removed);

            // Gets both the raw integration change and the stored group updates; Process returns
            // true even when no update succeeded.
            var areasState = new AreaChangeState(Repositories, Change, replacedArgs);

            context.Change.IntegrationsChange = Change;
            context.State = areasState;
            return true;
        }

        #endregion

        #region Supporting methods

        /// <summary>
        /// Finds only readers that arrive in the same added batch as their controller. Example:
        /// controller 10 added with readers 11 and 12 under parent 20 and reader 13 under parent 21
        /// adds two permissions to each group, one holding rights for 11 and 12 and one for 13.
        /// Rights put into noAccess use 301, those put into fullAccess use 302, and both use 303 as
        /// the last argument.
        /// </summary>
        private void ProcessAdded(IEnumerable<AppObject> added, AccessGroupCore noAccess, AccessGroupCore fullAccess)
        {
            foreach (var e in added)
            {
                if (e is ValbeBexControllerBase cont)
                {
                    var readers = FindReaders(cont, added);
                    var groups = readers.GroupBy(r => r.ParentId); // readers are in doors, variable groups is not clear
                    foreach (var group in groups)
                    {
                        var readersNoAccess = new ValbeBexPermission();
                        var readersFullAccess = new ValbeBexPermission();

                        foreach (var r in group)
                        {
                            var right = new ValbeBexAccessRightCore(cont.Id, r.Id, 301L, 303L);
                            readersNoAccess.Rights.Add(right);

                            right = new ValbeBexAccessRightCore(cont.Id, r.Id, 302L, 303L);
                            readersFullAccess.Rights.Add(right);
                        }

                        noAccess.Permissions.Add(readersNoAccess);
                        fullAccess.Permissions.Add(readersFullAccess);
                    }
                }
            }
        }

        /// <summary>
        /// Removes from cloned groups every non-area ValbeBex permission that holds any right for
        /// a removed controller. Area permissions are left for area processing.
        /// </summary>
        private Dictionary<long, Tuple<AccessGroupCore, AccessGroupCore>> ProcessRemoved(IEnumerable<AppObject> removed)
        {
            // need a dictionary to store an original with a clone as there can be multiple removed integrations
            var groupReplacements = new Dictionary<long, Tuple<AccessGroupCore, AccessGroupCore>>();

            foreach (var e in removed)
            {
                if (e is ValbeBexControllerBase cont)
                {
                    var groups = FindGroups(cont);
                    foreach (var group in groups)
                    {
                        // create a clone
                        if (!groupReplacements.TryGetValue(group.Id, out var replacement))
                        {
                            // Clone is created once per group, so edits for several removed
                            // controllers accumulate on it.
                            replacement = Tuple.Create(group, new AccessGroupCore(group));
                            groupReplacements.Add(group.Id, replacement);
                        }

                        var range = new List<int>();
                        for (var i = 0; i < replacement.Item2.Permissions.Count; i++)
                        {
                            var perm = replacement.Item2.Permissions[i];
                            if (perm is ValbeBexPermission card && !(perm is ValbeBexAreaPermission))
                            {
                                foreach (var right in card.Rights)
                                {
                                    if (right.ControllerId == cont.Id)
                                    {
                                        range.Add(i);
                                        break; // continue to another permission
                                    }
                                }
                            }
                        }

                        // Removal runs from the highest index down. With indexes 1 and 3, removing
                        // 3 first leaves 1 in place, whereas removing 1 first would shift the
                        // permission that was at 4 into index 3.
                        for (var i = range.Count - 1; i >= 0; i--)
                        {
                            replacement.Item2.Permissions.RemoveAt(range[i]);
                        }
                    }
                }
            }

            return groupReplacements;
        }

        /// <summary>
        /// Scans repository originals, not clones. A group is listed once per matching permission,
        /// because break leaves only the rights loop; a repeat pass in ProcessRemoved finds the
        /// clone already stripped and removes nothing.
        /// </summary>
        private List<AccessGroupCore> FindGroups(ValbeBexControllerBase controller)
        {
            var list = new List<AccessGroupCore>();
            var groups = Repositories.AccessGroups.GetAll();

            foreach (var group in groups)
            {
                foreach (var perm in group.Permissions)
                {
                    if (perm is ValbeBexPermission card && !(perm is ValbeBexAreaPermission))
                    {
                        foreach (var right in card.Rights)
                        {
                            if (right.ControllerId == controller.Id)
                            {
                                list.Add(group);
                                break; // continue with next group
                            }
                        }
                    }
                }
            }
            return list;
        }

        private static List<ValbeBexReader> FindReaders(ValbeBexControllerBase controller, IEnumerable<AppObject> elements)
        {
            // Keeps readers whose ContID equals the controller's Id.
            return elements.Where(e => e is ValbeBexReader && ((ValbeBexReader)e).ContID == controller.Id).Select(e => (ValbeBexReader) e).ToList();
        }

        #endregion
    }
}
