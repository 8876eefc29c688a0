/*
 * Shows an AnalogInput on a dial made of an indicator circle and a value label. Refresh does the
 * work: it clamps the input's angle percentage into the band for its current state, passes both
 * the raw and clamped percentages to the indicator, then updates the shown value, the unit text
 * and the label color for that state. The child controls exist only after InitializeComponent, so
 * every other method relies on a constructor having run first.
 */
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for AnalogInputControl.xaml
    /// </summary>
    public partial class AnalogInputControl : UserControl
    {
        public AnalogInputControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() builds the child controls before Refresh uses them; precision is
        /// applied after the first value has been written.
        /// </summary>
        public AnalogInputControl(AnalogInput ai, int _precision) : this()
        {
            Refresh(ai);
            SetPrecision(_precision);
        }

        public void SetPrecision(int p)
        {
            valueLabel.SetPrecision(p);
        }

        public void Refresh(AnalogInput ai)
        {
            double anglePercentForAnimation = GetAnglePercentForAnimation(ai.AnglePercent, ai.CurrentState);
            MoveIndicator(ai.AnglePercent, anglePercentForAnimation);
            RefreshValue(ai.Value);
            ChangeUnit(ai.Unit);
            SetLabelColor(ai.CurrentState);
        }

        /// <summary>
        /// Keeps the animation angle inside the state's band, with bands split at 0, 33.33, 66.66
        /// and 100; for example a medium state at 80 percent gives 66.66, and a low state at -5
        /// gives 0.
        /// </summary>
        private double GetAnglePercentForAnimation(double anglePercent, State currentState)
        {
            switch (currentState)
            {
                case State.minimum:
                    if (anglePercent > 0)
                        return 0;
                    break;
                case State.low:
                    if (anglePercent < 0)
                        return 0;
                    if (anglePercent > 33.33)
                        return 33.33;
                    break;
                case State.medium:
                    if (anglePercent < 33.33)
                        return 33.33;
                    if (anglePercent > 66.66)
                        return 66.66;
                    break;
                case State.high:
                    if (anglePercent < 66.66)
                        return 66.66;
                    if (anglePercent > 100)
                        return 100;
                    break;
                case State.maximum:
                    if (anglePercent < 100)
                        return 100;
                    break;
                default:
                    break;
            }
            // Values already inside their band, and states not listed above, keep the raw
            // percentage.
            return anglePercent;
        }

        public void Enable(bool enable)
        {
            indicatorCircle.Enable(enable);
            valueLabel.Enable(enable);
        }

        private void RefreshValue(double value)
        {
            valueLabel.SetValue(value);
        }

        private void MoveIndicator(double anglePercent, double anglePercentForAnimation)
        {
            indicatorCircle.MoveIndicator(anglePercent, anglePercentForAnimation);
        }

        private void SetLabelColor(State state)
        {
            switch (state)
            {
                case State.minimum:
                    valueLabel.SetMin();
                    return;
                case State.low:
                    valueLabel.SetLow();
                    return;
                case State.medium:
                    valueLabel.SetMedium();
                    return;
                case State.high:
                    valueLabel.SetHigh();
                    return;
                case State.maximum:
                    valueLabel.SetMax();
                    return;
                // An unlisted state leaves the label color as it was.
                default:
                    return;
            }
        }

        private void ChangeUnit(string unit)
        {
            // Writes straight into a text block of the indicator circle, so the unit appears there
            // rather than on the value label.
            indicatorCircle.textBlockUnit.Text = unit;
        }
    }
}
