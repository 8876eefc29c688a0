using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Calsavex.NIS.Client.Converters
{
    /// <summary>
    /// A colour kept as text ("#AARRGGBB", as Color.ToString writes it) to a brush and back.
    /// </summary>
    public class StringToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
                return null;
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(text));
        }

        /// <summary>
        /// Only a solid brush has one colour to write; any other brush gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as SolidColorBrush)?.Color.ToString();
        }
    }
}
