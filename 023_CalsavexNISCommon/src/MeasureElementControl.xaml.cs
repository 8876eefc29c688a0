/*
 * A WPF user control lists measure results and narrows them by a search text. InitControl binds
 * the given collection to the list box and sets GeneralFilter on its default collection view. Each
 * edit in the search box stores the text, sets the filter again and refreshes the view. The filter
 * keeps results whose name contains the text, ignoring case.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Calsavex.NIS.Common.Essential.MeasureData;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for MeasureElementControl.xaml
    /// </summary>
    public partial class MeasureElementControl: CustomControls.UserControlWithNotifyPropChanged
    {
        private ObservableCollection<MeasureResult> measureList = new ObservableCollection<MeasureResult>();

        private bool measure;
        public ICollectionView View { get; set; }

        public MeasureElementControl()
        {
            InitializeComponent();
            txtBlockTitle.Text = Translation.dictionary.Instance["Measure data"];
            tbSearchMeasure.Watermark = Translation.dictionary.Instance["Measure type"];
        }

        public void InitControl(ObservableCollection<MeasureResult> list)
        {
            MeasureList = list;

            NLogList.ItemsSource = MeasureList;
            // The default view is shared by every binding to the same collection object, so this
            // filter also affects other controls bound to it.
            View = CollectionViewSource.GetDefaultView(NLogList.ItemsSource);
            if (View != null)
            {
                View.Filter = GeneralFilter;
            }
        }
        private string SelectedMeasureText = "";
        public double GetListViewItemHeight()
        {
            // Returns the fixed fallback height while no item containers exist yet or the list is
            // empty.
            if (NLogList.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated || NLogList.Items.Count <= 0 || NLogList.ItemContainerGenerator.ContainerFromItem(NLogList.Items[0]) == null)
                return 87.5;
            // Reads the height from the first visual child of the first item's container.
            Border visualChild = VisualTreeHelper.GetChild((ListBoxItem)NLogList.ItemContainerGenerator.ContainerFromItem(NLogList.Items[0]), 0) as Border;
            return visualChild.ActualHeight;
        }

        public bool CanMeasure { get => measure; set { measure = value; OnPropertyChanged(); } }
        /// <summary>
        /// Reads and writes the text box directly, so unlike the other two properties it raises no
        /// change notification.
        /// </summary>
        public string ResultText { get => tbResult.Text; set => tbResult.Text = value; }
        public ObservableCollection<MeasureResult> MeasureList { get => measureList; set { measureList = value; OnPropertyChanged(); } }

        private void tbSearchMeasure_TextChanged(object sender, TextChangedEventArgs e)
        {
            SelectedMeasureText = ((TextBox)sender).Text;
            View = CollectionViewSource.GetDefaultView(NLogList.ItemsSource);
            if (View != null)
            {
                View.Filter = GeneralFilter;
            }
            View?.Refresh();
        }

        private bool GeneralFilter(object ob)
        {
            MeasureResult data = ob as MeasureResult;
            if (data != null)
            {
                // Empty or whitespace-only search text shows every result.
                if (string.IsNullOrWhiteSpace(SelectedMeasureText))
                    return true;

                // For example, the search text "vol" keeps a result named "Voltage", because the
                // comparison ignores case and the text may appear anywhere in the name.
                return data.Name.IndexOf(SelectedMeasureText, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            // Items that are not MeasureResult are always hidden.
            return false;
        }
    }
}
