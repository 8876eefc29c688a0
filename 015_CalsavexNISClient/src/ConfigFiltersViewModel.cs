/*
 * Keeps the list of filter editors for a filter configuration window and loads them, with their
 * reference data, from MessagesSender on a background task. A refresh first clears Items. Then,
 * under loadLock, it fetches users, persons, access holders, panels, variables and virtual zone
 * compositions and swaps any null result for an empty list. It wraps each filter in a
 * FilterWindowViewModel that shares those lists and the one cancellation token, and it picks a
 * selection. Adding a filter takes the same lock, so it cannot run at the same time as a load. The
 * first item in Items is special: selecting it sets CanNotChanged, and it can never be removed.
 */
namespace Calsavex.NIS.Client
{
    using Seldelor.Utilities.Bindable;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Calsavex.NIS.Common;
    using Calsavex.NIS.Common.AccessHolders;
    using Calsavex.NIS.Common.ClientSide;
    using Utilities;

    public class ConfigFiltersViewModel : ViewModelWithValidation<FilterWindowViewModel>
    {
        #region Data

        /// <summary>
        /// These reference lists are filled by Refr and handed to every FilterWindowViewModel, new
        /// ones from AddFilter included; until a refresh has run they are null.
        /// </summary>
        private List<Person> persons;
        private List<CompositePerson> compositePersons;
        private List<DorsaTor.Essential.User> users;
        private IEnumerable<NumericVariableBase> variableList;
        private List<Panel> panelsList;
        private List<VirtualZoneComposition> virtualZoneCompositionList;
        private bool isloading = false;

        public bool IsLoading
        {
            get => isloading;
            set => SetProperty(ref isloading, value);
        }

        /// <summary>
        /// Set by RefreshComm to the background load, so callers can observe when it finishes.
        /// </summary>
        public Task LoadTask;
        /// <summary>
        /// Created once in the constructor and never replaced; after Cancel, every later Task.Run
        /// given this token is cancelled before its delegate starts.
        /// </summary>
        private CancellationTokenSource tokenSource;
        private CancellationToken token;
        /// <summary>
        /// Makes Refr and AddFilter, both run on the thread pool, happen one at a time.
        /// </summary>
        private readonly object loadLock = new object();

        #endregion Data

        #region Constructor

        public ConfigFiltersViewModel()
        {
            if (this.Items == null)
            {
                this.Items = new List<FilterWindowViewModel>();
            }

            this.InitCommands();

            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;
        }

        #endregion Constructor

        #region Funcionality

        private void RefreshComm(object param)
        {
            // Items is replaced and Collection is notified before the task starts, so the view
            // empties at once rather than after the load.
            Items = new List<FilterWindowViewModel>();
            OnPropertyChanged(nameof(Collection));
            LoadTask = Task.Run(() =>
            {
                try
                {
                    // IsLoading is set before RefreshValidationError so that ValidationError shows
                    // the "Working" text for the whole load.
                    CanNotChanged = false;
                    IsLoading = true;
                    RefreshValidationError();
                    lock (this.loadLock)
                    {
                        this.Refr(param, token);
                    }
                    IsLoading = false;
                    RefreshValidationError();
                }
                catch (Exception ex)
                {
                    // On any failure the list and selection are cleared, a generic error box is
                    // shown and the full exception chain is logged.
                    if (Items != null)
                    {
                        RemoveAll();
                    }

                    SelectedFilter = null;
                    IsLoading = false;

                    MessageWindow.Show(Translation.dictionary.Instance["Error"], Translation.dictionary.Instance["Error"], MessageBoxButton.OK);
                    LogsTools.AddErrorToFileWithInnerExceptions("ConfigFiltersViewModel Refresh: ", ex);
                }
            }, token);
        }

