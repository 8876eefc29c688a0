/*
 * A page picker: a list box is bound to the list of page numbers 1..maxPage, and each change of
 * its selection is raised again as the bubbling routed event SelectionChanged.
 * SetMaxPageAndSelectItem rebuilds the list only when the maximum differs from the last one it
 * built. It detaches the list box handler while it sets the selection, so a selection made from
 * code raises no event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    public partial class ChangePageControl : UserControl
    {
        /// <summary>
        /// Starts at zero, so a first call with maxPage 0 skips the rebuild and leaves the list
        /// empty.
        /// </summary>
        int prevMaxPage;
        public List<int> ListPage { get; set; }
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
"ChangeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ChangePageControl));
        public event RoutedEventHandler SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }
        private void listBoxPage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent));
        }
        public ChangePageControl()
        {
            InitializeComponent();
            ListPage = new List<int>();
            listBoxPage.ItemsSource = ListPage;
            listBoxPage.SelectionChanged += listBoxPage_SelectionChanged;
        }

        public void SetMaxPageAndSelectItem(int maxPage,int selectItem)
        {
          listBoxPage.SelectionChanged -= listBoxPage_SelectionChanged;
            if (prevMaxPage != maxPage)
            {
                ListPage.Clear();
                for (int page = 1; page <= maxPage; page++)
                    ListPage.Add(page);
                listBoxPage.Items.Refresh();
                prevMaxPage = maxPage;
            }
            // A requested page above the maximum is clamped; for example (maxPage 10, selectItem
            // 12) selects 10.
            listBoxPage.SelectedItem = (selectItem <= maxPage) ? selectItem :  maxPage;
            listBoxPage.SelectionChanged += listBoxPage_SelectionChanged;

            
        }
    }
}
