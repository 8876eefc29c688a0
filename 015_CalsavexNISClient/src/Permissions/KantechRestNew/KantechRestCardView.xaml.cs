/*
 * Code-behind for a card-entry view that edits fixed-width card numbers in overwrite mode, one
 * character per keystroke, and highlights whichever input has focus. Each PreviewKeyDown handler
 * gets the caret and text from PrepareTextBox, looks up the matching card format on the
 * KantechRestCardViewModel held in DataContext, and passes the key to HandleFormats. HandleFormats
 * sends it to a hex, decimal, octal or mixed filter; an accepted key is written over the current
 * character by ReplaceChar, and every other key except Left, Right and Tab is swallowed. The two
 * card-number boxes feed each other through KantechRestHelper conversions, and the focus handlers
 * share one saved brush.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Helpers;

using Utilities;

namespace Calsavex.NIS.Client.Permissions.KantechRestNew
{
    public partial class KantechRestCardView
    {
        #region - Ctor and Data -

        /// <summary>
        /// Holds the brush a control had before it got focus, so its LostFocus handler can put it
        /// back. All control types share this one field, so for each control the save and the
        /// restore must come as a pair; a save by another control in between would make this
        /// control restore the later brush.
        /// </summary>
        private Brush oldBorderBrush;

        public KantechRestCardView()
        {
            InitializeComponent();
        }

        #endregion - Ctor and Data -

        #region - Events handling -

        /// <summary>
        /// For check boxes the Background, not the border, is swapped for green. The control is
        /// taken from e.Source, so the wrapper handlers below can pass their own event args
        /// straight through.
        /// </summary>
        private void CheckBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var source = e.Source as CheckBox;
            oldBorderBrush = source.Background;
            source.Background = Brushes.Green;
        }

        /// <summary>
        /// Restores whatever CheckBoxGotFocus saved last.
        /// </summary>
        private void CheckBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var source = e.Source as CheckBox;
            source.Background = oldBorderBrush;
        }

        /// <summary>
        /// Same save-and-highlight pattern as for text boxes, using the TimeControl's BorderBrush.
        /// </summary>
        private void TimeControlGotFocus(object sender, RoutedEventArgs e)
        {
            var source = e.Source as Controls.TimeControl;
            oldBorderBrush = source.BorderBrush;
            source.BorderBrush = Brushes.Green;
        }

        private void TimeControlLostFocus(object sender, RoutedEventArgs e)
        {
            var source = e.Source as Controls.TimeControl;
            source.BorderBrush = oldBorderBrush;
        }

        private void chkBoxUseEndDate_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void chkBoxUseEndDate_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Forwards to the shared check box highlight so that this box behaves like the other
        /// focusable inputs.
        /// </summary>
        private void chkBoxUseEndDate_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxGotFocus(sender, e);
        }

        private void chkBoxUseEndDate_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        /// <summary>
        /// Saves the text box's border brush into the shared field before painting it green;
        /// TextBoxLostFocus reverses this.
        /// </summary>
        private void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var source = e.Source as TextBox;
            oldBorderBrush = source.BorderBrush;
            source.BorderBrush = Brushes.Green;
        }

        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var source = e.Source as TextBox;
            source.BorderBrush = oldBorderBrush;
        }

        private void timeControlFrom_DateChanged(object sender, CalendarDateChangedEventArgs e)
        {

        }

        private void timeControlFrom_GotFocus(object sender, RoutedEventArgs e)
        {
            TimeControlGotFocus(sender, e);
        }

        private void timeControlFrom_LostFocus(object sender, RoutedEventArgs e)
        {
            TimeControlLostFocus(sender, e);
        }

        private void textBoxCardNumber_Value_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxGotFocus(sender, e);
        }

        private void textBoxCardNumber_Value_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBoxLostFocus(sender, e);
        }

        /// <summary>
        /// Filters keystrokes in the card-number box so that only characters valid for the selected
        /// additional card format can overwrite the existing text.
        /// </summary>
        private void TextBox_CardNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Tab is let through before any filtering, because the format handlers mark every
                // key they do not accept as handled, and that would block focus navigation.
                if (e.Key == Key.Tab)
                    return;

                // Gets the caret position, the text before the key and the key's converted name,
                // and nudges the caret past an adjacent colon when the key is Left or Right.
                PrepareTextBox(sender, out string strKey, out int pos, out string lastText, e);

                // The format is chosen by matching AdditionalCardOrdinalNumber between the view
                // model and its card PIN format's list of additional formats; FirstOrDefault takes
                // the first match.
                MyKantechRestAdditionalCardFormat format = ((KantechRestCardViewModel)DataContext).
                    CardPINFormat.AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber ==
                    ((KantechRestCardViewModel)DataContext).AdditionalCardOrdinalNumber).FirstOrDefault();

                // Passes the named text box itself rather than sender, along with the format kind
                // and the format string, whose length caps the positions that can be typed over.
                HandleFormats(textBoxCardNumber_Value, format.CardNumberFormat,
                    format.StrCardNumberFormat, strKey, pos, lastText, e);

                // When ConversionHexToDec17 is set, the view model's CardNumber is converted with
                // ConvertDec17toHex64, padded with PadLeftZeros to 16 characters and handed to
                // DivideHex with 4, and the result is stored as ConvertedCardNumber so the second
                // box follows the first.
                if (((KantechRestCardViewModel)DataContext).ConversionHexToDec17)
                {
                    ((KantechRestCardViewModel)DataContext).ConvertedCardNumber = KantechRestHelper.DivideHex(
                        KantechRestHelper.PadLeftZeros(KantechRestHelper.ConvertDec17toHex64(
                        ((KantechRestCardViewModel)DataContext).CardNumber), 16), 4);
                }
            }
            catch (Exception ex)
            {
                // Any failure in lookup, conversion or editing is logged and not rethrown, so a
                // bad keystroke never escapes the key handler.
                LogsTools.AddErrorToFileWithInnerExceptions("CardNumberKey_Down: ", ex);
            }
        }

        /// <summary>
        /// Sets all three out values before any early return, so callers can always use them.
        /// </summary>
        private void PrepareTextBox(object sender, out string strKey, out int pos, out string lastText, KeyEventArgs e)
        {
            // The selection is collapsed to zero so an edit only ever touches the one character at
            // the caret.
            pos = ((TextBox)sender).SelectionStart;
            ((TextBox)sender).SelectionLength = 0;
            lastText = ((TextBox)sender).Text;

            // nextPos is clamped to the last index and prevPos to 0, keeping the Substring calls
            // below at the text's ends; for "12:34" with the caret at 5, nextPos becomes 4.
            int nextPos = pos + 1;
            if (nextPos > lastText.Length - 1)
                nextPos = lastText.Length - 1;
            int prevPos = pos - 1;
            if (prevPos < 0)
                prevPos = 0;

            // strKey is the converter's text for the key; the filters only look at its first
            // character, which is why number-pad keys are mapped to digits separately.
            KeyConverter kc = new KeyConverter();
            strKey = kc.ConvertToString(e.Key);

            // If the character to the left is a colon, the caret is first moved onto it; the key
            // is not marked handled, so the text box's own Left move that follows steps over the
            // colon in one press.
            if (e.Key == Key.Left)
            {
                if (lastText.Substring(prevPos, 1) == ":")
                {
                    ((TextBox)sender).SelectionStart = prevPos;
                    return;
                }
            }

            // Mirror of the Left case: with "12:34" and the caret at 1, nextPos 2 holds a colon,
            // so the caret is set to 2 and the normal Right move then lands it at 3.
            if (e.Key == Key.Right)
            {
                if (lastText.Substring(nextPos, 1) == ":")
                {
                    ((TextBox)sender).SelectionStart = nextPos;
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Sends each format kind to its character filter. A kind that matches no case leaves the
        /// key unhandled, so the text box then treats it as normal input.
        /// </summary>
        private void HandleFormats(object sender, CardsPINFormats cardPINFormat,
            string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            switch (cardPINFormat)
            {
                case CardsPINFormats.Hex: // H
                case CardsPINFormats.Hex24: // Hexadecimal 24 - H
                case CardsPINFormats.WiegandHexadecimal444: // W HC
                    {
                        HandleHexFormat(sender, strFormat, strKey, pos, lastText, e);
                        break;
                    }
                case CardsPINFormats.HexDec: // P D
                case CardsPINFormats.Dec32bitHexadecimal32: // Dec. 32-bit H32 - P D
                    {
                        HandleHexDecFormat(sender, strFormat, strKey, pos, lastText, e);
                        break;
                    }
                case CardsPINFormats.Oct: // P C
                case CardsPINFormats.Dec37:
                    {
                        HandleOctFormat(sender, strFormat, strKey, pos, lastText, e);
                        break;
                    }
                case CardsPINFormats.RemoteCode: // D
                case CardsPINFormats.Paradox: // Paradox - PD
                case CardsPINFormats.WiegandDec44_26bit: // W D
                case CardsPINFormats.Tecom26: // Tecom 26 - TC
                case CardsPINFormats.FormateDec: // Formatted Dec
                    {
                        HandleDecFormat(sender, strFormat, strKey, pos, lastText, e);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns true for keys that must never be taken as a typed character. The names of
        /// several of them, such as those of Backspace, Delete, End, Caps Lock, Add and the
        /// function keys, start with a letter from A to F and would otherwise pass the hex test on
        /// their first character. Because the filters reject these keys, editing keys like
        /// Backspace and Delete are swallowed too, which keeps the text at its fixed length.
        /// </summary>
        private bool IsImportantKey(KeyEventArgs e)
        {
            bool importantKey;

            // 1. General keyboard

            if (e.Key == Key.Capital)
                importantKey = true;
            else if (e.Key == Key.LeftCtrl)
                importantKey = true;
            else if (e.Key == Key.LeftAlt)
                importantKey = true;
            else if (e.Key == Key.RightAlt)
                importantKey = true;
            else if (e.Key == Key.RightCtrl)
                importantKey = true;
            else if (e.Key == Key.End)
                importantKey = true;
            else if (e.Key == Key.Return)
                importantKey = true;
            else if (e.Key == Key.Back)
                importantKey = true;
            else if (e.Key == Key.Delete)
                importantKey = true;
            else if (e.Key == Key.Escape)
                importantKey = true;
            else if (e.Key == Key.F1 || e.Key == Key.F2 || e.Key == Key.F3 || e.Key == Key.F4 ||
                e.Key == Key.F5 || e.Key == Key.F6 || e.Key == Key.F7 || e.Key == Key.F8 ||
                e.Key == Key.F9 || e.Key == Key.F10 || e.Key == Key.F11 || e.Key == Key.F12 ||
                e.Key == Key.F13 || e.Key == Key.F14 || e.Key == Key.F15 || e.Key == Key.F16 ||
                e.Key == Key.F17 || e.Key == Key.F18 || e.Key == Key.F19 || e.Key == Key.F20 ||
                e.Key == Key.F20 || e.Key == Key.F21 || e.Key == Key.F22 || e.Key == Key.F23 ||
                e.Key == Key.F24)
                importantKey = true;

            // 2. Numeric Keypad

            else if (e.Key == Key.NumLock)
                importantKey = true;
            else if (e.Key == Key.Divide)
                importantKey = true;
            else if (e.Key == Key.Multiply)
                importantKey = true;
            else if (e.Key == Key.Add)
                importantKey = true;
            else if (e.Key == Key.Subtract)
                importantKey = true;
            else if (e.Key == Key.Decimal)
                importantKey = true;

            ///  3. Special keys

            else if (e.Key == Key.Apps)
                importantKey = true;

            ///  4. Scrolling

            else if (e.Key == Key.Up)
                importantKey = true;
            else if (e.Key == Key.Prior)
                importantKey = true;
            else if (e.Key == Key.Next)
                importantKey = true;
            else if (e.Key == Key.Down)
                importantKey = true;

            ///  5. Volume keys

            else if (e.Key == Key.VolumeUp)
                importantKey = true;
            else if (e.Key == Key.VolumeDown)
                importantKey = true;
            else if (e.Key == Key.VolumeMute)
                importantKey = true;

            else
                importantKey = false;

            return importantKey;
        }

        /// <summary>
        /// Maps NumPad0 to NumPad9 to their digit character and sets val to '\0' for any other key;
        /// the filters use it to test number-pad digits.
        /// </summary>
        private bool IsNumPadKeyChar(Key key, ref char val)
        {
            bool isNumPad = false;

            if (key == Key.NumPad0)
            {
                val = '0';
                isNumPad = true;
            }
            else if (key == Key.NumPad1)
            {
                val = '1';
                isNumPad = true;
            }
            else if (key == Key.NumPad2)
            {
                val = '2';
                isNumPad = true;
            }
            else if (key == Key.NumPad3)
            {
                val = '3';
                isNumPad = true;
            }
            else if (key == Key.NumPad4)
            {
                val = '4';
                isNumPad = true;
            }
            else if (key == Key.NumPad5)
            {
                val = '5';
                isNumPad = true;
            }
            else if (key == Key.NumPad6)
            {
                val = '6';
                isNumPad = true;
            }
            else if (key == Key.NumPad7)
            {
                val = '7';
                isNumPad = true;
            }
            else if (key == Key.NumPad8)
            {
                val = '8';
                isNumPad = true;
            }
            else if (key == Key.NumPad9)
            {
                val = '9';
                isNumPad = true;
            }
            else
            {
                val = '\0';
                isNumPad = false;
            }

            return isNumPad;
        }

        /// <summary>
        /// String version of the same mapping; ReplaceChar uses it so that a number-pad key writes
        /// its digit and not its key name.
        /// </summary>
        private bool IsNumPadKey(Key key, ref string val)
        {
            bool isNumPad = false;

            if (key == Key.NumPad0)
            {
                val = "0";
                isNumPad = true;
            }
            else if (key == Key.NumPad1)
            {
                val = "1";
                isNumPad = true;
            }
            else if (key == Key.NumPad2)
            {
                val = "2";
                isNumPad = true;
            }
            else if (key == Key.NumPad3)
            {
                val = "3";
                isNumPad = true;
            }
            else if (key == Key.NumPad4)
            {
                val = "4";
                isNumPad = true;
            }
            else if (key == Key.NumPad5)
            {
                val = "5";
                isNumPad = true;
            }
            else if (key == Key.NumPad6)
            {
                val = "6";
                isNumPad = true;
            }
            else if (key == Key.NumPad7)
            {
                val = "7";
                isNumPad = true;
            }
            else if (key == Key.NumPad8)
            {
                val = "8";
                isNumPad = true;
            }

            else if (key == Key.NumPad9)
            {
                val = "9";
                isNumPad = true;
            }
            else
            {
                val = "";
                isNumPad = false;
            }

            return isNumPad;
        }

        /// <summary>
        /// Overwrites the character at pos instead of inserting one, so the text length stays the
        /// same. Example: "12:34", pos 1, key 5 gives "15:34"; index 2 is a colon and within the
        /// format length, so posMove becomes 2 and the caret ends at 3, just after the colon.
        /// </summary>
        private void ReplaceChar(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            string number = strKey;
            string valNumPad = "";
            if (IsNumPadKey(e.Key, ref valNumPad))
            {
                number = valNumPad;
            }

            string prePosString = lastText.Substring(0, pos);
            // The text after the replaced character starts at pos + 1, so pos must be less than
            // the text length.
            string postPosString = lastText.Substring(1 + pos, lastText.Length - pos - 1);
            ((TextBox)sender).Text = lastText.Substring(0, pos) + number.ToUpper() + lastText.Substring(1 + pos, lastText.Length - pos - 1);

            // Without a colon after the edited character the caret simply moves one place right.
            int posMove = pos; // default
            int nextPos = pos + 1;
            if ((nextPos < strFormat.Length) && (lastText.Substring(nextPos, 1) == ":"))
                posMove = nextPos;

            ((TextBox)sender).SelectionStart = posMove + 1;

            // Marking the event handled stops the text box from also inserting the key, which
            // would undo the overwrite.
            e.Handled = true;

            return;
        }

        /// <summary>
        /// Accepts 0–9 and A–F; ReplaceChar upper-cases the key text, so a lower-case letter is
        /// stored as a capital.
        /// </summary>
        private void HandleHexFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            char charKey = strKey[0];
            char valNumPad = '\0';
            if (IsNumPadKeyChar(e.Key, ref valNumPad))
            {
                charKey = valNumPad;
            }

            // A key is written only when it is a valid character, the caret is inside the format's
            // length, and the key is not on the important-key list.
            if (CharIsHex(charKey) && pos < strFormat.Length && (false == IsImportantKey(e)))
            {
                ReplaceChar(sender, strFormat, strKey, pos, lastText, e);
            }
            else
            {
                // Rejected keys are swallowed, except Left and Right, which are left to move the
                // caret.
                if (e.Key != Key.Left && e.Key != Key.Right)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Same flow as the hex filter, but only characters for which char.IsDigit is true are
        /// accepted.
        /// </summary>
        private void HandleDecFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            char charKey = strKey[0];
            char valNumPad = '\0';
            if (IsNumPadKeyChar(e.Key, ref valNumPad))
            {
                charKey = valNumPad;
            }

            if (char.IsDigit(charKey) && pos < strFormat.Length && (false == IsImportantKey(e)))
            {
                ReplaceChar(sender, strFormat, strKey, pos, lastText, e);
            }
            else
            {
                if (e.Key != Key.Left && e.Key != Key.Right)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Same flow again, but only digits 0 to 7 pass, through CharIsOct.
        /// </summary>
        private void HandleOctFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            char charKey = strKey[0];
            char valNumPad = '\0';
            if (IsNumPadKeyChar(e.Key, ref valNumPad))
            {
                charKey = valNumPad;
            }

            if (CharIsOct(charKey) && pos < strFormat.Length && (false == IsImportantKey(e)))
            {
                ReplaceChar(sender, strFormat, strKey, pos, lastText, e);
            }
            else
            {
                if (e.Key != Key.Left && e.Key != Key.Right)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Mixed field: positions before the first colon take hex and positions after it take
        /// decimal. With "1A:0234", pos 1 is hex and pos 4 is decimal; if the text has no colon,
        /// IndexOf returns -1 and every position is decimal.
        /// </summary>
        private void HandleHexDecFormat(object sender, string strFormat, string strKey, int pos, string lastText, KeyEventArgs e)
        {
            if (pos < lastText.IndexOf(":"))
            {
                HandleHexFormat(sender, strFormat, strKey, pos, lastText, e);
            }
            else
            {
                HandleDecFormat(sender, strFormat, strKey, pos, lastText, e);
            }
        }

        /// <summary>
        /// Lower-casing first lets one range test cover both 'A'–'F' and 'a'–'f'.
        /// </summary>
        private bool CharIsHex(char c)
        {
            c = char.ToLower(c);
            return (char.IsDigit(c) || ((c >= 'a') && (c <= 'f')));
        }

        /// <summary>
        /// char.IsDigit accepts more than ASCII digits, so the '0'–'7' range test is what limits
        /// the result to octal digits.
        /// </summary>
        private bool CharIsOct(char c)
        {
            c = char.ToLower(c);
            return (char.IsDigit(c) && (c >= '0' && c <= '7'));
        }

        /// <summary>
        /// Reverse of the card-number handler: edits the converted value in the Hex64 format and
        /// rebuilds the card number from it.
        /// </summary>
        private void textBoxConvertedCardNumber_Value_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Tab)
                    return;

                PrepareTextBox(sender, out string strKey, out int pos, out string lastText, e);

                MyKantechRestAdditionalCardFormat formatCard = ((KantechRestCardViewModel)DataContext).CardPINFormat.
                    AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber == ((KantechRestCardViewModel)DataContext).
                    AdditionalCardOrdinalNumber).FirstOrDefault();
                // The Hex64 format is looked up with the same ordinal number, so both formats must
                // have an entry for it.
                MyKantechRestAdditionalCardFormat formatHex64 = ((KantechRestCardViewModel)DataContext).Hex64CardFormat.
                    AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber == ((KantechRestCardViewModel)DataContext).
                    AdditionalCardOrdinalNumber).FirstOrDefault();

                // Edits are filtered with the Hex64 format, while the card format is used only for
                // the padding length below.
                HandleFormats(textBoxConvertedCardNumber_Value, formatHex64.CardNumberFormat,
                    formatHex64.StrCardNumberFormat, strKey, pos, lastText, e);

                // Colons are removed before ConvertHex64ToDec17 is called, and the result is
                // padded with PadLeftZeros to the length of the card format string, so CardNumber
                // keeps the width the first box edits.
                string strVal = KantechRestHelper.PadLeftZeros(KantechRestHelper.ConvertHex64ToDec17(
                    ((KantechRestCardViewModel)DataContext).ConvertedCardNumber.Replace(":", "")),
                    formatCard.StrCardNumberFormat.Length);

                ((KantechRestCardViewModel)DataContext).CardNumber = strVal;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("CardNumberKey_Down: ", ex);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion - Events handling -
    }
}
