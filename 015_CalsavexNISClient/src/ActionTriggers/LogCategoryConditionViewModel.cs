/*
 * Edits a condition on a log category and, optionally, one log type within it. The constructor
 * flattens every category's events into AllLogs and wraps both lists in collection views. Each
 * view's filter tests membership in a hash set of allowed keys. Selecting a category rebuilds the
 * log filter from that category's events and refreshes the log view, so only its log types stay
 * visible. GetConditions emits at most one LogCategoryCondition, and Initialize restores the
 * selection from a stored one.
 */
using Logs;
using Logs.Enum;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.ActionTriggers
{
    class LogCategoryConditionViewModel : ConditionViewModelBase
    {
        /// <summary>
        /// Keys of the categories the Categories view shows. It holds every category passed in, so
        /// all of them pass the filter.
        /// </summary>
        private HashSet<LogCategory> _AppCategoryFilter;
        /// <summary>
        /// Keys of the log types the CategoryLogs view shows. It starts as every log in AllLogs and
        /// is replaced whenever a non-null category is selected.
        /// </summary>
        private HashSet<LogType> logFilter;
        private List<Tuple<LogCategory, string>> logCategories;

        private Tuple<LogCategory, string> selectedCategory;
        private Tuple<LogType, string> _selectedLog;

        public List<UserAdapter> UsersAdapters { get; private set; }
        public ICollectionView CategoryLogs { get; set; }
        public ICollectionView Categories { get; private set; }
        public List<LogCategoryEventItem> EventsInCategory { get; set; }
        public List<Tuple<LogType, string>> AllLogs { get; private set; }

        /// <summary>
        /// The hash sets are built before the Filter delegates are assigned, because assigning a
        /// filter makes the view re-evaluate its items through FilterCategories and FilterLogs.
        /// </summary>
        public LogCategoryConditionViewModel(List<Tuple<LogCategory, string>> categories)
        {
            logCategories = PrepareLogCategories(categories);
            AllLogs = PrepareLogs(categories);
            Categories = CollectionViewSource.GetDefaultView(logCategories);
            _AppCategoryFilter = CreateFilter(logCategories);
            logFilter = CreateFilter(AllLogs);
            CategoryLogs = CollectionViewSource.GetDefaultView(AllLogs);
            Categories.Filter = FilterCategories;
            CategoryLogs.Filter = FilterLogs;
        }

        /// <summary>
        /// Collects the Kind of every event in every category, in order, and pairs each with its
        /// description. A kind found in several categories appears once per occurrence.
        /// </summary>
        private List<Tuple<LogType, string>> PrepareLogs(List<Tuple<LogCategory, string>> categories)
        {
            var resTuples = new List<Tuple<LogType, string>>();

            var result = new List<LogType>();

            foreach (var item in categories)
            {
                var logs = item.Item1.AllEvents.Select(x => x.Kind).ToList();

                if (logs != null)
                {
                    result.AddRange(logs);
                }
            }
            foreach (var item in result)
            {
                resTuples.Add(new Tuple<LogType, string>(item, Log.GetTypeDescription(item)));
            }
            return resTuples;
        }
        
        public bool HasLogCategories
        {
            get { return this.SelectedTrigger != null && this.SelectedTrigger.Item1 == TriggerType.LogCategory; }
        }

        public bool HasEvents
        {
            get
            {
                return HasLogCategories && SelectedCategory != null && EventsInCategory != null && EventsInCategory.Count > 0;
            }
        }

        public Tuple<LogCategory, string> SelectedCategory
        {
            get { return this.selectedCategory; }
            set
            {
                // This block runs only on a real change. Selecting null leaves the previous
                // category's log filter and EventsInCategory in place, though the notifications
                // below still fire.
                if (SetProperty(ref selectedCategory, value))
                {
                    if (this.selectedCategory != null)
                    {
                        this.EventsInCategory = this.SelectedCategory.Item1.AllEvents;

                        var categoryLogs = this.EventsInCategory.Select(x => x.Kind).ToList();

                        if (categoryLogs != null)
                        {
                            // Narrows CategoryLogs to this category's log types. SelectedLog
                            // itself is not cleared, so it can hold a type the view now hides.
                            logFilter = CreateFilter(this.GenerateTupleLogs(categoryLogs));
                        }
                        this.CategoryLogs.Refresh();
                    }

                    this.OnPropertyChanged(nameof(this.HasLogCategories));
                    this.OnPropertyChanged(nameof(this.HasEvents));
                    this.OnPropertyChanged(nameof(SelectedLog));
                }
            }
        }

        public Tuple<LogType, string> SelectedLog
        {
            get { return _selectedLog; }
            set { SetProperty(ref _selectedLog, value); }
        }

        private List<Tuple<LogType, string>> GenerateTupleLogs(List<LogType> categoryLogs)
        {
            return categoryLogs
                .Select(pair => new Tuple<LogType, string>(pair, Log.GetTypeDescription(pair)))
                .ToList();
        }

        private static HashSet<T1> CreateFilter<T1, T2>(List<Tuple<T1, T2>> values)
        {
            var set = new HashSet<T1>();
            if (values != null)
            {
                foreach (var i in values)
                {
                    set.Add(i.Item1);
                }
            }
            return set;
        }

        public List<Tuple<LogCategory, string>> PrepareLogCategories(List<Tuple<LogCategory, string>> list)
        {
            var resTuples = new List<Tuple<LogCategory, string>>();

            foreach (var item in list)
            {
                resTuples.Add(item);
            }
            return resTuples;
        }

        private bool FilterLogs(object obj)
        {
            return FilterTuple<LogType, string>(obj, this.logFilter);
        }

        private bool FilterCategories(object obj)
        {
            return FilterTuple<LogCategory, string>(obj, this._AppCategoryFilter);
        }

        /// <summary>
        /// Items that are not a Tuple of the expected types are hidden. Others are shown only if
        /// their Item1 is in the set, under the default equality of that type.
        /// </summary>
        private static bool FilterTuple<T1, T2>(object item, HashSet<T1> filter)
        {
            var tuple = item as Tuple<T1, T2>;
            if (tuple == null)
            {
                return false;
            }
            return filter.Contains(tuple.Item1);
        }

        /// <summary>
        /// Adds nothing when no category is selected. Otherwise it adds one condition with the
        /// category Id and the selected log's type, or null when no log is selected, meaning the
        /// whole category. No operator tokens are produced.
        /// </summary>
        public void SaveCategory(List<ConditionToken> tokens)
        {
            if (SelectedCategory != null)
            {
                LogType? logType =null;
                if(SelectedLog!= null)
                {
                    logType = SelectedLog.Item1;
                }
                var cond = new LogCategoryCondition(SelectedCategory.Item1.Id, logType);
                tokens.Add(cond);
            }
        }

        public override List<ConditionToken> GetConditions()
        {
            List<ConditionToken> tokens = new List<ConditionToken>();

            this.SaveCategory(tokens);

            return tokens;
        }

        /// <summary>
        /// Finds the category by Id, then its pair by equality, and applies it through
        /// SelectedCategory so the log filter follows. The log type is looked up in the full
        /// AllLogs list rather than the filtered view. A stored type not found there leaves
        /// SelectedLog as it was, while a missing type clears it.
        /// </summary>
        internal void Initialize(LogCategoryCondition eventCondition)
        {
            var selectedCategory = this.logCategories.Select(x => x.Item1).Where(a => a.Id == eventCondition.CategoryId).FirstOrDefault();
            
            if(selectedCategory != null)
            {
                this.SelectedCategory = GetTupleFromList<LogCategory>(selectedCategory, this.logCategories);
            }
            if (eventCondition.LType.HasValue)
            {
                var selectedLog = GetTupleFromList(eventCondition.LType.Value, this.AllLogs);
                if (selectedLog != null)
                {
                    this.SelectedLog = selectedLog;
                }
            }
            else
            {
                SelectedLog = null;
            }
        }
    }
}
