/*
 * Backs the card list screen. It loads composite cards from the Torlaren service through a caching
 * client and wraps each one in a view model. The user can then add number ranges, remove selected
 * cards, and export or import CSV files before saving the whole list back. Selection is tracked by
 * listening to each card view model's IsSelected changes, so every view model must be subscribed
 * when it is added and unsubscribed when it is dropped. LoadAsync has to run first, because Cards
 * stays null until it builds the view over the loaded collection.
 */
using Seldelor.Utilities.Bindable;
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Cards;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Microsoft.Win32;
using Translation;

namespace Calsavex.NIS.Client.Cards
{
	internal class CardsViewModel : ValidatableViewModelBase
	{
		private ITorlaren _torlaren;
		private CachedTorlarenClient _cachedTorlaren;
		private ObservableCollection<CompositeCardViewModel> _compositeCards;
		private List<CompositeCardViewModel> _selectedCards;
		private CompositeCardViewModel _selectedCard;

		private CardsConverter _cardsConverter;


		public ICollectionView _cards;

		public CardsViewModel(INavigator navigator, ITorlaren torlaren) : base(navigator)
		{
			_torlaren = torlaren;
			_cachedTorlaren = new CachedTorlarenClient(_torlaren);
			_cardsConverter = new CardsConverter();

			_compositeCards = new ObservableCollection<CompositeCardViewModel>();
			_selectedCards = new List<CompositeCardViewModel>();

			AddCommand = new RelayCommand(AddRange);
			RemoveCommand = new RelayCommand(Remove, CanRemove);
			ExportCommand = new RelayCommand(Export, CanExport);
			ImportCommand = new RelayCommand(Import);
			CancelCommand = new RelayCommand(Cancel);
			SaveCommand = new RelayCommand(Save, CanSave);
		}

		public CompositeCardViewModel SelectedCard
		{
			get
			{
				return _selectedCard;
			}
			set
			{
				if (SetProperty(ref _selectedCard, value))
				{
					OnPropertyChanged(nameof(IsCardSelected));
				}
			}
		}

		public bool IsCardSelected
		{
			get
			{
				return SelectedCard != null;
			}
		}

		public ICollectionView Cards
		{
			get
			{
				return _cards;
			}
			private set
			{
				SetProperty(ref _cards, value);
			}
		}

		public RelayCommand AddCommand { get; private set; }
		public RelayCommand RemoveCommand { get; private set; }
		public RelayCommand ExportCommand { get; private set; }
		public RelayCommand ImportCommand { get; private set; }
		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }


