using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// One row of the week schedule: the slots of one day (ActualDate), a quarter of an hour each
    /// at Precision 15, a minute at 1 and an hour at 60 (the header row). A drag with the left
    /// button selects slots and with the right one clears them; every selection is raised as
    /// SelectionChanged with the first and last slot. The day's time ranges are read from the
    /// schedule (MakeSelectionFromRanges) and given back from the selected minutes
    /// (ListRangesActual), as ranges of that weekday.
    /// </summary>
    public partial class RowSchedule : UserControl
    {
        public static readonly DependencyProperty DayOfWeekProperty =
            DependencyProperty.Register("DayOfWeek", typeof(int), typeof(RowSchedule), new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty PrecisionProperty =
            DependencyProperty.Register("Precision", typeof(int), typeof(RowSchedule),
            new FrameworkPropertyMetadata(15, (d, e) => ((RowSchedule)d).ShowItems()));

        private readonly List<ItemDescription> hourItems;
        private int dragStart = -1;
        private bool dragSelects;

        public RowSchedule()
        {
            InitializeComponent();
            RowViewModel = new RowScheduleViewModel();
            hourItems = Enumerable.Range(0, 24).Select(h => new ItemDescription(h) { TextTime = h + "h" }).ToList();
            ListRangesFromServer = new List<TimeRange>();
            ShowItems();
        }

        public event EventHandler<SelectionCoordinateChangedEventArgs> SelectionChanged;

        public int DayOfWeek
        {
            get { return (int)GetValue(DayOfWeekProperty); }
            set { SetValue(DayOfWeekProperty, value); }
        }

        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        public DateTime ActualDate { get; set; }

        public RowScheduleViewModel RowViewModel { get; }

        /// <summary>
        /// The ranges of the day as the schedule held them when they were last shown.
        /// </summary>
        public List<TimeRange> ListRangesFromServer { get; private set; }

        /// <summary>
        /// The ranges of the selected minutes: each run of selected minutes is one range.
        /// </summary>
        public List<TimeRange> ListRangesActual
        {
            get
            {
                var ranges = new List<TimeRange>();
                var minutes = RowViewModel.ListNormalZoom;
                for (int i = 0; i < minutes.Count; i++)
                {
                    if (!minutes[i].IsSelected)
                    {
                        continue;
                    }
                    int start = i;
                    while (i + 1 < minutes.Count && minutes[i + 1].IsSelected)
                    {
                        i++;
                    }
                    ranges.Add(new TimeRange(true, ActualDate.Date.AddMinutes(start), TimeSpan.FromMinutes(i - start + 1)));
                }
                return ranges;
            }
        }

        private List<ItemDescription> Items =>
            Precision == 60 ? hourItems : Precision == 1 ? RowViewModel.ListNormalZoom : RowViewModel.ListNormal;

        public void HandleScrollChanged(ScrollChangedEventArgs e)
        {
            scrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
        }

        /// <summary>
        /// Shows the given ranges of the day as the selection, and keeps them as the day's
        /// ranges from the server.
        /// </summary>
        public void MakeSelectionFromRanges(List<TimeRange> ranges)
        {
            SetAll(false);
            foreach (TimeRange range in ranges)
            {
                int start = (int)range.time_point.TimeOfDay.TotalMinutes;
                int end = Math.Min(start + (int)range.Interval.TotalMinutes, RowScheduleViewModel.MinutesInDay) - 1;
                SelectMinutes(start, end, true);
            }
            ListRangesFromServer = new List<TimeRange>(ranges);
        }

        /// <summary>
        /// Selects or clears the slots from x to y in the row's precision; negative slots do
        /// nothing.
        /// </summary>
        public void SelectSection(int x, int y, bool makeSelect, bool setSelect)
        {
            if (x < 0 || y < 0)
            {
                return;
            }
            int from = Math.Min(x, y);
            int to = Math.Min(Math.Max(x, y), Items.Count - 1);
            int minutesPerSlot = Precision == 60 ? 60 : Precision == 1 ? 1 : 15;
            SelectMinutes(from * minutesPerSlot, (to + 1) * minutesPerSlot - 1, makeSelect);
            for (int i = from; i <= to && Precision == 60; i++)
            {
                hourItems[i].IsSelected = makeSelect;
            }
            SelectionChanged?.Invoke(this, new SelectionCoordinateChangedEventArgs(new Point(x, y), makeSelect));
        }

        public void SelectAllElements()
        {
            SetAll(true);
        }

        public void UnselectAllElements()
        {
            SetAll(false);
        }

        public void ClearAllLists()
        {
            SetAll(false);
            ListRangesFromServer = new List<TimeRange>();
        }

        /// <summary>
        /// True while the selection gives the same ranges as the server's.
        /// </summary>
        public bool IsTheSameList()
        {
            var actual = ListRangesActual.Select(r => (r.time_point.TimeOfDay, r.Interval)).ToList();
            var server = ListRangesFromServer.Select(r => (r.time_point.TimeOfDay, r.Interval)).OrderBy(r => r.TimeOfDay).ToList();
            return actual.SequenceEqual(server);
        }

        private void ShowItems()
        {
            itemsControl.ItemsSource = Items;
        }

        private void SetAll(bool select)
        {
            RowViewModel.SelectAllNormals(select);
            hourItems.ForEach(item => item.IsSelected = select);
        }

        /// <summary>
        /// Minutes are the finest slots; a quarter shows selected while any of its minutes is.
        /// </summary>
        private void SelectMinutes(int from, int to, bool select)
        {
            var minutes = RowViewModel.ListNormalZoom;
            for (int i = Math.Max(from, 0); i <= to && i < minutes.Count; i++)
            {
                minutes[i].IsSelected = select;
            }
            var quarters = RowViewModel.ListNormal;
            for (int q = Math.Max(from, 0) / 15; q <= to / 15 && q < quarters.Count; q++)
            {
                quarters[q].IsSelected = minutes.Skip(q * 15).Take(15).Any(m => m.IsSelected);
            }
        }

        private static int SlotAt(MouseEventArgs e)
        {
            return ((e.OriginalSource as FrameworkElement)?.DataContext as ItemDescription)?.Index ?? -1;
        }

        private void itemsControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
            {
                dragStart = SlotAt(e);
                dragSelects = e.ChangedButton == MouseButton.Left;
            }
        }

        private void itemsControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStart >= 0 && e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
            {
                dragStart = -1;
            }
        }

        private void itemsControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            int end = SlotAt(e);
            if (dragStart >= 0 && end >= 0)
            {
                SelectSection(dragStart, end, dragSelects, false);
            }
            dragStart = -1;
        }
    }
}
