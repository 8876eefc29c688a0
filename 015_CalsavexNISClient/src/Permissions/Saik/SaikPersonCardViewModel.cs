/*
 * Edits one access card of a person: each property mirrors its value into the wrapped
 * SaikPersonCard when one is present, and the card's state is derived from its dates unless it is
 * marked lost. Load must be called after construction to copy the card's fields into the
 * properties and fill the state list, which starts empty. The card number is checked for emptiness
 * and for duplicates across every card of every person in OSaikPersons, and is revalidated
 * whenever CardNumber or CardState changes. Date, lost and end-date changes all end in
 * SetStateByDate and SetCardStateValue, which pick an entry from the state list by key.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Linq;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;

using Utilities;
namespace Calsavex.NIS.Client.Permissions.Saik
{
	class SaikPersonCardViewModel : SaikBaseViewModel
	{
		public SaikPerson Person { get; set; }
		public SaikPersonCard Card { get; set; }
		ObservableCollection<Tuple<string, string>> _cardStates = new ObservableCollection<Tuple<string, string>>();
		public ObservableCollection<Tuple<string, string>> ComboBoxCardStates
		{
			get { return _cardStates; }
			set { SetProperty(ref _cardStates, value); }
		}
		/// <summary>
		/// Each entry pairs the key stored in Card.CardState with its translated label; VALID comes
		/// first, so it is what FirstOrDefault picks in Load. Clear keeps a refill from duplicating
		/// entries.
		/// </summary>
		void FillComboCardStatus()
		{
			_cardStates.Clear();

			_cardStates.Add(new Tuple<string, string>("VALID", Translation.dictionary.Instance["VALID"]));
			_cardStates.Add(new Tuple<string, string>("INVALID", Translation.dictionary.Instance["INVALID"]));
			_cardStates.Add(new Tuple<string, string>("STOLENLOST", Translation.dictionary.Instance["STOLEN\\LOST"]));

			_cardStates.Add(new Tuple<string, string>("PENDING", Translation.dictionary.Instance["PENDING"]));
			_cardStates.Add(new Tuple<string, string>("EXPIRED", Translation.dictionary.Instance["EXPIRED"]));



		}

		public SaikPersonCardViewModel(INavigator n, long server, string name) : base(n, server, name)
		{
			AddRule(nameof(CardNumber),
				() =>
				{
					return ValidateNumber();
				});
			PropertyChanged += SaikPersonCardViewModel_PropertyChanged;
			EmployeeId = 0;
		}

		private void SaikPersonCardViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(CardNumber))
			{
				Validate(nameof(CardNumber));

			}

		}

		public int EmployeeId { get; set; } = 0;

		/// <summary>
		/// this(...) runs first, so the rule and handler exist before Card and Person are set; the
		/// card's values reach the properties only when Load is called.
		/// </summary>
		public SaikPersonCardViewModel(INavigator n, SaikPerson p, SaikPersonCard c, long server, string name) :
			this(n, server, name)
		{
			Card = c;
			Person = p;

		}
		/// <summary>
		/// A view model without a Card reports 0; ValidateNumber uses this id to tell the current
		/// card apart from others.
		/// </summary>
		public long CardId
		{
			get
			{
				if (Card == null)
				{
					return 0;
				}
				return Card.Id;
			}
		}
		public string ButtonAddModifyContent
		{
			get
			{
				if (Card != null)
				{
					return Translation.Texts.Edit;

				}
				else
				{
					return Translation.Texts.Add;

				}
			}
		}
		bool lost;

		public bool Lost
		{
			get { return lost; }
			set
			{
				// Turning lost on forces STOLENLOST; turning it off recomputes the state from the
				// dates, because SetCardStateValue stops forcing STOLENLOST once lost is false.
				if (SetProperty(ref lost, value))
				{
					if (value)
					{
						SetCardStateValue("STOLENLOST");
					}
					else
					{
						SetStateByDate();
					}
				}
			}
		}
		RuleResult ValidateNumber()
		{
			try
			{

				if (string.IsNullOrEmpty(CardNumber) || string.IsNullOrWhiteSpace(CardNumber))
					return new RuleResult(Translation.dictionary.Instance["Card number cannot be empty"]);
				if (OSaikPersons != null)
				{
					var ok = false;
					// The foreach casts each element to SaikPersonBaseViewModel; a failing cast
					// ends in the catch below and yields the generic error.
					foreach (SaikPersonBaseViewModel p in OSaikPersons)
					{
						foreach (SaikPersonCardViewModel card in p.Cards)
						{
							if (card.CardNumber == CardNumber)

								if (card.CardId != CardId)

								{
									ok = true;
									break;
								}

						}
						if (ok)
						{
							break;
						}
					}
					if (ok)
					{
						return new RuleResult(Translation.dictionary.Instance["Card number alredy exists"]);

					}
				}
			}
			catch (Exception ex)
			{
				// Any exception is logged and turned into a failed rule instead of propagating to
				// the binding.
				LogsTools.AddErrorToFileWithInnerExceptions("SaikEmployeeViewModel ", ex);
				return new RuleResult(Translation.dictionary.Instance["Error"]);



			}
			return RuleResult.Valid;
		}
		int additionalNumber;
		public int AdditionalNumber
		{
			get => additionalNumber;
			set
			{
				if (SetProperty(ref additionalNumber, value))
				{
					if (((Card != null)))

						Card.AdditionalCardOrdinalNumber = value;
				}
			}
		}
		string cardNb;

		public string CardNumber
		{
			get
			{
				return cardNb;

			}
			set
			{
				if (SetProperty(ref cardNb, value))
				{
					if (Card != null)
						Card.CardNb = value;
					OnPropertyChanged("LabelShowState");
				}

			}
		}
		Tuple<string, string> cardState;

		public Tuple<string, string> CardState
		{
			get
			{
				return cardState;

			}
			set
			{
				if (SetProperty(ref cardState, value))
				{
					// Only the key (Item1) is stored on the card; the translated label stays in
					// the view model.
					if (Card != null)
						Card.CardState = value.Item1;
					OnPropertyChanged("LabelShowState");
					Validate(nameof(CardNumber));

				}

			}
		}
		bool useEndDate;

		public bool UseEndDate
		{
			get { return useEndDate; }
			set
			{
				// Enabling the end date with none set proposes tomorrow at the current time;
				// disabling resets EndDate to default, which the EndDate setter also writes into
				// Card.DateTo.
				if (SetProperty(ref useEndDate, value))
				{
					if (value)
					{
						if (EndDate == default(DateTime))
							EndDate = DateTime.Now.AddDays(1);
					}
					else
					{
						EndDate = default(DateTime);
					}
					SetStateByDate();
				}
			}
		}
		DateTime startDate;

		public DateTime StartDate
		{
			get { return startDate; }
			set
			{
				if (SetProperty(ref startDate, value))
				{
					if (Card != null)
					{
						Card.DateFrom = value;
					}
					SetStateByDate();
				}
				OnPropertyChanged("LabelShowStartDate");
			}
		}
		DateTime endDate;

		public DateTime EndDate
		{
			get => endDate;
			set
			{
				if (SetProperty(ref endDate, value))
				{
					if (Card != null)

						Card.DateTo = value;
					SetStateByDate();
				}
				OnPropertyChanged("LabelShowEndDate");

			}
		}
		/// <summary>
		/// Returns false only when an exception was caught and logged.
		/// </summary>
		public bool Load()
		{
			bool result = false;
			try
			{

				if (Card != null)
				{
					AdditionalNumber = Card.AdditionalCardOrdinalNumber;
				}
				// The state list must be filled first, because every later setter ends in
				// SetCardStateValue, which looks the state up in this list.
				if (IsObservableColletionEmpty(ComboBoxCardStates))
				{
					ComboBoxCardStates = new ObservableCollection<Tuple<string, string>>();
					FillComboCardStatus();
				}
				CardNumber = Card != null ? Card.CardNb : "";
				// EndDate is set before UseEndDate so that the UseEndDate setter sees the stored
				// date and does not replace it with tomorrow.
				EndDate = Card != null ? Card.DateTo.HasValue ? Card.DateTo.Value : default(DateTime) : default(DateTime);
				// A stored DateTo equal to default(DateTime), as written when the end date is
				// turned off, is read back as no end date.
				UseEndDate = Card != null ? Card.DateTo.HasValue ? Card.DateTo.Value != default(DateTime) : false : false;
				Lost = Card != null ? Card.CardState == "STOLENLOST" ? true : false : false;
				StartDate = Card != null ? Card.DateFrom : DateTime.Now;
				SetStateByDate();


				// This runs after SetStateByDate, so a card's stored state replaces the one
				// derived from its dates; a card with no stored state, or no card at all, gets the
				// first entry, VALID.
				if (ComboBoxCardStates.Any())
				{
					if (Card != null)
					{
						if (string.IsNullOrEmpty(Card.CardState))
						{
							CardState = ComboBoxCardStates.FirstOrDefault();
						}
						else
						{
							SetCardStateValue(Card.CardState);
						}
					}
					else
					{
						CardState = ComboBoxCardStates.FirstOrDefault();
					}
				}

				Validate(nameof(CardNumber));
				OnPropertyChanged("LabelCardNumber");
				OnPropertyChanged("LabelShowState");
				OnPropertyChanged("LabelShowStartDate");
				OnPropertyChanged("LabelShowEndDate");

				{
					result = true;
				}

			}
			catch (Exception ex)
			{
				LogsTools.AddErrorToFileWithInnerExceptions("SaikPersonCardViewModel load card", ex);
			}

			return result;
		}

		/// <summary>
		/// With an end date, taking today as day 10: start on day 7 and end on day 9 gives EXPIRED,
		/// start on day 7 and end on day 20 gives VALID, start on day 12 and end on day 20 gives
		/// PENDING. Without an end date only the start day decides between VALID and PENDING.
		/// </summary>
		private void SetStateByDate()
		{
			// Dates are compared by calendar day, so a card is valid on its start day and
			// expires only after its end day.
			var today = DateTime.Now.Date;
			if (UseEndDate)
			{

				if ((StartDate.Date) < today)
				{
					if (EndDate.Date < today)
					{
						SetCardStateValue("EXPIRED");
						return;

					}
				}
				if (StartDate.Date <= today)
				{
					SetCardStateValue("VALID");
					return;
				}

				if (StartDate.Date > today)
				{
					if (EndDate.Date > today)
					{
						SetCardStateValue("PENDING");
						return;
					}
				}
				SetCardStateValue("VALID");
			}
			else
			{
				if (StartDate.Date <= today)
				{
					SetCardStateValue("VALID");
				}

				else
				{
					SetCardStateValue("PENDING"); 
				}
			}
		}

		/// <summary>
		/// SUSPEND is shown as PENDING, and Lost overrides any requested state; when
		/// GetTupleFromList returns null, CardState keeps its previous value.
		/// </summary>
		private void SetCardStateValue(string stateName)
		{
			var stater = stateName;
			if (stateName == "SUSPEND")
			{
				stater = "PENDING";
			}
			if (Lost)
				stater = "STOLENLOST";
			var stt = SaikBaseViewModel.GetTupleFromList(stater, ComboBoxCardStates);
			if (stt != null)
			{
				CardState = stt;
			}
		}
		public string LabelCardNumber
		{
			get
			{
				return Translation.dictionary.Instance["Card number"];
			}
		}
		public string LabelStolenLost
		{
			get
			{
				return Translation.dictionary.Instance["STOLEN\\LOST"];
			}
		}
		public string LabelActive
		{
			get
			{
				return Translation.dictionary.Instance["Card exists"];
			}
		}
		public string LabelEndDate
		{
			get
			{

				return Translation.dictionary.Instance["End date"];
			}
		}
		public string LabelStartDate
		{
			get
			{
				return Translation.dictionary.Instance["Start date"];
			}
		}
		public string LabelUseEndDate
		{
			get
			{
				return Translation.dictionary.Instance["Use end date"];
			}
		}
		public string LabelShowStartDate
		{
			get
			{
				// An unset start date shows as blank; otherwise it is shown to the minute.
				if (StartDate == default(DateTime))
					return "";
				return StartDate.ToString("yyyy-MM-dd HH:mm");
			}
		}
		public string LabelShowEndDate
		{
			get
			{
				if (UseEndDate && (EndDate != default(DateTime)))

					return EndDate.ToString("yyyy-MM-dd HH:mm");
				else
					return "";
			}
		}
		public string LabelShowState
		{
			get
			{
				// Expects CardState to be set, which Load does whenever the state list has
				// entries.
				return CardState.Item2;
			}
		}
	}
}
