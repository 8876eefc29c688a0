/*
 * Lets the user choose which objects an alarm-commit command applies to and add a comment, then
 * turns that choice into a CommitAlarmReaction. The constructor loads the client's current objects
 * into a checkable tree, and each click in the tree re-reads the checked objects into checkedIDS.
 * The NewCommandReaction getter copies checkedIDS and AddInfo into the reaction, while its setter
 * pushes a stored reaction back into the tree and the inner reaction control. When Polon 6000
 * zones or lines are present, a combo box switches the tree between a zone and a line arrangement
 * and carries the checked selection across the rebuild.
 */
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Client
{
    public partial class AlarmCommitCommandControl : INewCommandReaction
    {
        public string AddInfo { get; set; }

        /// <summary>
        /// Checked objects from the last Refresh; checkedIDS holds their IDs.
        /// </summary>
        List<AppObject> tempAppOb;
        List<AppObject> myAppOb;
        private CommitAlarmReaction commandReaction;
        /// <summary>
        /// Starts empty, so a control with no loaded objects still hands an empty list to the
        /// reaction.
        /// </summary>
        private List<long> checkedIDS = new List<long>();
        /// <summary>
        /// Gate for the view-type handler. It is still false while AddViewType sets SelectedIndex
        /// in the constructor, so those selections do not rebuild the tree. It is set only when
        /// objects exist, or when a Polon 6000 element is selected.
        /// </summary>
        bool CanSetPolonViewType;

        public AlarmCommitCommandControl()
        {
            InitializeComponent();
            AdditionalInfo.textBlock_Title.Content = Translation.dictionary.Instance["Comment"];
            DataContext = this;
            myAppOb = Calsavex.NIS.Common.ClientSide.ClientSide.Instance.CurrentAppObjects;
            nComboBoxViewType.Visibility = System.Windows.Visibility.Collapsed;
            nComboBoxViewType.Title = Translation.dictionary.Instance["Select view type"];
            nComboBoxViewType.Items.Clear();
            SPViewType.Visibility = System.Windows.Visibility.Collapsed;
            if (myAppOb != null && myAppOb.Count > 0)
            {
                nAppObjectsControl.Init(myAppOb, true, true, null);
                nAppObjectsControl.SetHasCheckUncheckAll(true);
                nAppObjectsControl.AfterClickedElement += NAppObjectsControl_AfterClickedElement1;
                // Seeds checkedIDS from the tree's initial check state before any click happens.
                Refresh();
                AddViewType();
                CanSetPolonViewType = true;
            }

        }

        /// <summary>
        /// Fills the combo from the kinds of Polon 6000 objects present. Zones only give a single
        /// Zone view entry, and lines only give a single Line view entry. Both kinds give Zone view
        /// then Line view, with index 1 (Line view) preselected. The Contains checks keep repeated
        /// calls from adding duplicate entries.
        /// </summary>
        private void AddViewType()
        {
            if (myAppOb.Any(x => x is Polon6000Zone))
            {
                if (!myAppOb.Any(x => x is Polon6000Line))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                        nComboBoxViewType.SelectedIndex = 0;
                        nComboBoxViewType.Visibility = System.Windows.Visibility.Visible;
                        SPViewType.Visibility = System.Windows.Visibility.Visible;
                    }
                    return;

                }

            }
            if (myAppOb.Any(x => x is Polon6000Line))
            {
                if (!myAppOb.Any(x => x is Polon6000Zone))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                        nComboBoxViewType.SelectedIndex = 0;
                    }
                    nComboBoxViewType.Visibility = System.Windows.Visibility.Visible;
                    SPViewType.Visibility = System.Windows.Visibility.Visible;
                    return;

                }
            }

            if (myAppOb.Any(x => x is Polon6000Line))
            {
                if (myAppOb.Any(x => x is Polon6000Zone))
                {

                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                    }
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                    }
                    // When both kinds are present and the combo is already shown, the current
                    // selection is left as it is.
                    if (nComboBoxViewType.Visibility != System.Windows.Visibility.Collapsed) return;
                    nComboBoxViewType.Visibility = System.Windows.Visibility.Visible;
                    nComboBoxViewType.SelectedIndex = 1;
                    SPViewType.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
            }
            // With no Polon 6000 zones or lines, the combo stays hidden.
            SPViewType.Visibility = System.Windows.Visibility.Visible;
            nComboBoxViewType.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void NAppObjectsControl_AfterClickedElement1(object sender, System.Windows.RoutedEventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// Rebuilds checkedIDS from the tree's checked objects. It runs after every click, so the
        /// getter always sees the current choice.
        /// </summary>
        void Refresh()
        {
            tempAppOb = nAppObjectsControl.CheckedAppObjectsRecurency;
            checkedIDS = tempAppOb.Select(x => x.Id).ToList();
        }
        /// <summary>
        /// The chained this() builds the tree first, so the setter can apply the reaction's checks
        /// to it.
        /// </summary>
        public AlarmCommitCommandControl(CommandReaction cr) : this()
        {
            NewCommandReaction = cr;
        }

        /// <summary>
        /// Returns the IDs of all loaded objects minus those in included. For example, objects 1, 2
        /// and 3 with included {2} give {1, 3}. If no objects are loaded, or checkedIDS is null,
        /// the full list comes back unfiltered.
        /// </summary>
        private List<long> GetExcluded(List<long> included)
        {
            List<long> allIds = new List<long>();
            if (myAppOb != null)
            {
                foreach (var item in myAppOb)
                {
                    allIds.Add(item.Id);
                }
            }
            if (allIds.Count > 0 && checkedIDS != null)
            {
                foreach (var item in included)
                {
                    allIds.Remove(item);
                }
                return allIds;
            }
            else
            {
                return allIds;
            }


        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (commandReaction == null)
                {
                    commandReaction = new CommitAlarmReaction();
                }
                // checkedIDS and AddInfo are copied in on every read, so the reaction reflects the
                // latest tree clicks and comment.
                commandReaction.ElementIDs = checkedIDS;
                commandReaction.AdditionalInfo = AddInfo;
                controlCommandReaction.NewCommandReaction = commandReaction;
                // The inner control may replace or adjust the reaction, so the result is read
                // back. A result that is not a CommitAlarmReaction becomes null.
                commandReaction = controlCommandReaction.NewCommandReaction as CommitAlarmReaction;
                return commandReaction;
            }

            set
            {
                commandReaction = value as CommitAlarmReaction;
                checkedIDS = commandReaction.ElementIDs;
                AddInfo = commandReaction.AdditionalInfo;
                // Passes the tree the IDs of loaded objects that are absent from the reaction's
                // element list, as computed by GetExcluded.
                nAppObjectsControl.CheckedByDeviceID(GetExcluded(commandReaction.ElementIDs));
                controlCommandReaction.NewCommandReaction = commandReaction;
                controlCommandReaction.SetControls();
            }
        }

        private List<long> GetSelectedItemsIds
        {
            get
            {
                // Intersect keeps only the selected IDs that are also checked, each listed once.
                return nAppObjectsControl.GetListSelectedItem(true).Intersect(checkedIDS).ToList();
            }
        }

        private void nComboBoxViewType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (CanSetPolonViewType)
            {
                object tmp = ((System.Windows.Controls.ComboBox)sender).SelectedItem;
                if (tmp != null)
                {
                    var selectedIDs = new List<long>();
                    if (checkedIDS == null)
                    {
                        checkedIDS = new List<long>();
                    }
                    
                    if (nAppObjectsControl != null)
                    {
                        // Captured before Update, because Update rebuilds the tree from myAppOb.
                        selectedIDs = GetSelectedItemsIds;
                    }
                    if ((string)tmp == Translation.dictionary.Instance["Zone view"])
                    {
                        // Zone view arranges objects by their logical parents; Line view passes no
                        // provider.
                        nAppObjectsControl.Update(myAppOb, new AppObjectByLogicalParentsProvider());
                    }
                    else if ((string)tmp == Translation.dictionary.Instance["Line view"])
                    {
                        nAppObjectsControl.Update(myAppOb, null);
                    }
                    // Restores the captured checks on the rebuilt tree.
                    nAppObjectsControl.SetCheckBoxes(selectedIDs);
                }
            }
        }

        private void nAppObjectsControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void nAppObjectsControl_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is TreeNode<Calsavex.NIS.Client.Controls.AppObjectNode>)
            {
                AppObject children = ((TreeNode<Calsavex.NIS.Client.Controls.AppObjectNode>)e.NewValue).Value.AppObject;
                if (children != null)
                {
                    // Selecting a Polon 6000 element shows the combo and enables view switching.
                    // Any other element hides the combo without clearing the flag.
                    if (GlobalMethods.IsPolon6000Element(children))
                    {
                        nComboBoxViewType.Visibility = System.Windows.Visibility.Visible;
                        CanSetPolonViewType = true;
                    }
                    else
                    {
                        nComboBoxViewType.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        private void nAppObjectsControl_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // Marking the event handled stops the tree from scrolling itself. A copy raised as
                // MouseWheel on the parent lets the enclosing container scroll instead.
                e.Handled = true;
                var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = System.Windows.UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                ((sender as System.Windows.Controls.Control).Parent as System.Windows.UIElement).RaiseEvent(eventArg);
            }
        }
    }
}
