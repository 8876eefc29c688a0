/*
 * A dialog that edits a UniteSendBaseMessageOrder through a UniteSendMessageViewModel and reports
 * through Handle whether the user saved a change. The order constructor keeps a clone of the
 * incoming order for comparison, sets the view model as the DataContext, and enables OK only while
 * the view model reports no errors. The view model loads the order on Loaded and is unloaded on
 * Unloaded.
 */
using System.Windows;

using Calsavex.NIS.Common;
using System.ComponentModel;

namespace Calsavex.NIS.Client.Unite
{
    /// <summary>
    /// Логика взаимодействия для UniteSendMessageWindow.xaml
    /// </summary>
    public partial class UniteSendMessageWindow : CommandWindow
    {
        public UniteSendBaseMessageOrder order;
        private UniteSendBaseMessageOrder orderOld;
        private UniteSendMessageViewModel viewmodel;
        private bool Edit;

        /// <summary>
        /// Only the order constructor creates the view model; the Loaded and Unloaded handlers need
        /// it.
        /// </summary>
        public UniteSendMessageWindow()
        {
            InitializeComponent();
            Loaded += OnLoad;
            Unloaded += OnUnload;
            Title = Translation.dictionary.Instance["Message sending window"];
        }

        /// <summary>
        /// Shows the second item of the selected message, or falls back to the base text while
        /// there is no view model.
        /// </summary>
        public override string ToString()
        {
            return viewmodel != null ? viewmodel.SelectedMessage.Item2 : base.ToString();
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            viewmodel.Unload();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            viewmodel.Load(order, Edit);
        }

        public UniteSendMessageWindow(UniteSendBaseMessageOrder o, bool edit = false) : this()
        {
            orderOld = o.CloneObject();
            order = o;
            Edit = edit;
            viewmodel = new UniteSendMessageViewModel();
            viewmodel.ErrorsChanged += OnError;
            DataContext = viewmodel;
        }

        private void OnError(object sender, DataErrorsChangedEventArgs e)
        {
            buttonOK.IsEnabled = !viewmodel.HasError;
        }

        /// <summary>
        /// Replaces order with the view model's selection only when the dialog returns true.
        /// </summary>
        internal override bool Handle()
        {
            if (ShowDialog() == true)
            {
                order = viewmodel.SelectedOrder;
                return true;
            }
            return false;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.Save();
            // DialogResult is true only if the saved order differs from the clone, so an unchanged
            // order makes Handle return false.
            DialogResult = orderOld.CompareTo(viewmodel.SelectedOrder) != 0;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
