using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Calsavex.NIS.Common.Collections
{
    /// <summary>
    /// A node of a tree of values. Enumerating a node walks its whole subtree depth first, the node
    /// itself first. Adding a node to Children makes this node its Parent.
    /// </summary>
    [Serializable]
    public class TreeNode<T> : IEnumerable<TreeNode<T>>
    {
        public TreeNode(T value)
        {
            Value = value;
            Children = new TreeNodeChildren(this);
        }

        public T Value { get; set; }

        public TreeNode<T> Parent { get; private set; }

        public ObservableCollection<TreeNode<T>> Children { get; }

        public bool HasChildren => Children.Count > 0;

        public bool IsRoot => Parent == null;

        /// <summary>
        /// The number of nodes of the whole subtree, this node included.
        /// </summary>
        public int Count => Enumerable.Count(this);

        /// <summary>
        /// The values of the whole subtree, this node's first.
        /// </summary>
        public IEnumerable<T> Values => this.Select(node => node.Value);

        public IEnumerator<TreeNode<T>> GetEnumerator()
        {
            var stack = new Stack<TreeNode<T>>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                yield return node;
                for (var i = node.Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(node.Children[i]);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }

        [Serializable]
        private class TreeNodeChildren : ObservableCollection<TreeNode<T>>
        {
            private readonly TreeNode<T> _owner;

            public TreeNodeChildren(TreeNode<T> owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, TreeNode<T> item)
            {
                item.Parent = _owner;
                base.InsertItem(index, item);
            }

            protected override void SetItem(int index, TreeNode<T> item)
            {
                this[index].Parent = null;
                item.Parent = _owner;
                base.SetItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                this[index].Parent = null;
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                foreach (var child in this)
                {
                    child.Parent = null;
                }
                base.ClearItems();
            }
        }
    }
}
