/*
 * Backs the edit form for one employee-type SAIK person. Each editable property writes its value
 * straight into the underlying SaikEmployeePerson, so the model stays current while the user
 * types, and validation rules registered in the constructor check name, surname, email, PIN and
 * login. Load must run after construction: it fills the group, state and type lists, copies the
 * person's stored values into the properties and then picks matching list entries, which only
 * works once the lists are filled. Up to three cards are kept in two parallel collections, the
 * person's Cards list and the inherited Cards view-model collection, and the add, edit and remove
 * handlers update both and then refresh all three command states. State and DateTo drive each
 * other through SetStateByDate, with a fixed past date marking a blocked person.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using translations = Translation;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.Saik
{
    /// <summary>
    /// ViewModel for SAIK employee
    /// </summary>
    internal class SaikEmployeeViewModel : SaikPersonBaseViewModel
    {
        #region Regex

        /// <summary>
        /// Case-insensitive email shape check: letters, digits and _%- before the @, then a domain
        /// of letters, digits, dots and hyphens, then a suffix of 2 to 4 letters. The pattern is
        /// not anchored, so IsMatch succeeds when any part of the text has this shape.
        /// </summary>
        Regex regEmail = new Regex(@"\b[A-Z0-9_%-]+@[A-Z0-9.-]+\.[A-Z]{2,4}\b", RegexOptions.IgnoreCase);
        #endregion

        #region Binding

        #region Cards

        #region Lists
        /// <summary>
        /// Options for the access type combo box as (numeric key, translated name) pairs. Load
        /// creates this list and fills it through FillCardTypes, and Load selects Type from its
        /// entries.
        /// </summary>
        private ObservableCollection<Tuple<int, string>> _comboBoxTypes = null;

        public ObservableCollection<Tuple<int, string>> ComboBoxTypes
        {
            get
            {
                return _comboBoxTypes;
            }
            set
            {
                if (SetProperty(ref _comboBoxTypes, value, () => ComboBoxTypes))
                { }
            }
        }

        /// <summary>
        /// Group options as (group id, name) pairs built from oldGroupsFromServer. Load and
        /// ReinitializeGroups look Group up in this list by id.
        /// </summary>
        private ObservableCollection<Tuple<int, string>> _comboBoxGroups = null;

        public ObservableCollection<Tuple<int, string>> ComboBoxGroups
        {
            get
            {
                return _comboBoxGroups;
            }
            set
            {
                if (SetProperty(ref _comboBoxGroups, value, () => ComboBoxGroups))
                { }
            }
        }

        /// <summary>
        /// Holds one entry per SaikPersonState value, filled by FillStates. Load fills it before it
        /// assigns DateTo, because SetStateByDate looks State up in this list.
        /// </summary>
        private ObservableCollection<Tuple<SaikPersonState, string>> _comboBoxStates = null;
        public ObservableCollection<Tuple<SaikPersonState, string>> ComboBoxStates
        {
            get
            {
                return _comboBoxStates;
            }
            set
            {
                if (SetProperty(ref _comboBoxStates, value, () => ComboBoxStates))
                { }
            }
        }
        #endregion Lists

        #region Selected items

        #region BoolChange
        #region SelectedCard

        /// <summary>
        /// Backing field for SelectedCard. Null means no card is selected, which disables the edit
        /// and remove commands.
        /// </summary>
        private SaikPersonCardViewModel selectedCard;
        /// <summary>
        /// Selected account card
        /// </summary>
        public SaikPersonCardViewModel SelectedCard
        {
            get
            {
                return selectedCard;
            }
            set
            {
                SetProperty(ref selectedCard, value, () => SelectedCard);
                // The card view model is loaded on every non-null assignment, even when the same
                // card is assigned again, because this check does not depend on SetProperty's
                // result.
                if (value != null)
                {
                    selectedCard.Load();
                }
                // All three commands are re-evaluated because their CanExecute tests read
                // SelectedCard or the card count.
                RemoveCardCommand.RaiseCanExecuteChanged();
                AddCardCommand.RaiseCanExecuteChanged();
                EditCardCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion SelectedCard
        #endregion BoolChange


        #endregion Selected Items

        public SaikPersonPermissionsViewModel PersonPermissions { get; set; }


        /// <summary>
        /// Max cards for employee
        /// </summary>
        public override int MaxCardsCount
        {
            get
            {
                // Fixed cap used by CanAddCard: while three cards exist, a fourth can't be added.
                return 3; //Max for employee
            }
        }

        /// <summary>
        /// Count of cards
        /// </summary>
        public int CardsCount
        {
            get
            {
                // A missing Cards collection counts as zero cards, so CanAddCard and RemoveCard
                // work before AddCard has created it.
                if (Cards == null)
                    return 0;
                return Cards.Count;
            }
        }
        #endregion Cards
        #endregion Binding

        #region Commands

        #region Classic

        #region RemoveCard


        /// <summary>
        /// Can remove
        /// </summary>
        /// <param name="obj">parameter</param>
        /// <returns></returns>
        private bool CanRemoveCard(object obj)
        {
            // Removal is offered whenever a card is selected. RemoveCard then also checks that
            // some person owns the card.
            return SelectedCard != null;
        }
        #endregion RemoveCard

        #region EditCard
        /// <summary>
        /// Can edit card
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanEditCard(object obj)
        {
            // Uses the same condition as removal: editing needs a selected card.
            return SelectedCard != null;
        }

        /// <summary>
        /// Edit Card
        /// </summary>
        /// <param name="obj"></param>
        private void EditCard(object obj)
        {
            try
            {
                // Each list is indexed separately. The edited copy can then replace the original
                // at its own slot in the person's Cards list and in the Cards view-model
                // collection.
                if (SelectedCard != null)
                {
                    #region Pass data

                    //Get position of current card
                    var index = ((SaikEmployeePerson)Person).Cards.IndexOf(SelectedCard.Card);

                    //Get position of card in collection
                    var position = Cards.IndexOf(SelectedCard);

                    // The dialog edits a clone of the card, so cancelling leaves the original card
                    // and its view model untouched. EmployeeId and OSaikPersons are passed on to
                    // the new card view model.
                    var newVM = new SaikPersonCardViewModel(Navigator, Person, Cloner.CloneObject<SaikPersonCard>(SelectedCard.Card), ServerId, ServerName)
                    {
                        EmployeeId = EmployeeId,
                        OSaikPersons = OSaikPersons
                    };

                    #endregion Pass data

                    #region Edit view

                    // If the card view model fails to load, no dialog opens and nothing changes.
                    // Unlike AddCard, no error message is shown in this case.
                    if (newVM.Load())
                    {
                        SaikPersonCardView Window = new SaikPersonCardView(newVM);

                        Show.DialogWindow(Window);

                        // A null or false DialogResult, as when the window is closed or cancelled,
                        // leaves both lists as they were.
                        if (Window.DialogResult.HasValue)
                        {
                            if (Window.DialogResult.Value == true)
                            {
                                ((SaikEmployeePerson)Person).Cards[index] = Window.ViewModel.Card;

                                // Assigning an element of an ObservableCollection raises a Replace
                                // notification, so bound lists show the edited card in the same
                                // row.
                                Cards[position] = Window.ViewModel;

                                // Reassigning SelectedCard goes through its setter, which reloads
                                // the card view model and refreshes the command states.
                                SelectedCard = newVM;
                            }
                        }
                    }

                    // Commands are refreshed after every edit attempt, whether it was accepted or
                    // not.
                    AddCardCommand.RaiseCanExecuteChanged();
                    RemoveCardCommand.RaiseCanExecuteChanged();
                    EditCardCommand.RaiseCanExecuteChanged();

                    #endregion Edit view
                }
                else
                {
                    // This branch runs only if the command executes without a selection, which
                    // CanEditCard normally prevents.
                    ShowError(translations.dictionary.Instance["Unknown error"]);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not shown to the user. The command states are still
                // refreshed so the buttons match the current selection.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Saik edit card error", ex);
                AddCardCommand.RaiseCanExecuteChanged();
                RemoveCardCommand.RaiseCanExecuteChanged();
                EditCardCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion EditCard

        /// <summary>
        /// Returns the lowest ordinal from 1 to 3 that no card view model in Cards uses as its
        /// AdditionalNumber, or 1 when all three are taken. For example, cards numbered 1 and 3
        /// leave only 2 free, so the result is 2; with no cards the result is 1. Cards must not be
        /// null here, and AddCard creates it before calling.
        /// </summary>
        private int CalculateAdditionalNumber()
        {
            // The candidate range 1 to 3 equals the three-card cap in MaxCardsCount.
            var list = new List<int>();
            list.Add(1);
            list.Add(2);
            list.Add(3);

            var additionalNumber = 1;

            // Collects the ordinals that no existing card uses yet.
            var containedItems = new List<int>();

            foreach (var item in list)
            {
                if (Cards.Any(x => x.AdditionalNumber == item))
                    continue;

                containedItems.Add(item);
            }

            if (containedItems.Any())
                additionalNumber = containedItems.Min();

            return additionalNumber;
        }
        #region Add/Remove Card

        /// <summary>
        /// Remove card
        /// </summary>
        /// <param name="obj">Parameter</param>
        private void RemoveCard(object obj)
        {
            try
            {
                if (SelectedCard != null)
                {
                    // The owning person is searched for by card id across every person in
                    // OSaikPersons, not just this one. If no person holds a card with this id,
                    // nothing is removed.
                    var currentCardId = SelectedCard.CardId;

                    var item = OSaikPersons.Where(x => x.Cards.Any(c => c.CardId == currentCardId)).FirstOrDefault();

                    if (item != null)
                    {
                        // The model card is matched by card number and flagged RemoveCard before
                        // the selected card is taken out of the person's Cards list.
                        // FirstOrDefault yields null when no number matches, and then no flag is
                        // set.
                        var personCard = ((SaikEmployeePerson)Person).Cards.Where(x => x.CardNb == SelectedCard.CardNumber).FirstOrDefault() as SaikPersonCard;

                        if (personCard != null)
                        {
                            personCard.Changed = SaikPersonModified.RemoveCard;
                        }

                        ((SaikEmployeePerson)Person).Cards.Remove(SelectedCard.Card);

                        // The view model is removed from the card collection of the owning person
                        // found above.
                        item.Cards.Remove(SelectedCard);
                    }
                }

                // Clearing the selection once no cards remain disables edit and remove through the
                // SelectedCard setter.
                if (CardsCount == 0)
                {
                    SelectedCard = null;
                }

                AddCardCommand.RaiseCanExecuteChanged();
                RemoveCardCommand.RaiseCanExecuteChanged();
                EditCardCommand.RaiseCanExecuteChanged();

            }
            catch (Exception ex)
            {
                // Errors are logged and the command states refreshed; no message is shown.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Saik remove card error", ex);
                AddCardCommand.RaiseCanExecuteChanged();
                RemoveCardCommand.RaiseCanExecuteChanged();
                EditCardCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Can execute AddCard
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanAddCard(object obj)
        {
            // Adding requires the person and all existing cards to be valid, with fewer than
            // MaxCardsCount cards. For example, with three cards CardsCount is 3, which is not
            // below 3, so the command is disabled.
            return !HasAnyError && CardsCount < MaxCardsCount;
        }

        /// <summary>
        /// Is there any error in current employee, or in added cards
        /// </summary>
        public override bool HasAnyError
        {
            get
            {
                // Errors on the person itself come first. Only when the base check passes are the
                // card view models inspected, and any invalid card makes the whole employee
                // invalid. A null Cards collection adds no errors.
                if (!base.HasAnyError)
                {
                    if (Cards == null)
                        return false;

                    return Cards.Any(x => x.HasAnyError);
                }
                return true;
            }
        }
        /// <summary>
        /// Add card
        /// </summary>
        /// <param name="obj"></param>
        private void AddCard(object obj)
        {
            try
            {
                // The card collection is created on first use so that adding works for a person
                // who had no cards.
                if (Cards == null)
                {
                    Cards = new ObservableCollection<SaikPersonCardViewModel>();
                }
                // The new card starts as VALID from now, flagged AddCard, with a fresh id from
                // Kernel.GetNewId and the employee's Id as ACId. Its ordinal comes from
                // CalculateAdditionalNumber, and CardIdentificator is that same ordinal plus 100,
                // so ordinal 2 gives 102. Both calls see the same Cards and return the same
                // number.
                var newCard = new SaikPersonCard
                {
                    Id = Kernel.GetNewId(),
                    ACParentId = ServerId,
                    ACId = ((SaikEmployeePerson)Person).Id,
                    DateFrom = DateTime.Now,
                    Changed = SaikPersonModified.AddCard,
                    CardState = "VALID",
                    AdditionalCardOrdinalNumber = CalculateAdditionalNumber(),
                    CardIdentificator = (CalculateAdditionalNumber() + 100)
                };

                // The card view model gets the same ordinal as the card and starts with no end
                // date.
                var newVM = new SaikPersonCardViewModel(Navigator, Person, newCard, ServerId, ServerName)
                {
                    AdditionalNumber = newCard.AdditionalCardOrdinalNumber,
                    UseEndDate = false,
                    EmployeeId = EmployeeId,
                    OSaikPersons = OSaikPersons
                };

                // Unlike editing, the dialog works on the new card directly. The card is added to
                // the person and to Cards only after the user confirms with OK.
                if (newVM.Load())
                {
                    var window = new SaikPersonCardView(newVM);

                    Show.DialogWindow(window);

                    if (window.DialogResult.HasValue)
                    {
                        if (window.DialogResult.Value == true)
                        {
                            ((SaikEmployeePerson)Person).Cards.Add(newVM.Card);

                            Cards.Add(newVM);

                            // Selecting the new card loads it. The refreshes below then
                            // re-evaluate CanAddCard, which disables adding once the third card is
                            // in.
                            SelectedCard = newVM;
                        }
                    }

                    AddCardCommand.RaiseCanExecuteChanged();
                    RemoveCardCommand.RaiseCanExecuteChanged();
                    EditCardCommand.RaiseCanExecuteChanged();
                }
                else
                {
                    // Shown when the new card view model fails to load; in that case no card is
                    // added.
                    ShowError(translations.dictionary.Instance["Unknown error"]);
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Saik add card error", ex);
                AddCardCommand.RaiseCanExecuteChanged();
                RemoveCardCommand.RaiseCanExecuteChanged();
                EditCardCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion Add/Remove Card

        #endregion Classic

        #endregion Commands

        #region Properties
        #region Enabled
        #region EnabledEmail

        /// <summary>
        /// All the Enabled flags start false, and Load switches them on together. They are plain
        /// bindable values with no side effects.
        /// </summary>
        private bool _enabledEmail = false;
        /// <summary>
        /// Email is enabled
        /// </summary>
        public bool EnabledEmail
        {
            get
            {
                return _enabledEmail;
            }
            set
            {
                if (SetProperty(ref _enabledEmail, value, () => EnabledEmail))
                { }
            }
        }
        #endregion EnabledEmail

        #region EnabledSecondName

        private bool _enabledSecondName = false;
        /// <summary>
        /// Second name is enabled
        /// </summary>
        public bool EnabledSecondName
        {
            get
            {
                return _enabledSecondName;
            }
            set
            {
                if (SetProperty(ref _enabledSecondName, value, () => EnabledSecondName))
                { }
            }
        }
        #endregion EnabledSecondName

        #region EnabledExtId

        private bool _enabledExtId = false;
        /// <summary>
        /// Is external id enabled
        /// </summary>
        public bool EnabledExtId
        {
            get
            {
                return _enabledExtId;
            }
            set
            {
                if (SetProperty(ref _enabledExtId, value, () => EnabledExtId))
                { }
            }
        }
        #endregion EnabledExtId

        #region EnabledSurname
        private bool _enabledSurname = false;
        /// <summary>
        /// Is Surname enabled
        /// </summary>
        public bool EnabledSurname
        {
            get
            {
                return _enabledSurname;
            }
            set
            {
                if (SetProperty(ref _enabledSurname, value, () => EnabledSurname))
                { }
            }
        }
        #endregion EnabledSurname

        #region EnabledDesc
        private bool _enabledDesc = false;
        /// <summary>
        /// Is Desc enabled
        /// </summary>
        public bool EnabledDesc
        {
            get
            {
                return _enabledDesc;
            }
            set
            {
                if (SetProperty(ref _enabledDesc, value, () => EnabledDesc))
                { }
            }
        }
        #endregion EnabledDesc

        /// <summary>
        /// Builds the full display name: the base Names plus the second name after a space, when
        /// one is set. For example, base "N S" with SecondName "M" gives "N S M". An empty
        /// SecondName leaves the base value unchanged.
        /// </summary>
        public override string Names
        {
            get
            {
                string temp = base.Names;

                if (!string.IsNullOrEmpty(SecondName))
                {
                    temp = $"{temp} {SecondName}";
                }

                return temp;
            }
        }

        #region EnabledType
        private bool _enabledType = false;
        /// <summary>
        /// Is Type enabled
        /// </summary>
        public bool EnabledType
        {
            get
            {
                return _enabledType;
            }
            set
            {
                if (SetProperty(ref _enabledType, value, () => EnabledType))
                { }
            }
        }
        #endregion EnabledType

        #region EnabledGroup
        private bool _enabledGroup = false;
        /// <summary>
        /// Is group enabled
        /// </summary>
        public bool EnabledGroup
        {
            get
            {
                return _enabledGroup;
            }
            set
            {
                if (SetProperty(ref _enabledGroup, value, () => EnabledGroup))
                { }
            }
        }
        #endregion EnabledGroup

        #region EnabledLogin
        private bool _enabledLogin = false;
        /// <summary>
        /// Is login enabled
        /// </summary>
        public bool EnabledLogin
        {
            get
            {
                return _enabledLogin;
            }
            set
            {
                if (SetProperty(ref _enabledLogin, value, () => EnabledLogin))
                { }
            }
        }
        #endregion EnabledLogin

        #endregion Enabled

        #region Commands

        /// <summary>
        /// The command properties have plain setters that raise no change notification. The
        /// constructor assigns all three.
        /// </summary>
        private RelayCommand _removeCard;
        /// <summary>
        /// Command for remove card
        /// </summary>
        public RelayCommand RemoveCardCommand
        {
            get
            {
                return _removeCard;
            }
            set
            {
                _removeCard = value;
            }
        }

        private RelayCommand _addCard;
        /// <summary>
        /// Command for add current adding card
        /// </summary>
        public RelayCommand AddCardCommand
        {
            get
            {
                return _addCard;
            }
            set
            {
                _addCard = value;
            }
        }

        private RelayCommand _editCard;
        /// <summary>
        /// Command for edit card
        /// </summary>
        public RelayCommand EditCardCommand
        {
            get
            {
                return _editCard;
            }
            set
            {
                _editCard = value;
            }
        }
        #endregion Commands
        #endregion Properties

        #region Constructors

        #region Base Constructor
        /// <summary>
        /// Base constructor
        /// </summary>
        /// <param name="n">Navigator</param>
        /// <param name="p">Person</param>
        public SaikEmployeeViewModel(Helpers.INavigator n, SaikPerson p, List<CardSettings> types, List<SaikEmployeeGroup> groups, long server, string name) : base(n, p, types, groups, server, name)
        {
            // Rules are registered under property names. The Validate("Login") call and the other
            // Validate calls in this class look them up by the same keys.
            AddRule("Surname", () => ValidateSurname());
            AddRule("Email", () => ValidateUserEmail());
            AddRule("Name", () => ValidateName());
            AddRule("PIN", () => ValidatePIN());
            AddRule("Login", () => ValidateLogin());

            // From here on the command objects exist, so the RaiseCanExecuteChanged calls in the
            // setters and handlers have a target.
            AddCardCommand = new RelayCommand(AddCard, CanAddCard);
            RemoveCardCommand = new RelayCommand(RemoveCard, CanRemoveCard);
            EditCardCommand = new RelayCommand(EditCard, CanEditCard);

            AddCardCommand.RaiseCanExecuteChanged();
            RemoveCardCommand.RaiseCanExecuteChanged();
        }
        #endregion Base Constructor
        #endregion Constructors

        #region Fields

        #region Labels

        #region PIN
        /// <summary>
        /// The PIN is checked only while PinChange is on and a PIN has been typed; otherwise it is
        /// valid. It needs at least two characters, each a digit 0 to 9 or a letter A to D in
        /// either case. For example, "12AB" passes, "1" is too short and "12E" fails the character
        /// check.
        /// </summary>
        private RuleResult ValidatePIN()
        {
            try
            {
                if (PinChange && !string.IsNullOrEmpty(PIN))
                {
                    if (PIN.Length >= 2)
                    {
                        // \z anchors to the very end of the string, so unlike $ it also rejects a
                        // trailing newline.
                        Regex buildIn = new Regex(@"^[A-Da-d0-9]+\z");

                        if (!buildIn.IsMatch(PIN))
                        {
                            return new RuleResult(translations.dictionary.Instance["Pin must contains only numbers or letters"] + "(0-9 A-D)");
                        }
                    }
                    else
                    {
                        return new RuleResult(translations.dictionary.Instance["Pin code is too short"]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as a generic error result instead of
                // propagating out of validation.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikEmployeeViewModel ", ex);
                return new RuleResult(translations.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }
        private bool pinChange;

        public bool PinChange
        {
            get
            {
                return pinChange;
            }
            set
            {
                // The flag is copied into the person only when it actually changes. Switching PIN
                // change off also clears ForceNewPin, which in turn writes false into the person,
                // so turning PIN change off drops a forced new PIN as well.
                if (SetProperty(ref pinChange, value, () => PinChange))
                {
                    if (Person != null)
                    {
                        ((SaikEmployeePerson)Person).PinChange = value;
                    }
                    if (!value)
                    {
                        ForceNewPin = false;
                    }
                }
            }
        }

        public string LabelPin
        {
            get
            {
                return translations.Texts.Pin;
            }
        }

        public string PinChangeContent
        {
            get
            {
                return translations.dictionary.Instance["PIN Change"];
            }
        }

        private bool forceNewPin;

        public bool ForceNewPin
        {
            get
            {
                return forceNewPin;
            }
            set
            {
                // Copies into the person only on a real change. PinChange resets this flag to
                // false when PIN change is switched off.
                if (SetProperty(ref forceNewPin, value, () => ForceNewPin))
                {
                    if (Person != null)
                    {
                        ((SaikEmployeePerson)Person).ForceNewPin = value;
                    }
                }
            }
        }

        public string ForceNewPinContent
        {
            get
            {
                return translations.dictionary.Instance["Force new PIN"];
            }

        }


        public string GroupBoxPin
        {
            get
            {
                return translations.Texts.ContactDetails;
            }
        }
        private string pin;

        public string PIN
        {
            get
            {
                return pin;
            }
            set
            {
                // A null PIN updates the bound value but is not copied into the person, so the
                // person keeps its previous PIN.
                if (SetProperty(ref pin, value, () => PIN))
                {
                    if (value != null && Person != null)
                    {
                        ((SaikEmployeePerson)Person).PIN = value;
                    }
                }
            }
        }
        #endregion PIN

        #region Email

        private RuleResult ValidateUserEmail()
        {
            try
            {
                // The check runs for any non-empty text, including whitespace-only input, which
                // then fails the pattern. A null or empty email is valid, so the field is
                // optional.
                if (!string.IsNullOrEmpty(Email) || !string.IsNullOrWhiteSpace(Email))
                {
                    if (!regEmail.IsMatch(Email))
                    {
                        return new RuleResult(translations.dictionary.Instance["Wrong e-Mail address"]);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikEmployeeViewModel ", ex);
                return new RuleResult(translations.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }
        #endregion Email

        #region IsLoginVisible

        /// <summary>
        /// Is login field visible
        /// </summary>
        public bool IsLoginVisible
        {
            get
            {
                // Login is shown only for a Type whose key is one of the listed values; a null
                // Type or any other key hides it. The Type setter raises a change for this
                // property and clears Login when it turns false.
                if (Type != null)
                {
                    switch (Type.Item1)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 13:
                        case 6:
                        case 7:
                        case 14:
                        case 10:
                            return true;
                    }
                }
                return false;
            }
        }
        #endregion IsLoginVisible

        #region Name

        /// <summary>
        /// Validate name
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateName()
        {
            try
            {
                // IsNullOrWhiteSpace already covers null and empty, so blank and spaces-only names
                // fail with the same message.
                if (string.IsNullOrEmpty(Name) || string.IsNullOrWhiteSpace(Name))
                {
                    return new RuleResult(translations.dictionary.Instance["Field cannot be empty"]);
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikEmployeeViewModel ", ex);
                return new RuleResult(translations.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }
        #endregion Name

        #region Surname

        /// <summary>
        /// Validate surname
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateSurname()
        {
            try
            {
                // The surname follows the same rule as the name: it needs at least one
                // non-whitespace character.
                if (string.IsNullOrEmpty(Surname) || string.IsNullOrWhiteSpace(Surname))
                {
                    return new RuleResult(translations.dictionary.Instance["Field cannot be empty"]);
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikEmployeeViewModel ", ex);
                return new RuleResult(translations.dictionary.Instance["Error"]);
            }
                return RuleResult.Valid;
        }
        #endregion Surname

        #region Login
        /// <summary>
        /// Login is checked only when it is visible for the current Type and non-empty; hidden or
        /// empty logins are valid. A visible login needs at least two characters and must differ
        /// from the Login of every other employee view model in OSaikPersons. The comparison uses
        /// ==, so it is ordinal and case-sensitive: "Ab" and "ab" count as different logins.
        /// </summary>
        public RuleResult ValidateLogin()
        {
            bool any = false;
            if (IsLoginVisible && !string.IsNullOrEmpty(Login))
            {
                if (Login.Length < 2)
                {
                    return new RuleResult(translations.dictionary.Instance["Login is too short"]);
                }
                if (OSaikPersons != null)
                {
                    foreach (SaikPersonBaseViewModel p in OSaikPersons)
                    {
                        if (p is SaikEmployeeViewModel)
                        {
                           
                            // Only employee view models are compared, and the employee itself is
                            // skipped by matching EmployeeId. The loop stops at the first clash.
                            if (((SaikEmployeeViewModel)p).Login == Login && ((SaikEmployeeViewModel)p).EmployeeId != EmployeeId)
                            {
                                any = true;
                                break;
                            }
                        }
                    }
                }
                if (any)
                {
                    return new RuleResult(translations.dictionary.Instance["Login is already taken"]);
                }
            }
            return RuleResult.Valid;
        }
        #endregion Login

        #region ValuesString

        #region DescOne

        private string _descone = "";

        /// <summary>
        /// Desc value
        /// </summary>
        public string DescOne
        {
            get
            {
                return _descone;
            }
            set
            {
                // Like the other text properties below, a changed non-null value is written
                // straight into the person. A null value updates only the view model.
                if (SetProperty(ref _descone, value, () => DescOne))
                {
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).Desc1 = value;
                        }
                    }
                }
            }
        }
        #endregion DescOne

        #region DescTwo

        private string _desctwo = "";

        /// <summary>
        /// Desc value
        /// </summary>
        public string DescTwo
        {
            get
            {
                return _desctwo;
            }
            set
            {
                if (SetProperty(ref _desctwo, value, () => DescTwo))
                {
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).Desc2 = value;
                        }
                    }
                }
            }
        }
        #endregion DescTwo

        #region DescThree

        private string _descthree = "";

        /// <summary>
        /// Desc value
        /// </summary>
        public string DescThree
        {
            get
            {
                return _descthree;
            }
            set
            {
                if (SetProperty(ref _descthree, value, () => DescThree))
                {
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).Desc3 = value;
                        }
                    }
                }
            }
        }
        #endregion DescThree

        #region DescFour

        private string _descfour = "";

        /// <summary>
        /// Desc value
        /// </summary>
        public string DescFour
        {
            get
            {
                return _descfour;
            }
            set
            {
                if (SetProperty(ref _descfour, value, () => DescFour))
                {
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).Desc4 = value;
                        }
                    }
                }
            }
        }
        #endregion DescFour

        #region ExtId
        private string _externalId = "";

        /// <summary>
        /// External Id
        /// </summary>
        public string ExtId
        {
            get
            {
                return _externalId;
            }
            set
            {
                if (SetProperty(ref _externalId, value, () => ExtId))
                {
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).ExternalEmployeeId = value;
                        }
                    }
                }
            }
        }
        #endregion ExtId

        #region KeyLimit
        /// <summary>
        /// Starts at "1", and Load turns a missing or "0" limit into "1".
        /// </summary>
        private string _keyLimit = "1";

        /// <summary>
        /// KeyLimit
        /// </summary>
        public string KeyLimit
        {
            get
            {
                return _keyLimit;
            }
            set
            {
                if (SetProperty(ref _keyLimit, value, () => KeyLimit))
                {
                    if (value != null)
                    {
                        // The text is converted with Convert.ToInt32. A non-numeric value such as
                        // "abc" therefore throws a FormatException out of this setter after the
                        // bound value has already changed.
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).KeyCollectionLimit = Convert.ToInt32(value);
                        }
                    }
                }
            }
        }
        #endregion KeyLimit

        #region Login
        private string _login = "";

        /// <summary>
        /// Login
        /// </summary>
        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                if (SetProperty(ref _login, value, () => Login))
                {
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).Login = value;
                        }
                    }
                }
            }
        }
        #endregion Login

        #region Email

        private string _email = "";

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (SetProperty(ref _email, value, () => Email))
                {
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).Email = value;
                        }
                    }
                }
            }
        }
        #endregion Email

        #region Phone
        private string _phone = "";

        /// <summary>
        /// Phone
        /// </summary>
        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                if (SetProperty(ref _phone, value, () => Phone))
                {
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).Phone = value;
                        }
                    }
                }
            }
        }
        #endregion Phone
        #endregion ValuesString

        #region ValuesDynamic

        #region LabelKey
        public string LabelKeyLimit
        {
            get
            {
                // Built by concatenation without a space, so translations "Key" and "Max" give
                // "Key(Max)".
                return translations.dictionary.Instance["Key"] + "(" + translations.dictionary.Instance["Max"] + ")";
            }
        }
        #endregion LabelKey

        #region LabelFieldOne
        public string LabelFieldOne
        {
            get
            {
                // The four information field labels share one translated text and differ only in
                // the appended number, 1 to 4.
                return translations.dictionary.Instance["InformationField"] + " 1";
            }
        }
        #endregion LabelFieldOne

        #region LabelFieldTwo
        public string LabelFieldTwo
        {
            get
            {
                return translations.dictionary.Instance["InformationField"] + " 2";
            }
        }
        #endregion LabelFieldTwo

        #region LabelPhone
        public string LabelPhone
        {
            get
            {
                return translations.Texts.PhoneNumber;
            }
        }
        #endregion LabelPhone
        #region LabelState
        public string LabelState
        {
            get
            {
                return translations.Texts.State;
            }
        }
        #endregion LabelState

        #region LabelFieldThree
        public string LabelFieldThree
        {
            get
            {
                return translations.dictionary.Instance["InformationField"] + " 3";
            }
        }
        #endregion LabelFieldThree

        #region LabelFieldFour
        public string LabelFieldFour
        {
            get
            {
                return translations.dictionary.Instance["InformationField"] + " 4";
            }
        }
        #endregion LabelFieldFour

        #region LabelSecondName
        public string LabelSecondName
        {
            get
            {
                return translations.dictionary.Instance["Second name"];
            }
        }
        #endregion LabelSecondName

        #region LabelSurname
        public string LabelSurname
        {
            get
            {
                return translations.Texts.LastName;
            }
        }
        #endregion LabelSurname

        #region LabelEmail
        public string LabelEmail
        {
            get
            {
                return translations.Texts.Email;
            }
        }
        #endregion LabelEmail
        #region LabelLogin
        public string LabelLogin
        {
            get
            {
                return translations.dictionary.Instance["Login"];
            }
        }
        #endregion LabelLogin

        #region LabelExtId
        public string LabelExtId
        {
            get
            {
                return translations.dictionary.Instance["External ID"];
            }
        }
        #endregion LabelExtId

        #region LabelGroup
        public string LabelGroup
        {
            get
            {
                return translations.Texts.Group;
            }
        }
        #endregion LabelGroup

        #region LabelType
        public string LabelType
        {
            get
            {
                return translations.dictionary.Instance["access"];
            }
        }
        #endregion LabelType

        #endregion ValuesDynamic

        #endregion Labels

        #region Combobox
        /// <summary>
        /// Reinitialize groups
        /// </summary>
        internal override void ReinitializeGroups()
        {
            // FillAccessGroups appends the server groups to ComboBoxGroups as it currently is.
            FillAccessGroups();

            if (oldGroupsFromServer != null)
            {
                // Group must already hold a value, because its id is read here. The current group
                // is kept, re-picked from the list by id, while the server groups still contain
                // it. Otherwise, or when there are no server groups, the first list entry is
                // taken.
                if (oldGroupsFromServer.Any(x => x.GroupId == Group.Item1))
                {
                    Group = GetTupleFromList(Group.Item1, ComboBoxGroups);
                }
                else
                {
                    Group = ComboBoxGroups.FirstOrDefault();
                }
            }
            else
            {
                Group = ComboBoxGroups.FirstOrDefault();
            }
        }

        /// <summary>
        /// Adds one (GroupId, Name) tuple per server group; a null oldGroupsFromServer adds
        /// nothing. ComboBoxGroups must not be null here, and Load creates it first.
        /// </summary>
        private void FillAccessGroups()
        {
            if (oldGroupsFromServer != null)
            {
                foreach (var g in oldGroupsFromServer)
                {
                    ComboBoxGroups.Add(new Tuple<int, string>(g.GroupId, g.Name));
                }
            }
        }

        /// <summary>
        /// Fill card type
        /// </summary>
        private void FillCardTypes()
        {
            // Adds one entry per card setting, keyed by its sNb converted to int and labelled with
            // the translation of its Name.
            if (Types != null)
            {
                foreach (var t in Types)
                {
                    ComboBoxTypes.Add(new Tuple<int, string>(Convert.ToInt32(t.sNb), translations.dictionary.Instance[t.Name]));
                }
            }
        }

        private Tuple<int, string> _type;

        public Tuple<int, string> Type
        {
            get
            {
                return _type;
            }
            set
            {
                // The side effects run even when the value is unchanged. The setter writes the
                // access level into the person and notifies IsLoginVisible. It also clears Login
                // when the new type hides it, then revalidates Login, so a login left over from a
                // type that showed the field is dropped.
                SetProperty(ref _type, value, () => Type);
                // A null type leaves the stored access level unchanged but still hides and clears
                // the login.
                if (value != null)
                {
                    if (Person != null)
                    {
                        ((SaikEmployeePerson)Person).AccessLevel = value.Item1;
                    }
                }
                OnPropertyChanged("IsLoginVisible");
                if (!IsLoginVisible)
                {
                    Login = "";
                }
                Validate("Login");
            }
        }

        private Tuple<SaikPersonState, string> _state;

        public Tuple<SaikPersonState, string> State
        {
            get
            {
                return _state;
            }
            set
            {
                // State and DateTo keep each other consistent. Switching to ToDate while DateTo is
                // empty or the block marker sets DateTo to tomorrow; Blocked sets it to blockDate;
                // Indefinitely resets it to default. Each DateTo change calls SetStateByDate,
                // which derives the same state back. For example, choosing ToDate with no date
                // sets DateTo to tomorrow, which is not before today, so ToDate is selected again.
                if (SetProperty(ref _state, value, () => State))
                { 
                if (value != null)
                {
                    if (value.Item1 == SaikPersonState.ToDate)
                    {
                        if (DateTo == default(DateTime) || DateTo == blockDate)
                        {
                            DateTo = DateTime.Now.Date.AddDays(1);
                        }
                    }
                    else if (value.Item1 == SaikPersonState.Blocked)
                    {
                        // Entering Blocked replaces DateTo with the marker, so a date of yesterday
                        // that caused the block becomes blockDate.
                        DateTo = blockDate;
                    }
                    else if (value.Item1 == SaikPersonState.Indefinitely)
                    {
                        DateTo = default(DateTime);
                    }
                }
                }
                // Raised on every assignment so that the date field's visibility follows the
                // state.
                OnPropertyChanged("IsTimeVisible");
            }
        }

        private Tuple<int, string> _group;

        public Tuple<int, string> Group
        {
            get
            {
                return _group;
            }
            set
            {
                // Null assignments are ignored, so once a group is chosen this setter can't clear
                // it. The group id is copied into the person on every non-null assignment.
                if (value != null)
                {
                    SetProperty(ref _group, value, () => Group);
                    if (value != null)
                    {
                        if (Person != null)
                        {
                            ((SaikEmployeePerson)Person).GroupId = value.Item1;
                        }
                    }
                }
            }
        }

        private DateTime _endDate;
        /// <summary>
        /// Date to
        /// </summary>
        public DateTime DateTo
        {
            get
            {
                return _endDate;
            }
            set
            {
                // On a real change the date is written to the person's ValidUntil and the state is
                // derived again. An unchanged date skips both, which is why Load calls
                // SetStateByDate itself.
                if (SetProperty(ref _endDate, value, () => DateTo))
                {
                    if (Person != null)
                    {
                        ((SaikEmployeePerson)Person).ValidUntil = value;
                    }
                    SetStateByDate();
                }
            }
        }

        public string LabelGroupAndAccess
        {
            get
            {
                return translations.dictionary.Instance["Group and access"];
            }
        }
        #endregion Combobox

        /// <summary>
        /// Returns 0 when there is no person. It tells this employee apart from the others in the
        /// login check and is passed on to card view models.
        /// </summary>
        public int EmployeeId
        {
            get
            {
                if (Person != null)
                    return ((SaikEmployeePerson)Person).EmployeeId;
                return 0;
            }
        }

        #region Load
        public override void Load()
        {
            try
            {
                // Loading makes every field editable; all these flags start false.
                EnabledUserName = true;
                EnabledDate = true;
                EnabledState = true;
                EnabledEmail = true;
                EnabledSecondName = true;
                EnabledLogin = true;
                EnabledExtId = true;
                EnabledSurname = true;
                EnabledDesc = true;
                EnabledType = true;
                EnabledGroup = true;

                // Each list is replaced only when the helper reports it empty. Assigning a new
                // collection through the property setter notifies bindings. The lists must be
                // filled before the selections below, which look their entries up.
                if (IsObservableColletionEmpty(ComboBoxGroups))
                {
                    ComboBoxGroups = new ObservableCollection<Tuple<int, string>>();
                    FillAccessGroups();
                }
                if (IsObservableColletionEmpty(ComboBoxStates))
                {
                    ComboBoxStates = new ObservableCollection<Tuple<SaikPersonState, string>>();
                    FillStates();
                }
                if (IsObservableColletionEmpty(ComboBoxTypes))
                {
                    ComboBoxTypes = new ObservableCollection<Tuple<int, string>>();
                    FillCardTypes();
                }

                // Each assignment goes through its property setter, which writes the same value
                // back into the person. With no person, every field is reset to empty.
                Name = Person != null ? ((SaikEmployeePerson)Person).Name : "";
                Email = Person != null ? ((SaikEmployeePerson)Person).Email : "";
                Surname = Person != null ? ((SaikEmployeePerson)Person).LastName : "";
                SecondName = Person != null ? ((SaikEmployeePerson)Person).Middlename : "";
                Login = Person != null ? ((SaikEmployeePerson)Person).Login : "";
                DescOne = Person != null ? ((SaikEmployeePerson)Person).Desc1 : "";
                DescTwo = Person != null ? ((SaikEmployeePerson)Person).Desc2 : "";
                DescThree = Person != null ? ((SaikEmployeePerson)Person).Desc3 : "";
                DescFour = Person != null ? ((SaikEmployeePerson)Person).Desc4 : "";
                ExtId = Person != null ? ((SaikEmployeePerson)Person).ExternalEmployeeId : "";
                Phone = Person != null ? ((SaikEmployeePerson)Person).Phone : "";
                // A stored limit of 0 is shown as "1", and the KeyLimit setter then writes 1 back
                // into the person's KeyCollectionLimit.
                KeyLimit = Person != null ? ((SaikEmployeePerson)Person).KeyCollectionLimit.ToString() : "1";
                if (string.IsNullOrEmpty(KeyLimit) || KeyLimit == "0")
                {
                    KeyLimit = "1";
                }
                // A null ValidUntil becomes default(DateTime), which SetStateByDate reads as
                // Indefinitely.
                DateTo = (Person != null) ? ((SaikEmployeePerson)Person).ValidUntil ?? new DateTime() : new DateTime();


                #region Groups
                // A GroupId of 0 means no group is stored, so the first list entry is used;
                // otherwise the entry with the stored id is looked up.
                if (ComboBoxGroups.Any())
                {
                    if (Person != null)
                    {
                        if (((SaikEmployeePerson)Person).GroupId == 0)
                        {
                            Group = ComboBoxGroups.FirstOrDefault();
                        }
                        else
                        {
                            Group = GetTupleFromList(((SaikEmployeePerson)Person).GroupId, ComboBoxGroups);
                        }
                    }
                    else
                    {
                        Group = ComboBoxGroups.FirstOrDefault();
                    }
                }

                // Called explicitly because the DateTo setter derives the state only when the date
                // actually changes, for example not when a reload assigns the same ValidUntil
                // again.
                SetStateByDate();

                #endregion



                #region CardTypes
                // Type is set after Login is loaded, so the Type setter can clear a login that the
                // chosen access type does not show. An access level of 0 selects the first type.
                if (ComboBoxTypes.Any())
                {
                    if (Person != null)
                    {
                        if (((SaikEmployeePerson)Person).AccessLevel == 0)
                        {
                            Type = ComboBoxTypes.FirstOrDefault();
                        }
                        else
                        {
                            Type = GetTupleFromList(((SaikEmployeePerson)Person).AccessLevel, ComboBoxTypes);
                        }
                    }
                    else
                    {
                        Type = ComboBoxTypes.FirstOrDefault();
                    }
                }

                #endregion CardTypes

                // Runs these registered rules once, so errors show as soon as loading finishes.
                Validate("Name");
                Validate("Email");
                Validate("Surname");
                Validate("Login");

                // Each existing card view model loads its own data as well.
                if (Cards != null)
                foreach (var cr in Cards)
                {
                    cr.Load();
                }
                // Bindings on these two permission flags refresh after the person is loaded.
                OnPropertyChanged("CanManageEmployees");
                OnPropertyChanged("CanAssignEmployePermissions");
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikEmployeeViewModel load ", ex);
                // Failures are logged and shown as a generic error. The command states below are
                // refreshed in either case.
                ShowError(translations.dictionary.Instance["Unknown error"]);
            }

            // Null-conditional calls skip any command that has not been assigned yet.
            RemoveCardCommand?.RaiseCanExecuteChanged();
            AddCardCommand?.RaiseCanExecuteChanged();
            EditCardCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Marker date used as DateTo for a blocked person. Because it lies in the past,
        /// SetStateByDate maps it back to Blocked, and the State setter treats it like an empty
        /// date when switching to ToDate.
        /// </summary>
        private DateTime blockDate = new DateTime(2000,1,1,1,1,1);
        private void SetStateByDate()
        {
            // Derives State from DateTo: the default date means Indefinitely, a date before today
            // means Blocked, and today or later means ToDate. Only the date part is compared, so
            // DateTo yesterday gives Blocked and DateTo today gives ToDate. When the state changes
            // to Blocked here, the State setter then replaces DateTo with blockDate.
            if(DateTo != default(DateTime))
            {
                if (DateTo.Date < DateTime.Now.Date)
                {
                    State = GetTupleFromList(SaikPersonState.Blocked, ComboBoxStates);
                }
                else
                {
                    State = GetTupleFromList(SaikPersonState.ToDate, ComboBoxStates);
                }
            }
            else
            {
                State = GetTupleFromList(SaikPersonState.Indefinitely, ComboBoxStates);
            }
        }

        public bool IsTimeVisible 
        {
            get
            {
                // Date entry is shown only in the ToDate state, and only when a person is loaded.
                return (Person!= null && State != null && State.Item1 == SaikPersonState.ToDate);
            } 
        }

        private void FillStates()
        {
            // Entries come in the order Enum.GetValues returns them, sorted by underlying value.
            // Each label is the translation looked up by the member's name.
            var values = Enum.GetValues(typeof(SaikPersonState));
            if (values != null)
            {
                foreach (SaikPersonState state in values)
                {
                    ComboBoxStates.Add(new Tuple<SaikPersonState, string>(state, translations.dictionary.Instance[state.ToString()]));
                }
            }
        }
        #endregion Load
    }
    #endregion Fields
}
