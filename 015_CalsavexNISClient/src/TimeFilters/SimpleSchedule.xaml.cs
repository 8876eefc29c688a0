/*
 * Hosts two RowSimple rows, RowSelectHour as an hour strip and RowTime as the detailed schedule,
 * plus a combo box offering 1- or 15-minute precision. Picking hours in the strip selects the
 * matching slots in RowTime. After each mouse release on either row, or when the pointer leaves
 * the control, RowTime's minute list is read back into ActualListTimeSpan as ranges of consecutive
 * selected minutes. Setting ActualListTimeSpan, by that read-back or from outside, clears RowTime
 * and reselects the ranges when they differ from the previous value. Changing precision resizes
 * the strip items and the scroll content, and ScrollViewer_ScrollChanged forwards scroll events to
 * both rows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.TimeFilters
{
    /// <summary>
    /// Interaction logic for SimpleSchedule.xaml
    /// </summary>
    public partial class SimpleSchedule : UserControl
    {
        #region Members
        /// <summary>
        /// Width of one hour in the strip at 15-minute precision; the zoomed width is 15 times
        /// larger for 1-minute precision, so 24 hours span 672 or 10080.
        /// </summary>
        private const double HourItemWidth = 28;
        private const double ZoomedHourItemWidth = 420;
        #endregion

        #region C-tor
        public SimpleSchedule()
        {
            InitializeComponent();

            // Mouse-up on either row and leaving the whole control all recompute
            // ActualListTimeSpan.
            RowTime.MouseUp += RowTime_SelectionChanged;
            RowSelectHour.MouseUp += RowTime_SelectionChanged;
            this.MouseLeave += RowTime_SelectionChanged;
            cbPrecision.ItemsSource = new List<int> { 1, 15 };
            // The initial value is set before the handler is attached, so it does not call
            // CheckIfScheduleChanges.
            cbPrecision.SelectedValue = 15;
            cbPrecision.SelectionChanged += cbPrecision_SelectionChanged;
            cbPrecision.Title = Translation.dictionary.Instance["Precision"] + " " + Translation.dictionary.Instance["(min)"];
            RowSelectHour.SelectionChanged += RowSelectHour_SelectionChanged;
            RowSelectHour.Resources["ScheduleItemWidth"] = HourItemWidth;
            fakeContent.Width = 24 * HourItemWidth;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Scans the zoom list and turns each run of consecutive selected items into a range, using
        /// the item index as minutes with an inclusive end: items 5–7 selected and 8 not gives 0:05
        /// to 0:07. Every item is cast to ItemDescription.
        /// </summary>
        private void RowTime_SelectionChanged(object sender, System.Windows.Input.MouseEventArgs e)
        {
            List<SimpleTimeRange> valuesToSet = new List<SimpleTimeRange>();
            int startIndexNormal = -1;
            for (int i = 0; i < RowTime.listViewNormalZoom.Items.Count; i++)
            {
                var item = RowTime.listViewNormalZoom.Items.GetItemAt(i);
                if ((item as ItemDescription).IsSelected && startIndexNormal == -1)
                {
                    startIndexNormal = i;
                }
                else if (!(item as ItemDescription).IsSelected && startIndexNormal >= 0)
                {
                    valuesToSet.Add(new SimpleTimeRange(new System.TimeSpan(0, startIndexNormal, 0), new System.TimeSpan(0, i - 1, 0)));
                    startIndexNormal = -1;
                }
                // A run that reaches the last item has no unselected item after it, so it is
                // closed here.
                if (i == RowTime.listViewNormalZoom.Items.Count - 1 && startIndexNormal >= 0)
                {
                    valuesToSet.Add(new SimpleTimeRange(new System.TimeSpan(0, startIndexNormal, 0), new System.TimeSpan(0, i, 0)));
                }
            }
            ActualListTimeSpan = valuesToSet;
        }

        public List<SimpleTimeRange> ActualListTimeSpan
        {
            get
            {
                return (List<SimpleTimeRange>)GetValue(ActualListTime);
            }
            set
            {
                SetValue(ActualListTime, value);
            }
        }

        public static DependencyProperty ActualListTime =
            DependencyProperty.Register("ActualListTimeSpan", typeof(List<SimpleTimeRange>),
             typeof(SimpleSchedule), new FrameworkPropertyMetadata(ActualListTimeChanged));

        private static void ActualListTimeChanged(DependencyObject d,
          DependencyPropertyChangedEventArgs e)
        {
            ((SimpleSchedule)d).OnAlctualListTimeChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Counts as changed when exactly one value is null, the counts differ, or some old range's
        /// Begin is missing from the new list; End values are not compared.
        /// </summary>
        private void OnAlctualListTimeChanged(object oldValue, object newValue)
        {
            var oldOne = oldValue as List<SimpleTimeRange>;
            var newOne = newValue as List<SimpleTimeRange>;
            var isChanged = false;

            if ((oldValue == null && newValue != null)
                || (oldValue != null && newValue == null))
                isChanged = true;
            else if (oldValue != null && newValue != null)
            {
                if (oldOne.Count != newOne.Count)
                    isChanged = true;

                else
                {
                    foreach (var item in oldOne)
                    {
                        if (
                            !newOne.Exists((x) => { return x.Begin == item.Begin; })
                            && !newOne.Exists((x) => { return x.Begin == item.Begin; }))
                        {
                            isChanged = true;
                            break;
                        }
                    }
                }
            }
            // RowTime is cleared across its active list, zoom or coarse, and each new range is
            // reselected with setSelect true, so it is applied through the zoom list and the
            // coarse list is derived from it.
            if (isChanged)
            {
                if (RowTime.RowTimeViewModel.IsZoom)
                {
                    RowTime.SelectSection(0, RowTime.listViewNormalZoom.Items.Count - 1, false, false);
                }
                else
                {
                    RowTime.SelectSection(0, RowTime.listViewNormal.Items.Count - 1, false, false);
                }
                if (newOne != null)
                {
                    foreach (SimpleTimeRange item in newOne)
                    {
                        RowTime.SelectSection(item.Begin, item.End, true, true);
                    }
                }
            }
        }

        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        public static readonly DependencyProperty PrecisionProperty =
            DependencyProperty.Register("Precision", typeof(int), typeof(SimpleSchedule),
            new FrameworkPropertyMetadata(15, PrecisonChanged));

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            RowSelectHour.HandleScrollChanged(e);
            RowTime.HandleScrollChanged(e);
        }
        private void RowSelectHour_SelectionChanged(object sender, SelectionCoordinateChangedEventArgs e)
        {
            // The hour span is ordered, then widened to RowTime indexes at 4 slots per hour for 15
            // minutes or 60 for 1 minute: hours 2–3 become 8–15 or 120–239.
            int x = (int)e.PointToSelect.X;
            int y = (int)e.PointToSelect.Y;
            if (x > y)
            {
                Utilities.StaticClasses.GenericStatic.Swap(ref x, ref y);
            }
            double hour = 4; //15 min
            if ((int)cbPrecision.SelectedValue == 1) //1 min
                hour = 60;
            var point = new Point(x * hour, (y) * hour + (hour - 1));
            CallSelectSection(RowTime, point, e.Select);
        }
        private void CallSelectSection(RowSimple rowsSimple, Point point, bool isSelect)
        {
            rowsSimple.SelectSection((int)point.X, (int)point.Y, isSelect, false);
        }

        /// <summary>
        /// Zero means no change. Otherwise this sets this control's Precision, which resizes the
        /// scroll content, then the strip item width (28 at 15, otherwise 420), then
        /// RowTime.Precision, which rebuilds RowTime's lists.
        /// </summary>
        public void CheckIfScheduleChanges(int precision = 0)
        {
            if (precision != 0)
            {
                Precision = precision;
                double itemWidth = precision == 15 ? HourItemWidth : ZoomedHourItemWidth;
                RowSelectHour.Resources["ScheduleItemWidth"] = itemWidth;
                RowTime.Precision = precision;
            }
        }

        private void cbPrecision_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first added item is the newly chosen precision.
            if (e != null && e.AddedItems != null && e.AddedItems.Count > 0)
                CheckIfScheduleChanges(System.Convert.ToInt32(e.AddedItems[0]));
        }

        private void OnPrecisonChanged(int oldValue, int newValue)
        {
            // Only 1 and 15 change the scroll content width, to 24 hour widths; other values leave
            // it as it is.
            switch (newValue)
            {
                case 1:
                    fakeContent.Width = 24 * ZoomedHourItemWidth;
                    break;
                case 15:
                    fakeContent.Width = 24 * HourItemWidth;
                    break;
                default:
                    break;
            }
        }

        private static void PrecisonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SimpleSchedule)d).OnPrecisonChanged((int)e.OldValue, (int)e.NewValue);
        }
        #endregion
    }
}
