/*
 * Lets a user edit PIN-code options for a set of orders in a dialog. The two-argument constructor
 * builds one option control per supported order in stackPanelMain, with that order as the
 * control's DataContext. It then fills the controls from a second list of saved settings, matched
 * by Kind. On OK the entered PIN lengths are checked, the control values are written back into the
 * order objects of the first list, and that same list is exposed through orderSettings. Cancel
 * leaves the order objects unchanged and orderSettings unset.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Calsavex.NIS.Common;
using System.Windows.Controls.Primitives;
using Calsavex.NIS.Common.ClientSide;
using System.Windows.Markup;

namespace Calsavex.NIS.Client
{
    public partial class OrderSettingsConfigurationWindow : ToolWindowBase
    {
        /// <summary>
        /// Set only by a successful OK. It then refers to the very list passed as possibleOrders,
        /// whose objects have been updated in place.
        /// </summary>
        public List<Order> orderSettings
        {
            get;
            set;
        }

        /// <summary>
        /// The orders that get controls. Its objects are both the DataContexts of those controls
        /// and the targets that setAllControls writes into.
        /// </summary>
        private List<Order> orders;

        public OrderSettingsConfigurationWindow()
        {
            InitializeComponent();
            // The title is cleared, and the header label below carries the translated caption
            // instead.
            Title = string.Empty;

            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            labelHeader.Content=Translation.dictionary.Instance["Orders settings"];
            buttonOk.Content = Translation.dictionary.Instance["OK"];
        }

        public OrderSettingsConfigurationWindow(List<Order> possibleOrders,List<Order> settingOrder):this()
        {
            // orders must be assigned before DrawAllControl. The controls must exist before
            // selectValue runs, because it looks them up among stackPanelMain's children.
            orders = possibleOrders;
            DrawAllControl();
            selectValue(settingOrder);
        }

        private void DrawAllControl()
        {
            foreach (var order in orders)
            {
                // The time-period type is tested first and each branch ends with continue. So if
                // that type derives from PinRequiredOrder, its order still gets only the richer
                // control. Orders of any other type get no control and are left out of editing.
                if (order is PinRequiredWitTimePeriodOrder)
                {
                    var control = new PinRequiredWithTimePeriodOptionControl();
                    control.DataContext = order;
                    control.OrderOption.Content = order.ToString();
                    stackPanelMain.Children.Add(control);
                    continue;
                }
                if (order is PinRequiredOrder)
                {
                    var control = new PinRequiredOptionControl();
                    control.DataContext = order;
                    control.OrderOption.Content = order.ToString();
                    stackPanelMain.Children.Add(control);
                    continue;
                }
            }
        }

        /// <summary>
        /// Copies saved values into the widgets only, not into the DataContext orders, which change
        /// only in setAllControls. A saved entry is skipped when no control has its Kind, or when
        /// its type differs from its control's type.
        /// </summary>
        private void selectValue(List<Order> settingOrder)
        {
            foreach (var settOrder in settingOrder)
            {
                var OrderControl= getOrderFromControlByKind(settOrder.Kind);

                if (OrderControl is PinRequiredOptionControl)
                {
                    var tempOrder = OrderControl as PinRequiredOptionControl;
                    var tempSettOrder = settOrder as PinRequiredOrder;
                    if (tempSettOrder != null)
                    {
                        tempOrder.cbPasswordIsDeclared.IsChecked = tempSettOrder.CodeWithPrefixIsDeclared;
                        tempOrder.cbPasswordRequired.IsChecked = tempSettOrder.CodeWithPrefixIsRequired;
                        tempOrder.passwordControl.textBox_Value.Password = tempSettOrder.CodeWithPrefix;
                        continue;
                    }
                }

                if (OrderControl is PinRequiredWithTimePeriodOptionControl)
                {
                    var tempOrder = OrderControl as PinRequiredWithTimePeriodOptionControl;
                    var tempSettOrder = settOrder as PinRequiredWitTimePeriodOrder;
                    if (tempSettOrder != null)
                    {
                        tempOrder.cbPasswordIsDeclared.IsChecked = tempSettOrder.CodeWithPrefixIsDeclared;
                        tempOrder.cbPasswordRequired.IsChecked = tempSettOrder.CodeWithPrefixIsRequired;
                        tempOrder.passwordControl.textBox_Value.Password = tempSettOrder.CodeWithPrefix;
                        tempOrder.userCanSetTimePeriod.IsChecked = tempSettOrder.UserCanSetTimePeriod;
                        tempOrder.timeControl.Seconds = tempSettOrder.Seconds;
                        tempOrder.timeControl.Minute = tempSettOrder.Minutes;
                        tempOrder.timeControl.Hours = tempSettOrder.Hours;

                        continue;
                    }
                }
            
               
            }
        }

        /// <summary>
        /// Returns the first child whose DataContext is an Order of the given Kind, or null if
        /// there is none. When two orders share a Kind, the later control is never found.
        /// </summary>
        private UserControl getOrderFromControlByKind(OrderKind Kind)
        {
            foreach (var item in stackPanelMain.Children)
            {

                var control = item as UserControl;
                if (control!=null)
                {
                    var order = control.DataContext as Order;
                    if (order!=null&&order.Kind==Kind)
                    {
                        return control;
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// Fails when any control has its declared box both checked and enabled but a PIN shorter
        /// than four characters; for example "123" fails and "1234" passes. Unchecked or disabled
        /// boxes skip the check whatever the PIN holds.
        /// </summary>
        private bool ValidatePasswordLenght()
        {
            foreach (var child in stackPanelMain.Children)
            {
                if (child is PinRequiredWithTimePeriodOptionControl)
                {
                    if ((child as PinRequiredWithTimePeriodOptionControl).cbPasswordIsDeclared.IsChecked == true && (child as PinRequiredWithTimePeriodOptionControl).cbPasswordIsDeclared.IsEnabled)
                    {
                        if ((child as PinRequiredWithTimePeriodOptionControl).passwordControl.textBox_Value.Password == null) return false;
                        if ((child as PinRequiredWithTimePeriodOptionControl).passwordControl.textBox_Value.Password.Length < 4) return false;
                    }
                    continue;
                }

                if (child is PinRequiredOptionControl)
                {
                    if ((child as PinRequiredOptionControl).cbPasswordIsDeclared.IsChecked == true && (child as PinRequiredOptionControl).cbPasswordIsDeclared.IsEnabled)
                    {
                        if ((child as PinRequiredOptionControl).passwordControl.textBox_Value.Password == null) return false;
                        if ((child as PinRequiredOptionControl).passwordControl.textBox_Value.Password.Length < 4) return false;
                    }
                }
            }
            return true;
           
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // On a short PIN the dialog stays open and nothing is written back.
            if (!ValidatePasswordLenght())
            {
                MessageWindow.Show(Translation.dictionary.Instance["Pin code is too short"], MessageBoxButton.OK);
                return;
            }
            // The write-back must come before the list is exposed, so the caller sees the entered
            // values.
            setAllControls();
            orderSettings = orders;
            DialogResult = true;
        }

        /// <summary>
        /// Reads IsChecked.Value, so each check box must hold true or false here; a null
        /// (indeterminate) state would throw InvalidOperationException.
        /// </summary>
        private void setAllControls()
        {
            foreach (var item in stackPanelMain.Children)
            {

                if (item is PinRequiredOptionControl)
                {
                    var tempControl = item as PinRequiredOptionControl;
                    if (tempControl.DataContext is PinRequiredOrder)
                    {
                        var tempOrder=tempControl.DataContext as PinRequiredOrder;
                        tempOrder.CodeWithPrefixIsDeclared = tempControl.cbPasswordIsDeclared.IsChecked.Value;
                        tempOrder.CodeWithPrefixIsRequired = tempControl.cbPasswordRequired.IsChecked.Value;
                        tempOrder.CodeWithPrefix = tempControl.passwordControl.textBox_Value.Password;
                    }
                    continue;
                }

                if (item is PinRequiredWithTimePeriodOptionControl)
                {
                    var tempControl = item as PinRequiredWithTimePeriodOptionControl;
                    if (tempControl.DataContext is PinRequiredOrder)
                    {
                        var tempOrder = tempControl.DataContext as PinRequiredWitTimePeriodOrder;
                        tempOrder.CodeWithPrefixIsDeclared = tempControl.cbPasswordIsDeclared.IsChecked.Value;
                        tempOrder.CodeWithPrefixIsRequired = tempControl.cbPasswordRequired.IsChecked.Value;
                        tempOrder.CodeWithPrefix = tempControl.passwordControl.textBox_Value.Password;
                        tempOrder.UserCanSetTimePeriod = tempControl.userCanSetTimePeriod.IsChecked.Value;
                        tempOrder.Seconds = tempControl.timeControl.Seconds;
                        tempOrder.Minutes = tempControl.timeControl.Minute;
                        tempOrder.Hours = tempControl.timeControl.Hours;
                        continue;
                    }
                }                
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel skips setAllControls, so the order objects keep their previous values.
            DialogResult = false;
        }
    }
}
