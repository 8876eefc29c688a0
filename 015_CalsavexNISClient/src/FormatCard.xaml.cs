/*
 * Lets the user choose how card numbers are shown and which global card and PIN format applies,
 * editing a MyCardNumberPINFormat in place. The constructor fills the title and the translated
 * labels. Window_Loaded snapshots the incoming format and checks the radios that match it. Each
 * radio's Checked handler writes its choice straight into myCardFormat, building the card-number
 * mask from the radio's own label. The Save button compares against the snapshot, asks before
 * sending the format through ConnectionTools, and then closes.
 */
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    ///     Interaction logic for FormatCard.xaml
    /// </summary>
    public partial class FormatCard : ToolWindowBase
    {
        /// <summary>
        /// The object being edited: every Checked handler mutates this instance directly rather
        /// than a copy. Window_Loaded clones whatever instance is here at load time, so a different
        /// object assigned after Loaded is compared against the older snapshot.
        /// </summary>
        public MyCardNumberPINFormat myCardFormat = new MyCardNumberPINFormat();
        /// <summary>
        /// Baseline for change detection. It is replaced in Window_Loaded and again after each
        /// Save, so this initial instance only matters if the change check runs before the window
        /// loads.
        /// </summary>
        private MyCardNumberPINFormat copyOfMyCardFormat = new MyCardNumberPINFormat();

        public FormatCard()
        {
            // Must run before SetTexts, which writes into controls that InitializeComponent
            // creates.
            InitializeComponent();
            // Must run before any card-number Checked handler, because those handlers parse the
            // mask out of the Content strings set here.
            SetTexts();
        }

        /// <summary>
        /// Looks up each caption in the translation dictionary by its English key. For card-number
        /// radios, a fixed mask such as "HH:HHHH" is prefixed outside the lookup, so the label
        /// always starts with the untranslated mask and a space in every language.
        /// </summary>
        private void SetTexts()
        {
            Title = dictionary.Instance["Card format"];
            button_Cancel.Content = dictionary.Instance["Cancel"];
            lblCardNumberFormat.Content = dictionary.Instance["Card number format"];
            lblCardFormat.Content = dictionary.Instance["Global card format for KT100, KT300 and KT-400"];
            // The mask token contains no spaces, so Split(' ')[0] in the handlers yields exactly
            // "HH:HHHH" whatever the translated suffix says.
            rdbFormatHexHex.Content = "HH:HHHH " + dictionary.Instance["(Hexadecimal 24 bits)"];
            rdbFormatHexDec.Content = "HH:DDDDD " + dictionary.Instance["(Hexadecimal and Decimal 24 bits)"];
            rdbFormatOctOct6.Content = "OO:OOOOOO " + dictionary.Instance["(Octal6 24 bits)"];
            rdbFormatOctOct5.Content = "OO:OOOOO " + dictionary.Instance["(Octal5 24 bits)"];
            rdbFormatDecDec5x5.Content = "DDDDD:DDDDD " + dictionary.Instance["(Decimal 32 bits)"];
            rdbFormatHexHex4x4.Content = "HHHH:HHHH " + dictionary.Instance["(Hexadecimal 32 bits)"];
            rdbFormatHexDec4x5.Content = "HHHH:DDDDD " + dictionary.Instance["(Hexadecimal and decimal 32 bits)"];
            // For the decimal ABA radios, the mask length equals the digit count (7 through 20).
            // SetControls later reads that length back to decide which of these radios to check.
            rdbFormatDec7.Content = "DDDDDDD " + dictionary.Instance["(Decimal ABA, 7 digits)"];
            rdbFormatDec8.Content = "DDDDDDDD " + dictionary.Instance["(Decimal ABA, 8 digits)"];
            rdbFormatDec9.Content = "DDDDDDDDD " + dictionary.Instance["(Decimal ABA, 9 digits)"];
            rdbFormatDec10.Content = "DDDDDDDDDD " + dictionary.Instance["(Decimal ABA 64 bits, 10 digits)"];
            rdbFormatDec11.Content = "DDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 11 digits)"];
            rdbFormatDec12.Content = "DDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 12 digits)"];
            rdbFormatDec13.Content = "DDDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA 64 bits, 13 digits)"];
            rdbFormatDec14.Content = "DDDDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 14 digits)"];
            rdbFormatDec15.Content = "DDDDDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 15 digits)"];
            rdbFormatDec16.Content = "DDDDDDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 16 digits)"];
            rdbFormatDec17.Content = "DDDDDDDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 17 digits)"];
            rdbFormatDec18.Content = "DDDDDDDDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 18 digits)"];
            rdbFormatDec19.Content = "DDDDDDDDDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 19 digits)"];
            rdbFormatDec20.Content = "DDDDDDDDDDDDDDDDDDDD " + dictionary.Instance["(Decimal ABA, 20 digits)"];
            rdbFormatDecCorporate.Content = "DDDD:DDDDDDD " + dictionary.Instance["(Corporate 1000)"];
            rdbFormatDecDecDec.Content = "DDDD:DDDD:DDDDDD " + dictionary.Instance["(FIPS)"];
            rdbFormatDecCorporate48.Content = "DDDDDDD:DDDDDDD " +
                                              dictionary.Instance["(Corporate 1000, 48 bits)"];
            // PIN radios get fully translated captions with no mask prefix, so their handlers use
            // literal strings instead of parsing Content.
            rdbPIN5Wiegand.Content = dictionary.Instance["24-bit Wiegand card, 5-digit PIN (KT-200 default)"];
            rdbPIN5_32bits.Content = dictionary.Instance["32-bit card, 5-digit PIN"];
            rdbPIN6Wiegand.Content = dictionary.Instance["24-bit Wiegand card, 6-digit PIN"];
            rdbPIN6ABA.Content = dictionary.Instance["Up to 16 characters ABA card, 6-digit PIN"];
        }

        /// <summary>
        /// Maps the current myCardFormat onto the radio groups, one radio per group. Setting
        /// IsChecked to true raises that radio's Checked event, so any handler attached to it runs
        /// and rewrites the matching fields of myCardFormat.
        /// </summary>
        private void SetControls()
        {
            #region PIN Format

            // Three GlobalCardFormat values have their own radio. Any other value, including
            // PIN6bitwiegand32, falls through to the 6-digit Wiegand radio.
            if (myCardFormat.GlobalCardFormat == GlobalCardsFormats.PIN5BitWigand32)
                rdbPIN5_32bits.IsChecked = true;
            else if (myCardFormat.GlobalCardFormat == GlobalCardsFormats.PIN5bitWiegand24)
                rdbPIN5Wiegand.IsChecked = true;
            else if (myCardFormat.GlobalCardFormat == GlobalCardsFormats.PIN6bityABA64)
                rdbPIN6ABA.IsChecked = true;
            else rdbPIN6Wiegand.IsChecked = true;

            #endregion

            #region CardNumber Format

            // Distinct CardNumberFormat values pick their radio directly. decABA64 is shared by 14
            // radios, so the mask length decides among them: decABA64 with "000000000000" (length
            // 12) checks rdbFormatDec12. decABA64 of length 10, or of any unlisted length, and any
            // other format value all reach the final else and check rdbFormatDec10.
            if (myCardFormat.CardNumberFormat == CardsPINFormats.Hexa_Hexa)
                rdbFormatHexHex.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.Hexa_Hexa_4x4)
                rdbFormatHexHex4x4.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.Hexa_Dec)
                rdbFormatHexDec.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.Hexa_Dec_4x5)
                rdbFormatHexDec4x5.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.Oct_Oct_5x5)
                rdbFormatOctOct5.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.Oct_Oct_6x6)
                rdbFormatOctOct6.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.Dec_Dec_5x5)
                rdbFormatDecDec5x5.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.Dec_Dec_Dec)
                rdbFormatDecDecDec.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.DecCorporate1000)
                rdbFormatDecCorporate.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.DecCorporate1000_48)
                rdbFormatDecCorporate48.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 13) rdbFormatDec13.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 7) rdbFormatDec7.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 8) rdbFormatDec8.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 9) rdbFormatDec9.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 11) rdbFormatDec11.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 12) rdbFormatDec12.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 14) rdbFormatDec14.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 15) rdbFormatDec15.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 16) rdbFormatDec16.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 17) rdbFormatDec17.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 18) rdbFormatDec18.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 19) rdbFormatDec19.IsChecked = true;
            else if (myCardFormat.CardNumberFormat == CardsPINFormats.decABA64 &&
                     myCardFormat.StrCardNumberFormat.Length == 20) rdbFormatDec20.IsChecked = true;
            else rdbFormatDec10.IsChecked = true;

            #endregion
        }

        #region ElementsHasBeenChanged

        /// <summary>
        /// True when myCardFormat differs from the last snapshot, so Save only prompts when
        /// something actually changed.
        /// </summary>
        private bool ElementsHasBeenChanged
        {
            get
            {
                var blnResponse = false;

                // Any nonzero CompareTo result counts as a change; the sign is ignored.
                if (myCardFormat.CompareTo(copyOfMyCardFormat) != 0)
                    blnResponse = true;

                return blnResponse;
            }
        }

        #endregion

        #region Window_Loaded

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The snapshot is taken before SetControls on purpose. Handler rewrites triggered by
            // checking radios then count as changes whenever they alter the value. For example,
            // decABA64 with a 6-character mask falls back to rdbFormatDec10, whose handler writes
            // ten zeros, so Save will prompt.
            copyOfMyCardFormat = Cloner.CloneObject(myCardFormat);
            SetControls();
        }

        #endregion

        #region button_Cancel_Click

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without prompting or saving. Choices already written into myCardFormat by the
            // handlers are not undone here.
            DoClose();
        }

        #endregion

        #region button_Save_Click

        private void button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Checked first: in read-only mode the user is told so and the window stays open, with
            // no save attempted.
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                MessageWindow.Show(Texts.ReadOnlyMode);
                return;
            }

            // Short-circuit: the question is asked only when something changed. If the user
            // answers No, or nothing changed, the window still closes below without saving.
            if (ElementsHasBeenChanged && MessageWindow.Show(dictionary.Instance["Do you want to save changes?"], "",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                Save();

            DoClose();
        }

        #endregion

        #region ClickOnRadio

        #region rdbFormatHexHex_Checked

        /// <summary>
        /// Handler pattern shared by all card-number radios. It casts the sender to RadioButton,
        /// takes its Content as a string (which SetTexts guarantees), keeps the text before the
        /// first space and turns the placeholder letters into zeros: "HH:HHHH" becomes "00:0000".
        /// </summary>
        private void rdbFormatHexHex_Checked(object sender, RoutedEventArgs e)
        {
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0]
                .Replace("H", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.Hexa_Hexa;
        }

        #endregion

        #region rdbFormatHexDec_Checked

        private void rdbFormatHexDec_Checked(object sender, RoutedEventArgs e)
        {
            // Both placeholder letters are replaced: "HH:DDDDD" becomes "00:00000".
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0]
                .Replace("H", "0")
                .Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.Hexa_Dec;
        }

        #endregion

        #region rdbFormatDec13_Checked

        private void rdbFormatDec13_Checked(object sender, RoutedEventArgs e)
        {
            // "DDDDDDDDDDDDD" becomes thirteen zeros. Length 13 is what SetControls matches to
            // check this radio again.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0]
                .Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec10_Checked

        private void rdbFormatDec10_Checked(object sender, RoutedEventArgs e)
        {
            // Yields ten zeros. This radio is also SetControls' fallback, so any unmatched
            // card-number format reloads as this mask.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0]
                .Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbPIN5Wiegand_Checked

        private void rdbPIN5Wiegand_Checked(object sender, RoutedEventArgs e)
        {
            // PIN handlers set a fixed five- or six-zero PIN mask together with the global format.
            // They never read the label.
            myCardFormat.StrPINFormat = "00000";
            myCardFormat.GlobalCardFormat = GlobalCardsFormats.PIN5bitWiegand24;
        }

        #endregion

        #region rdbPIN5_32bits_Checked

        private void rdbPIN5_32bits_Checked(object sender, RoutedEventArgs e)
        {
            myCardFormat.StrPINFormat = "00000";
            // Same 5-digit mask as the 24-bit Wiegand choice; only GlobalCardFormat tells the two
            // apart.
            myCardFormat.GlobalCardFormat = GlobalCardsFormats.PIN5BitWigand32;
        }

        #endregion

        #region rdbPIN6Wiegand_Checked

        private void rdbPIN6Wiegand_Checked(object sender, RoutedEventArgs e)
        {
            myCardFormat.StrPINFormat = "000000";
            // PIN6bitwiegand32 has no branch of its own in SetControls; it reloads through the
            // fallback, which checks this same radio.
            myCardFormat.GlobalCardFormat = GlobalCardsFormats.PIN6bitwiegand32;
        }

        #endregion

        #region rdbPIN6ABA_Checked

        private void rdbPIN6ABA_Checked(object sender, RoutedEventArgs e)
        {
            myCardFormat.StrPINFormat = "000000";
            // PIN6bityABA64 is one of the three values SetControls maps back to a specific radio.
            myCardFormat.GlobalCardFormat = GlobalCardsFormats.PIN6bityABA64;
        }

        #endregion

        #endregion

        #region Save

        /// <summary>
        /// Persists the edited format and then refreshes the snapshot, so the change check compares
        /// against what was just saved.
        /// </summary>
        private void Save()
        {
            // Sends the live object, not a copy; later handler edits keep changing this same
            // instance.
            ConnectionTools.SaveCardFormat(myCardFormat);
            // Without this re-clone, ElementsHasBeenChanged would keep reporting the saved edits
            // as pending changes.
            copyOfMyCardFormat = Cloner.CloneObject(myCardFormat);
        }

        #endregion

        #region rdbFormatOctOct5_Checked

        private void rdbFormatOctOct5_Checked(object sender, RoutedEventArgs e)
        {
            // The letter O is replaced by the digit zero: "OO:OOOOO" becomes "00:00000".
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("O", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.Oct_Oct_5x5;
        }

        #endregion

        #region rdbFormatOctOct6_Checked

        private void rdbFormatOctOct6_Checked(object sender, RoutedEventArgs e)
        {
            // "OO:OOOOOO" becomes "00:000000". Its own enum value, Oct_Oct_6x6, separates it from
            // the 5-digit octal form.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("O", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.Oct_Oct_6x6;
        }

        #endregion

        #region rdbFormatDecDec5x5_Checked

        private void rdbFormatDecDec5x5_Checked(object sender, RoutedEventArgs e)
        {
            // "DDDDD:DDDDD" becomes "00000:00000".
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.Dec_Dec_5x5;
        }

        #endregion

        #region rdbFormatHexHex4x4_Checked

        private void rdbFormatHexHex4x4_Checked(object sender, RoutedEventArgs e)
        {
            // "HHHH:HHHH" becomes "0000:0000".
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("H", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.Hexa_Hexa_4x4;
        }

        #endregion

        #region rdbFormatHexDec4x5_Checked

        private void rdbFormatHexDec4x5_Checked(object sender, RoutedEventArgs e)
        {
            // "HHHH:DDDDD" becomes "0000:00000".
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("H", "0")
                .Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.Hexa_Dec_4x5;
        }

        #endregion

        #region rdbFormatDec7_Checked

        private void rdbFormatDec7_Checked(object sender, RoutedEventArgs e)
        {
            // Yields seven zeros. All decimal ABA radios store decABA64, so this length is the
            // only thing that records the 7-digit choice.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec8_Checked

        private void rdbFormatDec8_Checked(object sender, RoutedEventArgs e)
        {
            // Eight zeros under decABA64; SetControls matches length 8 back to this radio.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec9_Checked

        private void rdbFormatDec9_Checked(object sender, RoutedEventArgs e)
        {
            // Nine zeros under decABA64; length 9 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec11_Checked

        private void rdbFormatDec11_Checked(object sender, RoutedEventArgs e)
        {
            // Eleven zeros under decABA64; length 11 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec12_Checked

        private void rdbFormatDec12_Checked(object sender, RoutedEventArgs e)
        {
            // Twelve zeros under decABA64; length 12 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec14_Checked

        private void rdbFormatDec14_Checked(object sender, RoutedEventArgs e)
        {
            // Fourteen zeros under decABA64; length 14 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec15_Checked

        private void rdbFormatDec15_Checked(object sender, RoutedEventArgs e)
        {
            // Fifteen zeros under decABA64; length 15 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec16_Checked

        private void rdbFormatDec16_Checked(object sender, RoutedEventArgs e)
        {
            // Sixteen zeros under decABA64; length 16 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec17_Checked

        private void rdbFormatDec17_Checked(object sender, RoutedEventArgs e)
        {
            // Seventeen zeros under decABA64; length 17 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec18_Checked

        private void rdbFormatDec18_Checked(object sender, RoutedEventArgs e)
        {
            // Eighteen zeros under decABA64; length 18 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec19_Checked

        private void rdbFormatDec19_Checked(object sender, RoutedEventArgs e)
        {
            // Nineteen zeros under decABA64; length 19 identifies this radio on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDec20_Checked

        private void rdbFormatDec20_Checked(object sender, RoutedEventArgs e)
        {
            // Twenty zeros under decABA64, the longest mask SetControls matches.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.decABA64;
        }

        #endregion

        #region rdbFormatDecCorporate_Checked

        private void rdbFormatDecCorporate_Checked(object sender, RoutedEventArgs e)
        {
            // "DDDD:DDDDDDD" becomes "0000:0000000". Its own enum value, not its length,
            // identifies it on reload.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.DecCorporate1000;
        }

        #endregion

        #region rdbFormatDecDecDec_Checked

        private void rdbFormatDecDecDec_Checked(object sender, RoutedEventArgs e)
        {
            // "DDDD:DDDD:DDDDDD" becomes "0000:0000:000000", the only mask with two separators.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.Dec_Dec_Dec;
        }

        #endregion

        #region rdbFormatDecCorporate48_Checked

        private void rdbFormatDecCorporate48_Checked(object sender, RoutedEventArgs e)
        {
            // "DDDDDDD:DDDDDDD" becomes "0000000:0000000". DecCorporate1000_48 keeps it separate
            // from the shorter Corporate 1000 mask.
            myCardFormat.StrCardNumberFormat = ((string)((RadioButton)sender).Content).Split(' ')[0].Replace("D", "0");
            myCardFormat.CardNumberFormat = CardsPINFormats.DecCorporate1000_48;
        }

        #endregion
    }
}
