/*
 * Lets the user tick measurement objects in the client's object tree and turns the ticked ids into
 * a GenerateTemperatureLog reaction. At construction the tree is loaded from the current
 * application objects, pruned to branches leading to IMeasurment objects, and expanded. Each
 * element click recomputes checkedIDS from the checked objects, and reading NewCommandReaction
 * copies that list into the reaction. Assigning a reaction goes the other way: its ids become
 * checkedIDS, and the remaining object ids are passed to the tree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Client.Controls;
namespace Calsavex.NIS.Client.Actions
{
    /// <summary>
    /// Interaction logic for TemperatureLogControl.xaml
    /// </summary>
    public partial class TemperatureLogControl : UserControl, INewCommandReaction
    {
        private GenerateTemperatureLog commandReaction;
        private List<AppObject> myAppOb;
        private List<AppObject> tempAppOb;
        /// <summary>
        /// Replaced on each Refresh and by the NewCommandReaction setter. It starts empty, so the
        /// getter has a list to hand out even before either of those has run.
        /// </summary>
        private List<long> checkedIDS = new List<long>();
        public TemperatureLogControl()
        {

            InitializeComponent();

            DataContext = this;
            myAppOb = ClientSide.Instance.CurrentAppObjects;
            if (myAppOb != null)
            {
                if (myAppOb.Count > 0)
                {
                    nAppObjectsTree.Init(myAppOb, false, false, null);
                    nAppObjectsTree.SetHasCheckUncheckAll(true);
                    nAppObjectsTree.AfterClickedElement += NAppObjectsControl_AfterClickedElement1;
                    Refresh();
                }
            }
            RefreshTree();
        }

        private void NAppObjectsControl_AfterClickedElement1(object sender, RoutedEventArgs e)
        {
            Refresh();
        }
        void Refresh()
        {
            tempAppOb = nAppObjectsTree.CheckedAppObjectsRecurency;
            checkedIDS = tempAppOb.Select(x => x.Id).ToList();
        }



        /// <summary>
        /// Keeps objects whose exact runtime type name is LANController or
        /// LANControllerAnalogInput. The match is on the name string, so derived types with other
        /// names are left out.
        /// </summary>
        public List<AppObject> FillTree(List<AppObject> appObjectList)
        {
            List<AppObject> temp = new List<AppObject>();
            foreach (AppObject device in appObjectList)
            {
                if (device.GetType().Name == "LANController")
                {
                    temp.Add(device);
                }
                if (device.GetType().Name == "LANControllerAnalogInput")
                {
                    temp.Add(device);
                }
            }
            return temp;
        }

        /// <summary>
        /// Returns every id in myAppOb minus those in included. For ids {1, 2, 3} and included {2},
        /// the result is {1, 3}. Ids in included that are not present are ignored, and only the
        /// first copy of a duplicate is removed. When myAppOb is empty or checkedIDS is null, the
        /// full id list is returned unchanged.
        /// </summary>
        List<long> GetExcluded(List<long> included)
        {

            List<long> temp = new List<long>();

            foreach (AppObject device in myAppOb)
            {
                temp.Add(device.Id);
            }

            if (temp.Count > 0 && checkedIDS != null)
            {
                foreach (var item in included)
                {
                    temp.Remove(item);
                }
                return temp;
            }
            else
            {
                return temp;
            }
        }

        public TemperatureLogControl(CommandReaction cr) : this()
        {
            NewCommandReaction = cr;
        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (commandReaction == null)
                {
                    commandReaction = new GenerateTemperatureLog();
                }
                // Overwritten on every read, so the returned reaction reflects the tree state at
                // that moment.
                commandReaction.ElementIDs = checkedIDS;
                return commandReaction;
            }
            set
            {
                commandReaction = value as GenerateTemperatureLog;
                checkedIDS = (commandReaction as GenerateTemperatureLog).ElementIDs;
                // The tree receives the ids not in the reaction, as computed by GetExcluded.
                nAppObjectsTree.CheckedByDeviceID(GetExcluded(((GenerateTemperatureLog)commandReaction).ElementIDs));
            }
        }

        private void element_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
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


        /// <summary>
        /// Prunes one subtree bottom-up and returns true when it holds no IMeasurment object, which
        /// tells the caller to remove it. Children are walked from the last index down so RemoveAt
        /// does not shift the ones not yet visited. Example: a node with one measurement child and
        /// one plain leaf child loses the leaf and keeps the measurement, which gets a check box.
        /// Because the node still has a child, it also gets check/uncheck-all.
        /// </summary>
        bool RefreshTreeViewNode(TreeNode<AppObjectNode> node)
        {
            bool empty = true;
            if (node.HasChildren)
                for (int i = node.Children.Count - 1; i >= 0; i--)
                    if (RefreshTreeViewNode(node.Children[i]))
                        node.Children.RemoveAt(i);
                    else empty = false;

            // Tested after pruning, so a node whose children were all removed gets no
            // check/uncheck-all.
            if (node.HasChildren)
            {
                node.Value.HasCheckUncheckAll = true;
            }
            if (node.Value.AppObject is IMeasurment)
            {
                node.Value.HasCheckBox = true;
                empty = false;
            }
            return empty;
        }

        /// <summary>
        /// Applies the same pruning to the top-level nodes and removes the empty ones, then expands
        /// and redraws the tree.
        /// </summary>
        void RefreshTree()
        {
            for (int i = nAppObjectsTree.Source.Children.Count - 1; i >= 0; i--)
                if (RefreshTreeViewNode(nAppObjectsTree.Source.Children[i]))
                    nAppObjectsTree.Source.Children.RemoveAt(i);
            nAppObjectsTree.ExpandAllTree();
            nAppObjectsTree.Refresh();
        }
    }
}
