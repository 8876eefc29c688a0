/*
 * Configures event priorities for the application objects shown in a tree. The object list is read
 * from ClientSide and the priorities from MessagesSender; both are passed to a view model that
 * serves as the DataContext. Selecting a tree node tells the view model which device to show.
 * Copy-to collects other objects of the same type, together with their ancestors, and opens a
 * dialog with the selected device's priorities and voice. Each priority returned by that dialog is
 * applied back through the view model. Save is delegated to the view model, and Refresh reloads
 * both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;
using Calsavex.NIS.Common.Collections;
using Utilities;


namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ConfigPrioritiesMainWindow.xaml
    /// </summary>
    public partial class ConfigPrioritiesMainWindow : CfgControl
    {
        /// <summary>
        /// Created in Init and used as the DataContext; OnRefresh and OnSave check it for null.
        /// </summary>
        public ConfigPrioritiesMainWindowViewModel ViewModel;

        public override string WindowName => dictionary.Instance["Events and priorities"];
        public override Size WindowSize => new Size { Width = 800, Height = 700 };

        public override EnumButtons WindowButtons
        {
            get
            {
                // Bit flags that combine the three buttons offered for this window.
                return EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Refresh;
            }

        }

        internal override void OnRefresh()
        {
            if (ViewModel != null)
            {
                // Re-reads the objects and priorities and hands them to the existing view model
                // rather than creating a new one, so the DataContext stays the same.
                appObjects = ClientSide.Instance.CurrentAppObjects;
                nAppObjectsTree.Init(appObjects, false, true, null);
                LAppObjectsPriorities = MessagesSender.Instance.GetAppObjPriorities();
                ViewModel.LAppObjectsPriorities = LAppObjectsPriorities;
                ViewModel.appObjects = appObjects;
                ViewModel.OnRefresh();
            }
        }

        internal override void OnSave()
        {
            try
            {
                // Failures are logged with their inner exceptions and shown as a translated
                // message; they are not rethrown.
                ViewModel?.OnSave();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("EventsAndPriorities: save error ", ex);
                MessageWindow.Show(dictionary.Instance["button_save_Click: Error occurred"], MessageBoxButton.OK, 0);
            }
        }

        /// <summary>
        /// Replaced in Init and OnRefresh; the copy logic searches this list by Id.
        /// </summary>
        List<AppObject> appObjects = new List<AppObject>();
        private List<ElementPriority> LAppObjectsPriorities = new List<ElementPriority>();

        public ConfigPrioritiesMainWindow()
        {
            this.InitializeComponent();
            Init();
        }

        private void Init()
        {
            copyComunicatTextBlock.Text = dictionary.Instance["No elements to copy to"];
            copyToButton.Content = dictionary.Instance["Copy to"];
            // The copy button stays hidden until a tree item is selected. The message stays hidden
            // until a copy finds no targets.
            copyComunicatTextBlock.Visibility = Visibility.Hidden;
            copyToButton.Visibility = Visibility.Hidden;
            appObjects = ClientSide.Instance.CurrentAppObjects;
            nAppObjectsTree.Init(appObjects, false, true, null);
            LAppObjectsPriorities = MessagesSender.Instance.GetAppObjPriorities();
            ViewModel = new ConfigPrioritiesMainWindowViewModel(appObjects, LAppObjectsPriorities);
            DataContext = ViewModel;
        }

        private void nAppObjectsTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Each new selection hides any earlier "no elements" message and offers the copy
            // button again.
            copyComunicatTextBlock.Visibility = Visibility.Hidden;
            copyToButton.Visibility = Visibility.Visible;
            if (nAppObjectsTree.treeView.SelectedItem is TreeNode<AppObjectNode> selected)
            {
                var appObject = (selected.Value).AppObject;
                ViewModel.SelectDevice(appObject);
            }
        }

        private void nAppObjectsTree_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // Marks the wheel event handled and re-raises it on the parent, so the surrounding
                // container scrolls instead of the tree consuming the wheel.
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender };
                var parent = ((Control)sender).Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }

        private void copyToButton_Click(object sender, RoutedEventArgs e)
        {
            if (nAppObjectsTree.treeView.SelectedItem is TreeNode<AppObjectNode> selected)
            {
                var el = (selected.Value).AppObject;
                Type elementType = el.GetType();
                List<AppObject> lsameTypeElements = new List<AppObject>();
                AddElementsToListSameType(lsameTypeElements, elementType);
                if (lsameTypeElements != null && lsameTypeElements.Count > 0)
                {
                    bool found = false;
                    // The collected list holds same-type objects and their ancestors; the search
                    // stops at the first object whose base type matches the selected type's base
                    // type.
                    foreach (var oAppObject in lsameTypeElements)
                    {
                        if (oAppObject.GetType().BaseType == elementType.BaseType)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found) { copyComunicatTextBlock.Visibility = Visibility.Visible; return; }
                    // If the view model has no priority entry for the selected device, nothing is
                    // copied.
                    var priority = ViewModel.Items.Where(x => x.SelectedDeviceId == el.Id).FirstOrDefault();
                    if (priority != null)
                    {
                        List<ElementPriority> elementPriorities = new List<ElementPriority>();
                        // The elementPriorities list is passed by ref and read after the dialog
                        // returns.
                        Show.DialogWindow( new ConfigAlarmsPrioritiesCopyTo(lsameTypeElements, elementType,  priority.LogPriorities, priority.SelectedVoice.Item1, ref elementPriorities));
                        foreach (var elementPriority in elementPriorities)
                        {
                            // Entries whose ElementID matches no known application object are
                            // skipped.
                            AppObject element = appObjects.Where(x => x.Id == elementPriority.ElementID).FirstOrDefault();
                            if (element != null && ViewModel != null)
                            {
                                ViewModel.AddOrUpdatePriorityView(element, elementPriority);
                            }
                        }
                    }
                }
                else
                {
                    copyComunicatTextBlock.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Fills lElementsWithType with every other object of exactly the selected object's type,
        /// plus each ancestor of those objects below the root. If the selected object is the only
        /// one of its type, the count is 1 and the list stays empty.
        /// </summary>
        private void AddElementsToListSameType(List<AppObject> lElementsWithType, Type elementType)
        {
            if (nAppObjectsTree.treeView.SelectedItem is TreeNode<AppObjectNode> selected)
            {
                var el = (selected.Value).AppObject;
                List<AppObject> lelements = appObjects.Where(x => x.GetType() == elementType).ToList<AppObject>();
                if (lelements != null && lelements.Count > 1)
                {
                    lelements.Remove(el);

                    // Builds a separate tree from all objects only so that parent links can be
                    // walked, then clears the builder.
                    DeviceTreeBuilder<AppObjectNode> builder = new DeviceTreeBuilder<AppObjectNode>(new AppObjectNodeFactory(false, null));
                    builder.AddRange(appObjects);
                    TreeNode<AppObjectNode> appObjecstTreeRoot = builder.ToTree();
                    builder.Clear();
                    List<long> listIdsWithType = new List<long>();
                    foreach (var oAppObject in lelements)
                    {
                        List<TreeNode<AppObjectNode>> treeNodesSameType = FindElementsInRoot(appObjecstTreeRoot, oAppObject);
                        foreach (var node in treeNodesSameType)
                        {
                            var parentNode = node;
                            // Adds the node itself and then each parent, stopping before the root.
                            // Example: C under B under A under the root adds C, B, A.
                            do
                            {
                                long id = parentNode.Value.AppObject.Id;
                                listIdsWithType.Add(id);
                                parentNode = parentNode.Parent;
                            }
                            while (parentNode != null && !parentNode.IsRoot);
                        }
                    }
                    appObjecstTreeRoot = null;
                    // Filtering appObjects against the Id list keeps appObjects order and adds
                    // each object at most once, even when an ancestor Id was collected several
                    // times.
                    lElementsWithType.AddRange(appObjects.Where(appObject => listIdsWithType.Any(idFromList => idFromList == appObject.Id)));
                }
            }
        }


        /// <summary>
        /// Walks every node the root enumerates, skips nodes with a null Value, and returns all
        /// nodes whose object Id matches, so an object that appears more than once in the tree
        /// yields several nodes.
        /// </summary>
        private List<TreeNode<AppObjectNode>> FindElementsInRoot(TreeNode<AppObjectNode> root, AppObject sameTypeElement)
        {
            List<TreeNode<AppObjectNode>> sameElementsNode = new List<TreeNode<AppObjectNode>>();
            foreach (TreeNode<AppObjectNode> node in root)
            {
                if (node.Value != null)
                {
                    if (node.Value.AppObject.Id == sameTypeElement.Id)
                    {
                        sameElementsNode.Add(node);
                    }
                }
            }
            return sameElementsNode;
        }
    }
}
