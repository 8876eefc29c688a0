/*
 * Wraps one composite card for the list, exposing its group, holder and description, plus editors
 * for its ValbeBex sub-cards. Edits to SelectedGroup, Description and HolderId are written
 * straight into the wrapped CompositeCard, which is what the list saves and exports. Number
 * changes made in a sub-card editor are raised again here.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Cards;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Calsavex.NIS.Client.Cards
{
	internal class CompositeCardViewModel : ValidatableViewModelBase
	{
		/// <summary>
		/// Shared placeholder holder. IsUsed compares against this exact instance, so any card
		/// without a matching person counts as unused.
		/// </summary>
		private static readonly CompositePerson s_emptyPerson = new CompositePerson();

		private AccessGroup _selectedGroup;
		private bool _isSelected;

		public CompositeCardViewModel(CompositeCard compositeCard, IEnumerable<CompositePerson> persons, IEnumerable<AccessGroup> groups) : base(null)
		{
			Card = compositeCard;

			Groups = groups;
			// Card must be set first, because the SelectedGroup setter writes back to
			// Card.GroupId. When no group matches, the selection is null.
			SelectedGroup = Groups.Where(g => g.Id == Card.GroupId).FirstOrDefault();

			Cards = new List<CardViewModelBase>();
			// Only ValbeBex cards get an editor. Other ICard types are left out of Cards.
			foreach (ICard card in compositeCard.Cards)
			{
				switch (card)
				{
					case ValbeBexCard valbeBex:
						Cards.Add(new ValbeBexCardViewModel(valbeBex));
						break;
				}
			}
			SelectedCard = Cards.FirstOrDefault();

			foreach (CardViewModelBase card in Cards)
			{
				card.PropertyChanged += OnCardChanged;
			}

			Persons = persons;
			// A HolderId of zero or less skips the lookup, and an Id with no matching person also
			// falls back to the placeholder below.
			if (HolderId > 0)
			{
				Holder = Persons.Where(p => p.Id == HolderId).FirstOrDefault();
			}
			if (Holder == null)
			{
				Holder = s_emptyPerson;
			}
		}

		private void OnCardChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Number))
			{
				OnPropertyChanged(nameof(Number));
			}
		}

		public CompositePerson Holder { get; private set; }
		public IEnumerable<CompositePerson> Persons { get; private set; }

		public CompositeCard Card { get; private set; }

		public CardViewModelBase SelectedCard { get; private set; }

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				SetProperty(ref _isSelected, value);
			}
		}

		public bool IsUsed
		{
			get
			{
				return Holder != s_emptyPerson;
			}
		}

		public AccessGroup SelectedGroup
		{
			get
			{
				return _selectedGroup;
			}
			set
			{
				if (SetProperty(ref _selectedGroup, value))
				{
					// Clearing the group stores 0 as the GroupId.
					Card.GroupId = _selectedGroup != null ? _selectedGroup.Id : 0;
				}
			}
		}

		public string Description
		{
			get
			{
				return Card.Description;
			}
			set
			{
				if (Card.Description != value)
				{
					Card.Description = value;
					OnPropertyChanged(nameof(Description));
				}
			}
		}

		public long Number
		{
			get
			{
				return Card.Number;
			}
		}
		public IEnumerable<AccessGroup> Groups { get; private set; }

		public List<CardViewModelBase> Cards { get; private set; }

		public long HolderId
		{
			get
			{
				return Card.HolderId;
			}
			set
			{
				Card.HolderId = value;
			}
		}
	}
}
