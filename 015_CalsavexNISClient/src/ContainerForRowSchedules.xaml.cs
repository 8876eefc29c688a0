/*
 * Shows one week of a schedule as rows of time slots, one RowSchedule per weekday, with an hour
 * header and a minute header above them for selecting columns across all days. Setting
 * ActualSchedule or moving the week changes ActualMondayDate, and its change callback drives the
 * update: it writes edited row ranges back into a schedule, gives each row its date, redraws the
 * ranges and re-marks the slots of the selected trigger. The isScheduleChanged flag picks which
 * schedule gets those edits: prevSchedule right after a schedule swap, ActualSchedule after the
 * user navigates. The precision combo switches the rows between 15-minute and 1-minute slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;
using Utilities.StaticClasses;
using Colors = System.Drawing.Color;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Логика взаимодействия для ContainerForRowSchedules.xaml
	/// </summary>
	public partial class ContainerForRowSchedules : UserControl
	{
		/// <summary>
		/// The default of 15 matches the combo's initial value set in the constructor.
		/// </summary>
		public static readonly DependencyProperty PrecisionProperty =
		DependencyProperty.Register("Precision", typeof(int), typeof(ContainerForRowSchedules), new FrameworkPropertyMetadata(15, PrecisonChanged));

		public static readonly DependencyProperty ActualScheduleProperty =
		DependencyProperty.Register("ActualSchedule", typeof(Schedule), typeof(ContainerForRowSchedules), new FrameworkPropertyMetadata(null, OnActualScheduleChanged));

		public static readonly DependencyProperty TriggProperty =
		DependencyProperty.Register("Triggs", typeof(List<DorsaTor.Essential.Trigger>), typeof(ContainerForRowSchedules), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty SelectedTriggIndexProperty =
		DependencyProperty.Register("SelectedTriggIndex", typeof(object), typeof(ContainerForRowSchedules), new FrameworkPropertyMetadata((object)-1L, OnSelectedTriggIndexChanged));

		public static readonly DependencyProperty ActualMondayDateProperty =
		DependencyProperty.Register("ActualMondayDate", typeof(DateTime), typeof(ContainerForRowSchedules), new FrameworkPropertyMetadata(DateTime.Now, OnActualMondayDateChanged));

		private const double HourItemWidth = 36;
		private const double ZoomedHourItemWidth = 540;
		private List<RowSchedule> rowsSchedule;

		/// <summary>
		/// True after ActualSchedule is replaced, while the rows may still hold edits made to the
		/// previous schedule; each navigation handler resets it.
		/// </summary>
		private bool isScheduleChanged;
		/// <summary>
		/// True when no slot in any day row carries a trigger mark; it makes clearing and marking
		/// each run only once between calls.
		/// </summary>
		private bool isHasTriggerClear;
		private Schedule prevSchedule;

		public ContainerForRowSchedules()
		{
			InitializeComponent();
			Triggs = MessagesSender.Instance.GetTriggers();
			// ActualiseDateForRows gives dates by position in this list, so the rows must stay
			// sorted by DayOfWeek.
			rowsSchedule = WeekDays.Children.OfType<RowSchedule>().OrderBy((r) => r.DayOfWeek).ToList();
			cbPrecision.ItemsSource = new List<int>() { 1, 15 };
			cbPrecision.SelectedValue = 15;
			cbPrecision.SelectionChanged += cbPrecision_SelectionChanged;
			cbPrecision.Title = Translation.dictionary.Instance["Precision"] + " " + Translation.dictionary.Instance["(min.)"];
			SetActualMonday(DateTime.Now);
			RowSelectMinut.SelectionChanged += RowSelectMinut_SelectionChanged;
			RowSelectHour.SelectionChanged += RowSelectHour_SelectionChanged;
			RowSelectHour.Resources["ScheduleItemWidth"] = HourItemWidth;
			// 24 hours × 36 = 864, the scroll width for the default 15-minute precision.
			fakeContent.Width = 24 * HourItemWidth;
			// The control stays disabled until a non-null ActualSchedule arrives.
			IsEnabled = false;
			// The first SetActualMonday above already ran the clear path; this makes sure the next
			// refresh marks the slots.
			isHasTriggerClear = true;
		}

		public int Precision
		{
			get { return (int)GetValue(PrecisionProperty); }
			set { SetValue(PrecisionProperty, value); }
		}


		/// <summary>
		/// Passes one horizontal scroll change to every day row and both headers so all columns
		/// stay lined up.
		/// </summary>
		private void RowForScrol_HorizontalScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			foreach (var rows in rowsSchedule)
			{
				rows.HandleScrollChanged(e);
			}
			RowSelectHour.HandleScrollChanged(e);
			RowSelectMinut.HandleScrollChanged(e);
		}

		public System.Collections.Generic.List<DorsaTor.Essential.Trigger> Triggs
		{
			get { return (List<DorsaTor.Essential.Trigger>)GetValue(TriggProperty); }
			set { SetValue(TriggProperty, value); }
		}

		public object SelectedTriggIndex
		{
			get => GetValue(SelectedTriggIndexProperty);
			set => SetValue(SelectedTriggIndexProperty, value);
		}

		private static void OnSelectedTriggIndexChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var schedule = dependencyObject as ContainerForRowSchedules;
			if (schedule != null)
			{
				schedule.RefreshActualTriggers();
			}
		}
		public Schedule ActualSchedule
		{
			get { return (Schedule)GetValue(ActualScheduleProperty); }
			set { SetValue(ActualScheduleProperty, value); }
		}

		private static void OnActualScheduleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			(dependencyObject as ContainerForRowSchedules).isScheduleChanged = true;
			(dependencyObject as ContainerForRowSchedules).SetPrevSchedule(e.OldValue);
			(dependencyObject as ContainerForRowSchedules).SetActualMonday(DateTime.Now);

			var selfItself = (dependencyObject as ContainerForRowSchedules);
			selfItself.UnselectTitle();
			selfItself.RefreshActualTriggers();
		}

		private void SetPrevSchedule(object prevValue)
		{
			prevSchedule = prevValue as Schedule;
		}

		public DateTime ActualMondayDate
		{
			get { return (DateTime)GetValue(ActualMondayDateProperty); }
			set { SetValue(ActualMondayDateProperty, value); }
		}

		/// <summary>
		/// WPF calls this only when the date value actually changes. Edits must be saved before the
		/// rows get new dates and are redrawn, or they would be lost.
		/// </summary>
		private static void OnActualMondayDateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var selfItself = (dependencyObject as ContainerForRowSchedules);
			selfItself.CheckIfScheduleChanges();
			selfItself.ActualiseDateForRows();
			if (selfItself.ActualSchedule != null)
			{
				selfItself.IsEnabled = true;
				selfItself.ConvertScheduleToVisual();
			}
			else
			{
				selfItself.IsEnabled = false;
				selfItself.ClearAll();
			}
			selfItself.RefreshActualTriggers();
		}

		/// <summary>
		/// Index 0 gets Monday+6 (Sunday), index 1 gets Monday, and index i&gt;1 gets Monday+(i-1);
		/// for example, index 4 gets Thursday.
		/// </summary>
		private void ActualiseDateForRows()
		{
			for (int i = 0; i < rowsSchedule.Count; i++)
			{
				int daysToAdd = 0;
				if (i > 1)
				{
					daysToAdd = i - 1;
				}
				else if (i == 0)
				{
					daysToAdd = 6;
				}
				rowsSchedule[i].ActualDate = ActualMondayDate.AddDays(daysToAdd);
			}
		}

		private void SetActualMonday(DateTime fromDate)
		{
			var daysDifference = GetDaysToAdd(fromDate);
			// AddDays keeps the time of day, so ActualMondayDate keeps the time part of fromDate.
			ActualMondayDate = fromDate.AddDays(daysDifference);
		}

		/// <summary>
		/// Returns the day offset back to the Monday of a Monday-first week, with Sunday as day 0:
		/// Sunday gives -6, Monday 0, and Thursday (4) gives -3.
		/// </summary>
		private static int GetDaysToAdd(DateTime fromDate)
		{
			var dwInt = (int)fromDate.DayOfWeek;
			int daysDifference = 0;
			if (dwInt > 1)
			{
				daysDifference = -(dwInt - 1);
			}
			else if (dwInt == 0)
			{
				daysDifference = -6;
			}

			return daysDifference;
		}

		private void ConvertScheduleToVisual()
		{
			if (ActualSchedule != null)
			{
				MakeOperationForEachRows(CallMakeSelectionFromRanges);
			}
		}

		/// <summary>
		/// Clears old marks before adding new ones. Without a trigger list or a schedule, the rows
		/// are left unmarked.
		/// </summary>
		private void RefreshActualTriggers()
		{
			if (!isHasTriggerClear)
			{
				ClearActualTriggers();
			}
			if (Triggs != null && ActualSchedule != null)
			{
				SetActualTriggers();
			}
		}

		/// <summary>
		/// Finds the trigger whose Id equals SelectedTriggIndex and marks both the 15-minute and
		/// the 1-minute list of each row. The flag is set to false even when no trigger matched.
		/// </summary>
		private void SetActualTriggers()
		{
			if (isHasTriggerClear)
			{
				foreach (var rowSchedule in rowsSchedule)
				{
					foreach (var trigger in Triggs)
					{
						if (trigger.Id == (long)SelectedTriggIndex)
						{
							var actualDate = rowSchedule.ActualDate;
							// The .Date taken below drops the time, so each scan starts at
							// midnight of the row's date.
							actualDate = new DateTime(actualDate.Ticks - (actualDate.Ticks % (TimeSpan.TicksPerMinute * 10)), actualDate.Kind);
							SetTriggersToList(actualDate.Date, rowSchedule.RowViewModel.ListNormal, 15, trigger);
							SetTriggersToList(actualDate.Date, rowSchedule.RowViewModel.ListNormalZoom, 1, trigger);
							break;
						}

					}
				}
				isHasTriggerClear = false;
			}
		}

		/// <summary>
		/// Item i stands for a run of minutes counted from dateTime. At precision 1, item i is
		/// minute i. At precision 15, item i covers minutes 15i to 15i+14, for example item 2
		/// covers 00:30–00:44, and it is marked if any of those minutes matches. For any other
		/// precision the time never advances and nothing is marked. This only sets marks;
		/// ClearTriggersFromList removes them.
		/// </summary>
		private void SetTriggersToList(DateTime dateTime, List<ItemDescription> list, int precision, DorsaTor.Essential.Trigger trigger)
		{
			var nextTime = dateTime;
			for (int i = 0; i < list.Count; i++)
			{
				if (precision == 1)
				{
					if (trigger.CheckDate(nextTime))
					{
						list[i].HasTrigger = true;
						list[i].TriggersDescription = trigger.Name;
					}
					nextTime = nextTime.AddMinutes(1);
				}
				else if (precision == 15)
				{
					bool isFounded = false;
					for (int j = 0; j < 15; j++)
					{
						if (trigger.CheckDate(nextTime))
						{
							isFounded = true;
						}
						nextTime = nextTime.AddMinutes(1);
					}
					if (isFounded)
					{
						list[i].HasTrigger = true;
						list[i].TriggersDescription = trigger.Name;
					}
				}
			}
		}

		private void ClearActualTriggers()
		{
			if (!isHasTriggerClear)
			{
				foreach (var rowSchedule in rowsSchedule)
				{
					ClearTriggersFromList(rowSchedule.RowViewModel.ListNormal);
					ClearTriggersFromList(rowSchedule.RowViewModel.ListNormalZoom);
				}
				isHasTriggerClear = true;
			}
		}

		private void ClearTriggersFromList(List<ItemDescription> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				list[i].HasTrigger = false;
				list[i].ClearTriggersDescription();
			}
		}

		/// <summary>
		/// Maps a selected range of hour columns onto minute-header columns: 4 per hour at
		/// 15-minute precision, 60 per hour at 1-minute precision. For example, hours 3..2 are
		/// swapped to 2..3, which gives columns 8..15 at precision 15.
		/// </summary>
		private void RowSelectHour_SelectionChanged(object sender, SelectionCoordinateChangedEventArgs e)
		{
			var xCoor = (int)e.PointToSelect.X;
			var yCoor = (int)e.PointToSelect.Y;
			if (xCoor > yCoor)//if users make selection like great minus to small - swap it in temp vars
			{
				GenericStatic.Swap(ref xCoor, ref yCoor);
			}
			double quarterInt = 4;
			if ((int)cbPrecision.SelectedValue == 1)
			{
				quarterInt = 60;
			}
			var point = new Point(xCoor * quarterInt, ((yCoor * quarterInt) + (quarterInt - 1)));
			CallSelectSection(RowSelectMinut, point, e.Select);
		}

		/// <summary>
		/// Resetting the flag before moving makes CheckIfScheduleChanges save edits into
		/// ActualSchedule, not prevSchedule. The other navigation handlers do the same.
		/// </summary>
		private void btToActualWeek_Click(object sender, RoutedEventArgs e)
		{
			isScheduleChanged = false;
			SetActualMonday(DateTime.Now);
		}

		private void RowSelectMinut_SelectionChanged(object sender, SelectionCoordinateChangedEventArgs e)
		{
			isScheduleChanged = false;
			// Applies the minute-header selection to the same columns of every day row.
			MakeOperationForEachRows(CallSelectSection, e.PointToSelect, e.Select);
		}

		private void nUpDownDay_ClickUp(object sender, RoutedEventArgs e)
		{
			isScheduleChanged = false;
			// The result is already a Monday, so SetActualMonday only moves the view by a week.
			SetActualMonday(ActualMondayDate.AddDays(-7));
		}

		private void nUpDownDay_ClickDown(object sender, RoutedEventArgs e)
		{
			isScheduleChanged = false;
			SetActualMonday(ActualMondayDate.AddDays(7));
		}

		private void nUpDownMonth_ClickUp(object sender, RoutedEventArgs e)
		{
			isScheduleChanged = false;
			// First moves to today's weekday within the shown week (for example, Thursday: offset
			// -3, so +3 days), then shifts by 30 days and snaps back to that week's Monday. The
			// year handlers do the same with ±1 year.
			var fromDateByMonday = ActualMondayDate;
			var daysDifference = GetDaysToAdd(DateTime.Now);
			fromDateByMonday = fromDateByMonday.AddDays(-daysDifference);
			SetActualMonday(fromDateByMonday.AddDays(-30));
		}

		private void nUpDownMonth_ClickDown(object sender, RoutedEventArgs e)
		{
			isScheduleChanged = false;
			var fromDateByMonday = ActualMondayDate;
			var daysDifference = GetDaysToAdd(DateTime.Now);
			fromDateByMonday = fromDateByMonday.AddDays(-daysDifference);
			SetActualMonday(fromDateByMonday.AddDays(30));
		}

		private void nUpDownYear_ClickUp(object sender, RoutedEventArgs e)
		{
			isScheduleChanged = false;
			var fromDateByMonday = ActualMondayDate;
			var daysDifference = GetDaysToAdd(DateTime.Now);
			fromDateByMonday = fromDateByMonday.AddDays(-daysDifference);
			SetActualMonday(fromDateByMonday.AddYears(-1));
		}

		private void nUpDownYear_ClickDown(object sender, RoutedEventArgs e)
		{
			isScheduleChanged = false;
			var fromDateByMonday = ActualMondayDate;
			var daysDifference = GetDaysToAdd(DateTime.Now);
			fromDateByMonday = fromDateByMonday.AddDays(-daysDifference);
			SetActualMonday(fromDateByMonday.AddYears(1));
		}

		/// <summary>
		/// Left click selects every slot in all day rows, and right click clears them. The headers
		/// are not changed.
		/// </summary>
		private void btToSelectAll_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (e != null)
			{
				if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
				{
					MakeOperationForEachRows(CallSelectRow);
				}
				else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
				{
					MakeOperationForEachRows(CallUnselecRow);
				}
			}
		}
		/// <summary>
		/// Clears only the two header rows, so a header selection is a one-time action and is not
		/// kept.
		/// </summary>
		private void UnselectTitle()
		{
			CallUnselecRow(RowSelectHour);
			CallUnselecRow(RowSelectMinut);
		}

		private void CallMakeSelectionFromRanges(RowSchedule currentRow)
		{
			// Redraws one day row from the ranges the schedule holds for that row's date.
			currentRow.MakeSelectionFromRanges(ActualSchedule.GetTimeRangesByDate(currentRow.ActualDate));
		}
		private void CallSelectSection(RowSchedule rowSchedule, Point point, bool isSelect)
		{
			rowSchedule.SelectSection((int)point.X, (int)point.Y, isSelect, false);
		}
		private void CallSelectRow(RowSchedule rowSchedule)
		{
			rowSchedule.SelectAllElements();
		}
		private void CallUnselecRow(RowSchedule rowSchedule)
		{
			rowSchedule.UnselectAllElements();
		}
		private void ClearAll()
		{
			MakeOperationForEachRows(CallClearAll);
		}

		private void CallClearAll(RowSchedule rowSchedule)
		{
			rowSchedule.ClearAllLists();
		}

		/// <summary>
		/// Check if this is actual schedule, if not - check if new items are added in ListDescrpt,
		/// if so - implement this new items in prev list-range and then implemtnt them to Production-list
		/// </summary>
		/// <param name="isActualSchedule">If user hadn't made any changes or users want just precision changes</param>
		public void CheckIfScheduleChanges(bool isActualSchedule = false, int precision = 0)
		{
			// This local variable hides the field; the field is read below as
			// this.isScheduleChanged.
			bool isScheduleChanged = false;
			List<TimeRange> cancelChanges = new List<TimeRange>();
			List<TimeRange> applyChanges = new List<TimeRange>();
			for (int i = 0; i < rowsSchedule.Count; i++)
			{
				if (!rowsSchedule[i].IsTheSameList())
				{
					// For each row whose lists differ, the ranges it was loaded with are removed
					// from the schedule and its current ranges are added in their place.
					cancelChanges.AddRange(rowsSchedule[i].ListRangesFromServer);
					applyChanges.AddRange(rowsSchedule[i].ListRangesActual);
					isScheduleChanged = true;
				}
			}
			if (isScheduleChanged)
			{
				// Edits go to prevSchedule only when a schedule swap is pending and the call does
				// not come from the precision combo.
				var schedule = !this.isScheduleChanged || isActualSchedule ? ActualSchedule : prevSchedule;
				if (schedule != null)
				{
					for (int i = 0; i < cancelChanges.Count; i++)
					{
						schedule.ListRanges.Remove(cancelChanges[i]);
					}
					schedule.ListRanges.AddRange(applyChanges);
				}
			}
			// Redraws when the precision changes, or when the combo path has just written edits.
			if (precision != 0 || isActualSchedule && isScheduleChanged)
			{
				if (precision != 0)
				{
					Precision = precision;
					// 36 for 15-minute slots and 540 for 1-minute slots. Precision's change
					// callback sets the scroll width to match, for example 24 × 540 = 12960.
					double itemWidth = precision == 15 ? ContainerForRowSchedules.HourItemWidth : ContainerForRowSchedules.ZoomedHourItemWidth;
					RowSelectHour.Resources["ScheduleItemWidth"] = itemWidth;
				}
				ConvertScheduleToVisual();
			}
		}

		private void MakeOperationForEachRows(Action<RowSchedule> action)
		{
			foreach (var rowSchedule in rowsSchedule)
			{
				action(rowSchedule);
			}
		}
		private void MakeOperationForEachRows(Action<RowSchedule, Point, bool> action, Point point, bool isSelect)
		{
			foreach (var rowSchedule in rowsSchedule)
			{
				action(rowSchedule, point, isSelect);
			}
		}

		private void cbPrecision_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e != null)
			{
				if (e.AddedItems != null && e.AddedItems.Count > 0)
				{
					// Passing true sends any pending edits into ActualSchedule before the rows are
					// rebuilt at the new precision.
					CheckIfScheduleChanges(true, Convert.ToInt32(e.AddedItems[0]));
				}
			}
		}
		/// <summary>
		/// Values other than 1 and 15 leave the scroll width as it is.
		/// </summary>
		private void OnPrecisonChanged(int oldValue, int newValue)
		{
			switch (newValue)
			{
				case 1:
					fakeContent.Width = 24 * ZoomedHourItemWidth;
					break;
				case 15:
					fakeContent.Width = 24 * HourItemWidth;
					break;
			}
		}

		private static void PrecisonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ContainerForRowSchedules)d).OnPrecisonChanged((int)e.OldValue, (int)e.NewValue);
		}

		/// <summary>
		/// Re-runs validation when the DataContext is a ConfigSchedulesViewModel; for any other
		/// DataContext it does nothing.
		/// </summary>
		private void NTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			ConfigSchedulesViewModel viewModel = (this.DataContext as ConfigSchedulesViewModel);
			if (viewModel != null)
			{
				viewModel.Validate();
			}
		}

		private void RowSelectTitle_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			UnselectTitle();
		}
	}

}
