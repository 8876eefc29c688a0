/*
 * Shows order buttons for the selected application objects. The selection arrives through the
 * SelectedElements dependency property, and each button's command passes an order kind to
 * OrderClicked, which runs that order against the whole selection.
 */
using Calsavex.NIS.Client.ConfigControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for DeviceOperations.xaml
    /// </summary>
    public partial class DeviceOperations : System.Windows.Controls.UserControl
    {
        public static readonly DependencyProperty SelectedElementsProperty = DependencyProperty.Register("SelectedElements", typeof(List<AppObject>), typeof(DeviceOperations), new PropertyMetadata(null));
        public RelayCommand OrderClickedCmd { get; private set; }

        public DeviceOperations()
        {
            InitializeComponent();
            // The control is its own data context, so its markup can bind to OrderClickedCmd and
            // SelectedElements directly.
            this.DataContext = this;
            this.OrderClickedCmd = new RelayCommand(this.OrderClicked);
        }

        private void OrderClicked(object orderKindObj)
        {
            var orderKind = (OrderKind)orderKindObj;
            // Requires a non-empty selection whose first object offers this kind; the order object
            // taken from that first element is applied to every selected element.
            GlobalMethods.DoOrder(
                SelectedElements.First().PossibleOrders.First(
                    x => x.Kind == orderKind), SelectedElements);
        }

        public List<AppObject> SelectedElements
        {
            get { return (List<AppObject>)GetValue(SelectedElementsProperty); }
            set { SetValue(SelectedElementsProperty, value); }
        }
    }
}
