/*
 * Lets the user edit a unite-subscriptions order in a modal dialog. The constructor snapshots the
 * incoming order. OK keeps the dialog result true only when the Order field then differs from that
 * snapshot, and on success Handle copies the view model's order into Order. ToString reports a
 * translated Set or NotSet label using the same comparison.
 */
using Calsavex.NIS.Common;
using Translation;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for UniteSubscriptionsWindow.xaml
    /// </summary>
    public partial class UniteSubscriptionsWindow : CommandWindow
    {
        public UniteSubscriptionsOrder Order;
        UniteSubscriptionsOrder OrderOld;
        bool isChanged;
        UniteSubscriptionsViewModel viewmodel;
        public UniteSubscriptionsWindow()
        {
            InitializeComponent();
        }

        public UniteSubscriptionsWindow(UniteSubscriptionsOrder o) : this()
        {
            Order = o;
            // This deep copy is the baseline that ToString and the OK handler compare against.
            OrderOld = Cloner.CloneObject(Order);

            viewmodel = new UniteSubscriptionsViewModel(o);
            buttonOK.IsEnabled = false;
            this.Title = dictionary.Instance["ManageUniteSubscriptions"];
            isChanged = false;

            this.DataContext = viewmodel;
        }

        public override string ToString()
        {
            if (OrderOld.CompareTo(Order) == 0)
            {
                return dictionary.Instance["NotSet"];
            }
            else
            {
                return dictionary.Instance["Set"];
            }
        }

        internal override bool Handle()
        {
            bool? res = ShowDialog();
            if(res == true)
            {
                // Order is reassigned only after the dialog returns true; a false or null result
                // leaves the field untouched.
                Order = viewmodel.Order;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.MakeOrders();
            // Setting DialogResult closes the dialog. When Order still equals the snapshot, the
            // dialog closes with false, so Handle reports no change.
            this.DialogResult = OrderOld.CompareTo(Order) != 0;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
