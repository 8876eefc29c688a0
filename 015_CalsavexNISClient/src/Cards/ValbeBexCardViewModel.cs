/*
 * Edits one ValbeBex card, turning its numeric fields into text for binding and writing every
 * change straight back to the card.
 */
using Calsavex.NIS.Common.Cards;
using System;

namespace Calsavex.NIS.Client.Cards
{
	internal class ValbeBexCardViewModel : CardViewModelBase
	{
		private bool _canExpire;

		public ValbeBexCardViewModel(ValbeBexCard card)
		{
			Card = card;
			// A default ExpirationDate means the card does not expire.
			_canExpire = card.ExpirationDate != default(DateTime);
		}

		public override string Name
		{
			get
			{
				return "KDH";
			}
		}

		public string Number
		{
			get
			{
				return Card.Number.ToString();
			}
			set
			{
				// Text that fails to parse becomes 0, so invalid input sets the number to zero.
				long.TryParse(value, out long number);
				if (Card.Number != number)
				{
					Card.Number = number;
					OnPropertyChanged(nameof(Number));
					OnPropertyChanged(nameof(Name));
				}
			}
		}

		public string Code
		{
			get
			{
				// Zero is shown as an empty box.
				if (Card.Code == 0)
				{
					return string.Empty;
				}
				return Card.Code.ToString();
			}
			set
			{
				long.TryParse(value, out long number);
				if (Card.Code != number)
				{
					Card.Code = number;
					OnPropertyChanged(nameof(Code));
				}
			}
		}

		public DateTime ExpirationDate
		{
			get
			{
				return Card.ExpirationDate;
			}
			set
			{
				if (Card.ExpirationDate != value)
				{
					Card.ExpirationDate = value;
					OnPropertyChanged(nameof(ExpirationDate));
				}
			}
		}

		public bool CanExpire
		{
			get
			{
				return _canExpire;
			}
			set
			{
				if (SetProperty(ref _canExpire, value))
				{
					// Turning expiry on sets the date to one day after the current UTC time.
					// Turning it off restores the default date, which a new view model later reads
					// as not expiring.
					if (_canExpire)
					{
						ExpirationDate = DateTime.UtcNow + TimeSpan.FromDays(1);
					}
					else
					{
						ExpirationDate = default(DateTime);
					}
				}
			}
		}

		private ValbeBexCard Card { get; set; }
	}
}
