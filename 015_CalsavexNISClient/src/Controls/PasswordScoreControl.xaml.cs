/*
 * Shows a password strength score as a row of five bars, R1 to R5. The bars are filled orange from
 * the left, one bar per level above Empty, and the rest are filled transparent. The PasswordScore
 * dependency property drives the fill through its change callback. Both brushes are static, so
 * every instance shares the same two brush objects.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calsavex.NIS.Client.Controls
{
    public partial class PasswordScoreControl : UserControl
    {
        // orange
        private static SolidColorBrush orange = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF7200");
        // Transparent Fill
        private static SolidColorBrush transparent = new SolidColorBrush(Colors.Transparent);

        public PasswordScoreControl()
        {
            InitializeComponent(); 
        }

        /// <summary>
        /// The default is Empty, and a default value never raises the change callback, so until the
        /// first real change the bars show whatever fills the XAML gives them.
        /// </summary>
        public static readonly DependencyProperty PasswordScoreProperty = DependencyProperty.Register
            ("PasswordScore", typeof(Common.Password.PasswordScore), typeof(PasswordScoreControl),
            new FrameworkPropertyMetadata(Common.Password.PasswordScore.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnValueChanged)));

        public Common.Password.PasswordScore PasswordScore
        {
            get
            {
                return (Common.Password.PasswordScore)GetValue(PasswordScoreProperty);
            }
            set
            {
                SetValue(PasswordScoreProperty, value);
            }
        }

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The value is read back from the property rather than from e.NewValue; both hold the
            // new score once the callback runs.
            var newval =((PasswordScoreControl)obj).PasswordScore;

            // Each case sets all five bars, so any level fully overwrites the previous one. For
            // example, going from Strong to Weak turns R1 to R3 orange and R4 and R5 transparent.
            switch (newval)
            {
                case Common.Password.PasswordScore.Empty:
                    ((PasswordScoreControl)obj).R1.Fill = transparent;
                    ((PasswordScoreControl)obj).R2.Fill = transparent;
                    ((PasswordScoreControl)obj).R3.Fill = transparent;
                    ((PasswordScoreControl)obj).R4.Fill = transparent;
                    ((PasswordScoreControl)obj).R5.Fill = transparent;
                    break;
                case Common.Password.PasswordScore.VeryBad:
                    ((PasswordScoreControl)obj).R1.Fill = orange;
                    ((PasswordScoreControl)obj).R2.Fill = transparent;
                    ((PasswordScoreControl)obj).R3.Fill = transparent;
                    ((PasswordScoreControl)obj).R4.Fill = transparent;
                    ((PasswordScoreControl)obj).R5.Fill = transparent;
                    break;
                case Common.Password.PasswordScore.Bad:
                    ((PasswordScoreControl)obj).R1.Fill = orange;
                    ((PasswordScoreControl)obj).R2.Fill = orange;
                    ((PasswordScoreControl)obj).R3.Fill = transparent;
                    ((PasswordScoreControl)obj).R4.Fill = transparent;
                    ((PasswordScoreControl)obj).R5.Fill = transparent;
                    break;
                case Common.Password.PasswordScore.Weak:
                    ((PasswordScoreControl)obj).R1.Fill = orange;
                    ((PasswordScoreControl)obj).R2.Fill = orange;
                    ((PasswordScoreControl)obj).R3.Fill = orange;
                    ((PasswordScoreControl)obj).R4.Fill = transparent;
                    ((PasswordScoreControl)obj).R5.Fill = transparent;
                    break;
                case Common.Password.PasswordScore.Good:
                    ((PasswordScoreControl)obj).R1.Fill = orange;
                    ((PasswordScoreControl)obj).R2.Fill = orange;
                    ((PasswordScoreControl)obj).R3.Fill = orange;
                    ((PasswordScoreControl)obj).R4.Fill = orange;
                    ((PasswordScoreControl)obj).R5.Fill = transparent;
                    break;
                case Common.Password.PasswordScore.Strong:
                    ((PasswordScoreControl)obj).R1.Fill = orange;
                    ((PasswordScoreControl)obj).R2.Fill = orange;
                    ((PasswordScoreControl)obj).R3.Fill = orange;
                    ((PasswordScoreControl)obj).R4.Fill = orange;
                    ((PasswordScoreControl)obj).R5.Fill = orange;
                    break;
                // A score outside the six listed levels leaves the bars exactly as they were.
                default:
                    break;
            }
        }

    }
}
