/*
 * Lets the user pick cards from a card collection that other screens also use. Save copies every
 * card flagged IsSelected into SelectedCards, clears each flag and navigates back with a true
 * result. Cancel only clears the flags. The caller reads SelectedCards after navigation returns,
 * and PersonViewModel.ChooseCard does this only when the result is true.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Calsavex.NIS.Client.Cards;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.AccessHolders
{ 
    class AddCardsViewModel : ViewModelBase
    {
        private INavigator _navigator;

        public AddCardsViewModel(INavigator navigator, ObservableCollection<CompositeCardViewModel> cards)
        {
            _navigator = navigator;
            Cards = cards;

            // This clears IsSelected on every card in the collection before the screen is shown,
            // so a flag left over from earlier use is not taken as a choice. It must run after
            // Cards is assigned.
            Cancel(null);
            SelectedCards = new List<CompositeCardViewModel>();
            CancelCommand = new RelayCommand(Cancel);
            SaveCommand = new RelayCommand(Save);
        }

        public ObservableCollection<CompositeCardViewModel> Cards { get; private set; }
        public List<CompositeCardViewModel> SelectedCards { get; private set; }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        private void Save(object parameter)
        {
            foreach (var card in Cards)
            {
                if (card.IsSelected)
                {
                    SelectedCards.Add(card);
                    // Clearing the flag after copying returns the cards to the collection's owner
                    // unflagged.
                    card.IsSelected = false;
                }
            }
            // The true argument becomes Navigator.Result, which tells the caller to take
            // SelectedCards.
            _navigator.GoBack(true);
        }

        private void Cancel(object parameter)
        {
            foreach (var card in Cards)
            {
                card.IsSelected = false;
            }
        }
    }
}