		public async Task LoadAsync()
		{
			// Selection and handlers are reset before the collection is dropped, so old card view
			// models stop reporting into this instance.
			_selectedCards.Clear();
			SelectedCard = null;

			Unsubscribe();
			_compositeCards.Clear();
			try
			{
				// Initialize runs off the UI thread and replaces _compositeCards with a new
				// collection, so the view is built afresh afterwards rather than kept. A load
				// failure is shown to the user, and the screen then continues with an empty list.
				await Task.Run(Initialize);
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message, dictionary.Instance["Cards"]);
			}
			Subscribe();
			Cards = CollectionViewSource.GetDefaultView(_compositeCards);
			ExportCommand.RaiseCanExecuteChanged();
		}

		private void Initialize()
		{
			// Each load starts from a new caching client instead of the one built earlier.
			_cachedTorlaren = new CachedTorlarenClient(_torlaren);

			IEnumerable<CompositeCard> cards = _cachedTorlaren.Cards.GetAll();

			ObservableCollection<CompositeCardViewModel> compositeCards = new ObservableCollection<CompositeCardViewModel>();

			foreach (CompositeCard card in cards)
			{
				compositeCards.Add(new CompositeCardViewModel(card, _cachedTorlaren.AccessHolders.GetAll(), _cachedTorlaren.AccessGroups.GetAll()));
			}

			_compositeCards = compositeCards;
		}

		private void AddRange(object parameter)
		{
			AddCardRangeViewModel viewModel = new AddCardRangeViewModel(Navigator, _torlaren.IdProvider);

			Navigator.GoTo(viewModel);

			// Result is read right after GoTo. The range dialog sets it through GoBack: true on
			// Save and false on Cancel.
			if (Navigator.Result)
			{
				foreach (CompositeCard compositeCard in viewModel.Cards)
				{
					CompositeCardViewModel card = new CompositeCardViewModel(compositeCard, _cachedTorlaren.AccessHolders.GetAll(), _cachedTorlaren.AccessGroups.GetAll());
					card.PropertyChanged += OnCardPropertyChanged;

					_compositeCards.Add(card);
				}
				ExportCommand.RaiseCanExecuteChanged();
			}
		}

		private void Remove(object parameter)
		{
			// Walks backwards so that RemoveAt(i) does not shift entries that have not been
			// visited yet.
			for (int i = _selectedCards.Count - 1; i >= 0; i--)
			{
				_selectedCards[i].PropertyChanged -= OnCardPropertyChanged;
				_compositeCards.Remove(_selectedCards[i]);
				_selectedCards.RemoveAt(i);
			}
			RemoveCommand.RaiseCanExecuteChanged();
			ExportCommand.RaiseCanExecuteChanged();
		}

		private bool CanRemove(object parameter)
		{
			return _selectedCards.Count > 0;
		}

		private void Export(object parameter)
		{
			var dialog = new SaveFileDialog
			{
				FileName = dictionary.Instance["Cards"],
				DefaultExt = ".csv",
				Filter = dictionary.Instance["CSV files"] + "|*.csv"
			};

			bool? result = dialog.ShowDialog();

			if (result == true)
			{
				var cards = GetCards();

				_cardsConverter.ToCsv(cards, dialog.FileName);
			}
		}

		private bool CanExport(object parameter)
		{
			return _compositeCards.Count > 0;
		}

		private void Import(object parameter)
		{
			var dialog = new OpenFileDialog
			{
				DefaultExt = ".csv",
				Filter = dictionary.Instance["CSV files"] + "|*.csv"
			};

			bool? result = dialog.ShowDialog();

			if (result == true)
			{
				var importedCards = _cardsConverter.FromCsv(dialog.FileName);
				var existingCards = GetCards();

				foreach (var card in importedCards)
				{
					// Cards whose Id already exists are skipped. GetCards is a deferred query over
					// the live collection, so it also sees cards added earlier in this loop.
					if (existingCards.Where(c => c.Id == card.Id).FirstOrDefault() == null)
					{
						CompositeCardViewModel viewModel
						= new CompositeCardViewModel(card, _cachedTorlaren.AccessHolders.GetAll(), _cachedTorlaren.AccessGroups.GetAll());
						viewModel.PropertyChanged += OnCardPropertyChanged;
						_compositeCards.Add(viewModel);
					}
				}
			}
		}

		private void Cancel(object parameter)
		{
		}

		private bool CanSave(object parameter)
		{
			return true;
		}

		private void Save(object parameter)
		{
			IEnumerable<CompositeCard> cards = GetCards();
			// Sends the whole list, not only the changes, and a false result from TrySet is
			// reported in a message box.
			if (!_torlaren.Cards.TrySet(cards))
			{
				System.Windows.MessageBox.Show(dictionary.Instance["Operation failed."], dictionary.Instance["Cards"]);
			}
		}

		private IEnumerable<CompositeCard> GetCards()
		{
			// Returns the underlying models in collection order, evaluated again each time the
			// result is enumerated.
			return _compositeCards.Select(c => c.Card);
		}

		private void Subscribe()
		{
			foreach (CompositeCardViewModel card in _compositeCards)
			{
				card.PropertyChanged += OnCardPropertyChanged;
			}
		}

		private void Unsubscribe()
		{
			foreach (CompositeCardViewModel card in _compositeCards)
			{
				card.PropertyChanged -= OnCardPropertyChanged;
			}
		}

		private void OnCardPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(CompositeCardViewModel.IsSelected))
			{
				OnCardSelectionChanged(sender as CompositeCardViewModel);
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
			// SelectedCard is set only when exactly one card is selected. With none, or with two
			// or more, it is null, so IsCardSelected becomes false.
			SelectedCard = _selectedCards.Count == 1 ? _selectedCards[0] : null;

			RemoveCommand.RaiseCanExecuteChangedAsync();
		}
	}
}