        /// <summary>
        /// Appends to Items without clearing it, so calling it directly on a filled list adds
        /// duplicates; RefreshComm clears the list first.
        /// </summary>
        public void Refr(object param, CancellationToken token)
        {
            // Has no effect; the later cast (Filter)param throws if param is neither null nor a
            // Filter.
            _ = param as Filter;

            this.SelectedFilter = null;
            users = MessagesSender.Instance.GetAllUsers();
            persons = MessagesSender.Instance.GetPersons();
            compositePersons = MessagesSender.Instance.GetAccessHolders();
            panelsList = MessagesSender.Instance.GetPanels();
            variableList = MessagesSender.Instance.GetVariables();
            virtualZoneCompositionList = MessagesSender.Instance.GetVirtualZoneCompositions();

            // Each null result becomes an empty list so the filter view models never get a null
            // collection.
            if (users == null)
            {
                users = new List<DorsaTor.Essential.User>();
            }

            if (persons == null)
            {
                persons = new List<Person>();
            }

            if (compositePersons == null)
            {
                compositePersons = new List<CompositePerson>();
            }

            if (panelsList == null)
            {
                panelsList = new List<Panel>();
            }

            if (virtualZoneCompositionList == null)
            {
                virtualZoneCompositionList = new List<VirtualZoneComposition>();
            }

            if (variableList == null)
            {
                variableList = new List<NumericVariableBase>().AsEnumerable();
            }

            this.LoadItem(token);

            // Only Admin clients get a selection: the first item when param is null, otherwise the
            // item whose Filter.Id matches param's Id, or null if none matches.
            if (this.Items.Count > 0 && ClientInfo.AppClientType == ClientType.Admin)
            {
                this.SelectedFilter = (Filter)param == null
                   ? this.Items.FirstOrDefault()
                   : this.Items.FirstOrDefault(x => x.Filter.Id == ((Filter)param).Id);
            }
        }

        private void LoadItem(CancellationToken t)
        {
            // A null result throws in the loop below, and the exception reaches the catch in
            // RefreshComm.
            var filters = MessagesSender.Instance.GetFilters();
            foreach (var item in filters)
            {
                var filter = new FilterWindowViewModel(item, t, this.persons, this.compositePersons, this.users, this.variableList, this.panelsList, this.virtualZoneCompositionList);
                this.Items.Add(filter);
            }

            OnPropertyChanged(nameof(Collection));
        }

        private FilterWindowViewModel selectedFilter;

        public FilterWindowViewModel SelectedFilter
        {
            get => this.selectedFilter;
            set
            {
                this.SetProperty(ref this.selectedFilter, value);
                // CanRemoveFilter depends on the selection, so the command's enabled state is
                // re-checked on every change.
                this.RemoveFilterCommand.RaiseCanExecuteChanged();
                if (value != null)
                {
                    // With Items [A(Id 1), B(Id 2)], selecting A sets CanNotChanged to true and
                    // selecting B sets it to false; setting null leaves it unchanged.
                    if (value.Filter.Id == this.Items.ElementAt(0).Filter.Id)
                    {
                        CanNotChanged = true;
                    }
                    else
                    {
                        CanNotChanged = false;
                    }

                    this.OnPropertyChanged(nameof(this.SelectedFilter));
                }
            }
        }

        internal void Cancel()
        {
            if (tokenSource != null)
            {
                // Cancels the token shared by the load task, AddNewFilter and every
                // FilterWindowViewModel.
                tokenSource.Cancel();
            }
        }

        private bool canNotChanged;

        public bool CanNotChanged
        {
            get => this.canNotChanged;
            set => this.SetProperty(ref canNotChanged, value);
        }

        /// <summary>
        /// Later checks overwrite earlier ones, so an empty name wins over a duplicate name, which
        /// wins over "Working".
        /// </summary>
        public override void RefreshValidationError()
        {
            string error = string.Empty;
            if (this.IsLoading)
            {
                error = Translation.dictionary.Instance["Working"];
            }

            if (this.SelectedFilter != null)
            {
                // The count includes the selected item itself, so more than one means another
                // filter has the same name; string.Equals is ordinal and case-sensitive.
                if (this.Items.Count(x => x.Filter.Name.Equals(this.SelectedFilter.Filter.Name)) > 1)
                {
                    error = Translation.dictionary.Instance["Name assigned to more than one filter:"] + this.SelectedFilter.Filter.Name;
                }

                if (String.IsNullOrWhiteSpace(this.SelectedFilter.Filter.Name))
                {
                    error = Translation.dictionary.Instance["Name can not be empty"];
                }
            }

            this.ValidationError = error;
        }

