/*
 * Maps a LogStatus to a WPF brush for display: None is transparent, Ok green, Error red, and any
 * other value black. The binding is one-way, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Converters
{
    public class LogStatusToBrushConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Brush result;
            // The value is unboxed directly, so a null value throws instead of reaching the
            // default branch.
            switch ((LogStatus)value)
            {
                case LogStatus.None:
                    result = Brushes.Transparent;
                    break;
                case LogStatus.Ok:
                    result = Brushes.Green;
                    break;
                case LogStatus.Error:
                    result = Brushes.Red;
                    break;
                default:
                    result = Brushes.Black;
                    break;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
