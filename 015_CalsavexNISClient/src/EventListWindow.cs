/*
 * Searches event logs from the server by time range, item filter and category, fills a bound list
 * on a background thread, and narrows the visible rows with local text criteria. Three combo boxes
 * feed the volatile filter, category and timeFilter fields through the ChooseOwn methods, which
 * run on mouse leave, at startup and after the lists are reloaded. The search button switches
 * between starting the AskForLogs thread and setting the stop flag, and its text is the state that
 * both the click handler and GeneralFilter read. Text criteria act on the default collection view
 * 250 ms after the searching control raises an event.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl;
using Calsavex.NIS.Common.Comunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using DorsaTor.Essential;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Events;

namespace Calsavex.NIS.Client
{
    public partial class EventListWindow : CfgControlWithSimpleValidation
    {
        /// <summary>
        /// Selected combo items, or null for "none". They are volatile because AskForLogs reads
        /// them on its own thread.
        /// </summary>
        private volatile Filter filter;
        private volatile LogCategory category;
        private volatile SetTimeFilter timeFilter;

        /// <summary>
        /// TimeFrom and TimeTo hold the range of the running search, set in BtSearch_Click and read
        /// by AskForLogs. timeFrom and timeTo hold the last picker values that ShowHideValidation
        /// checked.
        /// </summary>
        private DateTime TimeFrom, timeFrom;
        private DateTime TimeTo, timeTo;

        /// <summary>
        /// Created on the first search event and reused for every later event, so each new event
        /// restarts the 250 ms wait and only the last one in a burst applies the criteria.
        /// </summary>
        public DeferredAction defferedAction;
        private readonly TimeSpan searchDelay = TimeSpan.FromMilliseconds(250);

        public System.ComponentModel.ICollectionView View { get; set; }
        private Thread thread;
        /// <summary>
        /// Shared by the list control, the default collection view, both exports and the background
        /// loader. Items are only added through the dispatcher because the UI binds to this
        /// collection.
        /// </summary>
        private volatile System.Collections.ObjectModel.ObservableCollection<ILogAdapter> logList;
        /// <summary>
        /// Set by the Stop button, by OnExit or by the loader itself. It is checked before each
        /// further page is fetched.
        /// </summary>
        private volatile bool stop;

        #region CONSTRUCTORS
        public EventListWindow()
        {
            InitializeComponent();
            SetWindowOptions();

            EventsSearchingControl.SearchingRaised += EventsSearchingControl_SearchingRaised;
        }

        /// <summary>
        /// Opens the window already set to the given selections and runs a search at once if
        /// validation allows it.
        /// </summary>
        public EventListWindow(Filter filter, SetTimeFilter timefilter, LogCategory cat, bool noLimit)
        {
            InitializeComponent();
            SetWindowOptions();

            PreviewEvents(filter, timefilter, cat, noLimit);
            EventsSearchingControl.SearchingRaised += EventsSearchingControl_SearchingRaised;
        }
        #endregion

        #region SEARCHING CRITERIA
        /// <summary>
        /// The lambda captures the search type of the first event only. Later events only push the
        /// deadline back.
        /// </summary>
        private void EventsSearchingControl_SearchingRaised(object sender, SearchRaisedEventArgs e)
        {
            if (defferedAction == null)
            {
                defferedAction = DeferredAction.Create(() => ApplySearchingCriteria(e.Type));
            }
            //Defer the execution by 250ms
            defferedAction.Defer(searchDelay);
        }

        /// <summary>
        /// Sets the filter predicate on the default view of logList. The predicate is re-run over
        /// the rows each time this is called.
        /// </summary>
        public void ApplySearchingCriteria(SearchingType type)
        {
            View = System.Windows.Data.CollectionViewSource.GetDefaultView(logList);
            if (View != null)
            {
                View.Filter = GeneralFilter;
            }
        }

        /// <summary>
        /// While a search is running the button shows "Stop", and every row passes so rows stream
        /// in unfiltered. Otherwise a row must be a LogAdapter and pass all four criteria.
        /// </summary>
        private bool GeneralFilter(object ob)
        {
            if (BtSearch.Content != null && BtSearch.Content is string && (string) BtSearch.Content == Translation.dictionary.Instance["Stop"])
            {
                return true;
            }

            LogAdapter adapter = ob as LogAdapter;
            if (adapter != null)
            {
                return IfSortingLogType(ob) && IfSortingDevicePath(ob) && SorrtingPerson(ob) && SorrtingCategory(ob);
            }

            return false;
        }

        /// <summary>
        /// An empty card text matches everything. When text is set, only access-control logs can
        /// match, by a case-insensitive substring of the person name or the card number. For
        /// example, "ann" matches "Joanna".
        /// </summary>
        private bool SorrtingPerson(object ob)
        {
            Log rowLog = (ob as LogAdapter)?.Log;

            if (string.IsNullOrEmpty(EventsSearchingControl.SelectedCardInfoText)) return true;

            if (rowLog is ACLog)
            {
                ACLog log = (ACLog) rowLog;
                return log.PersonName.IndexOf(EventsSearchingControl.SelectedCardInfoText, StringComparison.OrdinalIgnoreCase) >= 0 || log.CardNumber.IndexOf(EventsSearchingControl.SelectedCardInfoText, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            else
                return false;
        }

        /// <summary>
        /// An empty category text matches every row. Otherwise the log's category must contain the
        /// text, ignoring case.
        /// </summary>
        private bool SorrtingCategory(object ob)
        {
            Log rowLog = (ob as LogAdapter)?.Log;

            if (string.IsNullOrEmpty(EventsSearchingControl.SelectedCategoryText)) return true;

            if (rowLog != null)
            {
                return rowLog.Category.IndexOf(EventsSearchingControl.SelectedCategoryText, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return false;
        }

        /// <summary>
        /// A blank device text matches everything. Otherwise only device logs whose device name
        /// contains the text are kept.
        /// </summary>
        private bool IfSortingDevicePath(object ob)
        {
            if (string.IsNullOrWhiteSpace(EventsSearchingControl.SelectedDevicePathText)) return true;
            LogAdapter adapter = ob as LogAdapter;

            if (adapter.Log is DeviceLog log)
                return log.DevName.IndexOf(EventsSearchingControl.SelectedDevicePathText, StringComparison.OrdinalIgnoreCase) >= 0;

            else
                return false;
        }

        /// <summary>
        /// A blank type text matches everything. Otherwise the type description must contain the
        /// text, ignoring case.
        /// </summary>
        private bool IfSortingLogType(object ob)
        {
            if (string.IsNullOrWhiteSpace(EventsSearchingControl.SelectedLogTypeText)) return true;
            LogAdapter log = ob as LogAdapter;
            return log.Log.TypeDescription.IndexOf(EventsSearchingControl.SelectedLogTypeText, StringComparison.OrdinalIgnoreCase) >= 0;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each Id is used directly as the combo's SelectedIndex, so Id and position in the source
        /// are treated as the same. If no item has the requested Id, the index is left unchanged.
        /// </summary>
        public void PreviewEvents(Filter filter, SetTimeFilter timefilter, LogCategory cat, bool noLimit)
        {
            NoLimit = noLimit;

            foreach (var car in cbTimeFilter.MyItemSource)
            {
                if (car is SetTimeFilter && (car as SetTimeFilter).Id == timefilter.Id)
                {
                    cbTimeFilter.SelectedIndex = timefilter.Id;
                }
            }
            foreach (var car in cbFilterEventAndDevices.MyItemSource)
            {
                if (car is Filter && (car as Filter).Id == filter.Id)
                {
                    cbFilterEventAndDevices.SelectedIndex = filter.Id;
                }
            }
            foreach (var car in cbCategories.MyItemSource)
            {
                if (car is LogCategory && (car as LogCategory).Id == cat.Id)
                {
                    cbCategories.SelectedIndex = cat.Id;
                }
            }

            // These sync the volatile fields with the combo boxes. They must run before the index
            // checks and before the search.
            ChooseOwnFilter(null, null);
            ChooseOwnTimeFilter(null, null);
            ChooseOwnCategory(null, null);

            // An index of -1 means the item no longer exists. Validations then shows a message and
            // disables the search button, which also blocks the automatic search below.
            if (cbTimeFilter.SelectedIndex == -1)
            {
                Validations(Translation.dictionary.Instance["WasDeleteTimeFilter"]);
            }
            if (cbFilterEventAndDevices.SelectedIndex == -1)
            {
                Validations(Translation.dictionary.Instance["WasDeleteFilter"]);
            }
            if (cbCategories.SelectedIndex == -1)
            {
                Validations(Translation.dictionary.Instance["WasDeleteCategory"]);
            }

            // The search button's handler is run directly; with null arguments it starts a search
            // because the button still reads "Search".
            if (BtSearch.IsEnabled)
            {
                BtSearch_Click(null, null);
            }
        }
        #endregion

        private void SetWindowOptions()
        {
            // The default range is the last 24 hours, cut to whole minutes. At 14:37:52 it runs
            // from yesterday 14:37:00 to today 14:37:00.
            DateTime now;
            // Any client type other than the default gets a 10-unit bottom margin under both time
            // pickers.
            if (ClientInfo.AppClientType != default(ClientType))
            {
                int tb = 10;
                timeControlFrom.Margin = new Thickness(0, 0, 0, tb);
                timeControlTo.Margin = new Thickness(0, 0, 0, tb);
            }
            ViewModel = new SimpleViewModelWithValidation();
            now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);

            this.timeControlFrom.Value = this.timeFrom = now.AddDays(-1);
            this.timeControlTo.Value = this.timeTo = now;
            ExportControl = new NLogControl();
            SetTexts();

            // The lists are loaded from the server before the handlers are attached and before
            // logList is created and passed to the list control.
            cbFilterEventAndDevices.MyItemSource = MessagesSender.Instance.GetFilters();
            cbCategories.MyItemSource = MessagesSender.Instance.GetLogCategories(true);
            cbTimeFilter.MyItemSource = MessagesSender.Instance.GetSetTimeFilters();
            SetNewEventsToControls();
            logList = new System.Collections.ObjectModel.ObservableCollection<ILogAdapter>();
            ctrlEventLog.Init(logList);
            ctrlEventLog.LogTypeFontFamily = new FontFamily("Caladea");
            ctrlEventLog.LogTypeFontSize = 30;
            ctrlEventLog.LogTypeDetailsFontFamily = new FontFamily("Caladea");
            ctrlEventLog.LogTypeDetailsFontSize = 26;
        }

        private void SetNewEventsToControls()
        {
            cbFilterEventAndDevices.MouseLeave += ChooseOwnFilter;
            cbTimeFilter.MouseLeave += ChooseOwnTimeFilter;
            cbCategories.MouseLeave += ChooseOwnCategory;
            // Pickers are checked when their popup is released, not on every value change.
            timeControlFrom.PopupMain.PreviewMouseUp += ShowHideValidation;
            timeControlTo.PopupMain.PreviewMouseUp += ShowHideValidation;
        }

        /// <summary>
        /// Index 0 or -1 means "no category", so the field becomes null and the search is not
        /// limited by category. Any change of selection first clears the old validation message.
        /// </summary>
        private void ChooseOwnCategory(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LogCategory selectedCategory = getCategoryFromCBControl();
            if (selectedCategory != category) Validations("");
            if (cbCategories.SelectedIndex > 0)
            {
                category = selectedCategory;
            }
            else
            {
                category = null;
            }
        }

        /// <summary>
        /// When true, AskForLogs ignores _maxLogLimit. Every stop path resets it to false.
        /// </summary>
        public bool NoLimit { get; set; }

        public NLogControl ExportControl { get; set; }

        /// <summary>
        /// Acts only if a picker differs from the last checked pair. It clears the message, then
        /// flags From after To (for example 10:00 to 09:00) or From equal to To, and stores the new
        /// pair as checked.
        /// </summary>
        private void ShowHideValidation(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!DateTime.Equals(timeFrom, timeControlFrom.Value) || !DateTime.Equals(timeTo, timeControlTo.Value))
            {
                Validations("");
                if (timeControlFrom.Value > timeControlTo.Value)
                {
                    Validations(Translation.dictionary.Instance["Wrong time period"] + ": " + Translation.dictionary.Instance["DateTimeFromCanNotBeBiggerThanTo"]);
                }
                else if (DateTime.Equals(timeControlFrom.Value, timeControlTo.Value))
                {
                    Validations(Translation.dictionary.Instance["Wrong time period"] + ": " + Translation.dictionary.Instance["DateTimeFromAndToCanNotBeTheSame"]);
                }
                this.timeFrom = timeControlFrom.Value;
                this.timeTo = timeControlTo.Value;
            }
        }

        public override string WindowName
        {
            get { return Translation.Texts.Events; }
        }

        public override Size WindowSize
        {
            get { return new Size(1435, 700); }
        }

        public override EnumButtons WindowButtons
        {
            get { return EnumButtons.Exit; }
        }

        /// <summary>
        /// Ends the loader before its next page and makes the row limit apply again.
        /// </summary>
        internal override void OnExit()
        {
            stop = true;
            NoLimit = false;
        }

        /// <summary>
        /// Like ChooseOwnCategory: index 0 or -1 gives a null filter, and a changed selection
        /// clears validation.
        /// </summary>
        private void ChooseOwnFilter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Filter selectedFilter = getFilterFromCBControl();
            if (selectedFilter != filter) Validations("");
            if (cbFilterEventAndDevices.SelectedIndex > 0)
            {
                filter = selectedFilter;
            }
            else
            {
                filter = null;
            }
        }
        /// <summary>
        /// A preset time filter (index above 0) disables the manual pickers, because the search
        /// range is then computed from the preset. With no preset the pickers are enabled again.
        /// </summary>
        private void ChooseOwnTimeFilter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            SetTimeFilter selectedTimeFilter = getTimeFilterFromCBControl();
            if (selectedTimeFilter != timeFilter) Validations("");
            if (cbTimeFilter.SelectedIndex > 0)
            {
                timeControlFrom.IsEnabled = false;
                timeControlTo.IsEnabled = false;
                timeFilter = selectedTimeFilter;
            }
            else
            {
                timeControlFrom.IsEnabled = true;
                timeControlTo.IsEnabled = true;
                timeFilter = null;
            }
        }

        /// <summary>
        /// The button text set here is compared against the translated "Search" and "Stop" strings
        /// to tell whether a search is running.
        /// </summary>
        private void SetTexts()
        {
            BtSearch.Content = Translation.dictionary.Instance["Search"];
            cbFilterEventAndDevices.ChooseText = Translation.Texts.ItemsAndEventsFilter;
            cbTimeFilter.ChooseText = Translation.Texts.TimeFilter;
            cbCategories.ChooseText = Translation.Texts.Category;
        }

        /// <summary>
        /// The search button's enabled state always follows the view model's NoValidationError
        /// after the new text is set.
        /// </summary>
        private void Validations(string textValidate)
        {
            ViewModel.Validate = textValidate;
            BtSearch.IsEnabled = ViewModel.NoValidationError;
        }

        /// <summary>
        /// Finds the source item whose Id equals the current SelectedIndex, or returns null if none
        /// matches. The same lookup is repeated for filters and time filters below.
        /// </summary>
        private LogCategory getCategoryFromCBControl()
        {
            foreach (object car in cbCategories.MyItemSource)
            {
                if (car is LogCategory && (car as LogCategory).Id == cbCategories.SelectedIndex)
                {
                    return car as LogCategory;
                }
            }
            return null;
        }

        private Filter getFilterFromCBControl()
        {
            foreach (object car in cbFilterEventAndDevices.MyItemSource)
            {
                if (car is Filter && (car as Filter).Id == cbFilterEventAndDevices.SelectedIndex)
                {
                    return car as Filter;
                }
            }
            return null;
        }

        private SetTimeFilter getTimeFilterFromCBControl()
        {
            foreach (object car in cbTimeFilter.MyItemSource)
            {
                if (car is SetTimeFilter && (car as SetTimeFilter).Id == cbTimeFilter.SelectedIndex)
                {
                    return car as SetTimeFilter;
                }
            }
            return null;
        }

        /// <summary>
        /// The button text decides the action. "Search" starts a search if a preset is chosen or
        /// From is before To; otherwise the text is "Stop", and clicking sets the stop flags.
        /// </summary>
        private void BtSearch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((string)BtSearch.Content == Translation.dictionary.Instance["Search"])
            {
                stop = false;
                if (cbTimeFilter.SelectedIndex > 0 || timeControlFrom.Value < timeControlTo.Value)
                {
                    Validations("");
                    // With a preset, both ends are computed from the current moment by
                    // CountDateTime. Otherwise the picker values are used as they are.
                    if (cbTimeFilter.SelectedIndex > 0)
                    {
                        DateTime now = DateTime.Now;
                        TimeFrom = CountDateTime.Instance.Begin(now, timeFilter, false);
                        TimeTo = CountDateTime.Instance.End(now, timeFilter, false);
                    }
                    else
                    {
                        TimeFrom = timeControlFrom.Value;
                        TimeTo = timeControlTo.Value;
                    }
                    // Old rows and any text filter are removed before the new search, so
                    // GeneralFilter is not run against the rows that stream in.
                    logList.Clear();
                    if (View != null)
                    {
                        View.Filter = null;
                    }

                    // AskForLogs is async void on a plain background thread, so work after its
                    // first await goes on without this thread.
                    thread = new Thread(AskForLogs) { IsBackground = true };
                    thread.Start();
                    BtExportPDF.IsEnabled = false;
                    BtExportCSV.IsEnabled = false;
                    BtSearch.Content = Translation.dictionary.Instance["Stop"];
                    LabelCount.Content = "";
                    // The text criteria are disabled and cleared during loading. They are
                    // re-enabled at the end of AskForLogs.
                    EventsSearchingControl.IsEnabled = false;

                    EventsSearchingControl.ClearFields();

                    progressBarSearch.Visibility = Visibility.Visible;
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                }
            }
            else
            {
                stop = true;
                NoLimit = false;
            }
        }

        /// <summary>
        /// Copies of the three criteria are taken first so that later combo changes cannot alter
        /// the page requests. Each log is added through the dispatcher, the count label is updated,
        /// and a 1 ms delay follows.
        /// </summary>
        private async void AskForLogs()
        {
            SetTimeFilter searchTimeFilter = timeFilter;
            Filter searchFilter = filter;
            LogCategory searchCategory = category;
            LogsPacketShort alp = MessagesSender.Instance.GetLogs(searchTimeFilter, TimeFrom, TimeTo, searchFilter, searchCategory);

            List<Log> list = alp?.logs;
            if (list != null)
            {
                foreach (Log log in list)
                {
                    // Within a page only the limit is checked, not stop. The break leaves just
                    // this page; the limit check after the page ends the paging.
                    if (logList.Count >= ClientSide.Instance._maxLogLimit && !NoLimit)
                    {
                        break;
                    }
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        logList.Add(new LogAdapter(log));
                    });
                    SetNumberOfCount();
                    await System.Threading.Tasks.Task.Delay(1);
                }
            }

            // A further page exists only while the last answer is an AdditionalLogsPacketShort.
            // Its indexFileInfo tells the next request where to continue.
            LogsPacketShort over = alp as AdditionalLogsPacketShort;
            while (over is AdditionalLogsPacketShort && !stop)
            {
                // Pages are requested at least 300 ms apart. A null answer ends paging.
                await System.Threading.Tasks.Task.Delay(300);
                over = MessagesSender.Instance.GetLogs(searchTimeFilter, TimeFrom, TimeTo, searchFilter, (over as AdditionalLogsPacketShort).indexFileInfo, searchCategory);
                if (over != null)
                {
                    List<Log> nextLogs = over.logs;
                    if (nextLogs != null)
                    {
                        foreach (Log log in nextLogs)
                        {
                            if (logList.Count >= ClientSide.Instance._maxLogLimit && !NoLimit)
                            {
                                break;
                            }
                            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                logList.Add(new LogAdapter(log));
                            });
                            SetNumberOfCount();
                            await System.Threading.Tasks.Task.Delay(1);
                        }
                    }
                }
                else
                {
                    stop = true;
                    NoLimit = false;
                }
                // Hitting _maxLogLimit without NoLimit stops the paging. For example, with a limit
                // of 1000, the page that brings the count to 1000 is the last one.
                if (!NoLimit && logList.Count >= ClientSide.Instance._maxLogLimit)
                {
                    stop = true;
                    NoLimit = false;
                }
            }
            // The limit message goes through Validations, which also disables the search button
            // until a selection or picker change clears it.
            if (!NoLimit && logList.Count >= ClientSide.Instance._maxLogLimit)
            {
                await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { Validations(Translation.dictionary.Instance["Limit has been reached, change search criteria"]); }));
            }

            // Resets the UI on the dispatcher whether the search ended normally, was stopped or
            // hit the limit. Exports are enabled only when rows were found.
            await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { System.Windows.Input.Mouse.OverrideCursor = null; }));
            await progressBarSearch.Dispatcher.BeginInvoke(new Action(() => { progressBarSearch.Visibility = Visibility.Collapsed; }));
            await LabelCount.Dispatcher.BeginInvoke(new Action(() => { LabelCount.Content = Translation.dictionary.Instance["Found"] + ": " + logList.Count.ToString(); }));
            await BtSearch.Dispatcher.BeginInvoke(new Action(() => { BtSearch.Content = Translation.dictionary.Instance["Search"]; }));
            await BtExportPDF.Dispatcher.BeginInvoke(new Action(() => { if (logList.Count() != 0) { BtExportPDF.IsEnabled = true; } }));
            await BtExportCSV.Dispatcher.BeginInvoke(new Action(() => { if (logList.Count() != 0) { BtExportCSV.IsEnabled = true; } }));
            await EventsSearchingControl.Dispatcher.BeginInvoke(new Action(() => { EventsSearchingControl.IsEnabled = true; }));
        }

        /// <summary>
        /// Fire-and-forget label update, posted to the label's dispatcher because it is called from
        /// the loader.
        /// </summary>
        private async void SetNumberOfCount()
        {
            await LabelCount.Dispatcher.BeginInvoke(new Action(() => { LabelCount.Content = Translation.dictionary.Instance["Found"] + ": " + logList.Count.ToString(); }));
        }

        private void BtExportPDF_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (logList != null)
            {
                // Exports only the Log objects of the loaded rows, in list order.
                ReportGenerator.ExportPDF(logList.Select(l => l.Log).ToList());
            }
        }

        private void BtExportCSV_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (logList != null)
            {
                ReportGenerator.ExportCSV(logList.Select(l => l.Log).ToList());
            }
        }
        

        /// <summary>
        /// Only a logged-in admin can edit filters. The classic client shows the editor with the
        /// current filter, then reloads the list and re-reads the selection; the new client opens
        /// the editor's tab instead.
        /// </summary>
        private void cbFilterEventAndItems_addButtonClick(object sender, EventArgs e)
        {
            LoggedUser user = LoggedUser.Instance;
            if (user.IsLogged && user.Type == UserType.Admin)
            {
                if (!IsNewClient)
                {
                    Show.ControlInWindow(new ConfigFilters(getFilterFromCBControl()));
                    GetAndSetFilter();
                }
                else
                {
                    LinkToTab(new ConfigFilters().GetType(), getFilterFromCBControl());
                }
            }
        }

        private void cbTimeFilter_addButtonClick(object sender, EventArgs e)
        {
            LoggedUser user = LoggedUser.Instance;
            if (user.IsLogged && user.Type == UserType.Admin)
            {
                if (!IsNewClient)
                {
                    Show.ControlInWindow(new TimeFilters.ConfigTimeFilters(getTimeFilterFromCBControl()));
                    GetAndSetTimeFilter();
                }
                else
                {
                    LinkToTab(new TimeFilters.ConfigTimeFilters().GetType(), getTimeFilterFromCBControl());
                }
            }
        }

        private void Viewbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResizeLogList(e.NewSize.Width, e.NewSize.Height);
        }

        private void Viewbox_Initialized(object sender, EventArgs e)
        {
            if (sender != null)
            {
                System.Windows.Controls.Viewbox view = sender as System.Windows.Controls.Viewbox;
                ResizeLogList(view.ActualWidth, view.ActualHeight);
            }
        }

        /// <summary>
        /// Row count is height/100 plus 6, or plus 4 when width exceeds height by more than 500.
        /// For 1435×700 that gives 7 + 4 = 11 rows. Nothing is changed while the actions columns
        /// are visible.
        /// </summary>
        private void ResizeLogList(double width, double height)
        {
            if (!ctrlEventLog.IsVisibleActionsColumns)
            {
                int rs = 6;
                if (width - height > 500)
                {
                    rs -= 2;
                }
                ctrlEventLog.SetLogNumberRows(height / 100 + rs);
            }
        }

        /// <summary>
        /// Opens the report window with the current three selections, then reloads all three lists,
        /// since they may have been edited there.
        /// </summary>
        private void GenerateRaport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Show.ControlInWindow(new AutomaticReportWindow(getFilterFromCBControl(), getTimeFilterFromCBControl(), getCategoryFromCBControl()) { ConfigurationMenuParent = ConfigurationMenuParent });
            GetAndSetTimeFilter();
            GetAndSetFilter();
            GetAndSetCategory();
        }

        private void cbCategories_addButtonClick(object sender, EventArgs e)
        {
            LoggedUser user = LoggedUser.Instance;
            if (user.IsLogged && user.Type == UserType.Admin)
            {
                if (!IsNewClient)
                {
                    Show.ControlInWindow(new ConfigLogCategories(getCategoryFromCBControl()));
                    GetAndSetCategory();
                }
                else
                {
                    LinkToTab(new ConfigLogCategories().GetType(), getCategoryFromCBControl());
                }
            }
        }


        /// <summary>
        /// Reloads from the server and re-syncs the field. If the selected item is gone, the
        /// ChooseOwn method sets the field to null or clears it.
        /// </summary>
        private void GetAndSetTimeFilter()
        {
            cbTimeFilter.MyItemSource = MessagesSender.Instance.GetSetTimeFilters();
            ChooseOwnTimeFilter(null, null);
        }
        private void GetAndSetCategory()
        {
            cbCategories.MyItemSource = MessagesSender.Instance.GetLogCategories(true);
            ChooseOwnCategory(null, null);
        }

        private void GetAndSetFilter()
        {
            cbFilterEventAndDevices.MyItemSource = MessagesSender.Instance.GetFilters();
            ChooseOwnFilter(null, null);
        }
    }
}
