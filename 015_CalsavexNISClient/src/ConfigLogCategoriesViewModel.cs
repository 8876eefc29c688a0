/*
 * Manages the editable list of log categories shown in a configuration window. LoadItem fetches
 * the categories through MessagesSender and wraps each one in a LogCategoryWindowViewModel, and
 * every wrapper shares the one TorlarenEvents collection of event items built from
 * LogTypeHelper.AllLogs. Changing the selection updates CanNotChanged and re-evaluates the remove
 * command, which is enabled only for a category whose Id is zero or below. Refresh throws the list
 * away, reloads it, revalidates, and can then reselect a given category in a DataGrid and open its
 * first cell for editing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Seldelor.Utilities.Bindable;
using Microsoft.Win32;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    public class ConfigLogCategoriesViewModel : ViewModelWithValidation<LogCategoryWindowViewModel>
    {
        private LogCategoryWindowViewModel selectedLogCategory;
        /// <summary>
        /// Holds whether the selected category's Id is zero or below; the SelectedLogCategory
        /// setter keeps it in step.
        /// </summary>
        private bool canNotChanged;
        /// <summary>
        /// One shared collection handed to every LogCategoryWindowViewModel, so all rows work on
        /// the same event item instances.
        /// </summary>
        public ObservableCollection<LogCategoryEventItem> TorlarenEvents = new ObservableCollection<LogCategoryEventItem>();

        public ConfigLogCategoriesViewModel()
        {
            LoadWindow();
        }
        public ConfigLogCategoriesViewModel(LogCategory setLogCategory)
        {
            LoadWindow(setLogCategory);
        }

        internal void Refresh(object setElement, DataGrid grid)
        {
            RemoveAll();
            SelectedLogCategory = null; //for empty wpf properties  
            LoadItem();
            RefreshValidationError();
            if (setElement != null && setElement is LogCategory)
            {
                // Last throws if no row has the Id of setElement; when several rows share that Id,
                // the last one is selected.
                grid.SelectedItem = Items.Last(x => x.LogCategory.Id == ((LogCategory)setElement).Id);
                // Opens column 0 of the newly selected row for editing.
                Utilities.WPF.DataGridExtension.InSelectedRowStartEditingCell(grid, 0);
            }
        }

        /// <summary>
        /// A selection is made only when rows exist and the client type is Veracity. If
        /// setLogCategory's Id matches no row, FirstOrDefault yields null, which the setter
        /// ignores, so nothing gets selected.
        /// </summary>
        private void LoadWindow(LogCategory setLogCategory = null)
        {
            // The commands must exist before any selection is made, because the
            // SelectedLogCategory setter calls RemoveLogCategoryCommand.RaiseCanExecuteChanged.
            InitCommands();
            LoadItem();
            if (Items.Count > 0 && ClientInfo.AppClientType == ClientType.Veracity)
            {
                SelectedLogCategory = setLogCategory == null ?
                    (Items.FirstOrDefault()) : (Items.FirstOrDefault(x => x.LogCategory.Id == setLogCategory.Id));
            }
        }
        private void LoadItem()
        {
            // Each load replaces Items with a new list instead of clearing the old one.
            Items = new List<LogCategoryWindowViewModel>();
            // TorlarenEvents is kept across reloads and shared by every category row. An event is
            // appended only when Contains does not already find it.
            foreach (var eventName in LogTypeHelper.AllLogs)
            {
                var logCategoryEventItem = new LogCategoryEventItem(eventName);
                if (!TorlarenEvents.Contains(logCategoryEventItem))
                {
                    TorlarenEvents.Add(logCategoryEventItem);
                }
            }
            var list = MessagesSender.Instance.GetLogCategories(true);
            foreach (var item in list)
            {
                var newItem = new LogCategoryWindowViewModel(item, TorlarenEvents);
                AddItem(newItem);
            }
        }

        /// <summary>
        /// The setter ignores null, and it acts only when SetProperty reports a real change. For
        /// example, selecting a row whose Id is 0 sets CanNotChanged to true, and the remove button
        /// becomes enabled.
        /// </summary>
        public LogCategoryWindowViewModel SelectedLogCategory
        {
            get { return selectedLogCategory; }
            set
            {
                if (value != null && SetProperty(ref selectedLogCategory, value))
                {
                    RemoveLogCategoryCommand.RaiseCanExecuteChanged();
                    if (value.LogCategory.Id <= 0)
                    {
                        CanNotChanged = true;
                    }
                    else
                    {
                        CanNotChanged = false;
                    }
                }
            }
        }
        public bool CanNotChanged
        {
            get { return canNotChanged; }
            set { SetProperty(ref canNotChanged, value); }
        }

        /// <summary>
        /// The empty-name check runs after the duplicate check, so its message wins. For example,
        /// if two rows are named "A", the message is the duplicate text followed by "A". A blank
        /// name gives the empty-name message. With no selection, or a valid selection, the error is
        /// cleared to an empty string.
        /// </summary>
        public override void RefreshValidationError()
        {
            string validationError = string.Empty;

            if (SelectedLogCategory != null)
            {
                if (Items.Count(x => x.LogCategory.Name.Equals(SelectedLogCategory.LogCategory.Name)) > 1)
                {
                    validationError = Translation.dictionary.Instance["Name assigned to more than one LogCategory:"] + SelectedLogCategory.LogCategory.Name;
                }

                if (string.IsNullOrWhiteSpace(SelectedLogCategory.LogCategory.Name))
                {
                    validationError = Translation.dictionary.Instance["Name can not be empty"];
                }
            }
            ValidationError = validationError;
        }
        /// <summary>
        /// Calls SaveCategory on every row in Items order and gathers the returned categories into
        /// a local list.
        /// </summary>
        internal void Save()
        {
            List<LogCategory> saved = new List<LogCategory>();
            foreach (var item in Items)
            {
                saved.Add(item.SaveCategory());
            }
        }

        private void InitCommands()
        {
            AddLogCategoryCommand = new RelayCommand(AddLogCategory);
            RemoveLogCategoryCommand = new RelayCommand(RemoveLogCategory, CanRemoveLogCategory);
        }
        public RelayCommand AddLogCategoryCommand { get; private set; }
        public RelayCommand RemoveLogCategoryCommand { get; private set; }

        private void AddLogCategory(object param)
        {
            var createdCategory = new LogCategoryWindowViewModel(new LogCategory(), TorlarenEvents);
            AddNewLogCategory(createdCategory);
        }
        private void AddNewLogCategory(LogCategoryWindowViewModel LogCategoryToAdd)
        {
            AddItem(LogCategoryToAdd);
            SelectedLogCategory = LogCategoryToAdd;
        }
        private bool CanRemoveLogCategory(object param)
        {
            // Only categories with Id zero or below can be removed.
            if (SelectedLogCategory != null && SelectedLogCategory.LogCategory.Id <= 0) return true; else return false;
        }
        /// <summary>
        /// Asks for confirmation first. After the removal it picks a neighbour to select. With
        /// [A,B,C], removing B (index 1) leaves two rows and selects A. Removing A (index 0)
        /// selects the row that moved into index 0. If only one row is left, that row is selected.
        /// If none is left, the selection stays as it was.
        /// </summary>
        private void RemoveLogCategory(object param)
        {
            if (MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete element"] + ": " + SelectedLogCategory.LogCategory.Name + "?"
                                    , "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                var selectedIndex = Items.IndexOf(SelectedLogCategory);
                RemoveItem(SelectedLogCategory);
                if (Items.Count > 1 && selectedIndex > 0)
                {
                    SelectedLogCategory = Items.ElementAtOrDefault(selectedIndex - 1);
                }
                else if (Items.Count > 1)
                {
                    SelectedLogCategory = Items.ElementAtOrDefault(selectedIndex);
                }
                else if (Items.Count == 1)
                {
                    SelectedLogCategory = Items.FirstOrDefault();
                }
            }
        }
    }
}
