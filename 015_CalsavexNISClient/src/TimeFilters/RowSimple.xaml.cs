/*
 * Keeps a coarse list and a per-minute zoom list of ItemDescription slots in step. Presses, drags
 * and releases on list items pick a start and an end index. SelectSection then selects that span
 * with the left button or clears it with the right, maps it by a factor of 15 onto the other list,
 * and raises SelectionChanged with the span. The mouse handlers share the anchor index x and the
 * pending-button state, so a press must come before any drag moves or the release. Setting
 * Precision switches zoom mode at 1, rebuilds the coarse list as 24 hours at 60, and scrolls both
 * lists to the left; HandleScrollChanged lets a host align both lists' horizontal scroll with
 * another scroll source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Client.TimeFilters
{
    /// <summary>
    /// Interaction logic for RowSimple.xaml
    /// </summary>
    public partial class RowSimple : UserControl
    {

        #region Members

        /// <summary>
        /// Shared signature of SelectElements and UnselectElements, so the same span logic can
        /// either select or clear in either list.
        /// </summary>
        public delegate void DelSelect(int from, int to, ListView listView);
        /// <summary>
        /// x is the anchor index set on press and moved along as a drag crosses items, y is the
        /// index at release, and tmpY is the index under the pointer during a drag; -1 means no
        /// index, and SelectSection ignores negative values.
        /// </summary>
        private int x = -1;
        private int y = -1;
        private int tmpY = -1;
        internal ScrollViewer _normalViewer;
        private ScrollViewer _zoomedNormalViewer;
        public event EventHandler<ScrollChangedEventArgs> HorizontalScrollChanged;
        public event EventHandler<SelectionCoordinateChangedEventArgs> SelectionChanged;
        /// <summary>
        /// True from a left or right press on an item until the matching release, or until a move
        /// sees no button held.
        /// </summary>
        private bool isWaitingForEndSelect = false;
        /// <summary>
        /// XButton1 serves as the "no pending button" value, since the press handler only ever
        /// records Left or Right.
        /// </summary>
        private MouseButton prevMouseButton;
        public const double ScheduleItemWidth = 7;
        #endregion


        public RowSimple()
        {
            InitializeComponent();
            RowTimeViewModel = new Controls.RowSimpleViewModel();
            // The view model is the DataContext of dockForlists, so bindings inside it see
            // ListNormal and IsZoom.
            dockForlists.DataContext = RowTimeViewModel;
        }

        internal Controls.RowSimpleViewModel RowTimeViewModel { get; private set; }

        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        /// <summary>
        /// The callback does not fire for the default 15, so FillRowSimpleShedule runs only once a
        /// different value is set.
        /// </summary>
        public static readonly DependencyProperty PrecisionProperty =
            DependencyProperty.Register("Precision", typeof(int), typeof(RowSimple),
            new FrameworkPropertyMetadata(15, OnPrecisionChanged));

        private static void OnPrecisionChanged(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            ((RowSimple)d).FillRowSimpleShedule((int)e.NewValue);
        }

        /// <summary>
        /// The scroll viewers exist only after the template is applied, so they are looked up here;
        /// at precision 60, CanContentScroll false makes the viewer scroll by pixels instead of by
        /// whole items.
        /// </summary>
        private void rowSimple_Loaded(object sender, RoutedEventArgs e)
        {
            EnsureScrolls();
            if (_normalViewer != null && Precision == 60)
            {
                _normalViewer.CanContentScroll = false;
            }
        }

        public static readonly DependencyProperty ScrollVisibilityProperty =
          DependencyProperty.Register("ScrollVisibility", typeof(ScrollBarVisibility), typeof(RowSimple),
          new FrameworkPropertyMetadata(ScrollBarVisibility.Hidden));


        public ScrollBarVisibility ScrollVisibility
        {
            get { return (ScrollBarVisibility)GetValue(ScrollVisibilityProperty); }
            set { SetValue(ScrollVisibilityProperty, value); }
        }

        protected virtual void OnSelectionChanged(SelectionCoordinateChangedEventArgs args)
        {
            var handler = this.SelectionChanged;

            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void listViewNormal_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            PreviewMouseDownMethod(sender, e);
        }

        private void listViewNormal_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            PreviewMouseUpMethod(sender, e);
        }

        private void listViewNormal_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            PreviewMoseMoveMethod(sender, e);
        }

        /// <summary>
        /// Only a Left or Right press on an item starts a selection; x becomes the item's index, or
        /// -1 when its content is not an ItemDescription.
        /// </summary>
        private void PreviewMouseDownMethod(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListViewItem)
            {
                if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
                {
                    x = GetTagNumber(sender as ListViewItem);
                    prevMouseButton = e.ChangedButton;
                    isWaitingForEndSelect = true;
                }
            }
            
        }

        /// <summary>
        /// A release completes the selection only with the same button as the press, applying the
        /// span from anchor x to the released item and then clearing the pending state; other
        /// releases leave that state for the move handler to drop.
        /// </summary>
        private void PreviewMouseUpMethod(object sender, MouseButtonEventArgs e)
        {
            if(sender is ListViewItem)
            { 
                if (e.ChangedButton == prevMouseButton && isWaitingForEndSelect)
                {
                    y = GetTagNumber(sender as ListViewItem);
                    SelectSection(x, y, prevMouseButton == MouseButton.Left, false);
                    prevMouseButton = MouseButton.XButton1;
                    isWaitingForEndSelect = false;
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// While a button is held, each entry into an item other than the anchor applies
        /// anchor..item and moves the anchor there, so the selection grows piece by piece: a press
        /// on 3 and moves over 4 and 5 apply 3–4, then 4–5. With no button held, the pending
        /// selection is dropped.
        /// </summary>
        private void PreviewMoseMoveMethod(object sender, MouseEventArgs e)
        {
            if (isWaitingForEndSelect)
            {
                if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
                {
                    if (sender is ListViewItem)
                    {
                        tmpY = GetTagNumber(sender as ListViewItem);
                        if (x != tmpY)
                        {
                            SelectSection(x, tmpY, prevMouseButton == MouseButton.Left, false);
                            x = tmpY;
                            return;
                        }
                    }
                }
                else
                {
                    isWaitingForEndSelect = false;
                    prevMouseButton = MouseButton.XButton1;
                }
            }
        }

        /// <summary>
        /// makeSelect picks select or clear, and setSelect forces the zoom-first path. A negative
        /// index does nothing and raises no event; otherwise SelectionChanged gets the span in the
        /// order it was passed, before MakeSelection sorts it.
        /// </summary>
        internal void SelectSection(int x, int y, bool makeSelect, bool setSelect = false)
        {
            DelSelect delSelect;
            if (makeSelect)
                delSelect = new DelSelect(SelectElements);
            else
                delSelect = new DelSelect(UnselectElements);

            if (x > -1 && y > -1)
            {
                MakeSelection(x, y, delSelect, setSelect);
                OnSelectionChanged(new SelectionCoordinateChangedEventArgs(new Point(x, y), makeSelect));
            }
            return;
        }

        private void MakeSelection(int x, int y, DelSelect delSelect, bool setSelect)
        {
            // The span is ordered so the loops run upward, for example (9, 4) becomes (4, 9).
            if (x > y)
                GenericStatic.Swap(ref x, ref y);
            if (RowTimeViewModel.IsZoom | setSelect)
                SelectTwoListFromBigToSmall(ref x, ref y, delSelect);
            else
                SelectTwoListFromSmallToBig(ref x, ref y, delSelect);
        }



        private void SelectSmallList(ref int x, ref int y, DelSelect delSelect)
        {
            delSelect(x, y, listViewNormalZoom);
        }

        /// <summary>
        /// The span is applied to the zoom list first, then turned into coarse indexes. When
        /// selecting, coarse items x..y are selected, and each block of 15 zoom items is counted:
        /// IsNotInComplete is true when only some of the block is selected and false when all or
        /// none are. With zoom 30–39 selected in block 30–44, coarse item 2 has 10 of 15 and gets
        /// IsNotInComplete true.
        /// </summary>
        private void SelectTwoListFromBigToSmall(ref int x, ref int y, DelSelect delSelect)
        {
            delSelect(x, y, listViewNormalZoom);
            ConvertCoordintateToNormal(ref x, ref y);
            #region ToHourlyscredule

            // selectCounter runs 1 to 15 through each block of 15 zoom items.
            int selectCounter = 1;
            if (delSelect != new DelSelect(UnselectElements))
            {
                delSelect(x, y, listViewNormal);
                int counterForHours = 0;
                for (int i = x * 15; i <= y * 15 + 14; i++)
                {
                    if (selectCounter == 1)
                    {
                        counterForHours = 0;
                    }
                    if (GetItemDescription(listViewNormalZoom, i).IsSelected)
                    {
                        counterForHours += 1;
                    }
                    if (selectCounter == 15)
                    {
                        if (counterForHours == 15 || counterForHours == 0)
                        {
                            GetItemDescription(listViewNormal, i / 15).IsNotInComplete = false;
                        }
                    }
                    if (selectCounter == 15 && counterForHours != 0 && counterForHours != 15)
                    {
                        GetItemDescription(listViewNormal, i / 15).IsNotInComplete = true;
                    }
                    if (selectCounter == 15)
                    {
                        selectCounter = 1;
                    }
                    else
                    {
                        selectCounter++;
                    }
                }
            }
            else
            {
                // When clearing, a coarse item is cleared only if no zoom item in its block is
                // still selected; the first selected one makes the loop jump to the block's end.
                // Clearing zoom 30–59 while 50 stays selected clears coarse 2 but keeps coarse 3.
                var isSelectedHour = true;
                for (int i = x * 15; i <= y * 15 + 14; i++)
                {
                    if (selectCounter == 1)
                    {
                        isSelectedHour = true;
                    }
                    if (GetItemDescription(listViewNormalZoom, i).IsSelected)
                    {
                        isSelectedHour = false;
                        i = ((i / 15) + 1) * 15 - 1;
                        selectCounter = 15;
                    }
                    if (isSelectedHour && selectCounter == 15)
                    {
                        delSelect((i) / 15, (i) / 15, listViewNormal);
                        GetItemDescription(listViewNormal, (i) / 15).IsNotInComplete = false;
                    }
                    if (selectCounter == 15)
                    {
                        selectCounter = 1;
                    }
                    else
                    {
                        selectCounter++;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// The coarse list is done first, and clearing also resets those items' IsNotInComplete;
        /// the span is then widened to zoom indexes, so coarse 2–3 becomes zoom 30–59.
        /// </summary>
        private void SelectTwoListFromSmallToBig(ref int x, ref int y, DelSelect delSelect)
        {
            delSelect(x, y, listViewNormal);
            if (delSelect == new DelSelect(UnselectElements))
            {
                for(int i = x; i<= y;i++)
                    GetItemDescription(listViewNormal, i).IsNotInComplete = false;
            }
            ConvertCoordintateToZoom(ref x, ref y);
            delSelect(x, y, listViewNormalZoom);
        }

        private void ConvertCoordintateToZoom(ref int x, ref int y)
        {
            // Coarse index k covers zoom k*15 through k*15+14.
            x = x * 15;
            y = y * 15 + 14;
        }

        private void ConvertCoordintateToNormal(ref int x, ref int y)
        {
            // Integer division, so 44 maps to 2 and 45 maps to 3.
            x = x / 15;
            y = y / 15;
        }


        private int GetTagNumber(ListViewItem listViewItem)
        {
            var itemDescription = listViewItem.Content as ItemDescription;
            if (itemDescription != null)
                return itemDescription.Index;
            return -1;
        }

        /// <summary>
        /// The index must be within Items; the result is null when the item there is not an
        /// ItemDescription.
        /// </summary>
        private static ItemDescription GetItemDescription(ListView listFrom, int index)
        {
            return listFrom.Items.GetItemAt(index) as ItemDescription;
        }

        private void SelectElements(int from, int to, ListView listView)
        {
            // A list with exactly 24 items, the hourly layout built at precision 60, is left
            // unchanged; UnselectElements has no such check.
            if (listView.Items.Count == 24)
                return;
            for (int i = from; i <= to; i++)
            {
                GetItemDescription(listView, i).IsSelected = true;
            }
        }

        private void UnselectElements(int from, int to, ListView listView)
        {
            for (int i = from; i <= to; i++)
            {
                GetItemDescription(listView, i).IsSelected = false;
            }
        }

        /// <summary>
        /// Precision 1 turns zoom mode on. 60 trims ListNormal to its first 24 items, labels them
        /// "0h" to "23h", and uses the "indexTemplate" resource. Other values only update the zoom
        /// flag. Drag state is then reset and both lists are scrolled to the left.
        /// </summary>
        private void FillRowSimpleShedule(int precision)
        {
            RowTimeViewModel.IsZoom = precision == 1;
            if (precision == 60)
            {
                RowTimeViewModel.ListNormal.RemoveRange(24, RowTimeViewModel.ListNormal.Count - 24);
                int index = 0;
                foreach (var item in RowTimeViewModel.ListNormal)
                {
                    item.TextTime = index.ToString() + "h";
                    index++;
                }


                listViewNormal.ItemTemplate = TryFindResource("indexTemplate") as DataTemplate;
            }
            x = y = tmpY = -1;
            HandleScrollChanged(null);
        }


        protected virtual void OnHorizontalScrollChanged(ScrollChangedEventArgs args)
        {
            var handler = HorizontalScrollChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        internal void HandleScrollChanged(ScrollChangedEventArgs e)
        {
            // A null event, as passed by FillRowSimpleShedule, or a zero offset sends both lists
            // to the left end; otherwise each viewer maps the source offset onto its own extent.
            if (e == null || e.HorizontalOffset == 0)
            {
                ScrollToLeftEnd(_normalViewer);
                ScrollToLeftEnd(_zoomedNormalViewer);
                return;
            }
            Scroll(_normalViewer, e);
            Scroll(_zoomedNormalViewer, e);
        }

        private void Scroll(ScrollViewer viewer, ScrollChangedEventArgs e)
        {
            if (viewer != null)
            {
                double neededOffset;
                // Proportional mapping: offset 100 in a source extent of 600 on a viewer extent of
                // 1000 gives 166.67, and adding 0.5 before Math.Round gives 167. A 24-item list
                // instead adds a fixed term scaled by the extent ratio to the source offset.
                if (RowTimeViewModel.ListNormal.Count != 24)
                    neededOffset = e.HorizontalOffset * viewer.ExtentWidth / e.ExtentWidth;
                else
                {
                    neededOffset = e.HorizontalOffset + (3.4321234321) * viewer.ExtentWidth / e.ExtentWidth;
                }
                neededOffset = Math.Round(neededOffset + 0.5);
                viewer.ScrollToHorizontalOffset(neededOffset);
            }
        }
        internal void ScrollToLeftEnd(ScrollViewer viewer)
        {
            // EnsureScrolls runs first because this can be called before Loaded.
            EnsureScrolls();
            if (viewer != null)
            {
                viewer.ScrollToLeftEnd();
            }
        }


        /// <summary>
        /// Each viewer is looked up once and cached; it stays null until the visual tree exists, so
        /// later calls try again.
        /// </summary>
        private void EnsureScrolls()
        {
            if (_normalViewer == null)
            {
                _normalViewer = GetChild<ScrollViewer>(listViewNormal);
            }
            if (_zoomedNormalViewer == null)
            {
                _zoomedNormalViewer = GetChild<ScrollViewer>(listViewNormalZoom);
            }
        }

        /// <summary>
        /// Depth-first search that returns root itself when it matches, otherwise the first match
        /// in child order, or null.
        /// </summary>
        private static T GetChild<T>(DependencyObject root)
          where T : DependencyObject
        {
            var test = root as T;
            if (test != null)
            {
                return test;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var result = GetChild<T>(VisualTreeHelper.GetChild(root, i));
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
    }
}
