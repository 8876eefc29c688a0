/*
 * Shows the shared alarm list from Visualization.Instance in a sorted collection view and exposes
 * count, mute and column-visibility properties for the XAML bindings, with the control itself as
 * DataContext. Which columns show comes from the logged user's AlarmBarFields flags, and the order
 * comes from the user's AlarmBarSortSettings, which are turned into a LogSortModeMany custom sort.
 * The constructor builds the view and applies sorting, and Initialize then stores the monitor
 * number, hooks the control's own click events to its handlers and refreshes counts and widths.
 * Row buttons raise internal events that this same control handles. Changes to the list recount
 * alarms and raise change notifications so that bindings reread the computed properties.
 */
using Calsavex.NIS.Client.Res;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.ClientSide.Audio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for AlarmBarControl.xaml
    /// </summary>
    /// 
    public partial class AlarmBarControl : UserControl,INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Set by Initialize and passed to GoToElement, so navigation goes to the monitor this bar
        /// belongs to; it stays 0 until Initialize runs.
        /// </summary>
        private int monitorNumber;

        #region Methods

        /// <summary>
        /// Backing property for MutedCount, written only by SetAlarmCount and 0 by default.
        /// </summary>
        public static readonly DependencyProperty MutedCountProperty = DependencyProperty.Register(
           "MutedCount", typeof(int),
           typeof(AlarmBarControl), new PropertyMetadata(default(int)));

        public ObservableCollection<ILogAdapter> MutedAlarms
        {
            // Each read builds a new collection holding the entries whose Log is an Alarm with
            // IsMuted set. It is a snapshot: later changes to the source list do not reach a
            // returned instance.
            get { return new ObservableCollection<ILogAdapter>(Visualization.Instance.AlarmList.Where(x => x.Log is Alarm && (x.Log as Alarm).IsMuted)); }
        }


        public int MutedCount
        {
            get { return (int)GetValue(MutedCountProperty); }
            set
            {
                SetValue(MutedCountProperty, value);
            }
        }


        public bool HasAllMuted
        {
            // True only if every entry is an Alarm that reports IsAlarmMuted. All returns true on
            // an empty list, so with no alarms this is true. Nothing raises it automatically;
            // MuteAlarms and SetAlarm raise its change notification.
            get { return Visualization.Instance.AlarmList.All(x => x.Log is Alarm && x.IsAlarmMuted); }
        }

        public bool HasAlarms
        {
            get
            {
                // Reads the AlarmCount dependency property rather than the list itself, so it is
                // only current after SetAlarmCount has run.
                return AlarmCount > 0;
            }
        }

        public bool HasGoToVisible
        {
            // Each visibility flag below tests one bit of the user's field flags through
            // HasFieldExists.
            get { return HasFieldExists(EnumLogField.Visualization); }
        }

        public bool HasPriorityVisible
        {
            get { return HasFieldExists(EnumLogField.Priority); }
        }

        public bool HasCommitVisible
        {
            // The commit column needs both the Commit flag and a user who is not barred from
            // confirming from the alarm bar.
            get { return !LoggedUser.Instance.DisableConfirmingFromAlarmBar && HasFieldExists(EnumLogField.Commit); }
        }

        public bool HasMuteVisible
        {
            // Needs the mute permission, the MuteAlarm flag and at least one alarm. Because it
            // depends on HasAlarms, the collection handlers raise its notification as well.
            get { return LoggedUser.Instance.CanMuteAlarms && HasFieldExists(EnumLogField.MuteAlarm) && HasAlarms; }
        }

        public bool HasExecutionDateVisible
        {
            get { return HasFieldExists(EnumLogField.Date); }
        }

        public bool HasRegisteredDateVisible
        {
            // Uses the same Date flag as the execution date, so both date columns toggle together.
            get { return HasFieldExists(EnumLogField.Date); }
        }

        public bool HasTypeVisible
        {
            get { return HasFieldExists(EnumLogField.Type); }
        }

        public bool HasPathVisible
        {
            get { return HasFieldExists(EnumLogField.Path); }
        }

        public bool HasCategoryVisible
        {
            get { return HasFieldExists(EnumLogField.Category); }
        }

        public bool HasLogStatusVisible
        {
            get { return HasFieldExists(EnumLogField.LogStatus); }
        }

        public bool HasCategoryStatusVisible
        {
            // True when either the category or the log status column is enabled, so their shared
            // column shows for either one.
            get { return HasCategoryVisible || HasLogStatusVisible; }
        }

        public GridLength GoToColumnWidth
        {
            get
            {
                // GridLength.Auto also has value 1 and unit Auto, so both branches give a column
                // that sizes to its content. The same holds for the width properties that follow.
                if (HasGoToVisible)
                {
                    return GridLength.Auto;
                }

                return new GridLength(1, GridUnitType.Auto);
            }
        }

        public GridLength PriorityColumnWidth
        {
            get
            {
                if (HasPriorityVisible)
                    return GridLength.Auto;

                return new GridLength(1, GridUnitType.Auto);

            }
        }

        public GridLength CommitColumnWidth
        {
            get
            {
                if (HasCommitVisible)
                    return GridLength.Auto;

                return new GridLength(1, GridUnitType.Auto);
            }
        }

        public GridLength MuteColumnWidth
        {
            get
            {
                if (HasMuteVisible)
                    return GridLength.Auto;

                return new GridLength(1, GridUnitType.Auto);
            }
        }

        public GridLength ExecutionDateColumnWidth
        {
            get
            {
                if (HasExecutionDateVisible)
                    return GridLength.Auto;

                return new GridLength(1, GridUnitType.Auto);
            }
        }

        public GridLength TypeColumnWidth
        {
            get
            {
                // Always Star, so the type column takes whatever width the other columns leave.
                return new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Holds the default view of Visualization.Instance.AlarmList. WPF hands out the same
        /// default view for the same collection, so its sort and current item are shared with any
        /// other binding to that list.
        /// </summary>
        public ListCollectionView AlarmsView { get; set; }

        /// <summary>
        /// Created once in the constructor and then cleared and refilled by each SortBySettings
        /// call.
        /// </summary>
        public LogSortModeMany SortCompoarer { get; set; }

        public EnumLogField CurrentFields
        {
            // Read fresh from LoggedUser on every call, so changed settings take effect once
            // UpdateAlarmBarSettings raises the notifications.
            get { return LoggedUser.Instance.AlarmBarFields; }
        }

        /// <summary>
        /// Refreshes the view so the changed muted state is redrawn and re-sorted, raises
        /// HasAllMuted for the mute button, and then tells SpeechReader to silence this log's
        /// sound.
        /// </summary>
        internal void MuteAlarms(ILogAdapter log)
        {
            if (AlarmsView != null)
            {
                AlarmsView.Refresh();
            }

            OnPropertyChanged("HasAllMuted");

            SpeechReader.Instance.Mute(log);
        }

        public GridLength PathColumnWidth
        {
            get
            {
                if (HasPathVisible)
                    return GridLength.Auto;

                // Auto when the path column is shown; otherwise Star.
                return new GridLength(1, GridUnitType.Star);
            }
        }

        public GridLength CategoryStatusColumnWidth
        {
            get
            {
                // Auto when neither category nor log status is shown; Star when at least one is
                // shown.
                if (!HasCategoryStatusVisible)
                    return GridLength.Auto;

                return new GridLength(1, GridUnitType.Star);
            }
        }


        /// <summary>
        /// Backing property for the total number of alarms, written only by SetAlarmCount.
        /// </summary>
        public static readonly DependencyProperty AlarmCountProperty =
    DependencyProperty.Register("AlarmCount", typeof(int),
      typeof(AlarmBarControl), new PropertyMetadata(default(int)));

        public int AlarmCount
        {
            get { return (int)GetValue(AlarmCountProperty); }
            set
            {
                SetValue(AlarmCountProperty, value);
            }
        }
        public bool HasSortPermission
        {
            get { return LoggedUser.Instance.EnableSortAlarmBar; }
        }

        /// <summary>
        /// With no view both counts are 0. Otherwise they come from the shared list. For example,
        /// with 3 alarms of which 1 is muted, AlarmCount becomes 3 and MutedCount 1.
        /// </summary>
        private void SetAlarmCount()
        {
            if (AlarmsView == null)
            {
                AlarmCount = 0;
                MutedCount = 0;
            }
            else
            {
                AlarmCount = Visualization.Instance.AlarmList.Count;
                MutedCount = MutedAlarms.Count;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// InitAlarmsView must run before SortBySettings, because SortBySettings reads
        /// AlarmListView.ItemsSource, which InitAlarmsView sets. DataContext is this control, so
        /// the XAML binds straight to the properties above.
        /// </summary>
        public AlarmBarControl()
        {
            InitializeComponent();
            SortCompoarer = new LogSortModeMany();
            InitAlarmsView();
            OnPropertyChanged("HasAlarms");

            if (AlarmsView != null)
            {
                SortBySettings();
            }

            DataContext = this;

            // Menu headers are looked up in the translation dictionary by key.
            Sorting.Header = dictionary.Instance["Sorting"];
            Filtering.Header = dictionary.Instance["Fields"];
            CommitAll.Header = dictionary.Instance["Commit all"];
        }

        public void RemoveAlarm(ILogAdapter alarm)
        {

        }

        /// <summary>
        /// CallerMemberName would fill in the name when called from a property; every call here
        /// passes the name explicitly.
        /// </summary>
        internal void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Re-sorts only when the user may sort, then raises every visibility and width property so
        /// the bindings reread the current field flags.
        /// </summary>
        public void UpdateAlarmBarSettings()
        {
            OnPropertyChanged("HasSortPermission");

            if (HasSortPermission)
            {
                SortAlarms();
            }

            OnPropertyChanged("HasGoToVisible");
            OnPropertyChanged("HasPriorityVisible");
            OnPropertyChanged("HasCommitVisible");
            OnPropertyChanged("HasMuteVisible");
            OnPropertyChanged("HasExecutionDateVisible");
            OnPropertyChanged("HasRegisteredDateVisible");
            OnPropertyChanged("HasTypeVisible");
            OnPropertyChanged("HasPathVisible");
            OnPropertyChanged("HasCategoryVisible");
            OnPropertyChanged("HasLogStatusVisible");
            OnPropertyChanged("HasCategoryStatusVisible");

            OnPropertyChanged("GoToColumnWidth");
            OnPropertyChanged("CommitColumnWidth");
            OnPropertyChanged("PriorityColumnWidth");
            OnPropertyChanged("MuteColumnWidth");
            OnPropertyChanged("ExecutionDateColumnWidth");
            OnPropertyChanged("TypeColumnWidth");
            OnPropertyChanged("PathColumnWidth");
            OnPropertyChanged("CategoryStatusColumnWidth");

        }

        private void SetFieldsVisibility()
        {
        }
      
        /// <summary>
        /// HasFlag is true only when all bits of the given field are set in the user's flags.
        /// </summary>
        private bool HasFieldExists(EnumLogField field)
        {
            return CurrentFields.HasFlag(field);
        }

        /// <summary>
        /// Stores the monitor, binds the counter text to the alarm list, and subscribes this
        /// control's handlers to its own click events with +=. The handlers are added again on
        /// every call.
        /// </summary>
        internal void Initialize(int monitorNb)
        {
            monitorNumber = monitorNb;
            counterTextBlock.DataContext = Visualization.Instance.AlarmList;
            GoToDeviceClicked += this.AlarmBarControl_GoToDeviceClicked;
            MuteClicked += OnMuteClick;
            CommitAlarmClicked += AlarmBarControl_CommitAlarmClicked; ;

            // Passes the first item of the sorted view to SetAlarm; an empty view passes null,
            // which shows the no-active-alarms text.
            if (AlarmListView.Items.Count > 0)
            {
                SetAlarm(AlarmListView.Items[0] as ILogAdapter);
            }
            else
            {
                SetAlarm(null);
            }

            SetAlarmCount();
            Sorting.Header = dictionary.Instance["Sorting"];
            Filtering.Header = dictionary.Instance["Fields"];
            OnPropertyChanged("GoToColumnWidth");
            OnPropertyChanged("CommitColumnWidth");
            OnPropertyChanged("PriorityColumnWidth");
            OnPropertyChanged("ExecutionDateColumnWidth");
            OnPropertyChanged("TypeColumnWidth");
            OnPropertyChanged("PathColumnWidth");
            OnPropertyChanged("CategoryStatusColumnWidth");

            DataContext = this;
        }

        private void OnMuteClick(object sender, EventArgs e)
        {
            // Does nothing on an empty list. If any alarm is still audible it offers to mute all
            // of them; if all are muted it offers to restore the sound. Alarms change only when
            // the answer is Yes.
            if (Visualization.Instance.AlarmList.Count > 0)
            {
                if (!HasAllMuted)
                {
                    if (ClientMethods.ShowMessageWindowWithResult(dictionary.Instance["WantMuteAllAlarmSounds"], "TORLAREN") ==
                        MessageBoxResult.Yes)
                        ClientMethods.MuteAlarms(Visualization.Instance.AlarmList.ToList(), true);

                }
                else
                {
                    if (ClientMethods.ShowMessageWindowWithResult(dictionary.Instance["WantRestoreAllAlarmSounds"], "TORLAREN") ==
                        MessageBoxResult.Yes)
                        ClientMethods.MuteAlarms(Visualization.Instance.AlarmList.ToList(), false);
                }
            }
        }

        private void AlarmBarControl_CommitAlarmClicked(object sender, ILogAdapter e)
        {
            // Checks DisableConfirmingFromAlarmBar again at the handler, not only through column
            // visibility. It commits a one-item list through GlobalMethods and then recounts.
            if (!LoggedUser.Instance.DisableConfirmingFromAlarmBar)
            {
                if (e is ILogAdapter)
                {
                    var whitAlarm = e as ILogAdapter;
                    GlobalMethods.CommitAlarms(new List<ILogAdapter>() { whitAlarm });
                    SetAlarmCount();
                }
            }
        }

        private void AlarmBarControl_GoToDeviceClicked(object sender, ILogAdapter e)
        {
            // Navigates to the element behind the log on this bar's monitor.
            Visualization.Instance.GoToElement(e.Log, monitorNumber);
        }

        /// <summary>
        /// Subscribes to list changes, takes the default view, assigns it to the list control and
        /// turns on live sorting, so rows move when their sort properties change without a manual
        /// Refresh.
        /// </summary>
        private void InitAlarmsView()
        {
            Visualization.Instance.AlarmList.CollectionChanged += AlarmList_CollectionChanged1;
            AlarmsView = CollectionViewSource.GetDefaultView(Visualization.Instance.AlarmList) as ListCollectionView;
            AlarmsView.CurrentChanged += AlarmsView_CurrentChanged;
            AlarmListView.ItemsSource = AlarmsView;
            AlarmsView.IsLiveSorting = true;
        }

        /// <summary>
        /// Any add or remove in the shared list recounts alarms and updates the properties that
        /// depend on the count.
        /// </summary>
        private void AlarmList_CollectionChanged1(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetAlarmCount();
            OnPropertyChanged("HasAlarms");
            OnPropertyChanged("HasMuteVisible");
        }

        /// <summary>
        /// A change of current item is treated like a list change and also recounts.
        /// </summary>
        private void AlarmsView_CurrentChanged(object sender, EventArgs e)
        {
            SetAlarmCount();
            OnPropertyChanged("HasAlarms");
            OnPropertyChanged("HasMuteVisible");
        }

        /// <summary>
        /// With null it only shows the translated no-active-alarms text. Otherwise it activates the
        /// speech voice, registers an alarm sound when the adapter has none yet, and raises
        /// HasAllMuted.
        /// </summary>
        internal void SetAlarm(ILogAdapter alarm)
        {
            if (alarm == null)
            {
                TBNoAlarmName.Text = dictionary.Instance["No active alarms"];
                return;
            }

            SpeechReader.Instance.ActiveVoice();

            if (alarm.AlarmSound == null)
            {
                SpeechReader.Instance.AddAlarmSound(alarm);
            }

            OnPropertyChanged("HasAllMuted");
        }

        #region Sort Alarms

        /// <summary>
        /// Looks up the sortable field entry for the given flag and returns its FieldName, or an
        /// empty string when no sortable entry matches.
        /// </summary>
        private string GetPropertyBySortType(EnumLogField m)
        {
            string fieldName = "";
            var b = SortFields.Where(x => x.Field == m).FirstOrDefault();
            if (b != null)
            {
                fieldName = b.FieldName;
            }

            return fieldName;
        }

        /// <summary>
        /// Rebuilds the comparer from the user's settings. Each setting with a nonzero SortType and
        /// a known property adds one sort field, followed by an execution-date sort unless the
        /// primary field is already Date; a null AscendingExecutionDate adds no date sort. For
        /// example, Priority descending with AscendingExecutionDate true gives Priority descending,
        /// then ExecutionDate ascending.
        /// </summary>
        private void SortBySettings()
        {
            SortCompoarer.ClearAll();
            foreach (AlarmBarSortSettings m in LoggedUser.Instance.AlarmBarSortSettings)
            {
                if (m.SortType != 0)
                {
                    string propertyName = GetPropertyBySortType(m.SortType);
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        SortCompoarer.AddSortField(new SortField(propertyName, m.Direction));

                        //add sort by date if needed
                        if (m.SortType != EnumLogField.Date)
                        {
                            if (m.AscendingExecutionDate != null)
                            {
                                if ((bool)m.AscendingExecutionDate)
                                {
                                    SortCompoarer.AddSortField(new SortField(Log.ExecutionDatePropertyName, System.ComponentModel.ListSortDirection.Ascending));
                                }
                                else
                                {
                                    SortCompoarer.AddSortField(new SortField(Log.ExecutionDatePropertyName, System.ComponentModel.ListSortDirection.Descending));
                                }
                            }
                        }
                    }
                }
            }

            // Fetches the default view of the list control's source again and sets the comparer as
            // its CustomSort, which on a ListCollectionView replaces any SortDescriptions. Refresh
            // then applies the new order.
            AlarmsView = CollectionViewSource.GetDefaultView(AlarmListView.ItemsSource) as ListCollectionView;
            AlarmsView.CustomSort = SortCompoarer;
            AlarmsView.Refresh();
        }

        /// <summary>
        /// Skips entirely when the user has no sort settings, and builds the view first if it does
        /// not exist yet.
        /// </summary>
        public void SortAlarms()
        {
            if (LoggedUser.Instance.AlarmBarSortSettings != null)
            {
                if (AlarmsView == null)
                {
                    InitAlarmsView();
                }
                SortBySettings();
            }
        }

        #endregion
        #region handle buttons actios
        /// <summary>
        /// These events are raised by the Fire helpers and handled by this same control once
        /// Initialize subscribes. Before that, clicks have no effect.
        /// </summary>
        internal event EventHandler<ILogAdapter> GoToDeviceClicked;
        internal event EventHandler MuteClicked;
        public event PropertyChangedEventHandler PropertyChanged;
        internal event EventHandler<ILogAdapter> CommitAlarmClicked;

        /// <summary>
        /// Copies the delegate to a local so it cannot become null between the check and the call.
        /// </summary>
        private void FireMuteClicked()
        {
            var eh = MuteClicked;
            eh?.Invoke(this, new EventArgs());
        }

        private void FireGoToDeviceClicked(ILogAdapter log)
        {
            var eh = GoToDeviceClicked;
            eh?.Invoke(this, log);
        }

        private void FireCommitAlarmClicked(ILogAdapter log)
        {
            var eh = CommitAlarmClicked;
            eh?.Invoke(this, log);
        }
        #endregion
        #region Tools
        /// <summary>
        /// The button's DataContext is the row's item; anything that is not an ILogAdapter is
        /// ignored.
        /// </summary>
        private void BtCommit_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            object aObj = button.DataContext;
            if (aObj is ILogAdapter)
            {
                var log = (ILogAdapter)aObj;
                FireCommitAlarmClicked(log);
            }
        }

        private void Sorting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the sort dialog with only the sortable fields.
            Show.DialogWindow(new AlarmBarSortModeWindow(SortFields));
        }

        private void BtGoto_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            object aObj = button.DataContext;
            if (aObj is ILogAdapter)
            {
                var log = (ILogAdapter)aObj;
                FireGoToDeviceClicked(log);
            }
        }
        #endregion

        private void Filtering_Click(object sender, RoutedEventArgs e)
        {
            // Opens the field chooser with all possible fields and the user's current flags.
            Show.DialogWindow(new AlarmBarShowFields(PossibleFields, CurrentFields));
        }

        #region Streight here

        /// <summary>
        /// A new list is built on every read; SortFields keeps the entries whose CanSort is true.
        /// </summary>
        public List<AlarmBarField> PossibleFields
        {
            get
            {
                return new List<AlarmBarField>()
                {
                    new AlarmBarField(EnumLogField.None, "", true),
                    new AlarmBarField(EnumLogField.Commit, "", false),
                    new AlarmBarField(EnumLogField.MuteAlarm, "Turn on/turn off alarm sound", false),
                    new AlarmBarField(EnumLogField.Priority,Log.LogPriorityPropertyName , true),
                    new AlarmBarField(EnumLogField.Date, "Time", true),
                    new AlarmBarField(EnumLogField.Type, "Type", true),
                    new AlarmBarField(EnumLogField.Path, "Name", false),
                    new AlarmBarField(EnumLogField.Category, "", true),
                    new AlarmBarField(EnumLogField.Visualization, "", false)
                };
            }
        }
        public List<AlarmBarField> SortFields
        {
            get
            {
                return PossibleFields.Where(x => x.CanSort).ToList();
            }
        }


        /// <summary>
        /// Marks the preview event handled, so the list does not scroll with the mouse wheel.
        /// </summary>
        private void AlarmListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Marks key presses handled, so the list does not react to the keyboard.
        /// </summary>
        private void AlarmListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void BtMute_Click(object sender, RoutedEventArgs e)
        {
            FireMuteClicked();
        }

        /// <summary>
        /// Needs alarms and a visible commit column. Alarms are committed only on Yes, but the
        /// counts are refreshed whatever the answer.
        /// </summary>
        private void CommitAll_Click(object sender, RoutedEventArgs e)
        {
            if (HasAlarms && HasCommitVisible)
            {
                if (ClientMethods.ShowMessageWindowWithResult(dictionary.Instance["DoYouWantToCommitAllAlarms?"], "TORLAREN") ==
                    MessageBoxResult.Yes)
                    ClientMethods.CommitAlarms(Visualization.Instance.AlarmList.ToList());

                SetAlarmCount();
            }
        }


        #endregion
    }
}
