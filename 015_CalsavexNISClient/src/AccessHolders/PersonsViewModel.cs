/*
 * Edits the full list of access holders. LoadAsync builds PersonViewModel and card view models on
 * a worker thread from a caching client, gives each card to its holder or to a shared free-card
 * pool, then subscribes to each person's selection. Commands add, remove, import and export
 * persons, and Generate creates 1000 persons with two cards each. Save uploads changed photos,
 * then sends every person and every card, owned or free, to the ITorlaren repositories. Person
 * selection is tracked as in PersonViewModel and drives SelectedPerson and RemoveCommand.
 * LoadAsync must run before use, and Unload detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;

using Microsoft.Win32;

using Seldelor.Utilities.Bindable;

using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Cards;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;

using Translation;

namespace Calsavex.NIS.Client.AccessHolders
{
    internal class PersonsViewModel : ValidatableViewModelBase
    {
        /// <summary>
        /// UploadPhotos prefixes remote photo names with this. For Id 42 the remote path is
        /// "Photos\42.png".
        /// </summary>
        private const string RemotePhotosDirectoryPath = @"Photos\";

        private ITorlaren _torlaren;
        private IRemoteFileProvider _remoteFileProvider;
        /// <summary>
        /// Reads go through this caching client. Writes and new ids go through _torlaren directly.
        /// </summary>
        private global::Client.Core.CachedTorlarenClient _cachedTorlaren;
        private PersonViewModel _selectedPerson;
        private List<PersonViewModel> _selectedPersons;
        /// <summary>
        /// Initialize replaces this pool. Each person keeps the pool instance that existed when it
        /// was created.
        /// </summary>
        private ObservableCollection<CompositeCardViewModel> _freeCards;
        private PersonsConverter _personsConverter;

        public ObservableCollection<PersonViewModel> _persons;
        public ICollectionView _personsView;

        public PersonsViewModel(INavigator navigator, ITorlaren torlaren, IRemoteFileProvider remoteFileProvider) : base(navigator)
        {
            _torlaren = torlaren;
            _remoteFileProvider = remoteFileProvider;

            _persons = new ObservableCollection<PersonViewModel>();
            // Bindings get an empty view until LoadAsync replaces the collection and raises the
            // change.
            _personsView = CollectionViewSource.GetDefaultView(_persons);
            _freeCards = new ObservableCollection<CompositeCardViewModel>();

            _cachedTorlaren = new global::Client.Core.CachedTorlarenClient(_torlaren);
            _selectedPersons = new List<PersonViewModel>();
            _personsConverter = new PersonsConverter();

            AddCommand = new RelayCommand(AddPerson);
            RemoveCommand = new RelayCommand(Remove, CanRemove);
            ExportCommand = new RelayCommand(Export, CanExport);
            ImportCommand = new RelayCommand(Import);
            CancelCommand = new RelayCommand(Cancel);
            SaveCommand = new RelayCommand(Save, CanSave);
            GenerateCommand = new RelayCommand(Generate);
        }

        public ICollectionView Persons => _personsView;

        public PersonViewModel SelectedPerson
        {
            get => _selectedPerson;
            set => SetProperty(ref _selectedPerson, value);
        }

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand ExportCommand { get; private set; }
        public RelayCommand ImportCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand GenerateCommand { get; private set; }

        public async Task LoadAsync()
        {
            try
            {
                // Initialize builds new collections into locals and assigns the fields only at its
                // end. The view is rebuilt and announced here, after the await.
                await Task.Run(() => Initialize());

                // Initialize created new person objects, so their handlers must be attached now.
                Subscribe();
                _personsView = CollectionViewSource.GetDefaultView(_persons);
                OnPropertyChanged("Persons");
                // Export depends on the person count, which the load has just changed.
                ExportCommand.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                // A load failure shows the message instead of propagating.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        public void Unload()
        {
            Unsubscribe();
            _selectedPersons.Clear();
            SelectedPerson = null;
        }

        private void Initialize()
        {
            // A new caching client is created on every load, and the persons created here are
            // given it.
            _cachedTorlaren = new global::Client.Core.CachedTorlarenClient(_torlaren);

            IEnumerable<CompositePerson> persons = _cachedTorlaren.AccessHolders.GetAll();
            IEnumerable<Common.Cards.CompositeCard> cards = _cachedTorlaren.Cards.GetAll();
            IEnumerable<Common.AccessGroups.AccessGroup> groups = _cachedTorlaren.AccessGroups.GetAll();

            var persons1 = new ObservableCollection<PersonViewModel>();
            var freeCards = new ObservableCollection<CompositeCardViewModel>();
            foreach (var person in persons)
            {
                persons1.Add(new PersonViewModel(person, _cachedTorlaren, _remoteFileProvider, Navigator, freeCards));
            }

            foreach (var card in cards)
            {
                var cardViewModel = new CompositeCardViewModel(card, persons, groups);
                // A card goes to its holder only when HolderId is above 0 and a matching person
                // exists. Otherwise it joins the free pool. For example, HolderId 7 with no person
                // 7 makes the card free.
                if (card.HolderId > 0)
                {
                    PersonViewModel person = persons1.Where(p => p.Id == card.HolderId).FirstOrDefault();
                    if (person != null)
                    {
                        person.Add(cardViewModel);
                    }
                    else
                    {
                        freeCards.Add(cardViewModel);
                    }
                }
                else
                {
                    freeCards.Add(cardViewModel);
                }
            }
            
            foreach(var person in persons1)
            {
                CompositeCardViewModel card = person.Cards.FirstOrDefault();
                if(card != null)
                {
                    // Add has already subscribed to each card, so selecting the first card fills
                    // that person's _selectedCards and SelectedCard.
                    card.IsSelected = true;
                }
            }

            _freeCards = freeCards;
            _persons = persons1;
        }

        private void AddPerson(object parameter)
        {
            // The new person gets a fresh id and placeholder names from the translations. It is
            // subscribed here because Subscribe ran only at load, and nothing is stored until
            // Save.
            var id = _torlaren.IdProvider.CreateId();
            var person = new PersonViewModel(new CompositePerson { FirstName = dictionary.Instance[@"FirstName"], LastName = dictionary.Instance[@"LastName"], Id = id },
                _cachedTorlaren, _remoteFileProvider, Navigator, _freeCards);
            person.PropertyChanged += OnPersonPropertyChanged;
            _persons.Add(person);
            ExportCommand.RaiseCanExecuteChanged();
        }

        private bool CanRemove(object parameter)
        {
            return _selectedPersons.Count > 0;
        }

        private void Remove(object parameter)
        {
            // The loop runs backwards because RemoveAt(i) shrinks the list. ToList copies the
            // cards because PersonViewModel.Remove takes each one out of Cards.
            for (int i = _selectedPersons.Count - 1; i >= 0; i--)
            {
                foreach(var card in _selectedPersons[i].Cards.ToList())
                {
                    _selectedPersons[i].Remove(card);
                    // The removed person's cards return to the free pool with holder and group ids
                    // set to 0.
                    _freeCards.Add(card);
                }
                _selectedPersons[i].PropertyChanged -= OnPersonPropertyChanged;
                _persons.Remove(_selectedPersons[i]);
                _selectedPersons.RemoveAt(i);
            }
            SelectedPerson = null;
            RemoveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns the models in list order, including persons that haven't been saved yet.
        /// </summary>
        private IEnumerable<CompositePerson> GetPersons()
        {
            var persons = new List<CompositePerson>();
            foreach(var person in _persons)
            {
                persons.Add(person.Person);
            }
            return persons;
        }

        private IEnumerable<Common.Cards.CompositeCard> GetUsedCards()
        {
            var cards = new List<Common.Cards.CompositeCard>();
            foreach(var person in _persons)
            {
                foreach(var card in person.Cards)
                {
                    cards.Add(card.Card);
                }
            }
            return cards;
        }

        /// <summary>
        /// Owned cards come first, then free cards, so Save sends every card this screen knows of.
        /// </summary>
        private IEnumerable<Common.Cards.CompositeCard> GetCards()
        {
            var cards = new List<Common.Cards.CompositeCard>(GetUsedCards());
            foreach(var card in _freeCards)
            {
                cards.Add(card.Card);
            }
            return cards;
        }

        private void Export(object parameter)
        {
            var fileDialog = new SaveFileDialog
            {
                FileName = dictionary.Instance["Users"],
                DefaultExt = ".csv",
                Filter = dictionary.Instance["CSV files"] + "|*.csv",
            };
            // Nothing is written unless the dialog is confirmed.
            if (fileDialog.ShowDialog() == true)
            {
                var persons = GetPersons();
                _personsConverter.ToCsv(persons, fileDialog.FileName);
            }
        }

        private bool CanExport(object parameter)
        {
            return _persons.Count > 0;
        }

        private void Import(object parameter)
        {
            var fileDialog = new OpenFileDialog
            {
                DefaultExt = ".csv",
                Filter = dictionary.Instance["CSV files"] + "|*.csv"
            };
            if (fileDialog.ShowDialog() == true)
            {
                var imported = _personsConverter.FromCsv(fileDialog.FileName);
                // The existing persons are taken once before the loop. Two lines with the same Id
                // in one file therefore both pass the check.
                var actual   = GetPersons();
                foreach (var importedPerson in imported)
                {
                    // Imported persons whose Id is already in the list are skipped. The others are
                    // added without cards and stored only on Save.
                    if (actual.Where(p => p.Id == importedPerson.Id).FirstOrDefault() == null)
                    {
                        var person = new PersonViewModel(importedPerson, _cachedTorlaren, _remoteFileProvider, Navigator, _freeCards);
                        person.PropertyChanged += OnPersonPropertyChanged;
                        _persons.Add(person);
                    }
                }
            }
        }

        private void Cancel(object parameter)
        { }

        private bool CanSave(object parameter)
        {
            return true;
        }

        private void Save(object parameter)
        {
            var persons = GetPersons();
            var cards = GetCards();
            // Photos are uploaded before the holders and cards are stored.
            var personsToUploadPhoto = _persons.Where(p => p.PhotoChanged);
            UploadPhotos(personsToUploadPhoto);
            // | rather than ||, so the cards are stored even when the holders are refused.
            if (!_torlaren.AccessHolders.TrySet(persons) | !_torlaren.Cards.TrySet(cards))
            {
                System.Windows.MessageBox.Show(dictionary.Instance["Operation failed."]);
            }
        }

        private void UploadPhotos(IEnumerable<PersonViewModel> users)
        {
            var builder = new StringBuilder();
            foreach (var user in users)
            {
                // One builder is reused for every person. The remote name is built from the
                // person's Id, and the trimmed PhotoTime is passed along with the file.
                builder.Clear();
                builder.Append(RemotePhotosDirectoryPath);
                builder.Append(user.Id);
                builder.Append(".png");
                _remoteFileProvider.TryUploadFile(user.PhotoPath, builder.ToString(), user.Person.PhotoTime);
            }
        }

        private void Generate(object parameter)
        {
            // cardNumber starts at the highest existing card number, or 0 when there are no cards.
            long cardNumber = 0;
            var cars = GetCards();
            foreach (var car in cars)
            {
                cardNumber = Math.Max(cardNumber, car.Number);
            }

            for(int i =0; i<1000; i++)
            {
                var id = _torlaren.IdProvider.CreateId();
                var user = new CompositePerson
                {
                    FirstName = dictionary.Instance[@"FirstName"] + (cardNumber + 1).ToString(),
                    LastName = dictionary.Instance[@"LastName"] + (cardNumber + 2).ToString(),
                    Id = id
                };
                var person = new PersonViewModel(user, _cachedTorlaren, _remoteFileProvider, Navigator, _freeCards);
               
                for(int j = 0; j < 2; j ++)
                {
                    // Each card is given its holder in the model and again through Add. It also
                    // gets a new id, a fixed group id and the next card number.
                    var card = new CompositeCardViewModel(new Common.Cards.CompositeCard()
                    {
                        Id = _torlaren.IdProvider.CreateId(),
                        HolderId = user.Id,
                        GroupId = 306,
                        Number = ++cardNumber,
                    }, _cachedTorlaren.AccessHolders.GetAll(), _cachedTorlaren.AccessGroups.GetAll());
                    person.Add(card);
                }
               
                // Generated persons are subscribed like added ones and are stored only on Save.
                person.PropertyChanged += OnPersonPropertyChanged;
                _persons.Add(person);
            }
        }

        private void Subscribe()
        {
            foreach(var person in _persons)
            {
                person.PropertyChanged += OnPersonPropertyChanged;
            }
        }

        private void OnPersonPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The match is on the literal property name.
            if(e.PropertyName == "IsSelected")
            { 
                OnPersonSelectionChanged((PersonViewModel)sender); 
            }
        }

        private void OnPersonSelectionChanged(PersonViewModel person)
        {
            if (person.IsSelected)
            {
                _selectedPersons.Add(person);
            }
            else
            {
                _selectedPersons.Remove(person);
            }
            // SelectedPerson is set only while exactly one person is selected. Otherwise it is
            // null.
            SelectedPerson = _selectedPersons.Count == 1 ? _selectedPersons[0] : null;
            RemoveCommand.RaiseCanExecuteChangedAsync();
        }

        private void Unsubscribe()
        {
            foreach(var person in _persons)
            {
                person.PropertyChanged -= OnPersonPropertyChanged;
            }
        } 
    }
}
