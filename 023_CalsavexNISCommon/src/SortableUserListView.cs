/*
 * ListView that sorts its rows through column header clicks. Each header cycles through ascending,
 * descending and back to the default order of newest login first. The last header and direction
 * are remembered between calls. Sorting works on the default collection view of the items, so
 * every view sharing that source sees the new order.
 */
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    public class SortableUserListView : ListView
    {
        /// <summary>
        /// Null means no column is currently sorted, so the next click on any header starts at
        /// ascending.
        /// </summary>
        GridViewColumnHeader lastHeaderClicked = null;
        System.ComponentModel.ListSortDirection lastDirection = System.ComponentModel.ListSortDirection.Ascending;
        public void GridViewColumnHeaderClicked(GridViewColumnHeader clickedHeader)
        {
            if (clickedHeader != null)
            {
                // Padding headers fill the space right of the last column and have no column to
                // sort.
                if (clickedHeader.Role != GridViewColumnHeaderRole.Padding) {

                    System.ComponentModel.ListSortDirection dir = System.ComponentModel.ListSortDirection.Ascending;

                    //new col clicked
                    if (clickedHeader != lastHeaderClicked)
                    {                       
                        dir = System.ComponentModel.ListSortDirection.Ascending;
                        // The header's Tag must hold the bound property path; a null Tag throws
                        // here.
                        string colname = clickedHeader.Tag.ToString();
                        Sort(colname, dir);
                        clickedHeader.Column.HeaderTemplate = FindResource("HeaderTemplateArrowUp") as System.Windows.DataTemplate;
                        lastHeaderClicked = clickedHeader;

                    } else
                    {
                        
                        //Ascending
                        if (lastDirection == System.ComponentModel.ListSortDirection.Ascending)
                        {
                            // Reached on the second click of the same header.
                            dir = System.ComponentModel.ListSortDirection.Descending;
                            string colname = clickedHeader.Tag.ToString();
                            Sort(colname, dir);
                            clickedHeader.Column.HeaderTemplate = FindResource("HeaderTemplateArrowDown") as System.Windows.DataTemplate;
                            lastHeaderClicked = clickedHeader;
                        }
                        //default sorting
                        else
                        {
                            // The third click restores the default order and clears both the arrow
                            // and the last header. Tracing it: ascending, then descending, then
                            // default, so a fourth click starts again at ascending.
                            dir = System.ComponentModel.ListSortDirection.Descending;
                            string colname = "ConnectedUser.LoginDate";
                            Sort(colname, dir);
                            clickedHeader.Column.HeaderTemplate = null;
                            lastHeaderClicked = null;
                        }
                    }

                    lastDirection = dir;
                }
            }
        }


        void Sort(string sortBy, System.ComponentModel.ListSortDirection direction)
        {
            // A bound ItemsSource wins; otherwise the Items collection itself is sorted.
            System.Collections.IEnumerable itemsSource = ItemsSource ?? Items;

            var dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(itemsSource);

            // Clearing first keeps a single sort key, so sorts never stack across columns.
            dataView.SortDescriptions.Clear();
            System.ComponentModel.SortDescription sd = new System.ComponentModel.SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

    }

}
