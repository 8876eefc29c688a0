/*
 * Fills a picker with a small fixed palette and exposes the chosen color as a bindable
 * SelectedColor property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Interaction logic for SmallColorPicker.xaml
    /// </summary>
    public partial class SmallColorPicker : UserControl
    {
        public SmallColorPicker()
        {
            InitializeComponent();
            InitializeColors();
        }

        private void InitializeColors()
        {
            // Clearing first leaves only the generated colors in the list.
            Picker.Items.Clear();

            // Each channel takes 0, 85, 170 and 255, so the nested loops add 4 × 4 × 4 = 64
            // colors, ordered by red, then green, then blue.
            for (int red = 0; red <= 255; red += 85)
            {
                for (int green = 0; green <= 255; green += 85)
                {
                    for (int blue = 0; blue <= 255; blue += 85)
                    {
                        Picker.Items.Add(Color.FromRgb((byte)red, (byte)green, (byte)blue));
                    }
                }
            }
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        /// <summary>
        /// Binds two-way by default, so a plain binding on SelectedColor writes changes back to its
        /// source.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(nameof(SelectedColor),
            typeof(Color),
            typeof(SmallColorPicker),
            new FrameworkPropertyMetadata(new Color(),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    }
}
