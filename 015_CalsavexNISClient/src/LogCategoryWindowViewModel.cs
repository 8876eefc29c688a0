/*
 * Backs the editor for a single log category. On construction it names an unnamed category, builds
 * one adapter for each event item in Events, and ticks the adapters whose kind the category
 * already holds. A sorted, filtered view over those adapters feeds the log type list, and a search
 * box narrows that list by name. Edits to Name are written straight into the wrapped LogCategory,
 * and SaveCategory hands back that same object.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Events;
using Calsavex.NIS.Common;
using Utilities.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Seldelor.Utilities.Bindable;
using Logs.Enum;

namespace Calsavex.NIS.Client
{
    public class LogCategoryWindowViewModel : BindableBase
    {
        /// <summary>
        /// Plain backing list for the LogTypes view. It is rebuilt from Events, and HasLogTypes
        /// reads its count.
        /// </summary>
        List<LogTypeForCategoryAdapter> LogTypeForCategoryAdapters;

        #region Logic

        
        /// <summary>
        /// A missing category counts as not being a system category.
        /// </summary>
        public Boolean IsSystemCategory
        {
            get
            {
                if (LogCategory == null)
                {
                    return false;
                }
                if (LogCategory.isSystemCategory())
                {
                    return true;                
                }
                return false;
            }
        }
        #region Searching
        /// <summary>
        /// Text and match-case pairs for the search boxes. OnSearch writes the log type pair by
        /// reference, and FilterLogTypes reads it.
        /// </summary>
        private string userText;
        private bool userMatchCase;

        private string personText;
        private bool personMatchCase;

        private string logTypeText;
        private bool logTypeMatchCase;

        

        private NAppObjectsTree tree;
        #endregion
        
        /// <summary>
        /// Every event item that can appear as a log type. The constructor replaces this with the
        /// caller's collection.
        /// </summary>
        public ObservableCollection<LogCategoryEventItem> Events = new ObservableCollection<LogCategoryEventItem>();

        private string name = "";
        private LogCategory logCategory;

        /// <summary>
        /// Creates LogCategoryWindowViewModel with specified logcategory and event items
        /// </summary>
        /// <param name="c"></param>
        /// <param name="evs"></param>
        public LogCategoryWindowViewModel(LogCategory c, ObservableCollection<LogCategoryEventItem> evs)
        {
            // LogCategory must be assigned before Name, because the Name setter writes through to
            // LogCategory.Name. The argument c must not be null.
            LogCategory = c;
            Name = c.Name;
            Events = evs;
            
            // Runs after Events is assigned, because InitializeLogTypes builds its adapters from
            // Events.
            NewObject();
        }

        /// <summary>
        /// Gives an unnamed category a new id and default name and initializes its log types
        /// </summary>
        private void NewObject()
        {
            // An empty name means a new category: it gets a fresh id, say 42, and the name
            // Translation.Texts.Category followed by " 42".
            if (string.IsNullOrEmpty(Name))
            {
                LogCategory.Id = Kernel.GetNewId();
                Name = string.Format("{0} {1}", Translation.Texts.Category, LogCategory.Id);
            }
            
            InitializeLogTypes();
            // IsSystemCategory has no setter of its own, so its change is announced here once the
            // category is in place.
            OnPropertyChanged("IsSystemCategory");
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Returns and sets LogCategory object of item
        /// </summary>
        public LogCategory LogCategory
        {
            get { return logCategory; }
            set
            {
                // HasLogTypes is announced again only when SetProperty reports an actual change.
                if (SetProperty(ref logCategory, value))
                {
                    OnPropertyChanged("HasLogTypes");
                }
            }
        }

        /// <summary>
        /// Returns and sets tree
        /// </summary>
        public NAppObjectsTree Tree
        {
            get
            {
                return tree;
            }
            set
            {
                SetProperty(ref tree, value);
            }
        }

        /// <summary>
        /// Returns a name of current log category
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Name of log category
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // The value is written to LogCategory.Name only when it differs from the current
                // name. The Name notification is raised again in every case.
                if (SetProperty(ref name, value))
                {
                    LogCategory.Name = value;
                }
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Determines, whether there are any log types or not
        /// </summary>
        public bool HasLogTypes
        {
            get
            {
                // Both a list that is not yet built and an empty list count as having no log
                // types.
                if (LogTypeForCategoryAdapters == null || LogTypeForCategoryAdapters.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }                
            }
        }

        #endregion

        #region Filtered Collections

        /// <summary>
        /// Returns filtered collection of all composition zones
        /// </summary>
        public ICollectionView CompositionZones { get; private set; }

        /// <summary>
        /// Returns filtered collection of all virtual zones
        /// </summary>
        public ICollectionView VirtualZones { get; private set; }

        /// <summary>
        /// Returns filtered collection of all program users
        /// </summary>
        public ICollectionView Users { get; private set; }

        /// <summary>
        /// Returns filtered collection of all persons
        /// </summary>
        public ICollectionView Persons { get; private set; }

        /// <summary>
        /// Returns filtered collection of all composite persons
        /// </summary>
        public ICollectionView CompositePersons { get; private set; }

        /// <summary>
        /// Returns filtered collection of all log types
        /// </summary>
        public ICollectionView LogTypes { get; private set; }

        #endregion

        #region Commands
        public RelayCommand SelectDevicesCommand { get; private set; }
        public RelayCommand UnselectDevicesCommand { get; private set; }

        public RelayCommand SelectUsersCommand { get; private set; }
        public RelayCommand UnselectUsersCommand { get; private set; }

        public RelayCommand SelectPersonsCommand { get; private set; }
        public RelayCommand UnselectPersonsCommand { get; private set; }

        public RelayCommand SelectVirtualZonesCommand { get; private set; }
        public RelayCommand UnselectVirtualZonesCommand { get; private set; }

        public RelayCommand SelectCompositionsCommand { get; private set; }
        public RelayCommand UnselectCompositionsCommand { get; private set; }

        public RelayCommand SelectLogTypesCommand { get; private set; }
        public RelayCommand UnselectLogTypesCommand { get; private set; }
        #endregion

        #region ListBox PreviewMouseWheel for same behaviour as Expander
        
        /// <summary>
        /// Marks the wheel event handled and raises a copy of it as MouseWheel on the parent
        /// element. This way the inner list does not consume the scroll, and the enclosing
        /// container scrolls instead.
        /// </summary>
        private void element_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e) 
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((System.Windows.Controls.Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        #endregion
        
        #region LogTypes

        /// <summary>
        /// Each call replaces the list and the view, so the filter and the name sort must be
        /// attached again before the list is filled.
        /// </summary>
        private void InitializeLogTypes()
        {
            LogTypeForCategoryAdapters = new List<LogTypeForCategoryAdapter>();
            LogTypes = CollectionViewSource.GetDefaultView(LogTypeForCategoryAdapters);
            LogTypes.Filter = FilterLogTypes;
            LogTypes.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // The list gains its items only after the view exists; because a List does not raise
            // change events, the Refresh at the end of FillEventKinds is what makes the view show
            // them.
            RecreateLogTypes();
        }


        private void OnElementsClicked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Fills list with LogType items
        /// </summary>
        public void InitEventKinds()
        {
            // Creates one adapter per event item, in Events order; FillEventKinds sets their
            // checked state afterwards.
            LogTypeForCategoryAdapters.Clear();

            foreach (var evKind in Events)
            {
                var logType = new LogTypeForCategoryAdapter(evKind);
                LogTypeForCategoryAdapters.Add(logType);
            }
        }

        private void RecreateLogTypes()
        {
            // The stopwatch only writes elapsed times to the console and does not change any
            // state.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            InitEventKinds();
            Console.WriteLine("after init events " + sw.ElapsedMilliseconds);
            FillEventKinds();
            Console.WriteLine("after fill events " + sw.ElapsedMilliseconds);
            // Raised after the list has been rebuilt, so bindings on HasLogTypes reread the new
            // count.
            OnPropertyChanged("HasLogTypes");
            Console.WriteLine("after haslog " + sw.ElapsedMilliseconds);
            sw.Stop();
        }

        private bool BelongsToSystemCategory(LogType type)
        {
            // True only when the category is a system category, is a SystemLogCategory, and lists
            // this kind among its BaseSystemEvents.
            bool belongs = false;
            if (LogCategory.isSystemCategory())
            {
                SystemLogCategory sysLogCategory = LogCategory as SystemLogCategory;
                if (sysLogCategory != null && sysLogCategory.BaseSystemEvents.Any(x => x.Kind == type))
                {
                    belongs = true;
                }
            }
            return belongs;
        }
        
        private void FillEventKinds()
        {
            // Collects, for each kind in Events, the item the category holds for that kind; kinds
            // the category does not hold add nothing.
            var temp = new List<LogCategoryEventItem>();

            foreach(LogCategoryEventItem type in Events)
            {
                LogCategoryEventItem evItem;
                if (LogCategory.isSystemCategory())
                {
                    // In a system category, a base system kind always counts as present through a
                    // new item. Any other kind must appear in LogCategory.AllEvents, just as in a
                    // non-system category.
                    if (BelongsToSystemCategory(type.Kind))
                    {
                        evItem = new LogCategoryEventItem(type.Kind);
                    } else 
                    {                        
                        evItem = LogCategory.AllEvents.Where(e => e.Kind == type.Kind).FirstOrDefault();
                        
                    }
                } else
                {
                    evItem = LogCategory.AllEvents.Where(e => e.Kind == type.Kind).FirstOrDefault();
                }
                if(evItem != null)
                {
                    temp.Add(evItem);                    
                }
            }

            // Example: Events holds kinds A, B and C, the category is a system category with base
            // kind A, and AllEvents contains B. Then A and B are checked and C is unchecked.
            foreach (var adapter in LogTypeForCategoryAdapters)
            {
                if (temp.Where(x => x.Kind == adapter.EventKind.Kind).FirstOrDefault() != null)
                {
                    adapter.IsChecked = true;
                }
                else
                {
                    adapter.IsChecked = false;
                }
            }
            // Needed because the adapters change in place and the underlying list raises no
            // notifications.
            LogTypes.Refresh();
        }

        private bool FilterLogTypes(object item)
        {
            // Hides anything that is not an adapter. Empty search text shows every adapter, and
            // during a search an adapter with no name is hidden.
            if (!(item is LogTypeForCategoryAdapter)) return false;

            if (string.IsNullOrEmpty(logTypeText)) return true;

            var logType = (LogTypeForCategoryAdapter)item;
            if (string.IsNullOrEmpty(logType.Name)) return false;

            // The name, the search text and the match-case flag all go to StringContains.
            return logType.Name.StringContains(logTypeText, logTypeMatchCase);
        }
        #endregion

        #region Searching
        public void OnSearchRequest(object sender, SearchEventArgs e)
        {
            var searchBox = sender as SearchTextBox;
            // Only the search box named logTypeSearchBox is routed; requests from any other box
            // are ignored.
            if(searchBox.Name.Equals("logTypeSearchBox"))
            {
                OnSearch(searchBox, e, ref logTypeText, ref logTypeMatchCase, LogTypes);
            }                       
        }

        private void OnSearch(SearchTextBox searchBox, SearchEventArgs e, ref string text, ref bool matchCase, ICollectionView view)
        {
            // Search stores the text and flag, refreshes the view and completes the box's search.
            // ClearSearch nulls the text, which lets every adapter through while the match-case
            // flag stays as it was. Any other operation does nothing.
            switch (e.Operation)
            {
                case SearchOperation.Search:
                    text = e.Text;
                    matchCase = e.MatchCase;
                    view.Refresh();
                    searchBox.CompleteSearch();
                    break;

                case SearchOperation.ClearSearch:

                    text = null;
                    view.Refresh();
                    break;
            }
            
        }
        #endregion

        #region Validation & Saving
        
        /// <summary>
        /// Returns the log category for saving
        /// </summary>
        /// <returns></returns>
        internal LogCategory SaveCategory()
        {
            // This is the same instance the Name setter has been writing into, so it already
            // carries the edited name.
            return LogCategory;
        }

        #endregion

        /// <summary>
        /// Sets IsChecked to the given value on every item in the list.
        /// </summary>
        private static void Check<T>(List<T> items, bool value) where T : CheckableBase
        {
            foreach (var item in items)
                item.IsChecked = value;
        }

        /// <summary>
        /// Each element is cast to T as it is enumerated, so an element of any other type throws an
        /// InvalidCastException partway through the loop.
        /// </summary>
        private static void Check<T>(System.Collections.IEnumerable items, bool value) where T : CheckableBase
        {
            foreach (T item in items)
                item.IsChecked = value;
        }
    }
}
