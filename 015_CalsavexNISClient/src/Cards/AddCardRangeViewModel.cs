/*
 * Collects a positive, inclusive range of card numbers for the add dialog and turns it into new
 * cards, each with a fresh id. From and To are either typed in or filled from the Visualization
 * card-number event. Each setter pulls the other bound along, so From never ends up above To. Save
 * fills Cards and goes back through the navigator with true, while Cancel goes back with false and
 * leaves Cards empty. Both detach the event handler that the constructor attached before they
 * navigate.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Providers;
using System;
using System.Collections.Generic;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Cards
{
	internal class AddCardRangeViewModel : ViewModelBase
	{
		private long _from;
		private long _to;
		private IIdProvider _idProvider;

		public AddCardRangeViewModel(INavigator navigator, IIdProvider idProvider)
		{
			Navigator = navigator;
			_idProvider = idProvider;
			Cards = new List<CompositeCard>();

			CancelCommand = new RelayCommand(Cancel);
			SaveCommand = new RelayCommand(Save, CanSave);

			Visualization.Instance.CardNumberChanged += CardNumberChanged;
		}

		private INavigator Navigator { get; set; }

		public List<CompositeCard> Cards { get; private set; }

		public bool IsFromFocused { get; set; }
		public bool IsToFocused { get; set; }

		public string From
		{
			get
			{
				if (_from < 1)
				{
					return string.Empty;
				}
				return _from.ToString();
			}
			set
			{
				// Text that does not parse, or that is zero or negative, leaves the stored bound
				// unchanged, and the notification below makes the view read that value again. For
				// example, with To at 5, setting From to 8 moves To up to 8.
				if (long.TryParse(value, out long from) && from > 0)
				{
					_from = from;
					if (_from > _to)
					{
						_to = _from;
						OnPropertyChanged(nameof(To));
					}
					SaveCommand.RaiseCanExecuteChanged();
				}
				OnPropertyChanged(nameof(From));
			}
		}

		public string To
		{
			get
			{
				if (_to < 1)
				{
					return string.Empty;
				}
				return _to.ToString();
			}
			set
			{
				if (long.TryParse(value, out long to) && to > 0)
				{
					_to = to;
					if (_to < _from)
					{
						_from = _to;
						OnPropertyChanged(nameof(From));
					}
					SaveCommand.RaiseCanExecuteChanged();
				}
				OnPropertyChanged(nameof(To));
			}
		}

		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }

		private bool CanSave(object parameter)
		{
			return _to > 0 && _from > 0;
		}

		private void Save(object parameter)
		{
			Visualization.Instance.CardNumberChanged -= CardNumberChanged;

			// Both ends are included: From 5 and To 7 add three cards, numbered 5, 6 and 7.
			for (long i = _from; i <= _to; i++)
			{
				CompositeCard card = new CompositeCard
				{
					Id = _idProvider.CreateId(),
					Number = i
				};

				Cards.Add(card);
			}
			Navigator.GoBack(true);
		}

		private void Cancel(object parameter)
		{
			Visualization.Instance.CardNumberChanged -= CardNumberChanged;

			Navigator.GoBack(false);
		}

		private void CardNumberChanged(object sender, EventArgs e)
		{
			// A scanned number goes into From unless To alone has focus.
			if (IsFromFocused || !IsToFocused)
			{
				From = Visualization.Instance.sCardNumber;
			}
			else
			{
				To = Visualization.Instance.sCardNumber;
			}
		}
	}
}