        /// <summary>
        /// Sends all items in list order in one call, whether or not they changed.
        /// </summary>
        internal void Save()
        {
            List<Filter> filterslist = new List<Filter>();
            foreach (var item in this.Items)
            {
                filterslist.Add(item.SaveFilter());
            }

            MessagesSender.Instance.SaveFilters(filterslist);
        }

        #endregion Funcionality

        private void InitCommands()
        {
            // A null canExecute delegate is passed for adding.
            this.AddFilterCommand = new RelayCommand(this.AddNewFilter, null);
            this.RemoveFilterCommand = new RelayCommand(this.RemoveFilter, this.CanRemoveFilter);
            this.RefreshCommand = new RelayCommand(this.RefreshComm, this.CanRefr);
        }

        private bool CanRefr(object obj)
        {
            return true;
        }

        public RelayCommand RefreshCommand
        {
            get;
            private set;
        }

        public RelayCommand AddFilterCommand
        {
            get;
            private set;
        }

        public RelayCommand RemoveFilterCommand
        {
            get;
            private set;
        }

        private void AddFilter()
        {
            try
            {
                IsLoading = true;
                RefreshValidationError();
                // Builds a blank Filter on the lists from the last refresh.
                FilterWindowViewModel newFilter = new FilterWindowViewModel(new Filter(), this.token, this.persons, this.compositePersons, this.users, this.variableList, this.panelsList, this.virtualZoneCompositionList);
                this.AddItem(newFilter);
                this.SelectedFilter = newFilter;
                IsLoading = false;
                RefreshValidationError();
            }
            catch (Exception ex)
            {
                // Assigns the field directly, so no property-change notification is raised.
                this.isloading = false;
                LogsTools.AddErrorToFileWithInnerExceptions("Add Filter error: ", ex);
                this.SelectedFilter = null;
            }
        }

        private void AddNewFilter(object param)
        {
            try
            {
                // Returns at once; this catch only sees exceptions thrown while scheduling,
                // because those inside the lambda are handled by AddFilter.
                Task.Run(() =>
                {
                    lock (this.loadLock)
                    {
                        AddFilter();
                    }
                }, this.token);
            }
            catch (Exception ex)
            {
                this.isloading = false;
                LogsTools.AddErrorToFileWithInnerExceptions("Add Filter error: ", ex);
                this.SelectedFilter = null;
            }
        }

        /// <summary>
        /// False when nothing is selected or when the selection has the same Id as the first item.
        /// </summary>
        private bool CanRemoveFilter(object param)
        {
            if (this.SelectedFilter != null && this.SelectedFilter.Filter.Id != this.Items.ElementAt(0).Filter.Id)
            {
                return true;
            }

            return false;
        }

        private void RemoveFilter(object param)
        {
            var res = MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete element"] + ": " + this.SelectedFilter.Filter.Name + "?", "", MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                // The index is taken before removal so the neighbour can be chosen afterwards.
                var index = this.Items.IndexOf(this.SelectedFilter);
                this.RemoveItem(this.SelectedFilter);
                // With [A,B,C], removing C (index 2) leaves two items, so B at index 1 is
                // selected; with [A,B], removing B leaves one item, so A is selected.
                if (this.Items.Count > 1 && index > 0)
                {
                    this.SelectedFilter = this.Items.ElementAtOrDefault(index - 1);
                }
                else if (this.Items.Count > 1)
                {
                    this.SelectedFilter = this.Items.ElementAtOrDefault(index);
                }
                else if (this.Items.Count == 1)
                {
                    this.SelectedFilter = this.Items.FirstOrDefault();
                }
            }
        }
    }
}
