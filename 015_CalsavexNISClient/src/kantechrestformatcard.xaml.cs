/*
 * Lets a user choose a global card and PIN format plus a card number format for each of five
 * additional card slots, and save them. The constructor fills five combo boxes with the same
 * display strings, and the caller must put the model to edit into myCardsFormat before the Loaded
 * event. On Loaded, a clone of myCardsFormat becomes the baseline and SetControls copies the model
 * into the radio buttons and combo boxes while IsLoadingElements keeps the combo handlers idle.
 * After that, radio handlers write the PIN pattern and global format straight into the model. Each
 * combo change rebuilds its slot entry from the chosen display string. Save compares the model
 * with the baseline, asks for confirmation, sends it through ConnectionTools and retakes the
 * baseline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

// ReSharper disable once CheckNamespace
namespace Calsavex.NIS.Client
{
    public partial class KantechRestFormatCard : ToolWindowBase
    {
        /// <summary>
        /// Stays true from construction until SetControls finishes, so the five SelectionChanged
        /// handlers ignore the selections SetComboBoxValues makes while the controls are filled
        /// from the model; once it is false, every combo change rewrites the matching slot entry in
        /// myCardsFormat.
        /// </summary>
        public bool IsLoadingElements = false;
        /// <summary>
        /// Working model, edited in place by the radio and combo handlers and sent by Save. It must
        /// hold the format to edit before the Loaded event, because that is when it is cloned and
        /// read into the controls. Its AdditionalCardFormats list must already hold an entry for
        /// each slot, since UpdateCardListFormat only replaces entries and never adds one.
        /// </summary>
        public MyKantechRestCardNumberPINFormat myCardsFormat = new MyKantechRestCardNumberPINFormat();
        /// <summary>
        /// Baseline that ElementsHasBeenChanged compares myCardsFormat against; taken on Loaded and
        /// retaken after each Save, so a state that has just been saved no longer counts as
        /// changed.
        /// </summary>
        private MyKantechRestCardNumberPINFormat copyOfMyCardListFormat = new MyKantechRestCardNumberPINFormat();

        /// <summary>
        /// Display strings shared by all five combo boxes, each a pattern of H, D or O characters,
        /// one space, then a translated description. SetComboBoxValues and
        /// GetNewAdditionalcardFormat rebuild these exact strings to match a selection, so any
        /// change to an entry here must be made in all three places.
        /// </summary>
        private List<string> AvaliableFormats = new List<string>();


        /// <summary>
        /// Builds the XAML controls and fills captions and combo items; the model is not read here,
        /// so no combo has a selection until Loaded runs SetControls.
        /// </summary>
        public KantechRestFormatCard()
        {
            InitializeComponent();
            // Set before any selection can be made, so that no SelectionChanged handler touches
            // myCardsFormat during setup.
            IsLoadingElements = true;

            SetText();
        }

        /// <summary>
        /// Applies translated captions and builds the combo item list. The descriptions come from
        /// the translation dictionary, so the item strings depend on the current language. The
        /// comparisons elsewhere repeat the same lookups and therefore match only while the
        /// dictionary returns the same text it returned here.
        /// </summary>
        private void SetText()
        {
            Title = Translation.dictionary.Instance["Card format"];

            button_Cancel.Content = Translation.dictionary.Instance["Cancel"];

            Card1_label.Content = Translation.dictionary.Instance["Card"] + " # 1";
            Card2_label.Content = Translation.dictionary.Instance["Card"] + " # 2";
            Card3_label.Content = Translation.dictionary.Instance["Card"] + " # 3";
            Card4_label.Content = Translation.dictionary.Instance["Card"] + " # 4";
            Card5_label.Content = Translation.dictionary.Instance["Card"] + " # 5";

            lblCardNumberFormat.Content = Translation.dictionary.Instance["Card number format"];
            lblCardFormat.Content = Translation.dictionary.Instance["Global card format for KT100, KT300 and KT-400"];

            // Twenty-four entries in display order. The prefix up to the first space is the
            // pattern that GetNewAdditionalcardFormat turns into StrCardNumberFormat by replacing
            // its letters with zeros; for example "HH:DDDDD" becomes "00:00000".
            AvaliableFormats.Add("HH:HHHH " + Translation.dictionary.Instance["(Hexadecimal 24 bits)"]);
            AvaliableFormats.Add("HH:DDDDD " + Translation.dictionary.Instance["(Hexadecimal and Decimal 24 bits)"]);
            AvaliableFormats.Add("OO:OOOOOO " + Translation.dictionary.Instance["(Octal6 24 bits)"]);
            AvaliableFormats.Add("OO:OOOOO " + Translation.dictionary.Instance["(Octal5 24 bits)"]);
            AvaliableFormats.Add("DDDDD:DDDDD " + Translation.dictionary.Instance["(Decimal 32 bits)"]);
            AvaliableFormats.Add("HHHH:HHHH " + Translation.dictionary.Instance["(Hexadecimal 32 bits)"]);
            AvaliableFormats.Add("HHHH:DDDDD " + Translation.dictionary.Instance["(Hexadecimal and decimal 32 bits)"]);
            AvaliableFormats.Add("DDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 7 digits)"]);
            AvaliableFormats.Add("DDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 8 digits)"]);
            AvaliableFormats.Add("DDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 9 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA 64 bits, 10 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 11 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 12 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA 64 bits, 13 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 14 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 15 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 16 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 17 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 18 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 19 digits)"]);
            AvaliableFormats.Add("DDDDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 20 digits)"]);
            AvaliableFormats.Add("DDDD:DDDDDDD " + Translation.dictionary.Instance["(Corporate 1000)"]);
            AvaliableFormats.Add("DDDD:DDDD:DDDDDD " + Translation.dictionary.Instance["(FIPS)"]);
            AvaliableFormats.Add("DDDDDDD:DDDDDDD " + Translation.dictionary.Instance["(Corporate 1000, 48 bits)"]);

            // Every combo receives every string in the same order, so all five slots offer
            // identical choices.
            foreach (string str in AvaliableFormats)
            {
                cbCard1Format.Items.Add(str);
                cbCard2Format.Items.Add(str);
                cbCard3Format.Items.Add(str);
                cbCard4Format.Items.Add(str);
                cbCard5Format.Items.Add(str);
            }

            // Captions for the four global choices; the matching Checked handlers further down set
            // the PIN pattern and GlobalCardFormat for each one.
            rdbPIN5Wiegand.Content = Translation.dictionary.Instance["24-bit Wiegand card, 5-digit PIN (KT-200 default)"];
            rdbPIN5_32bits.Content = Translation.dictionary.Instance["32-bit card, 5-digit PIN"];
            rdbPIN6Wiegand.Content = Translation.dictionary.Instance["24-bit Wiegand card, 6-digit PIN"];
            rdbPIN6ABA.Content = Translation.dictionary.Instance["Up to 16 characters ABA card, 6-digit PIN"];
        }

        /// <summary>
        /// Selects the combo entry that matches a slot's stored format. Every format except
        /// KantechFormat5 maps to exactly one entry by its enum value alone. KantechFormat5 covers
        /// every Decimal ABA length, so its entry is chosen by the length of StrCardNumberFormat:
        /// "0000000" has length 7 and selects the 7-digit entry. A length of 10, a length not
        /// listed, or an enum value not tested all fall through to the 10-digit entry at the end.
        /// </summary>
        private void SetComboBoxValues(ComboBox cb, MyKantechRestAdditionalCardFormat myCardFormat)
        {
            // Each branch sets SelectedValue to a string that is built exactly like its
            // AvaliableFormats entry, so the combo finds the item by equal text, and then returns
            // so later branches cannot override it.
            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat0) //Hexadecimal 24 bits
            {
                cb.SelectedValue = "HH:HHHH " + Translation.dictionary.Instance["(Hexadecimal 24 bits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat1) //Hexadecimal 64 bits
            {
                cb.SelectedValue = "HHHH:HHHH:HHHH:HHHH " + Translation.dictionary.Instance["(Hexadecimal 64 bits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat11) //Hexadecimal 32 bits
            {
                cb.SelectedValue = "HHHH:HHHH " + Translation.dictionary.Instance["(Hexadecimal 32 bits)"];
                return;
            }
            
            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat2) //Hexadecimal and Decimal 24 bits
            {
                cb.SelectedValue = "HH:DDDDD " + Translation.dictionary.Instance["(Hexadecimal and Decimal 24 bits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat10) //Hexadecimal and decimal 32 bits
            {
                cb.SelectedValue = "HHHH:DDDDD " + Translation.dictionary.Instance["(Hexadecimal and decimal 32 bits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat3) //Octal5 24 bits
            {
                cb.SelectedValue = "OO:OOOOO " + Translation.dictionary.Instance["(Octal5 24 bits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat7) //Octal6 24 bits
            {
                cb.SelectedValue = "OO:OOOOOO " + Translation.dictionary.Instance["(Octal6 24 bits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat4) //Decimal 32 bits
            {
                cb.SelectedValue = "DDDDD:DDDDD " + Translation.dictionary.Instance["(Decimal 32 bits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat6)
            {
                cb.SelectedValue = "DDDD:DDDD:DDDDDD " + Translation.dictionary.Instance["(FIPS)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat8)
            {
                cb.SelectedValue = "DDDD:DDDDDDD " + Translation.dictionary.Instance["(Corporate 1000)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat9)
            {
                cb.SelectedValue = "DDDDDDD:DDDDDDD " + Translation.dictionary.Instance["(Corporate 1000, 48 bits)"];
                return;
            }

            // From here on the enum value alone cannot tell the entries apart and the pattern
            // length decides. The lengths are not tested in numeric order, but each branch tests a
            // different length, so the order does not change the result.
            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 13)
            {
                cb.SelectedValue = "DDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA 64 bits, 13 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 7)
            {
                cb.SelectedValue = "DDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 7 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 8)
            {
                cb.SelectedValue = "DDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 8 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 9)
            {
                cb.SelectedValue = "DDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 9 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 11)
            {
                cb.SelectedValue = "DDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 11 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 12)
            {
                cb.SelectedValue = "DDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 12 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 14)
            {
                cb.SelectedValue = "DDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 14 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 15)
            {
                cb.SelectedValue = "DDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 15 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 16)
            {
                cb.SelectedValue = "DDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 16 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 17)
            {
                cb.SelectedValue = "DDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 17 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 18)
            {
                cb.SelectedValue = "DDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 18 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 19)
            {
                cb.SelectedValue = "DDDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 19 digits)"];
                return;
            }

            if (myCardFormat.CardNumberFormat == CardsPINFormats.KantechFormat5 && myCardFormat.StrCardNumberFormat.Length == 20)
            {
                cb.SelectedValue = "DDDDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 20 digits)"];
                return;
            }

            // Fallback, reached for KantechFormat5 with length 10 and for every combination not
            // matched above, so the combo is set to this entry rather than left unchanged.
            cb.SelectedValue = "DDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA 64 bits, 10 digits)"];
        }

        /// <summary>
        /// Copies myCardsFormat into the controls, checking one radio button for the global format
        /// and selecting an entry in each slot's combo. It then clears IsLoadingElements so that
        /// later user changes reach the model.
        /// </summary>
        private void SetControls()
        {
            List<MyKantechRestAdditionalCardFormat> myKantechRestAdditionalCardFormats = myCardsFormat.AdditionalCardFormats;

            // Kantech_Wiegand_48bits and any value not tested here fall to the else branch and
            // check rdbPIN6Wiegand, whose handler stores Kantech_Wiegand_48bits.
            if (myCardsFormat.GlobalCardFormat == GlobalCardsFormats.Kantech_32bits) //32bits
            {
                rdbPIN5_32bits.IsChecked = true;
            }
            else if (myCardsFormat.GlobalCardFormat == GlobalCardsFormats.Kantech_Wiegand_24bits) //24bits
            {
                rdbPIN5Wiegand.IsChecked = true;
            }
            else if (myCardsFormat.GlobalCardFormat == GlobalCardsFormats.Kantech_Wiegand_ABA) //ABA
            {
                rdbPIN6ABA.IsChecked = true;
            }
            else
            {
                rdbPIN6Wiegand.IsChecked = true;
            }

            // Entries are routed by AdditionalCardOrdinalNumber. Ordinals outside 1 to 5 are
            // skipped, and if two entries share an ordinal the later one decides that combo's
            // selection. A slot with no entry keeps no selection.
            foreach (MyKantechRestAdditionalCardFormat myKntechAdditional in myKantechRestAdditionalCardFormats)
            {
                if (myKntechAdditional.AdditionalCardOrdinalNumber == 1)
                {
                    SetComboBoxValues(cbCard1Format, myKntechAdditional);
                    continue;
                }

                if (myKntechAdditional.AdditionalCardOrdinalNumber == 2)
                {
                    SetComboBoxValues(cbCard2Format, myKntechAdditional);
                    continue;
                }

                if (myKntechAdditional.AdditionalCardOrdinalNumber == 3)
                {
                    SetComboBoxValues(cbCard3Format, myKntechAdditional);
                    continue;
                }

                if (myKntechAdditional.AdditionalCardOrdinalNumber == 4)
                {
                    SetComboBoxValues(cbCard4Format, myKntechAdditional);
                    continue;
                }

                if (myKntechAdditional.AdditionalCardOrdinalNumber == 5)
                {
                    SetComboBoxValues(cbCard5Format, myKntechAdditional);
                    continue;
                }
            }

            // Cleared only after all programmatic selections are made, so the SelectionChanged
            // events they raise did not rewrite the model. Clearing it earlier would replace each
            // loaded slot entry with a new one rebuilt from its display string.
            IsLoadingElements = false;
        }

        /// <summary>
        /// Turns a combo display string back into a new slot entry carrying the given ordinal. The
        /// pattern before the first space becomes StrCardNumberFormat with its letters replaced by
        /// zeros, and the matched entry decides CardNumberFormat. Example: the 12-digit Decimal ABA
        /// string gives "000000000000" (length 12) and KantechFormat5, which SetComboBoxValues maps
        /// back to the same entry.
        /// </summary>
        private MyKantechRestAdditionalCardFormat GetNewAdditionalcardFormat(long additional, string value)
        {
            MyKantechRestAdditionalCardFormat cardFormat = new MyKantechRestAdditionalCardFormat();

            cardFormat.AdditionalCardOrdinalNumber = additional;

            //*******************************************************
            if (value == "HH:HHHH " + Translation.dictionary.Instance["(Hexadecimal 24 bits)"]) //Hexadecimal 24 bits
            {
                // Split on the first space drops the translated description, so the stored pattern
                // does not depend on the language: "HH:HHHH" becomes "00:0000".
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("H", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat0;
                return cardFormat;
            }
            //*******************************************************
            if (value == "HHHH:HHHH:HHHH:HHHH " + Translation.dictionary.Instance["(Hexadecimal 64 bits)"]) //Hexadecimal 64 bits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("H", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat1;
                return cardFormat;
            }
            //*******************************************************
            if (value == "HHHH:HHHH " + Translation.dictionary.Instance["(Hexadecimal 32 bits)"]) //Hexadecimal 32 bits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("H", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat11;
                return cardFormat;
            }
            //*******************************************************
            if (value == "HH:DDDDD " + Translation.dictionary.Instance["(Hexadecimal and Decimal 24 bits)"]) //Hexadecimal and Decimal 24 bits
            {
                // This pattern mixes two letters, so both are replaced: "HH:DDDDD" becomes
                // "00:00000".
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("H", "0").Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat2;
                return cardFormat;
            }
            //*******************************************************
            if (value == "HHHH:DDDDD " + Translation.dictionary.Instance["(Hexadecimal and decimal 32 bits)"]) //Hexadecimal and decimal 32 bits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("H", "0").Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat10;
                return cardFormat;
            }
            //*******************************************************
            if (value == "OO:OOOOO " + Translation.dictionary.Instance["(Octal5 24 bits)"]) //Octal5 24 bits
            {
                // Octal patterns use the letter O, which is replaced here by the digit zero:
                // "OO:OOOOO" becomes "00:00000".
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("O", "0");
                // This is the same "00:00000" that the hexadecimal-and-decimal 24-bit entry
                // produces; only CardNumberFormat tells them apart, which is why SetComboBoxValues
                // matches these formats by enum value and not by pattern.
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat3;
                return cardFormat;
            }
            //*******************************************************
            if (value == "OO:OOOOOO " + Translation.dictionary.Instance["(Octal6 24 bits)"]) //Octal6 24 bits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("O", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat7;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDD:DDDDD " + Translation.dictionary.Instance["(Decimal 32 bits)"]) //Decimal 32 bits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat4;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDD:DDDD:DDDDDD " + Translation.dictionary.Instance["(FIPS)"])
            {
                // "DDDD:DDDD:DDDDDD" becomes "0000:0000:000000"; the three groups of digits are
                // kept as separate groups in the stored pattern.
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat6;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDD:DDDDDDD " + Translation.dictionary.Instance["(Corporate 1000)"])
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat8;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDD:DDDDDDD " + Translation.dictionary.Instance["(Corporate 1000, 48 bits)"])
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat9;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA 64 bits, 13 digits)"]) //Decimal ABA, 13 digits
            {
                // Every Decimal ABA entry shares KantechFormat5, so the digit count of
                // StrCardNumberFormat is the only record of which one was chosen;
                // SetComboBoxValues reads it back by length, here 13.
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 7 digits)"]) //Decimal ABA, 7 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 8 digits)"]) //Decimal ABA, 8 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 9 digits)"]) //Decimal ABA, 9 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 11 digits)"]) //Decimal ABA, 11 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 12 digits)"]) //Decimal ABA, 12 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 14 digits)"]) //Decimal ABA, 14 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 15 digits)"]) //Decimal ABA, 15 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 16 digits)"]) //Decimal ABA, 16 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 17 digits)"]) //Decimal ABA, 17 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 18 digits)"]) //Decimal ABA, 18 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 19 digits)"]) //Decimal ABA, 19 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDDDDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA, 20 digits)"]) //Decimal ABA, 20 digits
            {
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            //*******************************************************
            if (value == "DDDDDDDDDD " + Translation.dictionary.Instance["(Decimal ABA 64 bits, 10 digits)"]) //Decimal ABA, 10 digits
            {
                // Gives "0000000000", length 10, which SetComboBoxValues does not test and reaches
                // through its fallback.
                cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
                cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
                return cardFormat;
            }
            // if nothing is selected...
            cardFormat.StrCardNumberFormat = value.Split(' ')[0].Replace("D", "0");
            // Fallback for a string that matched none of the entries: the pattern before the first
            // space still has D replaced by zeros and the slot is marked KantechFormat5, so
            // SetComboBoxValues later picks an entry by that pattern's length or uses the 10-digit
            // default.
            cardFormat.CardNumberFormat = CardsPINFormats.KantechFormat5;
            return cardFormat;
        }

        /// <summary>
        /// Runs when the window has loaded. The clone taken here is what ElementsHasBeenChanged
        /// compares against, and it is taken before SetControls runs, so anything written to
        /// myCardsFormat from then on counts as a change.
        /// </summary>
        private void ToolWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            //make a copy of the card format
            copyOfMyCardListFormat = Cloner.CloneObject(myCardsFormat);

            SetControls();
        }

        /// <summary>
        /// Closes without calling Save and without restoring the baseline; edits the handlers have
        /// already written into myCardsFormat are not undone here.
        /// </summary>
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Tested first, so in read-only mode the window stays open and nothing is compared or
            // saved.
            if (ClientMethods.CheckServerReadOnlyMode.Invoke())
            {
                MessageWindow.Show(Translation.Texts.ReadOnlyMode);
                return;
            }

            // The user is asked only when the model differs from the baseline. Whatever the
            // answer, the window closes afterwards, so answering No discards the chance to save in
            // this window.
            if (ElementsHasBeenChanged)
            {
                if (MessageWindow.Show(Translation.dictionary.Instance["Do you want to save changes?"], "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Save();
                }
            }

            DoClose();
        }

        /// <summary>
        /// Each radio handler sets the PIN pattern and global format as a pair: five zeros for the
        /// 24-bit Wiegand and 32-bit choices, six zeros for the 48-bit Wiegand and ABA choices.
        /// They do not check IsLoadingElements, so they write to the model even during loading.
        /// </summary>
        private void rdbPIN5Wiegand_Checked(object sender, RoutedEventArgs e)
        {
            myCardsFormat.StrPINFormat = "00000";
            myCardsFormat.GlobalCardFormat = GlobalCardsFormats.Kantech_Wiegand_24bits;
        }

        private void rdbPIN5_32bits_Checked(object sender, RoutedEventArgs e)
        {
            myCardsFormat.StrPINFormat = "00000";
            myCardsFormat.GlobalCardFormat = GlobalCardsFormats.Kantech_32bits;
        }

        /// <summary>
        /// Stores Kantech_Wiegand_48bits, the value that SetControls handles through its else
        /// branch.
        /// </summary>
        private void rdbPIN6Wiegand_Checked(object sender, RoutedEventArgs e)
        {
            myCardsFormat.StrPINFormat = "000000";
            myCardsFormat.GlobalCardFormat = GlobalCardsFormats.Kantech_Wiegand_48bits;
        }

        private void rdbPIN6ABA_Checked(object sender, RoutedEventArgs e)
        {
            myCardsFormat.StrPINFormat = "000000";
            myCardsFormat.GlobalCardFormat = GlobalCardsFormats.Kantech_Wiegand_ABA;
        }

        /// <summary>
        /// Sorts the slot list, sends the model, then retakes the baseline, in that order.
        /// </summary>
        private void Save()
        {
            // UpdateCardListFormat appends replacements at the end, so after edits the list can be
            // out of slot order; sorting by ordinal restores that order before sending. OrderBy is
            // stable, so entries with equal ordinals keep their relative order.
            myCardsFormat.AdditionalCardFormats = myCardsFormat.AdditionalCardFormats.OrderBy(x => x.AdditionalCardOrdinalNumber).ToList();
            
            // The baseline is retaken only after this call returns. If it throws, the old baseline
            // stays and the model still counts as changed.
            ConnectionTools.SaveKantechRestCardFormat(myCardsFormat);

            //overwrite the cloned copy of the card format for comparison purposes
            copyOfMyCardListFormat = Cloner.CloneObject(myCardsFormat);
        }

        /// <summary>
        /// Replaces the first entry whose ordinal equals additional with newFormat by removing the
        /// old object and appending the new one, so the list order changes. When no entry has that
        /// ordinal, FirstOrDefault returns null, nothing is added, and the selection is not stored
        /// in the model.
        /// </summary>
        private void UpdateCardListFormat(long additional, MyKantechRestAdditionalCardFormat newFormat)
        {
            MyKantechRestAdditionalCardFormat oldAdditionalCardFormat = myCardsFormat.AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber == additional).FirstOrDefault();

            if (oldAdditionalCardFormat != null)
            {
                myCardsFormat.AdditionalCardFormats.Remove(oldAdditionalCardFormat);
                myCardsFormat.AdditionalCardFormats.Add(newFormat);
            }
        }

        /// <summary>
        /// Each combo handler pairs its own fixed slot number, 1 to 5, with the selected display
        /// string and replaces that slot's entry; while IsLoadingElements is true the handlers do
        /// nothing.
        /// </summary>
        private void cbCard1Format_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoadingElements)
            {
                // SelectedValue holds one of the AvaliableFormats strings, which
                // GetNewAdditionalcardFormat matches against the same translated texts.
                MyKantechRestAdditionalCardFormat cardFormat = GetNewAdditionalcardFormat(1, (string)((ComboBox)sender).SelectedValue);

                UpdateCardListFormat(1, cardFormat);
            }
        }

        private void cbCard2Format_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoadingElements)
            {
                MyKantechRestAdditionalCardFormat cardFormat = GetNewAdditionalcardFormat(2, (string)((ComboBox)sender).SelectedValue);

                UpdateCardListFormat(2, cardFormat);
            }
        }

        private void cbCard3Format_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoadingElements)
            {
                MyKantechRestAdditionalCardFormat cardFormat = GetNewAdditionalcardFormat(3, (string)((ComboBox)sender).SelectedValue);

                UpdateCardListFormat(3, cardFormat);
            }
        }

        private void cbCard4Format_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoadingElements)
            {
                MyKantechRestAdditionalCardFormat cardFormat = GetNewAdditionalcardFormat(4, (string)((ComboBox)sender).SelectedValue);

                UpdateCardListFormat(4, cardFormat);
            }
        }

        private void cbCard5Format_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoadingElements)
            {
                MyKantechRestAdditionalCardFormat cardFormat = GetNewAdditionalcardFormat(5, (string)((ComboBox)sender).SelectedValue);

                UpdateCardListFormat(5, cardFormat);
            }
        }

        /// <summary>
        /// True when CompareTo reports that the working model differs from the baseline. What
        /// counts as a difference is decided by CompareTo on the format type, so a field it ignores
        /// is not seen as a change.
        /// </summary>
        private bool ElementsHasBeenChanged
        {
            get
            {
                bool isDifferent = false;

                if (myCardsFormat.CompareTo(copyOfMyCardListFormat) != 0)
                {
                    isDifferent = true;
                }

                return isDifferent;
            }
        }
    }
}
