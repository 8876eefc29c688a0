/*
 * Shows a picker over the client's current application objects and returns the chosen tree item to
 * the caller through element 0 of the list passed to the constructor. When Polon 6000 zones or
 * lines are present, a combo box switches the tree between a zone view grouped by logical parents
 * and a line view. The CanSetPolonViewType flag stays false until that box is filled, so the
 * initial selection does not rebuild the tree. Save writes the selected item, if any, before
 * closing; Cancel closes without touching the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Client.Controls;
namespace Calsavex.NIS.Client.Actions
{
    /// <summary>
    /// Interaction logic for AppObjectsTreePage.xaml
    /// </summary>
    public partial class AppObjectsTreePage : ToolWindowBase
    {
        List<AppObject> appObjects = new List<AppObject>();
        /// <summary>
        /// If non-null when the page loads, this item's text is painted OrangeRed.
        /// </summary>
        internal TreeViewItem selected;
        bool CanSetPolonViewType = false;

        /// <summary>
        /// This is the same list object the caller passed in, so writing index 0 on save makes the
        /// choice visible to the caller. The list must hold at least one item, because index 0 is
        /// read both in the constructor and on load.
        /// </summary>
        public List<TreeViewItem> tempSelectedTVI = new List<TreeViewItem>();

        public AppObjectsTreePage(ref List<TreeViewItem> appObj)
        {
            tempSelectedTVI = appObj;
            InitializeComponent();
            Title = Translation.dictionary.Instance["Choose"] + ":";
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            appObjects = ClientSide.Instance.CurrentAppObjects;
            nAppObjectsTree.Init(appObjects, false, true, null);
            nAppObjectsTreeSortedForGalaxy();
            nComboBoxViewType.Visibility = Visibility.Collapsed;
            nComboBoxViewType.Title = Translation.dictionary.Instance["Select view type"];
            nComboBoxViewType.Items.Clear();
            AddViewType();
            // Enabled only after AddViewType has set SelectedIndex, so that selection does not
            // trigger a tree Update.
            CanSetPolonViewType = true;

            Loaded += AppObjectsTreePage_Loaded;

            TreeExtension.DoWork(this, nAppObjectsTree, tempSelectedTVI[0], nAppObjectsTree.treeView);

        }

        private void nAppObjectsTreeSortedForGalaxy()
        {
            Console.WriteLine("Inicjuje drzewo urządzeń");
        }

        /// <summary>
        /// Picks the combo box entries according to which Polon 6000 object kinds are present.
        /// Zones only gives one "Zone view" entry, selected and shown. Lines only gives one "Line
        /// view" entry, shown. Both gives "Zone view" then "Line view", and if the box was still
        /// collapsed it is shown with index 1, so the line view starts selected. Neither collapses
        /// the box. Entries are added only if absent, so repeated calls do not duplicate them.
        /// </summary>
        private void AddViewType()
        {
            if (appObjects.Any(x => x is Polon6000Zone))
            {
                if (!appObjects.Any(x => x is Polon6000Line))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                        nComboBoxViewType.SelectedIndex = 0;
                        nComboBoxViewType.Visibility = Visibility.Visible;
                    }
                    return;
                }
            }
            if (appObjects.Any(x => x is Polon6000Line))
            {
                if (!appObjects.Any(x => x is Polon6000Zone))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                        nComboBoxViewType.SelectedIndex = 0;
                    }
                    nComboBoxViewType.Visibility = Visibility.Visible;
                    return;
                }
            }
            if (appObjects.Any(x => x is Polon6000Line))
            {
                if (appObjects.Any(x => x is Polon6000Zone))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                    }
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                    }
                    if (nComboBoxViewType.Visibility == Visibility.Collapsed)
                    {
                        nComboBoxViewType.Visibility = Visibility.Visible;
                        nComboBoxViewType.SelectedIndex = 1;
                    }
                    return;
                }
            }
            nComboBoxViewType.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// When nothing is selected, the caller's previous item at index 0 is left as it was.
        /// </summary>
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem newTemp = nAppObjectsTree.treeView.SelectedTreeViewItem;
            if (newTemp != null)
            {
                tempSelectedTVI[0] = newTemp;
            }
            DoClose();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// Marks the wheel event handled and raises a fresh MouseWheel event on the sender's
        /// parent, so scrolling over this element moves an enclosing scroll container instead of
        /// being consumed here. The sender must be a Control whose Parent is a UIElement.
        /// </summary>
        void element_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }



        void AppObjectsTreePage_Loaded(object sender, RoutedEventArgs e)
        {
            TreeExtension.DoWork(this, nAppObjectsTree, tempSelectedTVI[0], nAppObjectsTree.treeView);
            if (selected != null) selected.Foreground = Brushes.OrangeRed;
            // Unsubscribes itself so this setup runs only on the first load.
            Loaded -= AppObjectsTreePage_Loaded;
        }

        /// <summary>
        /// "Zone view" rebuilds the tree through AppObjectByLogicalParentsProvider, and "Line view"
        /// rebuilds it with a null provider. A null or other selection leaves the tree unchanged.
        /// </summary>
        private void nComboBoxViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CanSetPolonViewType)
            {
                object selectedItem = ((ComboBox)sender).SelectedItem;
                if (selectedItem != null)
                {
                    if ((string)selectedItem == Translation.dictionary.Instance["Zone view"])
                    {
                        nAppObjectsTree.Update(appObjects, new AppObjectByLogicalParentsProvider());
                    }
                    else if ((string)selectedItem == Translation.dictionary.Instance["Line view"])
                    {
                        nAppObjectsTree.Update(appObjects, null);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the view-type box when the first selected object is a Polon 6000 element according
        /// to GlobalMethods, and hides it otherwise. Hiding the box does not clear the flag.
        /// </summary>
        private void nAppObjectsTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var appObjectNode = nAppObjectsTree.SelectedAppObjects;
            if (appObjectNode != null)
            {
                if (GlobalMethods.IsPolon6000Element(nAppObjectsTree.SelectedAppObjects[0]))
                {
                    nComboBoxViewType.Visibility = Visibility.Visible;
                    CanSetPolonViewType = true;
                }
                else
                {
                    nComboBoxViewType.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
