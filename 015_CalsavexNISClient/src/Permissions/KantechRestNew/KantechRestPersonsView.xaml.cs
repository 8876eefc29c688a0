/*
 * Code-behind for a WPF control that shows a Kantech REST server's persons and cards in a tree,
 * with a KantechRestPersonsViewModel as DataContext. It listens to two events on the shared
 * Visualization singleton. A card format change refreshes users and cards. A card number read on
 * one of the view model's readers adds a new user with that card, unless a person who is not
 * marked New already holds it. Handlers are attached in the constructor, re-attached on Loaded and
 * removed on Unloaded, and tree selection is passed to the view model's SelectedElement.
 */
using CustomControls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;
using System.Threading.Tasks;

namespace Calsavex.NIS.Client.Permissions.KantechRestNew
{
    public partial class KantechRestPersonsView : UserControl
    {
        /// <summary>
        /// Built in the constructor and also set as DataContext, so both refer to the same instance
        /// unless DataContext is replaced from outside.
        /// </summary>
        KantechRestPersonsViewModel viewModel;

        public KantechRestPersonsView(KantechRestServer s)
        {
            InitializeComponent();
            viewModel = new KantechRestPersonsViewModel(s, new Client.Helpers.Navigator());
            // Attached here before the first load; the Loaded handler removes them before adding
            // them again, so the first load leaves each handler attached once.
            Visualization.Instance.CardNumberChanged += CardNumberChanged;
            Visualization.Instance.OnChangeCardFormat += CardFormatChanged;
            // Held only while loaded, so a replaced view no longer reacts to the singleton.
            Loaded += (sender, e) => { Unsubscribe(); Visualization.Instance.CardNumberChanged += CardNumberChanged; Visualization.Instance.OnChangeCardFormat += CardFormatChanged; };
            Unloaded += (sender, e) => Unsubscribe();
            DataContext = viewModel;
        }

        private void Unsubscribe()
        {
            Visualization.Instance.CardNumberChanged -= CardNumberChanged;
            Visualization.Instance.OnChangeCardFormat -= CardFormatChanged;
        }

        /// <summary>
        /// Works through DataContext rather than the field and casts it, so it expects DataContext
        /// to still be a KantechRestPersonsViewModel; when DataContext is null the call does
        /// nothing.
        /// </summary>
        public void StopReloadCards()
        {
            if (DataContext != null)
                ((KantechRestPersonsViewModel)DataContext).StopReloadCards();
        }

        private void CardFormatChanged(object sender, EventArgs e)
        {
            // The null-conditional calls make a missing view model or command a no-op; CanExecute
            // is not checked here.
            viewModel?.RefreshUsersAndCardsCommand?.Execute(null);
        }

        private void CardNumberChanged(object sender, EventArgs e)
        {
            try
            {
                if (viewModel != null)
                {
                    // The lookup runs only for readers whose Id equals the reader id that the
                    // singleton reports for the latest card.
                    foreach (var r in viewModel.readers)
                    {
                        if (r.Id == Visualization.Instance.ReaderId)
                        {
                            // Persons marked New are left out of the search. For example, if card
                            // number 123 is held only by a New person, user stays null and
                            // AddNewUserCommand still runs with 123.
                            var user = viewModel.OKantechRestPersons.Where(x => x.Person.Changed != KantechRestPersonModified.New && x.Person.Cards.Any(cd => cd.CardNb == Visualization.Instance.sCardNumber)).FirstOrDefault();
                            if (user == null)
                            {
                                viewModel.AddNewUserCommand.Execute(Visualization.Instance.sCardNumber);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while handling the card is logged with its inner exceptions
                // and not rethrown.
                LogsTools.AddErrorToFileWithInnerExceptions("Error in CardNumberChanged ", ex);
            }
        }
        private async void RefreshPersons()
        {
            // Task.Run moves only to a pool thread, which at once marshals back with
            // Dispatcher.Invoke, so the CanExecute check and Execute both run on the UI thread.
            await Task.Run(() => this.Dispatcher.Invoke(() =>
            {
                if (viewModel != null)
                {
                    KantechRestPersonsViewModel model = viewModel;
                    if (model.RefreshUsersAndCardsCommand.CanExecute(null))
                        model.RefreshUsersAndCardsCommand.Execute(null);
                }
            }));
        }

        private void buttonAddCard_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void buttonAddCard_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void buttonDeleteCard_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void buttonDeleteCard_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void buttonAddSubCard_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void buttonAddSubCard_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void buttonDeleteSubCard_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void buttonDeleteSubCard_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void Button_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void Button_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void treeViewUsersAndCards_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared selection, or an item that is not a KantechRestBaseTreeItemViewModel, sets
            // SelectedElement to null.
            viewModel.SelectedElement = e.NewValue as KantechRestBaseTreeItemViewModel;
        }

        private void treeViewUsersAndCards_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void treeViewUsersAndCards_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void treeViewUsersAndCards_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

        private void treeViewUsersAndCards_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void treeViewUsersAndCards_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void txtBoxFindUserName_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void txtBoxFindUserName_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void txtBoxFindCardNumber_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void txtBoxFindCardNumber_LostFocus(object sender, RoutedEventArgs e)
        {

        }
    }
}
