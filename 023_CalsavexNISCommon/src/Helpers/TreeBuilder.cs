/*
 * Builds a tree of items from parent lookups supplied by an IParentsProvider. Each added item
 * becomes a key in a parent-to-children map and is appended to the child list of every parent the
 * provider finds. Items with no parent yet are kept as unresolved, and Resolve retries them once
 * more parents are known. ToTree walks the map recursively from a chosen root. The usual order is
 * Add, then Resolve, then ToTree; Clear empties both collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Helpers
{
    public class TreeBuilder<T>
    {
        protected readonly IParentsProvider<T> _parentsProvider;
        protected readonly Dictionary<T, List<T>> _parentChildrenMap;
        protected readonly List<T> _unresolvedChildren;

        public TreeBuilder(IParentsProvider<T> parentsProvider)
        {
            if (parentsProvider == null)
            {
                throw new ArgumentNullException();
            }

            _parentsProvider = parentsProvider;
            _parentChildrenMap = new Dictionary<T, List<T>>();
            _unresolvedChildren = new List<T>();
        }

        public IEnumerable<T> UnresolvedChildren
        {
            get { return _unresolvedChildren; }
        }

        public void Add(T item)
        {
            // A single item can find parents only among items already added, so a child added
            // before its parent stays unresolved until Resolve.
            var parents = _parentsProvider.GetParents(item, _parentChildrenMap.Keys);
            AddChild(parents, item, false);
        }

        public void Add(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                // Parents are sought first within the batch itself, so a batch may list children
                // before their parents. Items already in the map are searched only when none is
                // found there.
                var parents = _parentsProvider.GetParents(item, items);
                if (parents.Count() == 0)
                    parents = _parentsProvider.GetParents(item, _parentChildrenMap.Keys);
                AddChild(parents, item, false);
            }
        }

        public void Resolve()
        {
            var resolvedIndexes = new List<int>();

            for (int i = 0; i < _unresolvedChildren.Count; i++)
            {
                var parents = _parentsProvider.GetParents(_unresolvedChildren[i], _parentChildrenMap.Keys);
                if (parents.Count() > 0)
                {
                    // The child already has its own map key from when it was first added, so
                    // resolving mode only links it to its parents.
                    AddChild(parents, _unresolvedChildren[i], true);
                    resolvedIndexes.Add(i);
                }
            }

            // Removal runs from the highest index down so that earlier removals do not shift later
            // ones: resolved indexes 1 and 3 remove 3 first, then 1.
            for (int i = resolvedIndexes.Count - 1; i >= 0; i--)
            {
                _unresolvedChildren.RemoveAt(resolvedIndexes[i]);
            }
        }

        public Calsavex.NIS.Common.Collections.TreeNode<T> ToTree(T root)
        {
            return ToTree(root, s_fakeFactory);
        }

        public Calsavex.NIS.Common.Collections.TreeNode<K> ToTree<K>(T root, INodeValueFactory<K, T> factory)
        {
            return Build(root, factory);
        }

        public void Clear()
        {
            _parentChildrenMap.Clear();
            _unresolvedChildren.Clear();
        }

        private void AddChild(IEnumerable<T> parents, T child, bool resolving)
        {
            //Add child to all parents
            foreach (var parent in parents)
            {
                List<T> children;
                if (_parentChildrenMap.TryGetValue(parent, out children))
                {
                    children.Add(child);
                }
                else
                {
                    children = new List<T>();
                    children.Add(child);
                    _parentChildrenMap.Add(parent, children);
                }
            }

            //If child is not resolving add him into the parentChildren map and UnresolvedChildren list if necessary
            if (!resolving)
            {
                // Every added item gets a key, even with no children, so Build can look up leaves.
                // An item with two parents ends up under both of them.
                if (!_parentChildrenMap.ContainsKey(child))
                {
                    _parentChildrenMap.Add(child, new List<T>());
                }

                if (parents.Count() == 0)
                {
                    _unresolvedChildren.Add(child);
                }
            }
        }

        private Calsavex.NIS.Common.Collections.TreeNode<K> Build<K>(T root, INodeValueFactory<K, T> factory)
        {
            var result = new Calsavex.NIS.Common.Collections.TreeNode<K>(factory.CreateNodeValue(root));
            // The root must be a map key; otherwise the indexer throws KeyNotFoundException.
            foreach (var child in _parentChildrenMap[root])
            {
                var subTree = Build(child, factory);
                result.Children.Add(subTree);
            }

            return result;
        }
        #region Fake factory

        /// <summary>
        /// An identity factory, so that ToTree(root) keeps the items themselves as node values.
        /// </summary>
        private static readonly FakeFactory s_fakeFactory = new FakeFactory();

        private class FakeFactory : INodeValueFactory<T, T>
        {
            public T CreateNodeValue(T input)
            {
                return input;
            }
        }

        #endregion
    }
}
