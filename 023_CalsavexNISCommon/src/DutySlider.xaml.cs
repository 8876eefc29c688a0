/*
 * Wraps a 0–100 duty slider whose track and thumb scale together from one size value, and reports
 * moves through SliderHasBeenMoved. The step buttons and mouse release both go through
 * SliderHasBeenMovedEvent. IsLabelUpdateNeeded is true while a drag or a step is in progress, so
 * handlers can tell user moves apart. The thumb only exists after the template is applied in
 * Loaded. Until then, size and on/off calls are stored or skipped, and Loaded applies them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for DutySlider.xaml
    /// </summary>
    public partial class DutySlider : UserControl
    {
        public bool IsLabelUpdateNeeded { get; set; }

        public event EventHandler<double> SliderHasBeenMoved;

        private Track track;
        private Thumb thumb;

        private double thumbHeight;
        private double thumbWidth;
        private double trackScale;

        private Style onThumb;
        private Style offThumb;
        private bool thumbIsOn;

        public DutySlider()
        {
            this.InitializeComponent();

            // Proportions relative to the overall size. At a size of 312 the slider is 158 wide
            // and 46 high, and the thumb is 46 high by 24 wide.
            this.thumbHeight = 46D / 312D;
            this.thumbWidth = 1D / 13D;

            this.trackScale = 158D / 312D;

            this.onThumb = (Style)this.Resources["SliderThumbOn"];
            this.offThumb = (Style)this.Resources["SliderThumbOff"];            
        }

        public void SetDuty(double value)
        {
            this.slider.Value = value;
        }

        /// <summary>
        /// Stops only when the value is exactly 0. The flag is raised around the event so listeners
        /// treat the step like a user move.
        /// </summary>
        public void DecreaseDuty()
        {
            double duty = this.slider.Value;
            if (duty == 0)
            {
                return;
            }

            this.IsLabelUpdateNeeded = true;
            this.SetDuty(duty - 1);
            this.SliderHasBeenMovedEvent();
            this.IsLabelUpdateNeeded = false;
        }

        /// <summary>
        /// Stops only when the value is exactly 100, then steps up by one inside the same flag
        /// window as DecreaseDuty.
        /// </summary>
        public void IncreaseDuty()
        {
            double duty = this.slider.Value;
            if (duty == 100)
            {
                return;
            }

            this.IsLabelUpdateNeeded = true;
            this.SetDuty(duty + 1);
            this.SliderHasBeenMovedEvent();
            this.IsLabelUpdateNeeded = false;
        }

        public void ChangeSize(double _size)
        {
            this.slider.Width = _size * this.trackScale;
            this.slider.Height = _size * this.thumbHeight;

            if (this.thumb != null)
            {
                this.ChangeThumbSize(_size);
            }
        }

        private void ChangeThumbSize(double _size)
        {
            this.thumb.Height = _size * this.thumbHeight;
            this.thumb.Width = _size * this.thumbWidth;
        }

        private void thumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsLabelUpdateNeeded = true;
        }
        /// <summary>
        /// The flag is cleared before the event is raised, unlike the step methods, which clear it
        /// after.
        /// </summary>
        private void thumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.IsLabelUpdateNeeded = false;
            this.SliderHasBeenMovedEvent();
        }

        private void SliderHasBeenMovedEvent()
        {
            this.SliderHasBeenMoved?.Invoke(this, this.slider.Value);
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.slider.ApplyTemplate();

            this.track = (Track)this.slider.Template.FindName("PART_Track", this.slider);
            this.thumb = this.track.Thumb;

            this.SwitchOnOff(this.thumbIsOn);

            // Dividing the height by the height ratio recovers the size last passed to ChangeSize.
            // For example, a height of 46 gives back 312, so the thumb matches the track.
            this.ChangeThumbSize(this.slider.Height / this.thumbHeight);
        }

        public void SwitchOnOff(bool isOn)
        {
            // The state is kept so that Loaded can apply it when this is called before the thumb
            // exists.
            this.thumbIsOn = isOn;
            if (this.thumb != null)
            {
                this.thumb.Style = isOn ? this.onThumb : this.offThumb;
            }
        }

        public void Enable(bool enable)
        {
            this.slider.Opacity = enable ? 1 : 0;
        }
    }
}
