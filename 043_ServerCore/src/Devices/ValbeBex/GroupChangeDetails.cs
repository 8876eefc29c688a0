/*
 * Compares the before and after versions of changed access groups and sorts the affected
 * controllers into added, removed and changed lists. For each pair it flattens the ValbeBex rights
 * of both versions, splits them into rights only before, only after, and in both, and finds shared
 * rights whose content differs. FillExclusive then records a controller in a list only when that
 * controller shows no other kind of difference, pairing its id with the current group.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.AccessGroups;
using Server.Core.AccessGroups;

#endregion

namespace Server.Core.Devices.ValbeBex
{
    class GroupChangeDetails
    {
        #region Construction

        /// <summary>
        /// All three lists are built here, so the properties are populated as soon as the object
        /// exists.
        /// </summary>
        public GroupChangeDetails(IEnumerable<Tuple<AccessGroupCore, AccessGroupCore>> changed)
        {
            Process(changed);
        }

        #endregion

        #region Operations

        void Process(IEnumerable<Tuple<AccessGroupCore, AccessGroupCore>> changed)
        {
            _added = new List<KeyValuePair<long, AccessGroupCore>>();
            _removed = new List<KeyValuePair<long, AccessGroupCore>>();
            _changed = new List<KeyValuePair<long, AccessGroupCore>>();

            // Item1 is the earlier version of a group and Item2 the current one.
            foreach (var group in changed)
            {
                var prev = GetRights(group.Item1);
                var current = GetRights(group.Item2);

                // The comparer decides which rights count as the same right in both versions;
                // Except and Intersect give the removed, added and shared rights.
                var removed = prev.Except(current, s_rightComparer);
                var added = current.Except(prev, s_rightComparer);
                // Both intersections are sorted by controller and reader so that the loop below
                // can pair each current shared right with its earlier counterpart by position.
                var possiblyChanged = current.Intersect(prev, s_rightComparer).OrderBy(r => r.ControllerId).ThenBy(r => r.ReaderId);
                var currentChanged = prev.Intersect(current, s_rightComparer).OrderBy(r => r.ControllerId).ThenBy(r => r.ReaderId);
                var possiblyChangedEnum = possiblyChanged.GetEnumerator();
                var currentChangedEnum = currentChanged.GetEnumerator();
                var trueChanged = new List<ValbeBexAccessRightCore>();
                // Pairs are compared with Equals rather than the comparer, so a shared right whose
                // content differs ends up in trueChanged as its current version; the loop stops
                // when either sequence runs out.
                while (possiblyChangedEnum.MoveNext() && currentChangedEnum.MoveNext())
                {
                    if (!currentChangedEnum.Current.Equals(possiblyChangedEnum.Current))
                    {
                        trueChanged.Add(possiblyChangedEnum.Current);
                    }
                }
                // Grouping by ControllerId turns each set of rights into one group per affected
                // controller.
                var removedGroups = removed.GroupBy(r => r.ControllerId);
                var addedGroups = added.GroupBy(r => r.ControllerId);
                var testGroups = possiblyChanged.GroupBy(r => r.ControllerId);
                var changedGroups = trueChanged.GroupBy(r => r.ControllerId);

                // Example: if controller 5 had readers 1 and 2 before and no rights now, key 5
                // appears only among removed groups, so (5, current group) goes to Removed; a
                // controller with both removed and shared rights is left out of Removed.
                FillExclusive(group.Item2, _removed, removedGroups, addedGroups, testGroups);
                FillExclusive(group.Item2, _added, addedGroups, removedGroups, testGroups);
                // Changed excludes controllers that also had rights added or removed in this
                // group.
                FillExclusive(group.Item2, _changed, changedGroups, removedGroups, addedGroups);
            }
        }

        /// <summary>
        /// Adds a (controller id, group) entry for each key in grouping1 that has no group with the
        /// same key in grouping2 or grouping3.
        /// </summary>
        void FillExclusive(AccessGroupCore accessGroup, List<KeyValuePair<long, AccessGroupCore>> target, IEnumerable<IGrouping<long, ValbeBexAccessRightCore>> grouping1, IEnumerable<IGrouping<long, ValbeBexAccessRightCore>> grouping2, IEnumerable<IGrouping<long, ValbeBexAccessRightCore>> grouping3)
        {
            foreach (var group1 in grouping1)
            {
                if (grouping2.Where(g => g.Key == group1.Key).FirstOrDefault() == null &&
                    grouping3.Where(g => g.Key == group1.Key).FirstOrDefault() == null)
                {
                    // One entry is added per group pair, so a controller touched by several groups
                    // appears once for each of them.
                    target.Add(new KeyValuePair<long, AccessGroupCore>(group1.Key, accessGroup));
                }
            }
        }

        /// <summary>
        /// Flattens rights from permissions of ValbeBex type only; other permission types are
        /// ignored.
        /// </summary>
        List<ValbeBexAccessRightCore> GetRights(AccessGroupCore group)
        {
            List<ValbeBexAccessRightCore> result = new List<ValbeBexAccessRightCore>();

            foreach (var perm in group.Permissions)
            {
                if (perm is IValbeBexAccessPermission p)
                {
                    foreach (var right in p.AccessRights)
                    {
                        result.Add(new ValbeBexAccessRightCore(right));
                    }
                }
            }

            return result;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each entry pairs a controller id with the current version of the group; Removed entries
        /// also carry the current version, not the earlier one.
        /// </summary>
        public IEnumerable<KeyValuePair<long, AccessGroupCore>> Added { get { return _added; } }
        public IEnumerable<KeyValuePair<long, AccessGroupCore>> Removed { get { return _removed; } }
        public IEnumerable<KeyValuePair<long, AccessGroupCore>> Changed { get { return _changed; } }


        #endregion

        #region Fields

        List<KeyValuePair<long, AccessGroupCore>> _added;
        List<KeyValuePair<long, AccessGroupCore>> _removed;
        List<KeyValuePair<long, AccessGroupCore>> _changed;
        static readonly IEqualityComparer<ValbeBexAccessRightCore> s_rightComparer = new ValbeBexAccessRightComparer();

        #endregion
    }
}
