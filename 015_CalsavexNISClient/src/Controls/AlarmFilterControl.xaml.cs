/*
 * Lets the user narrow a tree of adapters by name and check or uncheck adapters one node at a time
 * or all at once. Assigning AdaptersTreeNodeView installs the name filter, exposes the root's
 * children as AdaptersNodesList and subscribes to each adapter returned by ValuesToList. A search
 * stores the text and case flag, then refreshes the view so FilterDevices runs again. Any
 * IsChecked change on a subscribed adapter pushes the view back to its binding source, so checks
 * made from the buttons or from the tree reach the bound model.
 */
using Seldelor.Utilities.Bindable;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CustomControls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Collections;
using Utilities.ExtensionMethods;

namespace Calsavex.NIS.Client.Controls
{
    public partial class AlarmFilterControl : UserControl
    {
        /// <summary>
        /// Filled by ObserveDeviceAdaptersIsCheckedProperty with the root's children rather than
        /// supplied from outside; the check-all and uncheck-all handlers walk this list.
        /// </summary>
        public static readonly DependencyProperty AdaptersNodesListProperty = DependencyProperty.Register(
            "AdaptersNodesList", typeof(IList<TreeNode<AppObjectAdapter>>), typeof(AlarmFilterControl),
            new PropertyMetadata(null));

        /// <summary>
        /// The change callback wires the filter, binding expression and adapter subscriptions each
        /// time a non-null view is assigned; a null view is ignored.
        /// </summary>
        public static readonly DependencyProperty AdaptersTreeNodeViewProperty = DependencyProperty.Register(
            "AdaptersTreeNodeView", typeof(TreeNodeView<AppObjectAdapter>), typeof(AlarmFilterControl),
            new PropertyMetadata(OnDeviceAdaptersPropertyChanged));

        /// <summary>
        /// Cached when the view is assigned, so each IsChecked change can push the view to its
        /// source without looking up the binding again.
        /// </summary>
        private System.Windows.Data.BindingExpression deviceAdaptersBindingExpression;

        private bool matchCase;

        /// <summary>
        /// Starts empty, so FilterDevices lets every node through until the first search.
        /// </summary>
        private string searchedText = string.Empty;

        public AlarmFilterControl()
        {
            InitializeComponent();

            SearchRequestCmd = new RelayCommand<SearchEventArgs>(SearchRequest);
            DataContext = this;
        }

        public RelayCommand<SearchEventArgs> SearchRequestCmd { get; private set; }

        private void SearchRequest(SearchEventArgs searchArgs)
        {
            matchCase = searchArgs.MatchCase;
            searchedText = searchArgs.Text;

            // FilterDevices reads the text and case flag stored above during this refresh, so they
            // must be set first.
            AdaptersTreeNodeView.Refresh();
        }

        public IList<TreeNode<AppObjectAdapter>> AdaptersNodesList
        {
            get => (IList<TreeNode<AppObjectAdapter>>) GetValue(AdaptersNodesListProperty);
            set => SetValue(AdaptersNodesListProperty, value);
        }

        public TreeNodeView<AppObjectAdapter> AdaptersTreeNodeView
        {
            get => (TreeNodeView<AppObjectAdapter>) GetValue(AdaptersTreeNodeViewProperty);
            set => SetValue(AdaptersTreeNodeViewProperty, value);
        }

        private static void OnDeviceAdaptersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;

            (d as AlarmFilterControl).ObserveDeviceAdaptersIsCheckedProperty();
        }

        private void ObserveDeviceAdaptersIsCheckedProperty()
        {
            AdaptersTreeNodeView.Filter = FilterDevices;
            deviceAdaptersBindingExpression = this.GetBindingExpression(AdaptersTreeNodeViewProperty);
            AdaptersNodesList = AdaptersTreeNodeView.Root.Children;

            foreach (var adapter in AdaptersNodesList.ValuesToList())
                adapter.PropertyChanged += DeviceAdapter_PropertyChanged;
        }

        private bool FilterDevices(TreeNode<AppObjectAdapter> node)
        {
            var text = searchedText;

            if (string.IsNullOrEmpty(text))
                return true;
            // The root always passes, even when no child matches, so the tree keeps its top level
            // while the children are filtered by name.
            if (node.IsRoot)
                return true;

            return node.Value.Name.StringContains(text, matchCase);
        }

        private void DeviceAdapter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppObjectAdapter.IsChecked))
            {
                deviceAdaptersBindingExpression.UpdateSource();
            }
        }

        private void CheckNode(object sender, EventArgs e)
        {
            Check(sender, true);
        }

        private void UncheckNode(object sender, EventArgs e)
        {
            Check(sender, false);
        }

        private void Check(object sender, bool isChecked)
        {
            // The clicked control's DataContext is the tree node it sits in; CheckAll then changes
            // the adapters in that node's Values.
            var node = (sender as CheckUncheckControl).DataContext as TreeNode<AppObjectAdapter>;
            CheckAll(node, isChecked);
        }

        private void CheckAllNodes(object sender, EventArgs e)
        {
            foreach (var node in AdaptersNodesList)
                CheckAll(node, true);
        }

        private void UncheckAllNodes(object sender, EventArgs e)
        {
            foreach (var node in AdaptersNodesList)
                CheckAll(node, false);
        }

        /// <summary>
        /// Adapters with CanCheck false keep their state; each change that is made raises
        /// PropertyChanged, which calls UpdateSource through DeviceAdapter_PropertyChanged.
        /// </summary>
        private void CheckAll(TreeNode<AppObjectAdapter> node, bool isChecked)
        {
            foreach (var adapter in node.Values)
                if (adapter.CanCheck)
                    adapter.IsChecked = isChecked;
        }
    }
}
