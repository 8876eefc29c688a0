using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Calsavex.NIS.Common.Collections
{
    /// <summary>
    /// A filtered copy of a tree for display. Root holds the nodes of Source that pass Filter, or
    /// that have a descendant that passes it, with the same values; the source root always stays.
    /// A null filter passes every node. The filter is called for every source node, the root
    /// included, so it may also set display flags on the values.
    /// </summary>
    public class TreeNodeView<T> : IEnumerable<TreeNode<T>>
    {
        private readonly IProgress<double> progress;
        private readonly Dispatcher dispatcher;
        private readonly int progressStep;
        private readonly object syncRoot;
        private Func<TreeNode<T>, bool> filter;
        private int version;

        private TreeNodeView(TreeNode<T> source, Func<TreeNode<T>, bool> filter, IProgress<double> progress,
            Dispatcher dispatcher, int progressStep, object syncRoot)
        {
            Source = source;
            Root = new TreeNode<T>(source.Value);
            this.filter = filter;
            this.progress = progress;
            this.dispatcher = dispatcher;
            this.progressStep = Math.Max(1, progressStep);
            this.syncRoot = syncRoot ?? new object();
        }

        public TreeNode<T> Source { get; }

        public TreeNode<T> Root { get; }

        /// <summary>
        /// Setting the filter refreshes the view at once.
        /// </summary>
        public Func<TreeNode<T>, bool> Filter
        {
            get => filter;
            set
            {
                filter = value;
                Refresh();
            }
        }

        /// <summary>
        /// The number of nodes shown, the root included.
        /// </summary>
        public int Count => Root.Count;

        /// <summary>
        /// Builds the view at once. Progress is reported in percent every progressStep source
        /// nodes; edits of the tree and refreshes take syncRoot; a refresh made off the
        /// dispatcher's thread hands the new nodes to that thread.
        /// </summary>
        public static TreeNodeView<T> CreateView(TreeNode<T> source, Func<TreeNode<T>, bool> filter = null, IProgress<double> progress = null,
            Dispatcher dispatcher = null, int progressStep = int.MaxValue, object syncRoot = null)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            var view = new TreeNodeView<T>(source, filter, progress, dispatcher, progressStep, syncRoot);
            view.Refresh();
            return view;
        }

        public void Refresh()
        {
            Interlocked.Increment(ref version);
            Apply(Build());
        }

        /// <summary>
        /// Filters on a worker thread. The result is false when a later refresh started meanwhile,
        /// and this one was dropped.
        /// </summary>
        public Task<bool> RefreshAsync()
        {
            int started = Interlocked.Increment(ref version);
            return Task.Run(() =>
            {
                TreeNode<T> built = Build();
                if (started != Volatile.Read(ref version))
                {
                    return false;
                }
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.Invoke(() => Apply(built));
                }
                else
                {
                    Apply(built);
                }
                return true;
            });
        }

        public IEnumerator<TreeNode<T>> GetEnumerator()
        {
            return Root.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private TreeNode<T> Build()
        {
            lock (syncRoot)
            {
                int total = Source.Count;
                int visited = 0;
                var root = new TreeNode<T>(Source.Value);
                Passes(Source);
                foreach (var child in Source.Children)
                {
                    TreeNode<T> copy = Copy(child, total, ref visited);
                    if (copy != null)
                    {
                        root.Children.Add(copy);
                    }
                }
                progress?.Report(100);
                return root;
            }
        }

        private TreeNode<T> Copy(TreeNode<T> node, int total, ref int visited)
        {
            bool passes = Passes(node);
            if (++visited % progressStep == 0)
            {
                progress?.Report(visited * 100.0 / total);
            }
            var copy = new TreeNode<T>(node.Value);
            foreach (var child in node.Children)
            {
                TreeNode<T> childCopy = Copy(child, total, ref visited);
                if (childCopy != null)
                {
                    copy.Children.Add(childCopy);
                }
            }
            return passes || copy.HasChildren ? copy : null;
        }

        private bool Passes(TreeNode<T> node)
        {
            return filter == null || filter(node);
        }

        private void Apply(TreeNode<T> built)
        {
            Root.Children.Clear();
            while (built.Children.Count > 0)
            {
                TreeNode<T> child = built.Children[0];
                built.Children.RemoveAt(0);
                Root.Children.Add(child);
            }
        }
    }
}
