/*
 * Wraps an inner text box and draws a separate caret element on a Canvas that follows the box's
 * insertion point. Each selection change moves the caret to the rectangle of the character at
 * CaretIndex, and focus changes show or hide it. Text, Watermark, MaxLength, FontSizeText and
 * TextChanged all pass straight through to the inner box, so this control keeps no text state of
 * its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl.Resources.controls
{
    /// <summary>
    /// Interaction logic for CustomTextBoxControl.xaml
    /// </summary>
    public partial class CustomTextBoxControl : UserControl
    {
        public CustomTextBoxControl()
        {
            this.InitializeComponent();

            this.CustomTextBox.SelectionChanged += (sender, e) => MoveCustomCaret();

            this.CustomTextBox.LostFocus += (sender, e) => 
            {
                Caret.Visibility = Visibility.Hidden;
            };

            this.CustomTextBox.GotFocus += (sender, e) => 
            {
                Caret.Visibility = Visibility.Visible;
            };

        }

        /// <summary>
        /// Each axis is set only when its coordinate is finite, so a rectangle without a usable
        /// position leaves the caret where it was on that axis.
        /// </summary>
        private void MoveCustomCaret()
        {
            Point caretPosition = CustomTextBox.GetRectFromCharacterIndex(CustomTextBox.CaretIndex).Location;
            if (!Double.IsInfinity(caretPosition.X))
            {
                Canvas.SetLeft(Caret, caretPosition.X);
            }

            if (!Double.IsInfinity(caretPosition.Y))
            {
                Canvas.SetTop(Caret, caretPosition.Y);
            }


        }

        #region prop

        public string Text
        { 
            get { return CustomTextBox.Text; }
            set { CustomTextBox.Text = value; }
        }
        public string Watermark
        { 
            get { return CustomTextBox.Watermark.ToString(); } 
            set { CustomTextBox.Watermark = value; }
        }

        /// <summary>
        /// Handlers are added to and removed from the inner box's event directly, so removing one
        /// needs the same delegate that was added.
        /// </summary>
        public event TextChangedEventHandler TextChanged
        {
            add { this.CustomTextBox.TextChanged += value; }
            remove { this.CustomTextBox.TextChanged -= value; }
        }

        public int MaxLength
        {
            get { return CustomTextBox.MaxLength; }
            set { CustomTextBox.MaxLength = value; }
        }

        public double FontSizeText
        {
            set { CustomTextBox.FontSizeText = value; }
            get { return CustomTextBox.FontSizeText; }
        }

        #endregion
    }



}
