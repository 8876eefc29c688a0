/*
 * Shows a bound string in upper case using the current culture's casing rules rather than the
 * binding's culture argument; a null value throws.
 */
using System;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Converters
{
    public class StringToUpperCaseConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((string) value).ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
