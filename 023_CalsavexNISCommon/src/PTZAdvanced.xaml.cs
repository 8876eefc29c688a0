/*
 * Keypad panel for PTZ commands. It collects a number of one to three digits, and the preset,
 * pattern, tour and autoscan buttons stay enabled only while that number is non-zero. Digit clicks
 * feed DigitClicked, which updates Number and the label. Delete and the constructor go through
 * ResetControl, which returns the panel to "00" with those buttons disabled. AttachMouseUpHandler
 * lets an owner hear mouse-up from the panel and from each button. AdvancedHeight converts between
 * an external height and the inner viewbox height.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for PTZAdvanced.xaml
    /// </summary>
    public partial class PTZAdvanced : UserControl
    {
        public int Number { get; set; }

        private double scale;
        private SolidColorBrush active;

        public PTZAdvanced()
        {
            this.InitializeComponent();
            // InitializeComponent must run first, because the reset writes to NumberLabel and the
            // buttons.
            this.ResetControl(); //Init Number value
            this.active = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF2ED5C8");
            // At scale 430/520, setting AdvancedHeight to 430 makes the viewbox 520 high.
            this.scale = 430/(double)520;
        }

        /// <summary>
        /// Buttons mark the bubbling mouse-up as handled, so the tunneling PreviewMouseUp is hooked
        /// on each button to make sure the handler still fires.
        /// </summary>
        public void AttachMouseUpHandler(MouseButtonEventHandler handler)
        {
            this.MouseUp += handler;

            this.PresetButton.PreviewMouseUp += handler;
            this.PatternButton.PreviewMouseUp += handler;
            this.TourButton.PreviewMouseUp += handler;
            this.AutoscanButton.PreviewMouseUp += handler;

            this.HomeButton.PreviewMouseUp += handler;
            this.AutofocusButton.PreviewMouseUp += handler;

            this.Digit0Button.PreviewMouseUp += handler;
            this.Digit1Button.PreviewMouseUp += handler;
            this.Digit2Button.PreviewMouseUp += handler;
            this.Digit3Button.PreviewMouseUp += handler;
            this.Digit4Button.PreviewMouseUp += handler;
            this.Digit5Button.PreviewMouseUp += handler;
            this.Digit6Button.PreviewMouseUp += handler;
            this.Digit7Button.PreviewMouseUp += handler;
            this.Digit8Button.PreviewMouseUp += handler;
            this.Digit9Button.PreviewMouseUp += handler;

            this.DeleteButton.PreviewMouseUp += handler;
        }




        private void DigitButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {   
            // The digit is read from the button's own Content text, which must therefore be a
            // single numeral.
            int digit = int.Parse((sender as Button).Content.ToString());
            this.DigitClicked(digit);
        }

        /// <summary>
        /// Digits append until the number reaches three digits, and the next digit starts a new
        /// number. For example, 4, 2, 7 gives 427, and then 5 gives 5. A 0 pressed while empty
        /// leaves Number at 0, which resets the panel instead of showing 0.
        /// </summary>
        private void DigitClicked(int digit)
        {
            if (this.Number == 0)
            {   //set initial number, "into empty"
                this.Number = digit;
            }
            else
            {   //add new
                if (this.Number < 10)
                {
                    this.Number = this.Number * 10 + digit;
                }
                else if (this.Number < 100)
                {
                    this.Number = this.Number * 10 + digit;
                }
                else
                {
                    this.Number = digit;
                }
            }



            if (this.Number == 0)
            {
                this.ResetControl();
            }
            else
            {
                this.EnableButtons(true);
                this.NumberLabel.Content = this.Number;
            }
        }

        private void DeleteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ResetControl();
        }

        public void ResetControl()
        {
            this.Number = 0;
            this.NumberLabel.Content = "00";
            this.EnableButtons(false);
        }

        private void EnableButtons(bool enable)
        {
            this.PresetButton.IsEnabled = enable;
            this.PatternButton.IsEnabled = enable;
            this.TourButton.IsEnabled = enable;
            this.AutoscanButton.IsEnabled = enable;
        }

        private void LabelBackground_IsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Reads the control's own IsEnabled, not the sender's, to choose between the active
            // brush and light gray.
            if (this.IsEnabled)
            {
                this.LabelBackground.Fill = this.active;
            }
            else
            {
                this.LabelBackground.Fill = Brushes.LightGray;
            }
        }

        #region Height {get;set;}
        public double AdvancedHeight
        {
            get
            {
                return this.ViewboxAdvanced.Height * this.scale;
            }
            set
            {
                this.ViewboxAdvanced.Height = value / this.scale;
            }
        }
        #endregion
    }
}
