/*
 * Manages the editable list of card formats. It loads them from _torlaren.CardFormats off the UI
 * thread, lets the user add, remove and rename entries, and writes the whole list back with
 * TrySet. Every loaded or added item has its PropertyChanged hooked, so a Name change on any item
 * runs ValidationName. That updates HasNoError, the selected item's HasError and each item's
 * IsEnabled, then re-queries the Add and Save commands. The commands' can-execute checks rely on
 * IsSelected, which the SelectedCardFormat getter keeps in step with the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.CardFormats;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.CardFormats
{
    class CardFormatsViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the card-format store, the id generator used by Add, and the persistence target
        /// used by Save.
        /// </summary>
        private readonly ITorlaren _torlaren;
        private ObservableCollection<CardFormatCompositeViewModel> _cardFormats;
        private CardFormatCompositeViewModel _selectedCardFormat;
        private bool _isSelected;
        /// <summary>
        /// True while the selected item's name is unique and non-empty; it gates Save and the
        /// IsEnabled state of every item.
        /// </summary>
        private bool _hasNoError;

        public CardFormatsViewModel(ITorlaren torlaren)
        {
            _torlaren = torlaren;
            CardFormats = new ObservableCollection<CardFormatCompositeViewModel>();
            IsSelected = false;

            HasNoError = true;

            AddCommand = new RelayCommand(Add, CanAdd);
            RemoveCommand = new RelayCommand(Remove, CanRemove);
            SaveCommand = new RelayCommand(Save, CanSave);
        }

        public ObservableCollection<CardFormatCompositeViewModel> CardFormats
        {
            get { return _cardFormats; }
            set { SetProperty(ref _cardFormats, value); }
        }

        public CardFormatCompositeViewModel SelectedCardFormat
        {
            // Reading the property also rewrites IsSelected, so any binding or can-execute check
            // that reads it resynchronises IsSelected with the current selection.
            get
            {

                if (_selectedCardFormat != null)
                {
                    IsSelected = true;

                }
                else
                {
                    IsSelected = false;
                }
                return _selectedCardFormat;
            }
            set
            {
                
                // Notifies first, then re-queries all three commands so buttons reflect the new
                // selection.
                SetProperty(ref _selectedCardFormat, value);
                OnSelectedChanged();
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// The store query runs on a worker thread; the subscriptions and collection replacement
        /// run after the await, on the caller's context, so the bound collection is swapped in one
        /// assignment.
        /// </summary>
        public async Task LoadAsync()
        {
            var dataCardFormats = await Task.Run(() => CreateDataCardFormats());
            foreach (var item in dataCardFormats)
            {
                item.PropertyChanged += nameDataCardFormat_PropertyChanged;
            }
            CardFormats = new ObservableCollection<CardFormatCompositeViewModel>(dataCardFormats);
            
        }
        
        private List<CardFormatCompositeViewModel> CreateDataCardFormats()
        {
            var compositeCardFormats = _torlaren.CardFormats.GetAll();
            // A null result from GetAll becomes an empty list, so the view shows no formats
            // instead of failing.
            if (compositeCardFormats == null)
            {
                return new List<CardFormatCompositeViewModel>();
            }
            else
            {
                return compositeCardFormats
                .Select(dcf => new CardFormatCompositeViewModel(dcf)).ToList();
            }
        }

        

        private void OnSelectedChanged()
        {
            ((RelayCommand<object>)AddCommand).RaiseCanExecuteChanged();
            ((RelayCommand<object>)RemoveCommand).RaiseCanExecuteChanged();
            ((RelayCommand<object>)SaveCommand).RaiseCanExecuteChanged();
        }


        public RelayCommand AddCommand { get; private set; }

        public RelayCommand RemoveCommand { get; private set; }

        public RelayCommand SaveCommand { get; private set; }


        /// <summary>
        /// Short-circuits: with nothing selected Add is allowed, otherwise only when the selected
        /// item has no error; IsSelected must be true before SelectedCardFormat is dereferenced.
        /// </summary>
        private bool CanAdd(object parameter)
        {
            return !IsSelected || !SelectedCardFormat.HasError;

        }

        /// <summary>
        /// Creates a format with a fresh id and a translated default name followed by that id,
        /// hooks its name changes like loaded items, appends it and selects it, which re-queries
        /// the commands.
        /// </summary>
        private void Add(object parameter)
        {
            var id = _torlaren.IdProvider.CreateId();
            var dataCardFormat = new CompositeCardFormat { Id = id, 
                                                            Name = Translation.dictionary.Instance["Card format"] + " " +  id.ToString() };
            var dfvm = new CardFormatCompositeViewModel(dataCardFormat);
            dfvm.PropertyChanged += nameDataCardFormat_PropertyChanged;
            CardFormats.Add(dfvm);
            SelectedCardFormat = dfvm;

        }


        /// <summary>
        /// Only an editable selected format can be removed.
        /// </summary>
        private bool CanRemove(object parameter)
        {
            return SelectedCardFormat != null && SelectedCardFormat.IsEditable;
        }

      


        /// <summary>
        /// Removes the selected item, clears the error state it may have caused and re-enables
        /// every remaining item.
        /// </summary>
        private void Remove(object parameter)
        {
            
            CardFormats.Remove(SelectedCardFormat);
            IsSelected = false;
            HasNoError = true;
            SetEnabledItems();
        }

     


        private bool CanSave(object parameter)
        {
            // Every can-execute query trims the selected name, if any, in place.
            if (SelectedCardFormat != null)
            {
                SelectedCardFormat.Name = SelectedCardFormat.Name.Trim();
            }
            // Save needs both a selection and a valid name.
            return IsSelected && HasNoError;

        }

        /// <summary>
        /// Sends the composite of every item, not just the selected one; a false result from TrySet
        /// shows a translated failure message and leaves the list as it is.
        /// </summary>
        private void Save(object parameter)
        {
            var dataCardFormats = CardFormats.Select(dcf => dcf.Composite).ToList();
            if (!_torlaren.CardFormats.TrySet(dataCardFormats))
            {
                System.Windows.MessageBox.Show(Translation.dictionary.Instance["Operation failed."]);
            }
        }

        /// <summary>
        /// Validates only the selected item and assumes a selection exists. For example, with items
        /// named A (id 1) and A (id 2), selecting id 2 finds id 1 with the same name and flags an
        /// error; an empty selected name is always an error.
        /// </summary>
        public void ValidationName()
        {
            bool HasError = false;
            foreach (var item in CardFormats)
            {
                if ((item.Composite.Id != SelectedCardFormat.Composite.Id && item.Name == SelectedCardFormat.Name) || SelectedCardFormat.Name == "")
                {
                    HasError = true;
                }
            }
            HasNoError = !HasError;
            SelectedCardFormat.HasError = HasError;
            SetEnabledItems();
            ((RelayCommand<object>)AddCommand).RaiseCanExecuteChanged();
            ((RelayCommand<object>)SaveCommand).RaiseCanExecuteChanged();

        }

        /// <summary>
        /// Any item's Name change triggers validation of the current selection, not of the item
        /// that changed.
        /// </summary>
        private void nameDataCardFormat_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is CardFormatCompositeViewModel && e.PropertyName == "Name")
            {
                ValidationName();
            }
        }

        public bool HasNoError
        {
            get { return _hasNoError; }
            set { SetProperty(ref _hasNoError, value); }
        }

        /// <summary>
        /// Items other than the selection follow HasNoError. The selected item, or every item when
        /// nothing is selected, is updated only while its own HasError is false, so an erroring
        /// selection keeps its previous IsEnabled value.
        /// </summary>
        public void SetEnabledItems()
        {
            
            foreach (var item in CardFormats)
            {
                if ((SelectedCardFormat != null) && (item.Composite.Id != SelectedCardFormat.Composite.Id))
                {
                    item.IsEnabled = HasNoError;
                }
                else
                {
                    if (item.HasError == false)
                    {
                        item.IsEnabled = HasNoError;
                    }
                }
            }
        }
    }
}
