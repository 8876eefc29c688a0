using System;
using System.Globalization;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Converters
{
    /// <summary>
    /// True when no validation error is given (the current item of a control's Validation.Errors),
    /// false for one: hasError is true for a valid panel, as the device dialogs and the view-model
    /// editors read and set it.
    /// </summary>
    public sealed class ValidationErrorToBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
