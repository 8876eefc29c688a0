/*
 * Edits the list of time filters fetched from MessagesSender and returns them through Save. The
 * selected filter drives three things: whether the remove command is enabled, a preview of its
 * begin and end times (computed by CountDateTime relative to the current moment), and a validation
 * message. In View client mode a filter is selected automatically, and a placeholder filter is
 * shown when the list is empty. RowSimpleViewModel builds the labelled 15-minute and 1-minute
 * slots of one day.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utilities.WPF;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.Controls
{
    public class ConfigTimeFilterViewModel : ViewModelWithValidation<SetTimeFilter>
    {
        #region properties
        private SetTimeFilter selectedTimeFilter;
        #endregion

        #region constructors

        public ConfigTimeFilterViewModel()
        {
            LoadWindow();
        }

        public ConfigTimeFilterViewModel(SetTimeFilter setTimeFilter)
        {
            LoadWindow(setTimeFilter);
        }

        /// <summary>
        /// Reloads everything from the server. If setElement is a SetTimeFilter, it selects the
        /// last reloaded item with the same Id and starts editing the first cell. Last throws when
        /// no reloaded item has that Id.
        /// </summary>
        internal void Refresh(object setElement, DataGrid grid)
        {
            RemoveAll();
            SelectedTimeFilter = null;
            LoadItem();
            RefreshValidationError();

            if (setElement != null && setElement is SetTimeFilter)
            {
                grid.SelectedItem = Items.Last(x => x.Id == (setElement as SetTimeFilter).Id);
                grid.InSelectedRowStartEditingCell(0);
            }
        }

        /// <summary>
        /// Commands must exist before selection is set, because the SelectedTimeFilter setter calls
        /// RemoveTimeFilterCommand. Selecting by Id yields null when the Id is not in the list.
        /// </summary>
        private void LoadWindow(SetTimeFilter setTimeFilter = null)
        {
            InitCommands();
            LoadItem();

            if (Items.Count > 0 && ClientInfo.AppClientType == ClientType.View)
            {
                SelectedTimeFilter = setTimeFilter == null ? Items.FirstOrDefault() : Items.FirstOrDefault(x => x.Id == setTimeFilter.Id);
            }

            if (Items.Count == 0)
            {
                ShowEmptyContent();
            }
        }

        private void LoadItem()
        {
            // Replaces Items with a new list before refilling it through AddItem, so earlier items
            // are not kept.
            Items = new List<SetTimeFilter>();
            var lItems = MessagesSender.Instance.GetSetTimeFilters();
            foreach (var item in lItems)
            {
                AddItem(item);
            }
        }

        public SetTimeFilter SelectedTimeFilter
        {
            get
            {
                return selectedTimeFilter;
            }
            set
            {
                // After storing the value, the setter refreshes the remove button and rewrites the
                // preview strings on the newly selected filter.
                SetProperty(ref selectedTimeFilter, value, nameof(SelectedTimeFilter));

                RemoveTimeFilterCommand.RaiseCanExecuteChanged();
                SetTimePreview();
            }
        }

        private void SetTimePreview()
        {
            var now = DateTime.Now;
            var beginTime = CountDateTime.Instance.Begin(now, SelectedTimeFilter, true);
            var endTime = CountDateTime.Instance.End(now, SelectedTimeFilter, true);

            SetDateAndHour(beginTime, endTime);
        }

        /// <summary>
        /// Writes the preview as a day-month-year string and a 24-hour clock string. For example,
        /// 9:05 in the evening gives "21:05". Does nothing when no filter is selected.
        /// </summary>
        private void SetDateAndHour(DateTime beginTime, DateTime endTime)
        {
            if (SelectedTimeFilter != null)
            {
                SelectedTimeFilter.TimeFrom = beginTime.ToString("dd-MM-yyyy");
                SelectedTimeFilter.TimeFromH = beginTime.ToString("HH:mm");
                SelectedTimeFilter.TimeTo = endTime.ToString("dd-MM-yyyy");
                SelectedTimeFilter.TimeToH = endTime.ToString("HH:mm");
            }
        }

        /// <summary>
        /// Each check overwrites errorMsg, so when several fail, the last failing one is shown: an
        /// empty days-of-week set beats an empty time range, which beats the begin/end checks,
        /// which beat the name checks. An empty message means valid. This method also refreshes the
        /// preview strings.
        /// </summary>
        public override void RefreshValidationError()
        {
            string errorMsg = string.Empty;

            if (SelectedTimeFilter != null)
            {
                // Case-sensitive name comparison. The selected filter counts itself, so more than
                // one match means a duplicate.
                if (Items.Count(x => x.Name.Equals(SelectedTimeFilter.Name)) > 1)
                {
                    errorMsg = Translation.dictionary.Instance["Name assigned to more than one filter:"] + SelectedTimeFilter.Name;
                }

                if (string.IsNullOrWhiteSpace(SelectedTimeFilter.Name))
                {
                    errorMsg = Translation.dictionary.Instance["Name can not be empty"];
                }

                var now = DateTime.Now;
                var beginTime = CountDateTime.Instance.Begin(now, SelectedTimeFilter, true);
                var endTime = CountDateTime.Instance.End(now, SelectedTimeFilter, true);
                SetDateAndHour(beginTime, endTime);

                if (beginTime > endTime)
                {
                    errorMsg = Translation.dictionary.Instance["DateTimeFromCanNotBeBiggerThanTo"];
                }
                if (DateTime.Equals(beginTime, endTime))
                {
                    errorMsg = Translation.dictionary.Instance["DateTimeFromAndToCanNotBeTheSame"];
                }
                if (SelectedTimeFilter.SimpleScheduleContainer.Count == 0)
                {
                    errorMsg = Translation.dictionary.Instance["SelectionTimeRangeCanNotEmpty"];
                }
                if (SelectedTimeFilter.DaysOfWeekContainer.All(x => x == false))
                {
                    errorMsg = Translation.dictionary.Instance["DaysOfWeekCanNotEmpty"];
                }
            }

            ValidationError = errorMsg;
        }

        private void ShowEmptyContent()
        {
            // Only in View mode: selects a new placeholder filter flagged NotEmptyContent so that
            // the view has content to bind to.
            if (ClientInfo.AppClientType == ClientType.View)
            {
                SelectedTimeFilter = new SetTimeFilter(false) { NotEmptyContent = true };
            }
        }

        internal void Save()
        {
            MessagesSender.Instance.SaveSetTimeFilters(Items);
        }

        #endregion

        #region commands
        private void InitCommands()
        {
            AddTimeFilterCommand = new RelayCommand(AddTimeFilter);
            RemoveTimeFilterCommand = new RelayCommand(RemoveTimeFilter, CanRemoveTimeFilter);
        }

        public RelayCommand AddTimeFilterCommand { get; private set; }
        public RelayCommand RemoveTimeFilterCommand { get; private set; }

        private void AddTimeFilter(object param)
        {
            var newItem = new SetTimeFilter(true);
            AddNewTimeFilter(newItem);
        }

        private void AddNewTimeFilter(SetTimeFilter timeFilterToAdd)
        {
            AddItem(timeFilterToAdd);
            SelectedTimeFilter = timeFilterToAdd;
        }

        /// <summary>
        /// True for any non-null selection, including the placeholder set by ShowEmptyContent.
        /// </summary>
        private bool CanRemoveTimeFilter(object param)
        {
            if (SelectedTimeFilter != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Removes currently selected time filter.
        /// </summary>
        /// <param name="param">not used</param>
        private void RemoveTimeFilter(object param)
        {
            if (MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete element"] + ": " + SelectedTimeFilter.Name + "?", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The index is taken before removal and picks the next selection. For example,
                // removing B from [A,B,C] (index 1) selects A, and removing A (index 0) selects B.
                // If one item remains, it is selected. If none remain, the empty placeholder is
                // shown.
                var index = Items.IndexOf(SelectedTimeFilter);
                RemoveItem(SelectedTimeFilter);
                if (Items.Count > 1 && index > 0)
                {
                    SelectedTimeFilter = Items.ElementAtOrDefault(index - 1);
                }
                else
                {
                    if (Items.Count > 1)
                    {
                        SelectedTimeFilter = Items.ElementAtOrDefault(index);
                    }
                    else
                    {
                        if (Items.Count == 1)
                        {
                            SelectedTimeFilter = Items.FirstOrDefault();
                        }
                        else
                        {
                            ShowEmptyContent();
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds two lists of day slots: 96 quarter-hours for the normal view and 1440 minutes for the
    /// zoomed view.
    /// </summary>
    class RowSimpleViewModel : Seldelor.Utilities.Bindable.BindableBase
    {
        public const int MinutesInDay = 1440;
        public const int QuartersInDay = 96;

        public RowSimpleViewModel()
        {
            ListNormal = new List<ItemDescription>();
            ListNormalZoom = new List<ItemDescription>();

            FillItemsDescription(QuartersInDay, ListNormal);
            FillItemsDescription(MinutesInDay, ListNormalZoom);
        }

        private bool isZoom = false;
        public bool IsZoom
        {
            get { return isZoom; }
            set { SetProperty(ref isZoom, value, nameof(IsZoom)); }
        }

        public List<ItemDescription> ListNormal { get; private set; }
        public List<ItemDescription> ListNormalZoom { get; private set; }

        /// <summary>
        /// Select all normal
        /// </summary>
        public void SelectAllNormals(bool select)
        {
            // Updates both lists so the normal and zoomed views show the same selection.
            SelectAll(ListNormal, select);
            SelectAll(ListNormalZoom, select);
        }

        private void SelectAll(List<ItemDescription> list, bool select)
        {
            for (int i = 0; i < list.Count; i++)
            {
                ItemDescription it = list[i];
                it.IsSelected = select;
            }
        }

        /// <summary>
        /// Labels each slot by its length. Slot 37 of 96 becomes "9h 15min", and slot 605 of 1440
        /// becomes "10h 5min". For any other length, TextTime is not set.
        /// </summary>
        private void FillItemsDescription(int len, List<ItemDescription> normalList)
        {
            for (int i = 0; i < len; i++)
            {
                ItemDescription it = new ItemDescription(i);
                if (len == MinutesInDay)
                {
                    int h = i / 60;
                    int min = i % 60;
                    it.TextTime = h.ToString() + "h " + min.ToString() + "min";
                }
                else if (len == QuartersInDay)
                {
                    int h = i / 4;
                    int min = (i % 4) * 15;
                    it.TextTime = h.ToString() + "h " + min.ToString() + "min";
                }

                normalList.Add(it);
            }
        }
    }
}
