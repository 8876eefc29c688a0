/*
 * Shows a LogStatus as translated text, using the Description of the enum member as the key into
 * the translation dictionary.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Calsavex.NIS.Common;
using Translation;

namespace Calsavex.NIS.Client.Converters
{
    public class LogStatusToStringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is LogStatus status)
            {
                return dictionary.Instance[ status.GetAttributeOfType<System.ComponentModel.DescriptionAttribute>().Description];
            }
            // Null or non-LogStatus input yields this fixed text instead of throwing.
            return "LogStatusToStringConverter, cannot convert";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
