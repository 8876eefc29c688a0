/*
 * A WPF control for choosing a command to send to a device. The user picks a top-level device,
 * then optionally one of its descendant elements, then one of that object's possible orders. The
 * control shows the matching parameter panel and fills it from the order or from a saved reaction.
 * Picking a device rebuilds the element and command lists, and picking a command picks the order
 * and its panel. The NewCommandReaction setter loads a saved reaction into the combos; its getter
 * reads the panels back into an AppObjectCommandReaction. The handlers and the property share the
 * fields selectedDevice, order and commandReaction.
 */
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for DeviceCommandControl.xaml
    /// </summary>
    public partial class DeviceCommandControl : UserControl, INewCommandReaction
    {
        /// <summary>
        /// Application objects taken from ClientSide when the control is built; used to list
        /// devices, walk element children and find an element's top parent.
        /// </summary>
        List<AppObject> appObjects;
        /// <summary>
        /// The reaction being edited. It is created in the getter when absent and replaced by the
        /// setter. The command handler reads it so that values saved in it override the defaults of
        /// a freshly selected order.
        /// </summary>
        AppObjectCommandReaction commandReaction;
        /// <summary>
        /// Order picked by the last command selection. For the Unite message and subscription
        /// orders, it is the object the CommandWindow dialog edits and the getter places into the
        /// reaction.
        /// </summary>
        Order order;
        /// <summary>
        /// Object whose PossibleOrders fill the command combo: either the chosen device or the
        /// chosen element. Command combo indexes are positions in this object's PossibleOrders.
        /// </summary>
        AppObject selectedDevice;
        public DeviceCommandControl()
        {
            // The XAML components must exist before the titles and checkbox texts below are
            // assigned.
            InitializeComponent();
            nComboBoxCommonSystem.Title = Translation.dictionary.Instance["Device"];
            nComboBoxSystemElem.Title = Translation.dictionary.Instance["Element"];
            nComboBoxCommand.Title = Translation.dictionary.Instance["Command"];
            nUpDownCommandValue.Title = Translation.dictionary.Instance["Value"];
            nUpDownCommandValueLK4.Title = Translation.dictionary.Instance["Value"];
            btnUniteMessage.Title = Translation.dictionary.Instance["Message"];
            btnUniteSubscriptions.Title = Translation.dictionary.Instance["Subscriptions"];

            // Both output checkboxes start unchecked; picking an EnableAfterRestartOrder later
            // sets them from that order's Enable and Keep flags.
            checkBoxAfterRestartEnable.IsChecked = false;
            checkBoxStateKeep.IsChecked = false;
            checkBoxAfterRestartEnable.Content = Translation.dictionary.Instance["Set the output after restarting"];
            nUpDownOutputValue.Title = Translation.dictionary.Instance["Value"];
            checkBoxStateKeep.Content = Translation.dictionary.Instance["keepState"];

            // appObjects must be assigned before FillDeviceCombo, which reads it.
            appObjects = ClientSide.Instance.CurrentAppObjects;
            FillDeviceCombo();
        }


        /// <summary>
        /// Builds the control and then loads a saved reaction. this() runs first, so the device
        /// combo is already filled when the setter tries to select items in it.
        /// </summary>
        public DeviceCommandControl(CommandReaction cr) : this()
        {
            NewCommandReaction = cr;
        }

        //ucitava sve devajse
        public void FillDeviceCombo()
        {
            // A null object list leaves the device combo empty. Only CommonSystem objects are
            // listed here; SystemElem children appear in the element combo. Items are appended
            // without clearing.
            if (appObjects == null) { return; }
            foreach (var item in appObjects)
            {
                if (item is CommonSystem)
                {
                    nComboBoxCommonSystem.Items.Add(item);
                }

            }

        }

        private void nComboBoxCommonSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A device choice resets the target to the device itself; the element combo then lets
            // the user narrow it down.
            selectedDevice = nComboBoxCommonSystem.SelectedValue as AppObject;
            FillElementCombo(selectedDevice);
            SetOrdersListFor(selectedDevice);

        }

        /// <summary>
        /// Hides every parameter panel and reloads the command combo from selectedDevice, not from
        /// the parameter, so that field must be set first. Items are added in PossibleOrders order.
        /// Item i therefore matches PossibleOrders.ToList()[i], which the getter and the command
        /// handler both rely on.
        /// </summary>
        private void SetOrdersListFor(AppObject dev)
        {
            stackPanelCommandOutput.Visibility = System.Windows.Visibility.Collapsed;
            stackPanelCommandValue.Visibility = System.Windows.Visibility.Collapsed;
            stackPanelCommandValueLK4.Visibility = System.Windows.Visibility.Collapsed;
            spUniteMessage.Visibility = System.Windows.Visibility.Collapsed;
            spUniteSubscriptions.Visibility = System.Windows.Visibility.Collapsed;
            nComboBoxCommand.Items.Clear();
            if (selectedDevice.PossibleOrders != null)
            {
                foreach (var item in selectedDevice.PossibleOrders)
                {
                    nComboBoxCommand.Items.Add(item.ToString());
                }
            }
            // An object without orders leaves an empty, disabled command combo.
            nComboBoxCommand.IsEnabled = nComboBoxCommand.Items.Count > 0;
        }

        /// <summary>
        /// Collects all descendants of an object, depth first, by matching SystemElem.ParentId.
        /// Example: device 1, element 2 with parent 1, element 3 with parent 2 gives [2, 3]. An
        /// element that has no children adds nothing through the recursion.
        /// </summary>
        private List<AppObject> AddAllChildren(long mainDeviceId)
        {
            var elems = new List<AppObject>();
            var chl = appObjects.Where(x => (x as SystemElem) != null && (x as SystemElem).ParentId == mainDeviceId).ToList();
            if (chl != null)
            {
                foreach (var ch in chl)
                {
                    // Skips an element whose Id is already in this call's list before appending
                    // its own descendants.
                    if (!elems.Any(x => x.Id == ch.Id)) { elems.Add(ch); }
                    elems.AddRange(AddAllChildren(ch.Id));
                }
            }
            return elems;
        }
        /// <summary>
        /// Rebuilds the element combo for a device. It lists the device's descendants that have at
        /// least one order, preceded by the "-||-" entry when the device itself has orders.
        /// </summary>
        private void FillElementCombo(AppObject dev)
        {
            spUniteMessage.Visibility = System.Windows.Visibility.Collapsed;
            spUniteSubscriptions.Visibility = System.Windows.Visibility.Collapsed;
            // The combo is enabled even when no entry is added.
            nComboBoxSystemElem.IsEnabled = true;

            nComboBoxSystemElem.Items.Clear();
            if (dev.PossibleOrders != null && dev.PossibleOrders.Count() > 0)
            {
                nComboBoxSystemElem.Items.Add("-||-"); //Za sistem u celini
            }

            // Elements without orders are left out, since choosing them would leave the command
            // combo empty.
            var allElems = AddAllChildren(dev.Id);
            if (allElems != null)
            {
                foreach (var ch in allElems)
                {
                    if (ch.PossibleOrders != null && ch.PossibleOrders.Count() > 0)
                    {
                        nComboBoxSystemElem.Items.Add(ch);
                    }
                }
            }

        }

        private void nComboBoxSystemElem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An AppObject selection targets that element. The "-||-" string, or a cleared
            // selection, falls back to the device chosen in the first combo.
            if (nComboBoxSystemElem.SelectedValue is AppObject)
            {
                selectedDevice = nComboBoxSystemElem.SelectedValue as AppObject;
            }
            else
            {
                selectedDevice = nComboBoxCommonSystem.SelectedValue as AppObject;
            }
            SetOrdersListFor(selectedDevice);
        }

        /// <summary>
        /// Builds the reaction from the current selections. It sets the object id and display name,
        /// takes the order by command index, copies the visible panel values into the order, and
        /// then passes the result through controlCommandReaction.
        /// </summary>
        public CommandReaction NewCommandReaction
        {
            get
            {
                // Created only when neither the setter nor an earlier get has supplied one, so
                // repeated reads update the same object.
                if (commandReaction == null) { commandReaction = new AppObjectCommandReaction(); }
                if (selectedDevice != null)
                {
                    commandReaction.AppObjectId = selectedDevice.Id;
                    // A device is named by itself. An element gets its top parent's name in
                    // parentheses, e.g. element "Door" under device "Panel" gives "Door (Panel) "
                    // with a trailing space. An element with no parent found uses its own name.
                    if (selectedDevice is CommonSystem)
                    { commandReaction.DevName = selectedDevice.Name.Trim(); }
                    else if (selectedDevice is SystemElem)
                    {
                        AppObject lasParDev = Tools.FindLastParent(selectedDevice as SystemElem, appObjects);
                        if (lasParDev != null)
                        {
                            commandReaction.DevName = selectedDevice.Name.Trim() + " (" + lasParDev.Name.Trim() + ") ";
                        }
                        else
                        {
                            commandReaction.DevName = selectedDevice.Name.Trim();
                        }

                    }
                }


                // The index maps into selectedDevice.PossibleOrders in the order SetOrdersListFor
                // listed them. With no command selected, OrderToExecute keeps whatever it held,
                // e.g. the order loaded by the setter.
                if (nComboBoxCommand.SelectedIndex > -1)
                {
                    commandReaction.OrderToExecute = selectedDevice.PossibleOrders.ToList()[nComboBoxCommand.SelectedIndex];
                }
                // Numeric and offset orders take their value from their own up-down controls.
                if (commandReaction.OrderToExecute is NumericOrder)
                {

                    (commandReaction.OrderToExecute as NumericOrder).Value = nUpDownCommandValue.Value;

                }

                if (commandReaction.OrderToExecute is OffsetOrder)
                {

                    (commandReaction.OrderToExecute as OffsetOrder).Value = nUpDownCommandValueLK4.Value;

                }
                // The output value comes from its own up-down control. The Enable and Keep flags
                // are stored as 1 or 0 rather than as booleans.
                if (commandReaction.OrderToExecute is EnableAfterRestartOrder)
                {
                    (commandReaction.OrderToExecute as EnableAfterRestartOrder).Value = nUpDownOutputValue.Value;
                    // A checked box writes 1. An unchecked box writes 0.
                    if (checkBoxAfterRestartEnable.IsChecked == true)
                    {
                        (commandReaction.OrderToExecute as EnableAfterRestartOrder).Enable = 1;
                    }
                    else
                    {
                        (commandReaction.OrderToExecute as EnableAfterRestartOrder).Enable = 0;
                    }
                    // Same mapping for the keep-state flag: checked gives 1, unchecked gives 0.
                    if (checkBoxStateKeep.IsChecked == true)
                    {
                        (commandReaction.OrderToExecute as EnableAfterRestartOrder).Keep = 1;
                    }
                    else
                    {
                        (commandReaction.OrderToExecute as EnableAfterRestartOrder).Keep = 0;
                    }
                }

                // Only one branch of this else-if chain runs. The timed PIN order is tested before
                // the plain PIN order, and its hours, minutes, seconds, declared flag and PIN all
                // come from the timed option control.
                if (commandReaction.OrderToExecute is PinRequiredWitTimePeriodOrder)
                {
                    (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).Hours = pinRequiredWithTimePeriodOptionControl.timeControl.Hours;
                    (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).Minutes = pinRequiredWithTimePeriodOptionControl.timeControl.Minute;
                    (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).Seconds = pinRequiredWithTimePeriodOptionControl.timeControl.Seconds;
                    (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).CodeWithPrefixIsDeclared = pinRequiredWithTimePeriodOptionControl.cbPasswordIsDeclared.IsChecked.Value;

                    (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).CodeWithPrefix =
                        pinRequiredWithTimePeriodOptionControl.passwordControl.textBox_Value.Password;

                }
                else if (commandReaction.OrderToExecute is PinRequiredOrder)
                {
                    (commandReaction.OrderToExecute as PinRequiredOrder).CodeWithPrefixIsDeclared = pinRequiredOptionControl.cbPasswordIsDeclared.IsChecked.Value;

                    (commandReaction.OrderToExecute as PinRequiredOrder).CodeWithPrefix =
                        pinRequiredOptionControl.passwordControl.textBox_Value.Password;

                }
                else if (commandReaction.OrderToExecute is TimeSetOrder)
                {
                    (commandReaction.OrderToExecute as TimeSetOrder).TimeFromServer = true;
                }
                else if (commandReaction.OrderToExecute is AmbientRangeSelectedOrder)
                {
                    (commandReaction.OrderToExecute as AmbientRangeSelectedOrder).SelectedValueId = ((Tuple<uint, string>)nComboBoxChooseAudio.SelectedValue).Item1;
                }
                else if (commandReaction.OrderToExecute is UniteSendBaseMessageOrder)
                {
                    // The Unite orders are swapped for the order field, which holds the object the
                    // message dialog edited, or the saved order restored by the command handler.
                    commandReaction.OrderToExecute = order;
                }
                else if (commandReaction.OrderToExecute is UniteSubscriptionsOrder)
                {
                    commandReaction.OrderToExecute = order;
                }
                // The reaction is handed to the inner control and read back from it. The `as` cast
                // gives null if that control returns anything other than an
                // AppObjectCommandReaction.
                controlCommandReaction.NewCommandReaction = commandReaction;
                commandReaction = controlCommandReaction.NewCommandReaction as AppObjectCommandReaction;
                return commandReaction;
            }
            // Loads a saved reaction into the combos: the device, or the element and its top
            // parent, then the command, then the inner control. An id matching no application
            // object leaves the device and element combos as they are.
            set
            {
                commandReaction = value as AppObjectCommandReaction;

                AppObject device = appObjects.Where(appOb => appOb.Id == commandReaction.AppObjectId).FirstOrDefault();
                if (device != null)
                {
                    if (device is CommonSystem)
                    {
                        // For a whole-device target, the device is selected and the "-||-" entry
                        // is chosen when it leads the element combo, so the device itself stays
                        // the target.
                        NComboBox.SelectItemById(nComboBoxCommonSystem, device.Id);

                        if (nComboBoxSystemElem.Items.Count > 0)
                        {
                            if (nComboBoxSystemElem.Items[0] != null && nComboBoxSystemElem.Items[0].ToString() == "-||-")
                            {
                                nComboBoxSystemElem.SelectedIndex = 0;
                            }
                        }
                    }
                    else
                    {

                        // For an element, the top parent is selected and the element combo is
                        // refilled for it explicitly. The element can then be found by id in that
                        // combo.
                        var parentDevice = Tools.FindLastParent(device as SystemElem, appObjects);
                        if (parentDevice != null)
                        {
                            NComboBox.SelectItemById(nComboBoxCommonSystem, parentDevice.Id);
                            FillElementCombo(parentDevice);
                        }
                        NComboBox.SelectItemById(nComboBoxSystemElem, device.Id);

                    }
                }

                if (commandReaction.OrderToExecute != null)
                {
                    // The command is matched by ToString text, the same text SetOrdersListFor put
                    // into the combo.
                    NComboBox.SelectItem(nComboBoxCommand, commandReaction.OrderToExecute.ToString());
                }

                controlCommandReaction.NewCommandReaction = commandReaction;
                // SetControls runs after the inner control has received the reaction it should
                // display.
                controlCommandReaction.SetControls();
            }
        }

        /// <summary>
        /// Picks the order at the selected command index and shows its parameter panel. Min and Max
        /// come from the order. Values, PINs and labels come first from the order and are then
        /// overwritten from commandReaction when it already holds an order of the same type. This
        /// lets a loaded reaction's saved values reappear.
        /// </summary>
        private void nComboBoxCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            stackPanelCommandOutput.Visibility = Visibility.Collapsed;
            spUniteMessage.Visibility = Visibility.Collapsed;
            spUniteSubscriptions.Visibility = Visibility.Collapsed;
            if (nComboBoxCommand.SelectedIndex > -1)
            {
                order = selectedDevice.PossibleOrders.ToList()[nComboBoxCommand.SelectedIndex];
                if (order is NumericOrder)
                {
                    stackPanelCommandValue.Visibility = System.Windows.Visibility.Visible;
                    nUpDownCommandValue.Min = (order as NumericOrder).Min;
                    nUpDownCommandValue.Max = (order as NumericOrder).Max;
                    if (commandReaction != null && commandReaction.OrderToExecute is NumericOrder)
                    {
                        nUpDownCommandValue.Value = (commandReaction.OrderToExecute as NumericOrder).Value;
                    }
                }
                else if (order is OffsetOrder)
                {
                    stackPanelCommandValueLK4.Visibility = System.Windows.Visibility.Visible;
                    nUpDownCommandValueLK4.Min = (order as OffsetOrder).Min;
                    nUpDownCommandValueLK4.Max = (order as OffsetOrder).Max;
                    if (commandReaction != null && commandReaction.OrderToExecute is OffsetOrder)
                    {
                        nUpDownCommandValueLK4.Value = (commandReaction.OrderToExecute as OffsetOrder).Value;
                    }
                }
                else if (order is EnableAfterRestartOrder)
                {
                    stackPanelCommandOutput.Visibility = System.Windows.Visibility.Visible;

                    // The checkboxes reflect the order's own Enable and Keep flags, where 1 means
                    // checked.
                    checkBoxAfterRestartEnable.IsChecked = (order as EnableAfterRestartOrder).Enable == 1;
                    checkBoxStateKeep.IsChecked = (order as EnableAfterRestartOrder).Keep == 1;

                    nUpDownOutputValue.Min = (order as EnableAfterRestartOrder).Min;
                    nUpDownOutputValue.Max = (order as EnableAfterRestartOrder).Max;
                    if (commandReaction != null && commandReaction.OrderToExecute is EnableAfterRestartOrder)
                    {
                        nUpDownOutputValue.Value = (commandReaction.OrderToExecute as EnableAfterRestartOrder).Value;
                    }
                }
                else
                {
                    // The numeric and offset panels are collapsed only when the selected order is
                    // none of the three value types.
                    stackPanelCommandValue.Visibility = System.Windows.Visibility.Collapsed;
                    stackPanelCommandValueLK4.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Resets the PIN and audio controls before the second chain shows the one the
                // selected order needs.
                nComboBoxChooseAudio.Visibility = Visibility.Collapsed;
                pinRequiredOptionControl.Visibility = Visibility.Collapsed;
                pinRequiredWithTimePeriodOptionControl.Visibility = Visibility.Collapsed;
                // The timed PIN panel is filled from the order's defaults first. The saved
                // reaction's values then replace them when the reaction holds the same order type.
                if (order is PinRequiredWitTimePeriodOrder)
                {
                    pinRequiredOptionControl.Visibility = Visibility.Collapsed;
                    pinRequiredWithTimePeriodOptionControl.Visibility = Visibility.Visible;

                    pinRequiredWithTimePeriodOptionControl.cbPasswordIsDeclared.IsChecked =
                        (order as PinRequiredWitTimePeriodOrder).CodeWithPrefixIsDeclared;

                    pinRequiredWithTimePeriodOptionControl.timeControl.Hours = (order as PinRequiredWitTimePeriodOrder).Hours;
                    pinRequiredWithTimePeriodOptionControl.timeControl.Minute = (order as PinRequiredWitTimePeriodOrder).Minutes;
                    pinRequiredWithTimePeriodOptionControl.timeControl.Seconds = (order as PinRequiredWitTimePeriodOrder).Seconds;

                    pinRequiredWithTimePeriodOptionControl.passwordControl.textBox_Value.Password = (order as PinRequiredWitTimePeriodOrder).CodeWithPrefix;

                    if (commandReaction != null && commandReaction.OrderToExecute is PinRequiredWitTimePeriodOrder)
                    {
                        pinRequiredWithTimePeriodOptionControl.cbPasswordIsDeclared.IsChecked =
                            (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).CodeWithPrefixIsDeclared;


                        pinRequiredWithTimePeriodOptionControl.timeControl.Hours = (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).Hours;
                        pinRequiredWithTimePeriodOptionControl.timeControl.Minute = (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).Minutes;
                        pinRequiredWithTimePeriodOptionControl.timeControl.Seconds = (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).Seconds;

                        pinRequiredWithTimePeriodOptionControl.passwordControl.textBox_Value.Password = (commandReaction.OrderToExecute as PinRequiredWitTimePeriodOrder).CodeWithPrefix;
                    }
                }
                else if (order is PinRequiredOrder)
                {
                    pinRequiredOptionControl.Visibility = Visibility.Visible;
                    pinRequiredWithTimePeriodOptionControl.Visibility = Visibility.Collapsed;

                    pinRequiredOptionControl.cbPasswordIsDeclared.IsChecked = (order as PinRequiredOrder).CodeWithPrefixIsDeclared;
                    pinRequiredOptionControl.passwordControl.textBox_Value.Password = (order as PinRequiredOrder).CodeWithPrefix;

                    if (commandReaction != null && commandReaction.OrderToExecute is PinRequiredOrder)
                    {
                        pinRequiredOptionControl.cbPasswordIsDeclared.IsChecked = (commandReaction.OrderToExecute as PinRequiredOrder).CodeWithPrefixIsDeclared;
                        pinRequiredOptionControl.passwordControl.textBox_Value.Password = (commandReaction.OrderToExecute as PinRequiredOrder).CodeWithPrefix;
                    }
                }
                else if (order is AmbientRangeSelectedOrder)
                {
                    // The audio choices come from the selected object when it implements
                    // IRangeAmbient; otherwise the list is empty. Each tuple pairs an id (Item1)
                    // with a text.
                    List<Tuple<uint, string>> rangeList = new List<Tuple<uint, string>>();

                    IRangeAmbient device = selectedDevice as IRangeAmbient;
                    if (device != null)
                    {
                        rangeList = device.GetRemoteRange();
                    }
                    // The chained assignment also sets this control's own Visibility to Visible.
                    nComboBoxChooseAudio.Visibility = Visibility = Visibility.Visible;
                    nComboBoxChooseAudio.ItemsSource = rangeList;
                    if (commandReaction != null && commandReaction.OrderToExecute is AmbientRangeSelectedOrder)
                    {
                        // Inside this block, order names the saved reaction's order; its
                        // SelectedValueId picks the tuple with the same Item1, or no item if none
                        // matches.
                        var order = (commandReaction.OrderToExecute as AmbientRangeSelectedOrder);

                        nComboBoxChooseAudio.SelectedItem = rangeList.Where(x => x.Item1 == order.SelectedValueId).FirstOrDefault();
                    }
                }
                else if (order is UniteSendBaseMessageOrder)
                {
                    spUniteMessage.Visibility = Visibility.Visible;
                    // The "(NotSet)" label marks a missing message; IsUniteMessageAdded compares
                    // against exactly this text.
                    btnUniteMessage.BtnContent = "(" + Translation.dictionary.Instance["NotSet"] + ")";
                    if (commandReaction != null && commandReaction.OrderToExecute is UniteSendBaseMessageOrder)
                    {
                        var ord = (commandReaction.OrderToExecute as UniteSendBaseMessageOrder);
                        // The saved order replaces the fresh one, so the dialog edits the saved
                        // message and the getter returns it.
                        order = ord;
                        btnUniteMessage.BtnContent = Translation.dictionary.Instance[ord.MessageType.ToString()];
                    }
                }
                else if (order is UniteSubscriptionsOrder)
                {
                    spUniteSubscriptions.Visibility = Visibility.Visible;
                    // Same pattern for subscriptions: "(NotSet)" until set, "IsSet" once a saved
                    // subscriptions order is restored.
                    btnUniteSubscriptions.BtnContent = "(" + Translation.dictionary.Instance["NotSet"] + ")";
                    if (commandReaction != null && commandReaction.OrderToExecute is UniteSubscriptionsOrder)
                    {
                        var ord = (commandReaction.OrderToExecute as UniteSubscriptionsOrder);
                        order = ord;
                        btnUniteSubscriptions.BtnContent = Translation.dictionary.Instance["IsSet"];
                    }
                }
                else
                {
                    spUniteMessage.Visibility = Visibility.Collapsed;
                    spUniteSubscriptions.Visibility = Visibility.Collapsed;
                    pinRequiredOptionControl.Visibility = Visibility.Collapsed;
                    pinRequiredWithTimePeriodOptionControl.Visibility = Visibility.Collapsed;
                    nComboBoxChooseAudio.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Checks only the PIN panel that is visible. With the PIN-declared box checked, fewer than
        /// 4 characters fails: "123" returns false, "1234" returns true. An unchecked box or a
        /// hidden panel passes.
        /// </summary>
        public bool checkIfDataIsValid()
        {
            if (pinRequiredOptionControl.Visibility == System.Windows.Visibility.Visible)
            {
                if (pinRequiredOptionControl.cbPasswordIsDeclared.IsChecked == true && pinRequiredOptionControl.passwordControl.textBox_Value.Password.Length < 4)
                {
                    //ukoliko je cekirano da je pin potrebno  a nista nije uneseno samo provera da l je komanda je pin
                    return false;
                }
            }
            else if (pinRequiredWithTimePeriodOptionControl.Visibility == System.Windows.Visibility.Visible)
            {
                if (pinRequiredWithTimePeriodOptionControl.cbPasswordIsDeclared.IsChecked == true && pinRequiredWithTimePeriodOptionControl.passwordControl.textBox_Value.Password.Length < 4)
                {
                    //ukoliko je cekirano da je pin potrebno  a nista nije uneseno samo provera da l je komanda je pin
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True until the device combo holds an AppObject; the element combo is not checked.
        /// </summary>
        public bool IsSystemEmpty()
        {
            bool ret = true;
            if (nComboBoxCommonSystem.SelectedValue is AppObject)
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// True while no command is selected, index -1.
        /// </summary>
        public bool IsCommandEmpty()
        {
            bool ret = true;
            if (nComboBoxCommand.SelectedIndex > -1)
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Fails only when the audio combo is shown and nothing is selected; the getter's tuple
        /// cast needs a selected item.
        /// </summary>
        public bool IsChooseAudio()
        {
            if (nComboBoxChooseAudio.Visibility == Visibility.Visible && nComboBoxChooseAudio.SelectedIndex == -1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Fails while the message panel is visible and the button still shows the "(NotSet)"
        /// label. Any other label counts as a message being present.
        /// </summary>
        public bool IsUniteMessageAdded()
        {
            if (spUniteMessage.Visibility == Visibility.Visible && btnUniteMessage.BtnContent == "(" + Translation.dictionary.Instance["NotSet"] + ")")
                return false;
            else
                return true;
        }
        /// <summary>
        /// Same label test for the subscriptions panel.
        /// </summary>
        public bool IsUniteSubscriptionAdded()
        {
            if (spUniteSubscriptions.Visibility == Visibility.Visible && btnUniteSubscriptions.BtnContent == "(" + Translation.dictionary.Instance["NotSet"] + ")")
                return false;
            else
                return true;
        }

        /// <summary>
        /// Opens the dialog for the current order. Only a true result relabels the button, with the
        /// translated message type read from the same order object; the getter later places that
        /// object into the reaction.
        /// </summary>
        private void btnUniteMessage_Click(object sender, RoutedEventArgs e)
        {
            var wind = CommandWindow.ObtainWindow(order as UniteSendBaseMessageOrder, appObjects);
            if (wind != null)
            {
                var result = wind.Handle();
                if (result == true)
                {
                    UniteSendBaseMessageOrder orderr = order as UniteSendBaseMessageOrder;
                    btnUniteMessage.BtnContent = Translation.dictionary.Instance[orderr.MessageType.ToString()];
                }
            }
        }

        /// <summary>
        /// Opens the subscriptions dialog for the current order. A true result marks the button
        /// "IsSet", which makes IsUniteSubscriptionAdded pass.
        /// </summary>
        private void btnUniteSubscriptions_Click(object sender, RoutedEventArgs e)
        {
            var wind = CommandWindow.ObtainWindow(order as UniteSubscriptionsOrder, appObjects);
            if (wind != null)
            {
                var result = wind.Handle();
                if (result == true)
                {
                    btnUniteSubscriptions.BtnContent = Translation.dictionary.Instance["IsSet"];
                }
            }
        }
    }
}
