/*
 * Sorts the list's default collection view by the property path stored in a clicked column
 * header's Tag. Each header cycles through ascending, then descending, then back to a default
 * order. GridViewColumnHeaderClicked keeps the last header and direction between calls to choose
 * the next step and sets that header's arrow template. It then calls Sort, which replaces any
 * existing sort with the single new key.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{
    public class SortableListView : ListView
    {
        /// <summary>
        /// Null after the reset step, so the next click on any header starts at ascending.
        /// </summary>
        private GridViewColumnHeader lastHeaderClicked;
        private ListSortDirection lastDirection;

        public void GridViewColumnHeaderClicked(GridViewColumnHeader clickedHeader)
        {
            // Padding is the filler header past the last column, so clicks there are ignored.
            if (clickedHeader != null && clickedHeader.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;

                if (clickedHeader != lastHeaderClicked)
                {
                    direction = ListSortDirection.Ascending;
                    // Tag must hold the sort property path; the arrow templates are looked up
                    // through FindResource.
                    string header = clickedHeader.Tag.ToString();
                    Sort(header, direction);
                    clickedHeader.Column.HeaderTemplate = (DataTemplate)FindResource("HeaderTemplateArrowUp");
                    lastHeaderClicked = clickedHeader;
                }
                else
                {
                    if (lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                        string header = clickedHeader.Tag.ToString();
                        Sort(header, direction);
                        clickedHeader.Column.HeaderTemplate = (DataTemplate)FindResource("HeaderTemplateArrowDown");
                        lastHeaderClicked = clickedHeader;
                    }
                    else
                    {
                        // Third click on the same header: clicking a header tagged "Name" three
                        // times sorts ascending, then descending, then back to Log.ExecutionDate
                        // descending with no arrow.
                        direction = ListSortDirection.Descending;
                        Sort("Log.ExecutionDate", direction);
                        clickedHeader.Column.HeaderTemplate = null;
                        lastHeaderClicked = null;
                    }
                }
                lastDirection = direction;
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            // Sorts the bound source when ItemsSource is set, otherwise the Items collection.
            var items = ItemsSource ?? Items;
            var dataView = CollectionViewSource.GetDefaultView(items);
            // Clearing first keeps exactly one sort key in the view.
            dataView.SortDescriptions.Clear();
            SortDescription sortDescription = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sortDescription);
            dataView.Refresh();
        }
    }
}
