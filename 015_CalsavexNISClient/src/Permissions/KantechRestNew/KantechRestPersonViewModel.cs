using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Calsavex.NIS.Client.Permissions.KantechRestNew
{
    /// <summary>
    /// One card holder of a Kantech REST server in the persons tree, with its cards as children.
    /// Each edit is written straight into Person, which the save compares with the server's copy.
    /// </summary>
    internal class KantechRestPersonViewModel : KantechRestBaseTreeItemViewModel
    {
        private string _name = "";
        private string _email = "";
        private string _pin = "";
        private int _pinLength;
        private bool _waitForKeypad;
        private string _photoPath;

        public KantechRestPersonViewModel(INavigator n, KantechRestPerson p, bool offline, List<CardSettings> cardTypes,
            List<CardSettings> cardAccessGroups, MyKantechRestCardNumberPINFormat format)
            : base(n, p, offline, format)
        {
            CardTypes = cardTypes;
            CardAccessGroups = cardAccessGroups;
            Cards = new ObservableCollection<KantechRestCardViewModel>();
            AddRule("Name", ValidateName);
            AddRule("Email", ValidateEmail);
            AddRule("PIN", ValidatePin);
        }

        public List<CardSettings> CardTypes { get; private set; }
        public List<CardSettings> CardAccessGroups { get; private set; }
        public ObservableCollection<KantechRestCardViewModel> Cards { get; private set; }

        public override string DisplayName => Name;

        public string Name
        {
            get { return _name; }
            set
            {
                if (SetProperty(ref _name, value) && Person != null)
                {
                    Person.Name = value;
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (SetProperty(ref _email, value) && Person != null)
                    Person.Email = value;
            }
        }

        public string PIN
        {
            get { return _pin; }
            set
            {
                if (SetProperty(ref _pin, value) && Person != null)
                    Person.KeyPadCode = value;
            }
        }

        /// <summary>
        /// The length a PIN must have, which the card format's PIN format gives.
        /// </summary>
        public int PinLength
        {
            get { return _pinLength; }
            set { SetProperty(ref _pinLength, value); }
        }

        public bool WaitForKeypad
        {
            get { return _waitForKeypad; }
            set
            {
                if (SetProperty(ref _waitForKeypad, value) && Person != null)
                    Person.WaitForKeyPad = value;
            }
        }

        /// <summary>
        /// Each card takes one of the format's additional card slots.
        /// </summary>
        public bool CanAddCards => CardPINFormat == null || Cards.Count < Math.Max(1, CardPINFormat.AdditionalCardFormats.Count);

        /// <summary>
        /// The local copy of the holder's photo, once GetPhoto has found it.
        /// </summary>
        public string PhotoPath
        {
            get { return _photoPath; }
            private set { SetProperty(ref _photoPath, value); }
        }

        public override void Load()
        {
            // The base constructor calls Load before Person is set.
            if (Person == null)
                return;
            Name = Person.Name ?? "";
            Email = Person.Email ?? "";
            WaitForKeypad = Person.WaitForKeyPad ?? false;
            PIN = Person.KeyPadCode ?? "";
            PinLength = CardPINFormat != null && CardPINFormat.StrPINFormat != null ? CardPINFormat.StrPINFormat.Length : PIN.Length;
            Validate("Name");
            Validate("Email");
            Validate("PIN");
        }

        /// <summary>
        /// The lowest card slot, from 1, that no card of this holder takes.
        /// </summary>
        public int CalculateAdditionalNumber()
        {
            int number = 1;
            while (Cards.Any(c => c.AdditionalCardOrdinalNumber == number))
                number++;
            return number;
        }

        public void AddCard(KantechRestCardViewModel card)
        {
            Cards.Add(card);
            Person.AddCard(card.Card);
            OnPropertyChanged(nameof(CanAddCards));
        }

        /// <summary>
        /// Takes the photo kept under Panels\ by the person's id, fetching it from the server when
        /// there is no local copy. It runs on a worker thread.
        /// </summary>
        public void GetPhoto()
        {
            string remoteName = "Panels\\" + Person.PersonId + ".jpg";
            string fileName = AppDomain.CurrentDomain.BaseDirectory + remoteName;
            if (File.Exists(fileName) || Common.Panel.TryToGetFileFromServer(remoteName))
                PhotoPath = fileName;
            else
                PhotoPath = null;
        }

        private RuleResult ValidateName()
        {
            if (string.IsNullOrWhiteSpace(Name))
                return new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
            return RuleResult.Valid;
        }

        private RuleResult ValidateEmail()
        {
            if (!string.IsNullOrEmpty(Email) && !Regex.IsMatch(Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                return new RuleResult(Translation.dictionary.Instance["Incorrect e-mail"]);
            return RuleResult.Valid;
        }

        /// <summary>
        /// A holder who waits for the keypad needs a PIN of digits of the format's length.
        /// </summary>
        private RuleResult ValidatePin()
        {
            if (!WaitForKeypad)
                return RuleResult.Valid;
            if (string.IsNullOrEmpty(PIN) || !PIN.All(char.IsDigit) || (PinLength > 0 && PIN.Length != PinLength))
                return new RuleResult(Translation.dictionary.Instance["Incorrect PIN"]);
            return RuleResult.Valid;
        }
    }
}
