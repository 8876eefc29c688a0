/*
 * Splits the device list into pages of rowNumber × numberColumn items and shows each page as
 * side-by-side ListView columns of rowNumber rows each. ShowVisualElements stores the list, then
 * queues the pager update (SetMaxPageAndSelectItem) and the column fill (DisplayNumberRows) on the
 * dispatcher. sortedListVisual ties each column name to the list bound as that column's
 * ItemsSource. Columns are created, registered by name and added to BasePanelList as needed, and
 * surplus ones are removed. Page changes from the pager are passed on through ChangedActualPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for SynopticTableControl.xaml
    /// </summary>
    public partial class SynopticTableControl : UserControl
    {
        /// <summary>
        /// Full source list that every page and column slices by index; replaced wholesale by the
        /// first ShowVisualElements overload.
        /// </summary>
        List<DeviceElement> deviceElements;
        /// <summary>
        /// Backing list of the column declared in XAML as listViewBase0, which is never created or
        /// removed in code.
        /// </summary>
        List<VisualElement> listDisplayed0;
        /// <summary>
        /// Keyed by the registered ListView name; its Count is taken as the number of columns
        /// currently built.
        /// </summary>
        SortedList<string, List<VisualElement>> sortedListVisual;

        /// <summary>
        /// One shared placeholder instance, added as many times as needed to pad short columns.
        /// </summary>
        VisualElement emptyElement;

        public ColumnVisible ColumnVisibleTable { get; set; }


        /// <summary>
        /// Event raised when the displayed page changes
        /// </summary>
        public event EventHandler ChangedActualPage;

        /// <summary>
        /// Create a new instance of synoptic table
        /// </summary>
        public SynopticTableControl()
        {
            InitializeComponent();
            deviceElements = new List<DeviceElement>();
            emptyElement = new EmptyElement();

            listDisplayed0 = new List<VisualElement>();
            listViewBase0.ItemsSource = listDisplayed0;

            sortedListVisual = new SortedList<string, List<VisualElement>>();
            // Seeding the map with column 0 lets SetDisplayedElement reuse the XAML ListView
            // instead of building a second one with the same name.
            sortedListVisual.Add("listViewBase0", listDisplayed0);
        }

        public void ShowVisualElements(List<DeviceElement> ListVisualSynoptic, int numberRow, int actualPage, int numberColumn)
        {
            deviceElements = ListVisualSynoptic;
            // The pager is queued at Background priority and the rows at Normal priority, both
            // through Tools.DispatcherInvoke.
            Tools.DispatcherInvoke(() =>
            {
                SetMaxPageAndSelectItem(numberRow, actualPage, numberColumn);
            }, DispatcherPriority.Background);
            ShowVisualElements(numberRow, actualPage, numberColumn);
        }

        public void ShowVisualElements(int numberRow, int actualNumber, int numberColumn)
        {
            Tools.DispatcherInvoke(() =>
            {
                DisplayNumberRows(numberRow, actualNumber, numberColumn);
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Nombre de lignes à afficher par page.
        /// </summary>
        public void DisplayNumberRows(int numberRows, int actualNumber, int numberColumn)
        {
            ClearItems();

            SetDisplayedElement(numberRows, actualNumber, numberColumn);
        }

        void SetDisplayedElement(int rowNumber, int actualNumber, int numberColumn)
        {
            //Nombre d'éléments dans la liste.
            int listLenght = deviceElements.Count;
            int maxPage = CountLastPage(rowNumber, numberColumn);
            int sortedListVisualCount = sortedListVisual.Count;

            // Columns past the requested count are dropped first, so a page built with fewer
            // columns shows no stale lists.
            if (sortedListVisualCount > numberColumn)
            {
                DeleteListView(numberColumn, sortedListVisualCount);
            }

            for (int column = 0; column < numberColumn; column++)
            {
                string listViewName = $"listViewBase{column}";
                List<VisualElement> listToDisplay = new List<VisualElement>();

                if (sortedListVisual.TryGetValue(listViewName, out listToDisplay))
                {
                    // The bound list is refilled in place; a plain List raises no change
                    // notifications, so Items.Refresh is needed for the view to show the new rows.
                    listToDisplay.Clear();
                    SetElementToListDisplayed(ref listToDisplay, rowNumber, actualNumber, listLenght, maxPage, column, numberColumn);

                    var listView = (ListView)this.FindName(listViewName);
                    if (listView != null)
                    {
                        listView.Items.Refresh();
                    }
                }
                else
                {
                    listToDisplay = new List<VisualElement>();
                    var listView = new ListView();

                    // Registering the name lets FindName locate this ListView on later refreshes
                    // and in DeleteListView.
                    this.RegisterName(listViewName, listView);
                    SetElementToListDisplayed(ref listToDisplay, rowNumber, actualNumber, listLenght, maxPage, column, numberColumn);

                    BasePanelList.Children.Add(listView);
                    listView.ItemsSource = listToDisplay;
                    sortedListVisual.Add(listViewName, listToDisplay);
                }
            }
        }

        int SetElementToListDisplayed(
            ref List<VisualElement> listToDisplay,
            int rowNumber,
            int actualNumber,
            int listLenght,
            int maxPage,
            int currentColumn,
            int columnNumber)
        {
            int firstIndex = 0;
            int toIndex = 1;
            int nbrEmptyLine = 0;

            // Pages are 1-based. A page beyond the last is clamped to the last, and any value of 1
            // or less selects the first page.
            if (actualNumber > maxPage)
            {
                actualNumber = maxPage;
            }

            if (actualNumber > 1)
            {
                // Example: rowNumber 5, columnNumber 3, page 2 gives 5 × (1 × 3) = 15; column 1
                // then adds 5, so this column covers items 20 to 24.
                firstIndex = rowNumber * ((actualNumber - 1) * columnNumber);
            }

            firstIndex += rowNumber * currentColumn;
            toIndex = firstIndex + rowNumber;

            if (toIndex > listLenght)
            {
                nbrEmptyLine = toIndex - listLenght;
                // With 22 items, the range 20–25 yields items 20 and 21 plus 3 empties. A column
                // starting past the end (for example 25–30) has a gap of 8, capped to 5, so it
                // shows exactly rowNumber empties and the copy loop does not run.
                nbrEmptyLine = nbrEmptyLine < rowNumber
                    ? nbrEmptyLine
                    : rowNumber;
                toIndex = listLenght;
            }

            for (int i = firstIndex; i < toIndex; i++)
            {
                listToDisplay.Add(deviceElements[i]);
            }

            for (int i = 0; i < nbrEmptyLine; i++)
            {
                listToDisplay.Add(emptyElement);
            }

            return actualNumber;
        }

        void DeleteListView(int numberColumn, int countAlredyAddedColumn)
        {
            var numberColumnToRemove = countAlredyAddedColumn - numberColumn;
            for (int i = 0; i < numberColumnToRemove; i++)
            {
                // Removes from the highest index downward, for example count 4 and 2 wanted
                // removes listViewBase3 and then listViewBase2.
                var columnIndex = countAlredyAddedColumn - 1 - i;
                string name = $"listViewBase{columnIndex}";
                var listview = (ListView)this.FindName(name);
                if (listview != null)
                {
                    listview.ItemsSource = null;
                    BasePanelList.Children.Remove(listview);
                    this.UnregisterName(name);
                }

                // The map entry is dropped even when no ListView was found under that name.
                sortedListVisual.Remove(name);
            }
        }

        /// <summary>
        /// Effaçage de tous les items de la liste. 
        /// </summary>
        void ClearItems()
        {
            // Detaches every element's WPFElement before the columns are refilled.
            foreach (DeviceElement item in deviceElements)
                item.WPFElement = null;
        }

        public void SetMaxPageAndSelectItem(int rowNumber, int selectItem, int columnNumber)
        {
            int MaxPage = CountLastPage(rowNumber, columnNumber);
            listPages.SetMaxPageAndSelectItem(MaxPage, selectItem);
        }

        public int CountLastPage(int rowNumber, int columnNumber)
        {
            //Nombre d'éléments dans la liste.
            int listLenght = 1;
            // An empty list counts as one item, so there is always at least one page.
            if (deviceElements.Count > 0)
            {
                listLenght = deviceElements.Count;
            }

            //Nombre de ligners devant s'afficher par pages
            int listperpage = rowNumber * columnNumber;

            //Calcul du maximum de pages
            int intMaxPage = listLenght / listperpage;

            //Si il y a un reste, on ajoute une page
            if (listLenght % listperpage != 0)
                return intMaxPage + 1;
            else
                return intMaxPage;
        }

        private void listPages_SelectionChanged(object sender, RoutedEventArgs e)
        { 
            // Forwards the pager's original sender and event arguments unchanged.
            ChangedActualPage?.Invoke(sender, e);
        }
    }
}
