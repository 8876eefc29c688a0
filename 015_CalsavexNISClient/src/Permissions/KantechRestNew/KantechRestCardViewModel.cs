/*
 * Exposes a single access card as a bindable view model in the permissions tree and mirrors each
 * edit into the wrapped KantechRestACCard. The constructor resolves the card formats for this
 * card's ordinal, registers validation rules and then attaches the card. Load copies the stored
 * card fields back into the properties. A decimal card number can show a derived hex form,
 * ConvertedCardNumber, which is switched on and off by ConversionHexToDec17. Both numbers are
 * validated against the format placeholder for this ordinal and against every other card of every
 * person in OKantechRestPersons.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Helpers;
using System;
using System.Linq;
using System.Windows;
using Utilities;

namespace Calsavex.NIS.Client.Permissions.KantechRestNew
{
    internal class KantechRestCardViewModel : KantechRestBaseTreeItemViewModel
    {
        private bool _traced;
        private bool _stolenLost;
        private bool _useExpirationDate;
        /// <summary>
        /// Hex-format entry for this card's ordinal, looked up in InitFormat and again in the
        /// ConversionHexToDec17 setter when still null; its StrCardNumberFormat is the placeholder
        /// used when conversion is off.
        /// </summary>
        public MyKantechRestAdditionalCardFormat AdditionalHexFormat;
        /// <summary>
        /// Entry of CardPINFormat.AdditionalCardFormats matching this ordinal; null means there is
        /// no format for this ordinal and the converted number stays collapsed.
        /// </summary>
        public MyKantechRestAdditionalCardFormat AdditionalFormat;
        private DateTime expirationDate;
        private Calsavex.NIS.Common.KantechRestACCard card;
        private bool conversionHexToDec17;
        private bool _enabledExpirationDate;

        public MyKantechRestCardNumberPINFormat Hex64CardFormat { get; set; }

        public override string DisplayName
        {
            get
            {
                // The first assignment is always overwritten by one of the two branches below,
                // which differ only in the "New card" or "Card" label.
                string displayName = Translation.dictionary.Instance["Card"] + " # " + AdditionalCardOrdinalNumber.ToString();
                if (Card.Changed == KantechRestPersonModified.NewItemModified)
                {
                    displayName = Translation.dictionary.Instance["New card"] + " # " + AdditionalCardOrdinalNumber.ToString() + " " + CardNumber;
                    // With conversion on, the hex value goes on a second line, for example "Card #
                    // 2 123" followed by "( HEX ... )".
                    if (ConversionHexToDec17)
                        displayName += Environment.NewLine + "( HEX " + ConvertedCardNumber + " )";
                }
                else
                {
                    displayName = Translation.dictionary.Instance["Card"] + " # " + AdditionalCardOrdinalNumber.ToString() + " " + CardNumber;
                    if (ConversionHexToDec17)
                        displayName += Environment.NewLine + "( HEX " + ConvertedCardNumber + " )";

                }
                return displayName;
            }
        }

        public KantechRestACCard Card
        {
            get
            {
                return card;
            }
            set
            {
                SetProperty(ref card, value, "Card");
            }
        }

        private string YES = "YES";

        private string cardNumber = "";
        private string convertedCardNumber = "";
        private string cardDescription = "";

        public KantechRestCardViewModel(Helpers.INavigator n, KantechRestACCard c, bool offline,KantechRestPerson p, MyKantechRestCardNumberPINFormat f, int ordinal)
            : base(n, p, offline, f)
        {
            // The ordinal is set before InitFormat because InitFormat selects formats by it; Card
            // is still null here, so the setter cannot write through to a card yet.
            this.AdditionalCardOrdinalNumber = ordinal;
            // InitFormat runs before Card is assigned, so the CardNumber and ConvertedCardNumber
            // it sets stay on the view model only and are not copied into the incoming card.
            InitFormat();
            AddRule("CardNumber", () =>
            {
                return ValidateCardNumber();
            });
            AddRule("ConvertedCardNumber", () =>
            {
                return ValidateConvertedCardNumber();
            });
            Card = c;
            // Written again explicitly because the ordinal setter earlier ran while Card was null.
            Card.AdditionalCardOrdinalNumber = this.AdditionalCardOrdinalNumber;
        }

        public string CardNumber
        {
            get
            {
                return cardNumber;
            }
            set
            {
                // Copies into the card only when SetProperty reports a change and the value is not
                // null; DisplayName is raised because it embeds the number.
                if (SetProperty(ref cardNumber, value, "CardNumber") && value != null && Card != null)
                {
                    Card.CardNb = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        public string ConvertedCardNumber
        {
            get
            {
                return convertedCardNumber;
            }
            set
            {
                if (SetProperty(ref convertedCardNumber, value, "ConvertedCardNumber") && Card != null)
                {
                    Card.ConvertedCardNb = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        public bool ConversionHexToDec17
        {
            get
            {
                return conversionHexToDec17;
            }
            set
            {
                // The side effects below run only on a change, so assigning the same value again
                // does not recompute ConvertedCardNumber.
                if (SetProperty(ref conversionHexToDec17, value, "ConversionHexToDec17"))
                {
                    if (Card != null)
                        Card.CanConvertHexDec = value;

                    if (value == false)
                    {
                        // Lazily resolves the hex format for this ordinal if InitFormat did not
                        // find one, then resets the converted number to that format's placeholder.
                        if (AdditionalHexFormat == null)
                            AdditionalHexFormat = Hex64CardFormat.AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber == AdditionalCardOrdinalNumber).FirstOrDefault();
                        ConvertedCardNumber = AdditionalHexFormat.StrCardNumberFormat;
                        OnPropertyChanged("DisplayName");
                    }
                    else
                    {
                        // Derives the hex form from the current CardNumber: convert, left-pad with
                        // zeros to 16 characters, then group with DivideHex(4). CardNumber must
                        // therefore be set before conversion is switched on, which Load does.
                        ConvertedCardNumber = CardNumber.ConvertDec17toHex64().PadLeftZeros(16).DivideHex(4);
                        OnPropertyChanged("DisplayName");
                    }
                }
            }
        }


        public string LabelConversionDec17ToHex
        {
            get
            {
                return Translation.dictionary.Instance["ConversionDecHex"];
            }
        }

        public string LabelCardNumber
        {
            get
            {
                return Translation.dictionary.Instance["Card number"];
            }
        }


        public string LabelTraced
        {
            get
            {
                return Translation.dictionary.Instance["Card traced"];
            }
        }

        public string LabelStolenLost
        {
            get
            {
                return Translation.dictionary.Instance["STOLEN\\LOST"];
            }
        }

        public string LabelExpirationDate
        {
            get
            {
                return Translation.dictionary.Instance["End date"];
            }
        }

        public string LabelUseExpirationDate
        {
            get
            {
                return Translation.dictionary.Instance["Use end date"];
            }
        }

        public bool Traced
        {
            get
            {
                return _traced;
            }
            set
            {
                if (SetProperty(ref _traced, value, "Traced") && Card != null)
                {
                    Card.CardTrace = value;
                }
            }
        }

        public bool StolenLost
        {
            get
            {
                return _stolenLost;
            }
            set
            {
                if (SetProperty(ref _stolenLost, value, "StolenLost") && Card != null)
                {
                    // Maps the flag to the card's state string: true gives "STOLENLOST" and false
                    // gives "VALID". Load reverses this by treating any state other than "VALID"
                    // as stolen or lost.
                    Card.CardState = value ? "STOLENLOST" : "VALID";
                }
            }
        }

        public bool UseExpirationDate
        {
            get
            {
                return _useExpirationDate;
            }
            set
            {
                if (SetProperty(ref _useExpirationDate, value, "UseExpirationDate"))
                {
                    // Enabling or disabling the date field follows this flag, and that can replace
                    // ExpirationDate, as described in the EnabledExpirationDate setter.
                    this.EnabledExpirationDate = value;
                    if (Card != null)
                        Card.UseExpirationDate = value;
                }
            }
        }

        public bool EnabledExpirationDate
        {
            get
            {
                return _enabledExpirationDate;
            }
            set
            {
                if (SetProperty(ref _enabledExpirationDate, value, "EnabledExpirationDate"))
                {
                   if(value)
                   {
                        // An unset date, DateTime's default, becomes now plus one day when the
                        // field is enabled. An existing date is kept.
                        if(ExpirationDate == new DateTime())
                        {
                            this.ExpirationDate = DateTime.Now.AddDays(1);
                        }
                        return;
                   }
                   else
                   {
                        // Disabling clears the date to the default DateTime, and the
                        // ExpirationDate setter also writes that value into the card.
                        this.ExpirationDate = new DateTime();
                   } 
                }
            }
        }

        public DateTime ExpirationDate
        {
            get
            {
                return expirationDate;
            }
            set
            {
                if (SetProperty(ref expirationDate, value, "ExpirationDate") && Card != null)
                    Card.ExpirationDate = value;
            }
        }

        public long CardId
        {
            get
            {
                // Dereferences Card without a null check, so it is only usable after the
                // constructor has attached a card; the duplicate checks rely on it to skip the
                // card being validated.
                return this.Card.Id;
            }
        }

        public bool IsNewCard
        {
            get
            {
                return this.Card.Changed == KantechRestPersonModified.NewItemModified;
            }
        }

        private int _additionalNum;
        public int AdditionalCardOrdinalNumber
        {
            get
            {
                return _additionalNum;
            }
            set
            {
                // The card is updated even when SetProperty reports no change.
                SetProperty(ref _additionalNum, value, "AdditionalCardOrdinalNumber");
                if (Card != null)
                    Card.AdditionalCardOrdinalNumber = value;
            }
        }

        private Visibility convertedCardNumberVisibility;
        public Visibility ConvertedCardNumberVisibility
        {
            get
            {
                return convertedCardNumberVisibility;
            }
            set
            {
                SetProperty(ref convertedCardNumberVisibility, value, "ConvertedCardNumberVisibility");
            }
        }

        private void InitFormat()
        {
            // Picks the format whose ordinal matches this card; FirstOrDefault yields null when
            // none matches.
            AdditionalFormat = (from x in CardPINFormat.AdditionalCardFormats where x.AdditionalCardOrdinalNumber == this.AdditionalCardOrdinalNumber select x).FirstOrDefault();
            // A fresh hex format object is built for each card view model, and its
            // AdditionalCardFormats supply the hex placeholders per ordinal.
            Hex64CardFormat = new MyKantechRestCardNumberPINFormat("000000", "0000:0000:0000:0000", CardsPINFormats.CARD_HEX_64, GlobalCardsFormats.CARD_HEX_24_64);
            AdditionalHexFormat = (from x in Hex64CardFormat.AdditionalCardFormats where x.AdditionalCardOrdinalNumber == this.AdditionalCardOrdinalNumber select x).FirstOrDefault();
            if (AdditionalFormat == null)
            {
                this.ConvertedCardNumberVisibility = Visibility.Collapsed;
                return;
            }
            // Starts the number at the format's placeholder; ValidateCardNumber rejects a number
            // still equal to that placeholder.
            CardNumber = AdditionalFormat.StrCardNumberFormat;
            // Only CARD_DEC_17 formats show the converted hex field, and only then is its
            // placeholder pre-filled.
            if (AdditionalFormat.CardNumberFormat == CardsPINFormats.CARD_DEC_17)
            {
                this.ConvertedCardNumberVisibility = Visibility.Visible;
                if (AdditionalHexFormat != null)
                {
                    ConvertedCardNumber = AdditionalHexFormat.StrCardNumberFormat;
                }
            }
            else
            {
                this.ConvertedCardNumberVisibility = Visibility.Collapsed;
            }
        }

        public override void Load()
        {
            // Repeats InitFormat's visibility decision without resetting the numbers, so values
            // already on the card are not overwritten with placeholders.
            if (AdditionalFormat == null)
            {
                this.ConvertedCardNumberVisibility = Visibility.Collapsed;
            }
            else
            {
                if (AdditionalFormat.CardNumberFormat == CardsPINFormats.CARD_DEC_17)
                {
                    this.ConvertedCardNumberVisibility = Visibility.Visible;
                }
                else
                {
                    this.ConvertedCardNumberVisibility = Visibility.Collapsed;
                }
            }
            if (Card != null)
            {
                // An empty stored number keeps the placeholder set in InitFormat.
                if (!String.IsNullOrEmpty(Card.CardNb))
                {
                    CardNumber = Card.CardNb;
                }
            }
            // Set after CardNumber so that, on a change to true, the setter computes the hex form
            // from the loaded number.
            ConversionHexToDec17 = Card != null ? Card.CanConvertHexDec : false;
            if (this.ConversionHexToDec17)
            {
                // A stored converted number, when present, replaces the one just computed.
                if (Card != null && !String.IsNullOrEmpty(Card.ConvertedCardNb))
                    ConvertedCardNumber = Card.ConvertedCardNb;
            }

            Traced = Card != null ? Card.CardTrace == null ? false : Card.CardTrace.Value : false;
            // ExpirationDate is assigned before UseExpirationDate. If the next line changes the
            // flag to false, the date is cleared; if it changes the flag to true and the date is
            // default, the date becomes tomorrow.
            ExpirationDate = Card != null ? Card.ExpirationDate : DateTime.Now;
            UseExpirationDate = Card != null ? Card.UseExpirationDate == null ? false : Card.UseExpirationDate.Value : false;
            StolenLost = Card != null ? Card.CardState != "VALID" ? true : false : false;

            OnPropertyChanged("DisplayName");
            // Only the CardNumber rule is run explicitly after loading.
            Validate("CardNumber");
        }

        public RuleResult ValidateConvertedCardNumber()
        {
            RuleResult result = RuleResult.Valid;
            try
            {
                // With conversion off, the converted number is not checked at all.
                if (this.ConversionHexToDec17 == false)
                    return RuleResult.Valid;

                if (String.IsNullOrEmpty(convertedCardNumber) || String.IsNullOrWhiteSpace(convertedCardNumber))
                    return new RuleResult(Translation.dictionary.Instance["Card number cannot be empty"]);

                if (this.Hex64CardFormat != null)
                {
                    // The ordinal is used as a one-based index below, so 0 produces an "Error"
                    // result through the catch block instead of an index of -1.
                    if (this.AdditionalCardOrdinalNumber == 0)
                    {
                        result = new RuleResult(Translation.dictionary.Instance["Error"]);
                        throw new Exception("AdditionalCardOrdinalNumber cannot be 0");
                    }


                    //validate converted number with AdditionalCardOrdinalNumber
                    if (this.Hex64CardFormat.AdditionalCardFormats[this.AdditionalCardOrdinalNumber - 1].StrCardNumberFormat == convertedCardNumber)
                    {
                        return new RuleResult(Translation.dictionary.Instance["This card number cannot be in use"]);
                    }
                }

                bool alreadyExists = false;
                // Scans every card of every person, this card included. Cards without conversion
                // are skipped, and this card is excluded from the duplicate match by comparing
                // CardId.
                foreach (KantechRestPersonViewModel item in this.OKantechRestPersons)
                {
                    foreach (KantechRestCardViewModel cardFromViewModel in item.Cards)
                    {
                        //validate if the other card have the same number or the other card doesnt own the new one
                        if (!cardFromViewModel.ConversionHexToDec17)
                            continue;

                        // Another converted card with an empty number aborts the scan, and the
                        // catch returns the "cannot be empty" result prepared here.
                        if (String.IsNullOrEmpty(cardFromViewModel.ConvertedCardNumber))
                        {
                            result = new RuleResult(Translation.dictionary.Instance["Card number cannot be empty"]);
                            throw new Exception(Translation.dictionary.Instance["Card number cannot be empty"]);
                        }

                        if (cardFromViewModel.ConvertedCardNumber == this.ConvertedCardNumber && cardFromViewModel.CardId != this.CardId)
                        {
                            alreadyExists = true;
                            break;
                        }
                    }

                    if (alreadyExists)
                    {
                        break;
                    }
                }

                if (alreadyExists)
                {
                    return new RuleResult(Translation.dictionary.Instance["Card number alredy exists"]);
                }

                return RuleResult.Valid;
            }
            catch (Exception error)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Error in validate CardNumber on AdditionalCards: ", error);
                if (result != null)
                    return result;
            }
            return RuleResult.Valid;
        }

        public RuleResult ValidateCardNumber()
        {
            RuleResult result = RuleResult.Valid;
            try
            {
                // IsNullOrWhiteSpace alone would already cover the empty case tested first.
                if (String.IsNullOrEmpty(cardNumber) || String.IsNullOrWhiteSpace(cardNumber))
                    return new RuleResult(Translation.dictionary.Instance["Card number cannot be empty"]);

                if (this.CardPINFormat != null)
                {
                    if (this.AdditionalCardOrdinalNumber == 0)
                    {
                        result = new RuleResult(Translation.dictionary.Instance["Error"]);
                        throw new Exception("AdditionalCardOrdinalNumber cannot be 0");
                    }


                    //validate number with AdditionalCardOrdinalNumber
                    if (this.CardPINFormat.AdditionalCardFormats[this.AdditionalCardOrdinalNumber - 1].StrCardNumberFormat == cardNumber)
                    {
                        return new RuleResult(Translation.dictionary.Instance["This card number cannot be in use"]);
                    }
                }

                bool alreadyExists = false;
                // Unlike the converted check, every card is compared here. Any card with an empty
                // number ends validation with "cannot be empty", even when that card belongs to
                // another person.
                foreach (KantechRestPersonViewModel item in this.OKantechRestPersons)
                {
                    foreach (KantechRestCardViewModel cardFromViewModel in item.Cards)
                    {
                        //validate if the other card have the same number or the other card doesnt own the new one
                        if (String.IsNullOrEmpty(cardFromViewModel.CardNumber))
                        {
                            result = new RuleResult(Translation.dictionary.Instance["Card number cannot be empty"]);
                            throw new Exception("Card Number or Guid Card cannot be null ");
                        }

                        // A match counts as a duplicate only when it belongs to a different
                        // CardId. The flag then breaks out of both loops.
                        if (cardFromViewModel.CardNumber == this.cardNumber && cardFromViewModel.CardId != this.CardId)
                        {
                            alreadyExists = true;
                            break;
                        }
                    }

                    if (alreadyExists)
                    {
                        break;
                    }
                }

                if (alreadyExists)
                {
                    return new RuleResult(Translation.dictionary.Instance["Card number alredy exists"]);
                }

                return RuleResult.Valid;
            }
            catch (Exception error)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Error in validate CardNumber on AdditionalCards: ", error);
                if (result != null)
                    return result;
            }
            return RuleResult.Valid;

        }
    }
}
