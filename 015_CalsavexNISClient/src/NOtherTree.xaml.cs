/*
 * Fills a tree with one entry per visual element type the user can pick, and keeps SelectedTypes
 * in step with the tree's selection. The constructor builds the entries once, after
 * InitializeComponent has created treeView. The selection handler then rebuilds the list of types
 * on each change. Two entries appear only when the client's current app objects include a matching
 * kind.
 */
using Calsavex.NIS.Common;
using System;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NOtherTree.xaml
    /// </summary>
    public partial class NOtherTree : UserControl
    {
        public NOtherTree()
        {
            // Must run before Init, because Init adds entries to treeView, which is created here.
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Null when nothing is selected rather than an empty list, so readers must check for null.
        /// </summary>
        public System.Collections.Generic.List<Type> SelectedTypes { get; private set;}

        public void UnselectAll()
        {
            treeView.UnselectAll();
        }

        private void Init()
        {
            // Each entry is given this control as its owner, and the order of these calls sets the
            // order of entries in the tree.
            treeView.Items.Add(new OtherTreeViewItem(typeof(PictureElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(PhotoElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(TextElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(AlarmButtonElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(DisplayElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(LabelElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(ReactionButtonElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(PTZControlElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(PlayElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(NavigationPointElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(VirtualZone), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(ClockElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(VariableElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(SynopticTableElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(NLogControlElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(UsersElement), this));
            // Checked only once, at construction, so a Stentofon object added to CurrentAppObjects
            // later does not bring this entry in until a new control is created.
            if (Common.ClientSide.ClientSide.Instance.CurrentAppObjects.Exists(x => x is Common.Stentofon))            
                treeView.Items.Add(new OtherTreeViewItem(typeof(StentofonCallRequestsElement), this));            
            if (Common.ClientSide.ClientSide.Instance.CurrentAppObjects.Exists(x => x is IMeasurment)) 
                treeView.Items.Add(new OtherTreeViewItem(typeof(MeasureElement), this));             
            treeView.Items.Add(new OtherTreeViewItem(typeof(TriggerButtonElement), this));
            treeView.Items.Add(new OtherTreeViewItem(typeof(AlarmStackElement), this));

        }

        /// <summary>
        /// Rebuilds SelectedTypes from scratch on every change, so its order follows
        /// treeView.SelectedItems.
        /// </summary>
        private void treeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItems = treeView.SelectedItems;
            if (selectedItems == null || selectedItems.Count == 0)
            {
                SelectedTypes = null;
                return;
            }

            // Capacity matches the selection count. The list ends up shorter if some selected
            // items are not OtherTreeViewItem, and it can be empty, unlike the null case above.
            var list = new System.Collections.Generic.List<Type>(selectedItems.Count);
            foreach (var item in selectedItems)
            {
                if (item is OtherTreeViewItem)
                    list.Add(((OtherTreeViewItem)item).VisualElementType);
            }

            SelectedTypes = list;
        }
    }
}
