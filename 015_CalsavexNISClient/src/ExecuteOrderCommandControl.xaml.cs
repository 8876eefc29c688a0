/*
 * Builds an order-execution reaction: the user picks an order kind gathered from the current
 * application objects, checks which objects in a tree receive it, and fills in order-specific
 * parameters. Choosing an order rebuilds the tree and prunes every branch that cannot take that
 * order's Kind, collecting the ids of nodes that can into possibleIds. RefreshGrid then shows the
 * parameter panel for the order's type, pre-filled from a loaded reaction when its order has the
 * same type. The NewCommandReaction getter copies the panel values into the ExecuteOrderReaction
 * and passes it through controlCommandReaction; the setter loads an existing reaction.
 * selectedOrder, possibleIds and commandReaction are the state these handlers share.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calsavex.NIS.Client
{
    public partial class ExecuteOrderCommandControl : UserControl, INewCommandReaction, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Taken from ClientSide.Instance.CurrentAppObjects in the constructor; it is the source
        /// for the order list, the tree and the view-type choice.
        /// </summary>
        public List<AppObject> appObjects { get; set; }
        /// <summary>
        /// Ids of tree nodes whose PossibleOrders contain the selected order's Kind.
        /// RefreshTreeViewNode fills it, an order change clears it, and GetSelectedItemsIds uses it
        /// to filter checked ids.
        /// </summary>
        public List<long> possibleIds { get; set; }

        /// <summary>
        /// Reaction being edited; stays null until the setter runs or the getter first creates one.
        /// While set, RefreshGrid pre-fills panels from its OrderToExecute.
        /// </summary>
        private ExecuteOrderReaction commandReaction;
        private Order selectedOrder;

        /// <summary>
        /// Gates nComboBoxViewType_SelectionChanged. It is still false while AddViewType changes
        /// SelectedIndex in the constructor, so those changes do not rebuild the tree.
        /// </summary>
        private bool CanSetPolonViewType;

        public ExecuteOrderCommandControl()
        {
            // appObjects and DataContext are set before InitializeComponent, so both are in place
            // when the XAML elements are created.
            appObjects = ClientSide.Instance.CurrentAppObjects;
            this.DataContext = this;
            InitializeComponent();

            nComboBoxOrders.Title = Translation.dictionary.Instance["Order"];
            nUpDownCommandValue.Title = Translation.dictionary.Instance["Value"];
            btnUniteMessage.Title = Translation.dictionary.Instance["Message"];
            btnUniteSubscriptions.Title = Translation.dictionary.Instance["Subscriptions"];

            FillOrdersCombo();

            // Hidden at start; nAppObjectsTree_SelectedItemChanged shows it when a Polon 6000
            // element is selected.
            nComboBoxViewType.Visibility = Visibility.Collapsed;
            nComboBoxViewType.Title = Translation.dictionary.Instance["Select view type"];
            nComboBoxViewType.Items.Clear();

            AddViewType();

            CanSetPolonViewType = true;

            // Created only at the end of construction, which is why the view-type handler checks
            // possibleIds for null.
            possibleIds = new List<long>();
        }
        /// <summary>
        /// Picks the tree view options from the Polon 6000 objects present. Only zones gives "Zone
        /// view" alone; only lines gives "Line view" alone; both give both, Zone first. The
        /// Contains checks keep repeat calls from adding duplicates. With neither type present, the
        /// combo stays collapsed. Example: one Polon6000Zone and one Polon6000Line give items [Zone
        /// view, Line view] with index 1, so Line view is selected.
        /// </summary>
        private void AddViewType()
        {
            if (appObjects.Any(x => x is Polon6000Zone))
            {
                if (!appObjects.Any(x => x is Polon6000Line))
                {
                    if (nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                        return;

                    nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                    nComboBoxViewType.SelectedIndex = 0;
                    return;
                }
            }

            if (appObjects.Any(x => x is Polon6000Line))
            {
                if (!appObjects.Any(x => x is Polon6000Zone))
                {
                    if (nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                        return;

                    nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                    nComboBoxViewType.SelectedIndex = 0;
                    return;
                }
            }

            if (appObjects.Any(x => x is Polon6000Line))
            {
                if (appObjects.Any(x => x is Polon6000Zone))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);

                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);

                    // If the combo is already visible, the user's current choice is kept rather
                    // than reset to Line view.
                    if (nComboBoxViewType.Visibility != Visibility.Collapsed)
                        return;

                    nComboBoxViewType.SelectedIndex = 1;
                    return;
                }
            }

            nComboBoxViewType.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Runs the default constructor first, so the controls exist before the setter loads the
        /// reaction into them.
        /// </summary>
        public ExecuteOrderCommandControl(CommandReaction cr) : this()
        {
            NewCommandReaction = cr;
        }
        /// <summary>
        /// Lists each order Kind once; the first object offering a Kind supplies the Order instance
        /// shown. Example: two objects both offering Kind K give one entry, the first object's
        /// instance. A null appObjects leaves the combo empty.
        /// </summary>
        private void FillOrdersCombo()
        {
            if (appObjects != null)
            {
                List<Order> orders = new List<Order>();
                foreach (var item in appObjects)
                {
                    if (item.PossibleOrders != null)
                    {
                        foreach (var order in item.PossibleOrders)
                        {
                            if (!orders.Any(o => o.Kind == order.Kind))
                            {
                                orders.Add(order);
                                nComboBoxOrders.Items.Add(order);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resets the tree to all objects and hides every parameter panel before applying the new
        /// order. possibleIds must be cleared before RefreshTree refills it, and RefreshGrid runs
        /// afterwards because the ambient-range case reads those ids.
        /// </summary>
        private void nComboBoxOrders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            nAppObjectsTree.Init(appObjects, true);
            spUniteMessage.Visibility = Visibility.Collapsed;
            spUniteSubscriptions.Visibility = Visibility.Collapsed;
            pinRequiredOptionControl.Visibility = Visibility.Collapsed;
            pinRequiredWithTimePeriodOptionControl.Visibility = Visibility.Collapsed;
            nComboBoxChooseAudio.Visibility = Visibility.Collapsed;

            seperatorTree.Visibility = Visibility.Visible;
            selectedOrder = (Order)nComboBoxOrders.SelectedValue;

            possibleIds.Clear();

            RefreshTree();
            RefreshGrid();
        }
        /// <summary>
        /// Shows the panel that matches the selected order's type. The numeric check is separate
        /// from the else-if chain, so it applies alongside any other case. Values come from the
        /// loaded reaction only when its order has the same type.
        /// </summary>
        private void RefreshGrid()
        {

            if (selectedOrder is NumericOrder)
            {
                stackPanelCommandValue.Visibility = Visibility.Visible;
                nUpDownCommandValue.Min = ((NumericOrder)selectedOrder).Min;
                nUpDownCommandValue.Max = ((NumericOrder)selectedOrder).Max;
                if (commandReaction != null)
                {
                    if (commandReaction.OrderToExecute is NumericOrder)
                    {
                        nUpDownCommandValue.Value = ((NumericOrder)commandReaction.OrderToExecute).Value;
                    }
                }
            }
            else
            {
                stackPanelCommandValue.Visibility = Visibility.Collapsed;
            }

            // Tested before PinRequiredOrder because the getter also treats this order as a
            // PinRequiredOrder; in the other order it would get the plain PIN panel.
            if (selectedOrder is PinRequiredWitTimePeriodOrder)
            {
                pinRequiredOptionControl.Visibility = Visibility.Collapsed;
                pinRequiredWithTimePeriodOptionControl.Visibility = Visibility.Visible;

                PinRequiredWitTimePeriodOrder order = (PinRequiredWitTimePeriodOrder)selectedOrder;
                if (commandReaction != null)
                {
                    if (commandReaction.OrderToExecute is PinRequiredWitTimePeriodOrder)
                    {
                        order = (PinRequiredWitTimePeriodOrder)commandReaction.OrderToExecute;
                    }
                }

                pinRequiredWithTimePeriodOptionControl.cbPasswordIsDeclared.IsChecked = order.CodeWithPrefixIsDeclared;
                pinRequiredWithTimePeriodOptionControl.timeControl.Hours = order.Hours;
                pinRequiredWithTimePeriodOptionControl.timeControl.Minute = order.Minutes;
                pinRequiredWithTimePeriodOptionControl.timeControl.Seconds = order.Seconds;
                pinRequiredWithTimePeriodOptionControl.passwordControl.textBox_Value.Password = order.CodeWithPrefix;
            }
            else if (selectedOrder is PinRequiredOrder)
            {
                pinRequiredOptionControl.Visibility = Visibility.Visible;
                pinRequiredWithTimePeriodOptionControl.Visibility = Visibility.Collapsed;

                var order = (PinRequiredOrder)selectedOrder;

                if (commandReaction != null)
                {
                    if (commandReaction.OrderToExecute is PinRequiredOrder)
                    {
                        order = (PinRequiredOrder)commandReaction.OrderToExecute;
                    }
                }
                pinRequiredOptionControl.cbPasswordIsDeclared.IsChecked = order.CodeWithPrefixIsDeclared;
                pinRequiredOptionControl.passwordControl.textBox_Value.Password = order.CodeWithPrefix;
            }
            else if (selectedOrder is AmbientRangeSelectedOrder)
            {
                // Offers only the range entries that every target object supports. Each possible
                // id that is an IRangeAmbient adds its remote range, and Intersect compares tuples
                // by value. Example: A offers {(1,"a"),(2,"b")} and B offers {(2,"b")}, giving
                // [(2,"b")].
                List<IEnumerable<Tuple<uint, string>>> source = new List<IEnumerable<Tuple<uint, string>>>();
                foreach (long i in possibleIds)
                {
                    var r = ClientSide.Instance.GetCurrentAppObject(i) as IRangeAmbient;
                    if (r != null)
                        source.Add(r.GetRemoteRange());
                }
                List<Tuple<uint, string>> dstSource = source.Aggregate<IEnumerable<Tuple<uint, string>>>((x, y) => x.Intersect(y)).ToList();
                nComboBoxChooseAudio.ItemsSource = dstSource;

                nComboBoxChooseAudio.Visibility = Visibility.Visible;

                if (commandReaction != null)
                {
                    if (commandReaction.OrderToExecute is AmbientRangeSelectedOrder)
                    {
                        AmbientRangeSelectedOrder order = (AmbientRangeSelectedOrder)commandReaction.OrderToExecute;
                        // Restores the saved choice by its uint id. If that id is not in the
                        // intersection, nothing is selected.
                        nComboBoxChooseAudio.SelectedItem = dstSource.Where(x => x.Item1 == order.SelectedValueId).FirstOrDefault();
                    }
                }
            }
            else if (selectedOrder is UniteSendBaseMessageOrder)
            {
                spUniteMessage.Visibility = Visibility.Visible;
                // The "(NotSet)" text also marks "nothing chosen" for GetValidationResult, which
                // compares the button content against it.
                btnUniteMessage.BtnContent = "(" + Translation.dictionary.Instance["NotSet"] + ")";

                if (commandReaction != null)
                {
                    if (commandReaction.OrderToExecute is UniteSendBaseMessageOrder)
                    {
                        UniteSendBaseMessageOrder order = (UniteSendBaseMessageOrder)commandReaction.OrderToExecute;
                        // Replaces selectedOrder with the loaded reaction's own instance, so the
                        // message dialog edits that object and the getter hands it back.
                        selectedOrder = order;
                        btnUniteMessage.BtnContent = Translation.dictionary.Instance[order.MessageType.ToString()];
                    }
                }
            }
            else if (selectedOrder is UniteSubscriptionsOrder)
            {
                spUniteSubscriptions.Visibility = Visibility.Visible;
                btnUniteSubscriptions.BtnContent = "(" + Translation.dictionary.Instance["NotSet"] + ")";

                if (commandReaction != null)
                {
                    if (commandReaction.OrderToExecute is UniteSubscriptionsOrder)
                    {
                        UniteSubscriptionsOrder order = (UniteSubscriptionsOrder)commandReaction.OrderToExecute;
                        selectedOrder = order;
                        btnUniteSubscriptions.BtnContent = Translation.dictionary.Instance["IsSet"];
                    }
                }
            }
            else
            {
                // Order types without a parameter panel: hide every optional panel.
                spUniteMessage.Visibility = Visibility.Collapsed;
                spUniteSubscriptions.Visibility = Visibility.Collapsed;

                pinRequiredOptionControl.Visibility = Visibility.Collapsed;
                pinRequiredWithTimePeriodOptionControl.Visibility = Visibility.Collapsed;
                nComboBoxChooseAudio.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Prunes a subtree for the selected order Kind. It returns true when no node in it
        /// supports that Kind, so the caller can remove it. Children are walked backwards so
        /// RemoveAt does not shift unvisited indices. Supporting nodes get a checkbox and their ids
        /// are added to possibleIds. Example: a parent without the Kind whose one child has it is
        /// kept without a checkbox but with check/uncheck-all.
        /// </summary>
        private bool RefreshTreeViewNode(TreeNode<AppObjectNode> node)
        {
            bool result = true;
            if (node.HasChildren)
            {
                for (int i = node.Children.Count - 1; i >= 0; i--)
                {
                    if (RefreshTreeViewNode(node.Children[i]))
                        node.Children.RemoveAt(i);
                    else
                        result = false;
                }
            }
            // Checked after pruning, so check/uncheck-all is offered only when children remain.
            if (node.HasChildren)
                node.Value.HasCheckUncheckAll = true;

            if (node.Value.AppObject.PossibleOrders != null)
            {
                if (node.Value.AppObject.PossibleOrders.Any(item => item.Kind == selectedOrder.Kind))
                {
                    node.Value.HasCheckBox = true;
                    result = false;
                    possibleIds.Add(node.Value.AppObject.Id);
                }
                else
                    node.Value.HasCheckBox = false;
            }

            return result;
        }

        /// <summary>
        /// Applies the same backward prune to the root nodes, then redraws and expands the tree so
        /// every remaining target is visible.
        /// </summary>
        private void RefreshTree()
        {
            for (int i = nAppObjectsTree.Source.Children.Count - 1; i >= 0; i--)
            {
                if (RefreshTreeViewNode(nAppObjectsTree.Source.Children[i]))
                    nAppObjectsTree.Source.Children.RemoveAt(i);
            }
            nAppObjectsTree.Refresh();
            nAppObjectsTree.ExpandAllTree();
        }

        /// <summary>
        /// Marks the wheel event handled and raises a fresh MouseWheelEvent on the sender's parent.
        /// The wheel then reaches the outer container instead of being used up by the element under
        /// the pointer.
        /// </summary>
        private void element_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg =
                  new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = (sender as Control).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Recomputed on each read: ids checked in the tree, limited to possibleIds. Intersect also
        /// drops duplicates.
        /// </summary>
        private List<long> GetSelectedItemsIds
        {
            get
            {
                List<long> selectedItems = nAppObjectsTree.GetListSelectedItem(true).ToList();
                return selectedItems.Intersect(possibleIds).ToList(); ;
            }
        }
        #region INewCommandReaction Members

        public CommandReaction NewCommandReaction
        {
            get
            {
                // Created lazily when no reaction was loaded through the setter.
                if (commandReaction == null)
                    commandReaction = new ExecuteOrderReaction();

                commandReaction.AppObjectsIds = GetSelectedItemsIds;

                // With no order chosen, any order the setter loaded is kept.
                if (nComboBoxOrders.SelectedIndex > -1)
                    commandReaction.OrderToExecute = selectedOrder;

                // Separate from the chain below, so a numeric value is written regardless of the
                // other type checks.
                if (commandReaction.OrderToExecute is NumericOrder)
                    ((NumericOrder)commandReaction.OrderToExecute).Value = nUpDownCommandValue.Value;

                if (commandReaction.OrderToExecute is PinRequiredWitTimePeriodOrder)
                {
                    ((PinRequiredWitTimePeriodOrder)commandReaction.OrderToExecute).Hours = pinRequiredWithTimePeriodOptionControl.timeControl.Hours;
                    ((PinRequiredWitTimePeriodOrder)commandReaction.OrderToExecute).Minutes = pinRequiredWithTimePeriodOptionControl.timeControl.Minute;
                    ((PinRequiredWitTimePeriodOrder)commandReaction.OrderToExecute).Seconds = pinRequiredWithTimePeriodOptionControl.timeControl.Seconds;

                    ((PinRequiredOrder)(PinRequiredWitTimePeriodOrder)commandReaction.OrderToExecute).CodeWithPrefixIsDeclared = pinRequiredWithTimePeriodOptionControl.cbPasswordIsDeclared.IsChecked.Value;
                    ((PinRequiredOrder)(PinRequiredWitTimePeriodOrder)commandReaction.OrderToExecute).CodeWithPrefix = pinRequiredWithTimePeriodOptionControl.passwordControl.textBox_Value.Password;
                }
                else if (commandReaction.OrderToExecute is PinRequiredOrder)
                {
                    ((PinRequiredOrder)commandReaction.OrderToExecute).CodeWithPrefixIsDeclared = pinRequiredOptionControl.cbPasswordIsDeclared.IsChecked.Value;
                    ((PinRequiredOrder)commandReaction.OrderToExecute).CodeWithPrefix = pinRequiredOptionControl.passwordControl.textBox_Value.Password;
                }
                else if (commandReaction.OrderToExecute is AmbientRangeSelectedOrder)
                {
                    ((AmbientRangeSelectedOrder)commandReaction.OrderToExecute).SelectedValueId = ((Tuple<uint, string>)nComboBoxChooseAudio.SelectedValue).Item1;
                }
                else if (commandReaction.OrderToExecute is UniteSendBaseMessageOrder)
                {
                    // selectedOrder is either the combo's instance or the loaded reaction's
                    // instance, after the message dialog has edited it.
                    commandReaction.OrderToExecute = selectedOrder;
                }
                else if (commandReaction.OrderToExecute is UniteSubscriptionsOrder)
                {
                    commandReaction.OrderToExecute = selectedOrder;
                }

                // The reaction goes through controlCommandReaction and is read back as
                // ExecuteOrderReaction, so that control may fill in or replace the object this
                // getter returns.
                controlCommandReaction.NewCommandReaction = commandReaction;
                commandReaction = controlCommandReaction.NewCommandReaction as ExecuteOrderReaction;

                return commandReaction;
            }
            set
            {
                // commandReaction is assigned before the order combo is selected. If the selection
                // changes, nComboBoxOrders_SelectionChanged then pre-fills panels from it.
                // Checkboxes are set after the tree has been rebuilt for that order.
                commandReaction = value as ExecuteOrderReaction;
                if (commandReaction.OrderToExecute != null)
                    NComboBox.SelectItem(nComboBoxOrders, commandReaction.OrderToExecute.ToString());
                nAppObjectsTree.SetCheckBoxes(commandReaction.AppObjectsIds);
                controlCommandReaction.NewCommandReaction = commandReaction;
                controlCommandReaction.SetControls();
            }
        }

        /// <summary>
        /// Only the first visible parameter panel in the else-if chain is checked. A PIN must have
        /// at least four characters when its declared box is ticked; for example "123" gives
        /// PIN_TO_SHORT. The order and at least one checked possible target are checked next.
        /// </summary>
        public ExecuteOrderValidationResult GetValidationResult()
        {
            if (pinRequiredOptionControl.Visibility == Visibility.Visible)
            {
                if (pinRequiredOptionControl.cbPasswordIsDeclared.IsChecked == true)
                {
                    if (pinRequiredOptionControl.passwordControl.textBox_Value.Password.Length < 4)
                        return ExecuteOrderValidationResult.PIN_TO_SHORT;
                }
            }
            else if (pinRequiredWithTimePeriodOptionControl.Visibility == Visibility.Visible)
            {
                if (pinRequiredWithTimePeriodOptionControl.cbPasswordIsDeclared.IsChecked == true)
                {
                    if (pinRequiredWithTimePeriodOptionControl.passwordControl.textBox_Value.Password.Length < 4)
                        return ExecuteOrderValidationResult.PIN_TO_SHORT;
                }
            }
            else if (nComboBoxChooseAudio.Visibility == Visibility.Visible)
            {
                if (nComboBoxChooseAudio.SelectedIndex == -1)
                    return ExecuteOrderValidationResult.NONE_ELEMENT_SELECTED;
            }
            else if (spUniteMessage.Visibility == Visibility.Visible)
            {
                // Message and subscription checks compare the button text with the placeholder
                // that RefreshGrid sets.
                if (btnUniteMessage.BtnContent == "(" + Translation.dictionary.Instance["NotSet"] + ")")
                    return ExecuteOrderValidationResult.NONE_MESSAGE_ADDED;
            }
            else if (spUniteSubscriptions.Visibility == Visibility.Visible)
            {
                if (btnUniteSubscriptions.BtnContent == "(" + Translation.dictionary.Instance["NotSet"] + ")")
                    return ExecuteOrderValidationResult.NONE_SUBSCRIPTION_ADDED;
            }

            if (nComboBoxOrders.SelectedIndex == -1)
                return ExecuteOrderValidationResult.ORDER_NOT_SELECTED;
            if (GetSelectedItemsIds.Count == 0)
                return ExecuteOrderValidationResult.NONE_ELEMENT_SELECTED;

            return ExecuteOrderValidationResult.OK;
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Switches the tree between zone and line layouts. Checked ids are saved, the tree is
        /// rebuilt (the logical-parents provider for Zone view, no provider for Line view), pruned
        /// again, and the checks restored. possibleIds is not cleared first, so ids may repeat;
        /// GetSelectedItemsIds removes repeats through Intersect.
        /// </summary>
        private void nComboBoxViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!CanSetPolonViewType)
                return;

            var selectedItem = ((ComboBox)sender).SelectedItem;
            if (selectedItem == null)
                return;

            var selectedIds = new List<long> { };
            if (possibleIds == null)
                possibleIds = new List<long> { };

            if (nAppObjectsTree != null)
                selectedIds = GetSelectedItemsIds;

            if (selectedOrder != null)
            {
                if (selectedItem.ToString() == Translation.dictionary.Instance["Zone view"])
                    nAppObjectsTree.Update(appObjects, new AppObjectByLogicalParentsProvider());
                else if (selectedItem.ToString() == Translation.dictionary.Instance["Line view"])
                    nAppObjectsTree.Update(appObjects, null);

                RefreshTree();
                nAppObjectsTree.SetCheckBoxes(selectedIds);
            }
        }

        /// <summary>
        /// The view-type choice is shown only when the first selected object is a Polon 6000
        /// element; this also enables the view-type handler.
        /// </summary>
        private void nAppObjectsTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (nAppObjectsTree.SelectedAppObjects == null)
                return;

            if (GlobalMethods.IsPolon6000Element(nAppObjectsTree.SelectedAppObjects[0]))
            {
                nComboBoxViewType.Visibility = Visibility.Visible;
                CanSetPolonViewType = true;
                return;
            }
            nComboBoxViewType.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the dialog for the current message order. The label changes only when Handle
        /// returns true, and it shows the order's MessageType.
        /// </summary>
        private void btnUniteMessage_Click(object sender, RoutedEventArgs e)
        {
            var window = CommandWindow.ObtainWindow(selectedOrder as UniteSendBaseMessageOrder, appObjects);
            var result = window?.Handle();

            if (result.HasValue && result.Value)
                btnUniteMessage.BtnContent = Translation.dictionary.Instance[((UniteSendBaseMessageOrder)selectedOrder).MessageType.ToString()];
        }

        /// <summary>
        /// Same flow as the message button: the label becomes "IsSet" only when the subscriptions
        /// dialog returns true.
        /// </summary>
        private void btnUniteSubscriptions_Click(object sender, RoutedEventArgs e)
        {
            var window = CommandWindow.ObtainWindow(selectedOrder as UniteSubscriptionsOrder, appObjects);
            var result = window?.Handle();

            if (result.HasValue && result.Value)
                btnUniteSubscriptions.BtnContent = Translation.dictionary.Instance["IsSet"];
        }
    }
}
