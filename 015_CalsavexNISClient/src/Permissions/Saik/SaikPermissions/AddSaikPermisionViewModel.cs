/*
 * Backs a pick-list dialog for adding Saik permissions. Subclasses fill Items with wrapped
 * candidate objects and the user ticks some. Save copies the ticked objects into ChoosedItems and
 * navigates back with true. Subclasses then turn ChoosedItems into new SaikPermission objects
 * through GetPermissions, so that call only has data after Save has run. Cancel, or an exception
 * during Save, navigates back with false.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikPermissions
{
    abstract class AddSaikPermisionViewModel : ViewModelBase
    {
        public ObservableCollection<AddSaikObjectPermission> Items { get; private set; }
        public List<object> ChoosedItems { get; private set; }
        public string WindowName { get; set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        INavigator _navigator;
        public abstract List<SaikPermission> GetPermissions();
        public AddSaikPermisionViewModel(INavigator navigator)
        {
            _navigator = navigator;
            Items = new ObservableCollection<AddSaikObjectPermission>();
            ChoosedItems = new List<object>();
            CancelCommand = new RelayCommand(Cancel);
            SaveCommand = new RelayCommand(Save);
        }

        /// <summary>
        /// Walks Items in order, so ChoosedItems keeps the list order. On any exception it logs the
        /// error, shows a translated message and goes back with false instead.
        /// </summary>
        void Save(object parameter)
        {
            try
            {
                foreach (var item in Items)
                    if (item.IsSelected)
                        ChoosedItems.Add(item.Item);
                _navigator.GoBack(true);
            }
            catch(Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("add saik permission ", ex);
                System.Windows.MessageBox.Show(Translation.dictionary.Instance["Unknown error"]);
                _navigator.GoBack(false);
            }
        }
        void Cancel(object parameter)
        {
            _navigator.GoBack(false);
        }
    }

    class AddSaikObjectPermission : Seldelor.Utilities.Bindable.BindableBase
    {
        public AddSaikObjectPermission(object obj)
        {
            Item = obj;
        }
        public bool IsSelected { get; set; }
        public object Item { get; set; }
        /// <summary>
        /// Shows Item2 of a Tuple&lt;string, string&gt; item, so ("7", "Main door") displays "Main
        /// door"; any other item shows its ToString.
        /// </summary>
        public string Name
        {
            get
            {
                string name = Item.ToString();
                if (Item is Tuple<string, string>)
                    name = (Item as Tuple<string, string>).Item2;
                return name;
            }
        }
    }
}
