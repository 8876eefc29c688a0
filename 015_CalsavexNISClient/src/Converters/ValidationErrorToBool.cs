using System;
using System.Globalization;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Converters
{
    /// <summary>
    /// True when a validation error is given (the current item of a control's Validation.Errors),
    /// false for none.
    /// </summary>
    public sealed class ValidationErrorToBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
