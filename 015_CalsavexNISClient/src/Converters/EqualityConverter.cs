/*
 * Multi-binding converter that yields true when its first two bound values are equal by Equals,
 * and false when fewer than two are supplied; any values past the second are ignored.
 */
using System;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Converters
{
    public class EqualityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 2)
            {
                return false;
            }
            // Boxed values compare by value, so two boxed 5s are equal; a null first value throws.
            return values[0].Equals(values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
