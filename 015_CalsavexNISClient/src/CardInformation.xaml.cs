/*
 * Shows a tool window of ten text fields filled from a list of card information strings, and on
 * save copies the edited values back into that list before closing. The constructor translates the
 * titles, keeps the list and copies its entries 0 to 9 into the fields, so the list needs at least
 * ten entries at that point. Cancel closes without touching the list. The two focus handlers share
 * one stored brush: the focused field gets a green border, and its earlier border comes back when
 * focus leaves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Permissions;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    public partial class CardInformation : ToolWindowBase
    {
        #region Data members

        /// <summary>
        /// List given to the constructor. Index n is shown in and written from field n+1.
        /// </summary>
        List<string> cardInfo;
        /// <summary>
        /// Border brush that the field had before NTextBoxGotFocus turned it green.
        /// NTextBoxLostFocus puts it back, and it holds one brush at a time.
        /// </summary>
        Brush oldBorderBrush;

        #endregion

        #region Constructor

        public CardInformation(ref List<string> cInfo)
        {
            this.InitializeComponent();
            SetTexts();
            // The list must be stored before SetCardInformation runs, because that method reads
            // from it.
            cardInfo = cInfo;
            SetCardInformation();
        }

        #endregion

        #region Private methods

        private void SetTexts()
        {
            // Each field title joins the translated "InformationField" text with the field's
            // 1-based number.
            Title = Translation.dictionary.Instance["InformationFields"];
            button_Cancel.Content = Translation.dictionary.Instance["Cancel"];
            this.nTextBox_CardInformation1.Title = Translation.dictionary.Instance["InformationField"] + " 1  ";
            this.nTextBox_CardInformation2.Title = Translation.dictionary.Instance["InformationField"] + " 2  ";
            this.nTextBox_CardInformation3.Title = Translation.dictionary.Instance["InformationField"] + " 3  ";
            this.nTextBox_CardInformation4.Title = Translation.dictionary.Instance["InformationField"] + " 4  ";
            this.nTextBox_CardInformation5.Title = Translation.dictionary.Instance["InformationField"] + " 5  ";
            this.nTextBox_CardInformation6.Title = Translation.dictionary.Instance["InformationField"] + " 6  ";
            this.nTextBox_CardInformation7.Title = Translation.dictionary.Instance["InformationField"] + " 7  ";
            this.nTextBox_CardInformation8.Title = Translation.dictionary.Instance["InformationField"] + " 8  ";
            this.nTextBox_CardInformation9.Title = Translation.dictionary.Instance["InformationField"] + " 9  ";
            this.nTextBox_CardInformation10.Title = Translation.dictionary.Instance["InformationField"] + " 10";
        }

        private void SetControls()
        {
        }

#pragma warning disable IDE0060
        private void Window_Loaded(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060
        {
            SetControls();
        }

#pragma warning disable IDE0060
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060
        {
            // Closes without calling GetCardInformation, so the list keeps the values it had when
            // the window opened.
            DoClose();
        }

#pragma warning disable IDE0060
        private void button_Save_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060
        {
            // Field values are copied into the list before the window closes, so they are in place
            // by the time DoClose runs.
            GetCardInformation();
            DoClose();
        }

        void GetCardInformation()
        {
            // Writes reach the constructor's list while it holds at least ten entries. A shorter
            // list is swapped for a new list of ten empty strings, which only this window holds.
            if (cardInfo.Count() < 10)
            {
                cardInfo = new List<string>();
                for (int i = 0; i < 10; i++)
                {
                    cardInfo.Add("");
                }
            }
            // Same index-to-field mapping as SetCardInformation: field 1 goes to index 0, and
            // field 10 to index 9.
            cardInfo[0] = nTextBox_CardInformation1.Value;
            cardInfo[1] = nTextBox_CardInformation2.Value;
            cardInfo[2] = nTextBox_CardInformation3.Value;
            cardInfo[3] = nTextBox_CardInformation4.Value;
            cardInfo[4] = nTextBox_CardInformation5.Value;
            cardInfo[5] = nTextBox_CardInformation6.Value;
            cardInfo[6] = nTextBox_CardInformation7.Value;
            cardInfo[7] = nTextBox_CardInformation8.Value;
            cardInfo[8] = nTextBox_CardInformation9.Value;
            cardInfo[9] = nTextBox_CardInformation10.Value;
        }

        void SetCardInformation()
        {
            // Indexes 0 to 9 are read with no length check. With nine entries, for example,
            // cardInfo[9] throws ArgumentOutOfRangeException and the window is never built.
            nTextBox_CardInformation1.Value = cardInfo[0];
            nTextBox_CardInformation2.Value = cardInfo[1];
            nTextBox_CardInformation3.Value = cardInfo[2];
            nTextBox_CardInformation4.Value = cardInfo[3];
            nTextBox_CardInformation5.Value = cardInfo[4];
            nTextBox_CardInformation6.Value = cardInfo[5];
            nTextBox_CardInformation7.Value = cardInfo[6];
            nTextBox_CardInformation8.Value = cardInfo[7];
            nTextBox_CardInformation9.Value = cardInfo[8];
            nTextBox_CardInformation10.Value = cardInfo[9];
        }

#pragma warning disable IDE0060
        void NTextBoxGotFocus(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060
        {
            // Reads e.Source rather than sender, so the brush is taken from the NTextBox that
            // raised the routed focus event.
            NTextBox ntb = e.Source as NTextBox;
            oldBorderBrush = ntb.BorderBrush;
            ntb.BorderBrush = Brushes.Green;
        }

#pragma warning disable IDE0060
        void NTextBoxLostFocus(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060
        {
            NTextBox ntb = e.Source as NTextBox;
            // Puts back the brush saved by the last GotFocus, which belongs to the field now
            // losing focus.
            ntb.BorderBrush = oldBorderBrush;
        }
        #endregion

    }
}
