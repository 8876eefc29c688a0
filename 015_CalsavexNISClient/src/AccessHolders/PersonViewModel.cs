/*
 * Wraps one CompositePerson for editing. The name and description setters write straight through
 * to the model and raise change notifications. The first read of Photo starts a background load,
 * and a photo picked from disk is re-encoded as PNG in the temp folder for a later upload. Cards
 * reach the person from the free-card pool through AddCardsViewModel, from a generated range
 * through AddCardRangeViewModel, or through Add. Each owned card is subscribed, so its IsSelected
 * changes keep _selectedCards current, and that list drives SelectedCard and RemoveCardCommand.
 * Removed cards lose their holder and group ids, which are set to 0.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Client.Core.Providers;

using Microsoft.Win32;

using Calsavex.NIS.Client.Cards;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Helpers;

using Translation;

using DorsaTor.CachedBitmapImages;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client.AccessHolders
{
    internal class PersonViewModel : ValidatableViewModelBase
    {
        private ITorlaren _torlaren;
        private IRemoteFileProvider _remoteFileProvider;
        private ImageSource _photo;
        /// <summary>
        /// This is set when the background photo load is started, so later reads of Photo don't
        /// start another load.
        /// </summary>
        private bool _initialized;
        private bool _isSelected;
        /// <summary>
        /// This pool is shared with the parent list and the other persons, so moving a card in or
        /// out of it moves the card between owners.
        /// </summary>
        private ObservableCollection<CompositeCardViewModel> _freeCards;
        /// <summary>
        /// Holds this person's cards whose IsSelected is true, in the order they were selected.
        /// OnCardSelectionChanged keeps it up to date.
        /// </summary>
        private List<CompositeCardViewModel> _selectedCards;
        private CompositeCardViewModel _selectedCard;

        public PersonViewModel(CompositePerson user, ITorlaren torlaren, IRemoteFileProvider remoteFileProvider,
                               INavigator navigator, ObservableCollection<CompositeCardViewModel> freeCards)
            : base(navigator)
        {
            Person = user;
            _torlaren = torlaren;
            _remoteFileProvider = remoteFileProvider;
            _freeCards = freeCards;
            _selectedCards = new List<CompositeCardViewModel>();
            Cards = new ObservableCollection<CompositeCardViewModel>();

            AddPhotoCommand = new RelayCommand(AddPhoto);
            AddCardCommand = new RelayCommand(ChooseCard);
            AddCardRangeCommand = new RelayCommand(AddCardRange);
            RemoveCardCommand = new RelayCommand(RemoveCard, CanRemoveCard);
        }

        public long Id => Person.Id;
        public CompositePerson Person { get; private set; }

        public CompositeCardViewModel SelectedCard
        {
            get => _selectedCard;
            set => SetProperty(ref _selectedCard, value);
        }

        public ObservableCollection<CompositeCardViewModel> Cards { get; private set; }

        public string FirstName
        {
            get { return Person.FirstName; }
            set
            {
                // The comparison keeps an unchanged value from raising a change notification.
                if (Person.FirstName != value)
                {
                    Person.FirstName = value;
                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }

        public string LastName
        {
            get { return Person.LastName; }
            set
            {
                if (Person.LastName != value)
                {
                    Person.LastName = value;
                    OnPropertyChanged(nameof(LastName));
                }
            }
        }

        public string Description
        {
            get { return Person.Description; }
            set
            {
                if (Person.Description != value)
                {
                    Person.Description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }
        }

        public ImageSource Photo
        {
            get
            {
                // The first read only starts the load and returns the current _photo, which may
                // still be null. LoadPhoto later assigns Photo, and that raises the change that
                // updates bindings.
                EnsurePhoto();
                return _photo;
            }
            set => SetProperty(ref _photo, value);
        }

        /// <summary>
        /// AddPhoto sets these. The parent's Save uploads PhotoPath for every person whose
        /// PhotoChanged is true.
        /// </summary>
        public bool PhotoChanged { get; set; }
        public string PhotoPath { get; set; }
       
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public RelayCommand AddPhotoCommand { get; private set; }
        public RelayCommand AddCardCommand { get; private set; }
        public RelayCommand AddCardRangeCommand { get; private set; }
        public RelayCommand RemoveCardCommand { get; private set; }

        /// <summary>
        /// This subscribes to the card and sets its holder, but doesn't take it out of the free
        /// pool. Callers that need that do it themselves.
        /// </summary>
        public void Add(CompositeCardViewModel cardViewModel)
        {
            cardViewModel.PropertyChanged += OnCardPropertyChanged;
            cardViewModel.HolderId = Id;
            Cards.Add(cardViewModel);
        }

        public void Remove(CompositeCardViewModel cardViewModel)
        {
            // Clearing IsSelected while still subscribed lets OnCardSelectionChanged drop the card
            // from _selectedCards and refresh SelectedCard. The card isn't returned to the free
            // pool here.
            cardViewModel.IsSelected = false;
            cardViewModel.PropertyChanged -= OnCardPropertyChanged;
            cardViewModel.HolderId = 0;
            cardViewModel.Card.GroupId = 0;
            Cards.Remove(cardViewModel);
        }

        private void AddPhoto(object parameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                DefaultExt = ".jpg",
                Filter = dictionary.Instance[@"Photo"] + "|*.bmp;*.jpg;*.png"
            };
            bool? result = openFileDialog.ShowDialog();

            BitmapImage image = null;
            // A cancelled dialog or an empty file name leaves the photo and its state untouched.
            if (result.HasValue && result.Value && !string.IsNullOrEmpty(openFileDialog.FileName))
            {
                string path = null;
                try
                {
                    var time = DateTime.UtcNow;
                    // The photo time is kept in UTC with the sub-second part dropped. For example,
                    // 12:30:45.678 becomes 12:30:45.
                    Person.PhotoTime = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, DateTimeKind.Utc);
                    path = ConvertBitmap(openFileDialog.FileName);
                    image = CachedBitmapImages.FromFile(path);
                }
                catch (Exception)
                {
                    image = null;
                    PhotoPath = null;
                    Person.PhotoTime = default(DateTime);
                }

                // Only a successful load replaces the photo and marks the person for upload.
                if (image != null)
                {
                    Photo = image;
                    PhotoPath = path;
                    PhotoChanged = true;
                }
            }
        }

        /// <summary>
        /// Decodes the first frame of any format BitmapFrame can read and writes it as PNG under
        /// Person.PhotoName in the temp folder. FileMode.Create replaces any file already there.
        /// The encoder saves while sourceStream is still open, because the frame may read from the
        /// stream lazily. Returns the written path.
        /// </summary>
        private string ConvertBitmap(string filePath)
        {
            using (var sourceStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var bitmapFrame = BitmapFrame.Create(sourceStream);

                var bitmapEncoder = new PngBitmapEncoder();
                var path = Path.Combine(Path.GetTempPath(), Person.PhotoName);
                using (var fileStream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    bitmapEncoder.Frames.Add(bitmapFrame);
                    bitmapEncoder.Save(fileStream);
                }
                return path;
            }
        }

        private void EnsurePhoto()
        {
            // Nothing happens when the model reports no photo. Setting the flag before starting
            // the task means only one load is started.
            if (!_initialized && Person.HasPhoto)
            {
                _initialized = true;
                // The task isn't awaited, so the Photo getter returns at once.
                LoadPhotoAsync();
            }
        }

        private Task LoadPhotoAsync()
        {
            return Task.Run(() => LoadPhoto());
        }

        private void LoadPhoto()
        {
            BitmapImage bitmap = null;

            var provider = new PhotoProvider(_remoteFileProvider);
            // When PhotoProvider can't make the photo available, Photo is left unchanged. A file
            // that fails to load sets Photo to null.
            if (provider.EnsurePhoto(Person))
            {
                var path = provider.GetPhotoPath(Person);
                try
                {
                    bitmap = bitmap = CachedBitmapImages.FromFile(path);
                }
                catch (Exception)
                {
                    bitmap = null;
                }
                Photo = bitmap;
            }
        }

        private void ChooseCard(object parameter)
        {
            var viewModel = new AddCardsViewModel(Navigator, _freeCards);
            Navigator.GoTo(viewModel);
            // Result is read right after GoTo returns. The chosen cards are taken only when it is
            // true, as AddCardsViewModel.Save sets it.
            if (Navigator.Result)
            {
                foreach (var card in viewModel.SelectedCards)
                {
                    card.PropertyChanged += OnCardPropertyChanged;
                    card.HolderId = Id;
                    Cards.Add(card);
                    // Each chosen card moves from the shared pool to this person, with its holder
                    // set and its selection tracked.
                    _freeCards.Remove(card);
                }
            }
        }

        private void AddCardRange(object parameter)
        {
            // Cards made by the range dialog are new, so they go through Add and never pass
            // through the free pool.
            var viewModel = new AddCardRangeViewModel(Navigator, _torlaren.IdProvider);
            Navigator.GoTo(viewModel);
            if (Navigator.Result)
            {
                foreach (var c in viewModel.Cards)
                {
                    // Each new card view model gets the full holder and group lists from the
                    // repositories.
                    var card = new CompositeCardViewModel(c, _torlaren.AccessHolders.GetAll(), _torlaren.AccessGroups.GetAll());
                    Add(card);
                }
            }
        }

        private bool CanRemoveCard(object parameter)
        {
            return _selectedCards.Count > 0;
        }

        private void RemoveCard(object parameter)
        {
            // The loop runs backwards because RemoveAt(i) shrinks the list under it.
            for (int i = _selectedCards.Count - 1; i >= 0; i--)
            {
                _selectedCards[i].PropertyChanged -= OnCardPropertyChanged;
                Cards.Remove(_selectedCards[i]);
                // A removed card goes back to the shared pool with holder and group ids set to 0.
                _freeCards.Add(_selectedCards[i]);
                _selectedCards[i].HolderId = 0;
                _selectedCards[i].Card.GroupId = 0;
                _selectedCards.RemoveAt(i);
            }
            SelectedCard = null;
            // _selectedCards is now empty, so the command's enabled state is refreshed.
            RemoveCardCommand.RaiseCanExecuteChangedAsync();
        }

        private void OnCardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The match is on the literal property name.
            if (e.PropertyName == "IsSelected")
            {
                OnCardSelectionChanged((CompositeCardViewModel)sender);
            }
        }

        private void OnCardSelectionChanged(CompositeCardViewModel card)
        {
            if (card.IsSelected)
            {
                _selectedCards.Add(card);
            }
            else
            {
                _selectedCards.Remove(card);
            }
            // SelectedCard is set only while exactly one card is selected. With two selected it is
            // null, and deselecting one makes the other the SelectedCard.
            SelectedCard = (_selectedCards.Count == 1) ? _selectedCards[0] : null;
            RemoveCardCommand.RaiseCanExecuteChangedAsync();
        }
    }
}
