using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A tree view whose items are selected with the mouse: one at a time, or with Multiple and
    /// Ctrl held, several, each click toggling its item. Selected items are highlighted, and each
    /// change of the selection raises SelectionChanged.
    /// </summary>
    public class MultiSelectTreeView : TreeView
    {
        public static readonly DependencyProperty SelectionMethodProperty =
            DependencyProperty.Register("SelectionMethod", typeof(SelectionMethod), typeof(MultiSelectTreeView),
            new FrameworkPropertyMetadata(SelectionMethod.Single));

        /// <summary>
        /// The selector's event, so it bubbles to owners that add themselves to it (NAppObjectsTree).
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            Selector.SelectionChangedEvent.AddOwner(typeof(MultiSelectTreeView));

        private readonly List<TreeViewItem> selectedContainers = new List<TreeViewItem>();

        /// <summary>
        /// Raised after the selection changed, with the data items that left and joined it.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public SelectionMethod SelectionMethod
        {
            get { return (SelectionMethod)GetValue(SelectionMethodProperty); }
            set { SetValue(SelectionMethodProperty, value); }
        }

        /// <summary>
        /// The last item selected, or null.
        /// </summary>
        public TreeViewItem SelectedTreeViewItem => selectedContainers.LastOrDefault();

        /// <summary>
        /// The data items of the selected tree view items, in the order they were selected.
        /// </summary>
        public List<object> SelectedItems => selectedContainers.Select(ItemOf).ToList();

        public void SelectOne(TreeViewItem item)
        {
            List<object> before = SelectedItems;
            ClearSelection();
            Select(item);
            OnSelectionChanged(before);
        }

        /// <summary>
        /// Selects every item that has a tree view item, at all levels.
        /// </summary>
        public void SelectAll()
        {
            List<object> before = SelectedItems;
            ClearSelection();
            foreach (TreeViewItem item in Containers(this))
            {
                Select(item);
            }
            OnSelectionChanged(before);
        }

        public void UnselectAll()
        {
            List<object> before = SelectedItems;
            ClearSelection();
            OnSelectionChanged(before);
        }

        private void ClearSelection()
        {
            foreach (TreeViewItem item in selectedContainers)
            {
                item.ClearValue(BackgroundProperty);
                item.ClearValue(ForegroundProperty);
            }
            selectedContainers.Clear();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            TreeViewItem item = ContainerAt(e.OriginalSource as DependencyObject);
            if (item == null || SelectionMethod == SelectionMethod.None)
            {
                return;
            }
            if (SelectionMethod == SelectionMethod.Multiple && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                List<object> before = SelectedItems;
                if (selectedContainers.Remove(item))
                {
                    item.ClearValue(BackgroundProperty);
                    item.ClearValue(ForegroundProperty);
                }
                else
                {
                    Select(item);
                }
                OnSelectionChanged(before);
            }
            else
            {
                SelectOne(item);
            }
        }

        private void Select(TreeViewItem item)
        {
            selectedContainers.Add(item);
            item.Background = SystemColors.HighlightBrush;
            item.Foreground = SystemColors.HighlightTextBrush;
        }

        /// <summary>
        /// Raises SelectionChanged when the selection differs from the one taken before the change.
        /// </summary>
        private void OnSelectionChanged(List<object> before)
        {
            List<object> after = SelectedItems;
            List<object> removed = before.Except(after).ToList();
            List<object> added = after.Except(before).ToList();
            if (removed.Count > 0 || added.Count > 0)
            {
                RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
            }
        }

        private static object ItemOf(TreeViewItem container)
        {
            ItemsControl owner = ItemsControlFromItemContainer(container);
            return owner == null ? container : owner.ItemContainerGenerator.ItemFromContainer(container);
        }

        private static TreeViewItem ContainerAt(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
            {
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            return source as TreeViewItem;
        }

        private static IEnumerable<TreeViewItem> Containers(ItemsControl parent)
        {
            foreach (object item in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container)
                {
                    yield return container;
                    foreach (TreeViewItem child in Containers(container))
                    {
                        yield return child;
                    }
                }
            }
        }
    }
}
