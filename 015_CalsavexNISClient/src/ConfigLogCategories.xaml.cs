/*
 * Hosts the log category configuration dialog with a fixed 800x700 size and Cancel, Ok and Refresh
 * buttons. It builds a view model, optionally seeded with one category, and hands refresh and save
 * requests to that view model. When the category grid gains focus, any running or entered log type
 * search in the hosted category window is cleared, and then the grid's selected row becomes the
 * view model's selected category.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Events;

namespace Calsavex.NIS.Client
{
    public partial class ConfigLogCategories : Controls.CfgControlWithCategoryValidation
    {
        public ConfigLogCategories()
        {
            InitializeComponent();
            ViewModel = new ConfigLogCategoriesViewModel();
        }

        public ConfigLogCategories(LogCategory cat)
        {
            InitializeComponent();
            ViewModel = new ConfigLogCategoriesViewModel(cat);
        }

        /// <summary>
        /// Window title
        /// </summary>
        override public string WindowName
        {
            get
            {
                return Translation.dictionary.Instance["LogCategories"];
            }
        }
        public override Size WindowSize
        {
            get
            {
                return new Size(800, 700);
            }
        }

        public override Controls.EnumButtons WindowButtons
        {
            get
            {
                return Controls.EnumButtons.Cancel | Controls.EnumButtons.Ok | Controls.EnumButtons.Refresh;
            }
        }


        internal override void OnRefresh()
        {
            // SetElement is passed to the view model's refresh together with the grid, then reset
            // to null so a later refresh does not apply it again.
            ViewModel.Refresh(SetElement, categoryDataGrid);
            if (SetElement !=null)
                SetElement = null;
        }

        internal override void OnSave()
        {
            ViewModel.Save();
        }

        private void category_GotFocus(object sender, RoutedEventArgs e)
        {
            SetLastItem(sender);
        }

        private void SetLastItem(object sender)
        {
            // Cancelling and clearing the search before switching categories keeps the old filter
            // text from carrying over to the next category's log type list.
            if (catWindow.Content is LogCategoryWindow)
            {
                if (((LogCategoryWindow)catWindow.Content).logTypeSearchBox.IsSearching)
                {
                    ((LogCategoryWindow)catWindow.Content).logTypeSearchBox.Cancel();
                }
                ((LogCategoryWindow)catWindow.Content).logTypeSearchBox.ClearSearch();
            }

            var lcm = (sender as DataGrid).SelectedItem as LogCategoryWindowViewModel;
            // Reassigns only when the selected row is a category row whose Id differs from the
            // current one, so refocusing the same row leaves the selection untouched.
            if (lcm != null && lcm.LogCategory.Id != ViewModel.SelectedLogCategory.LogCategory.Id)
            {
                ViewModel.SelectedLogCategory = lcm;
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void categoryDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            
        }
    }
}
