/*
 * Converts between HourMinuteSpan and DaySpan by copying the tick counts of each span's From and
 * To ends into the other type's time values.
 */
using Seldelor.Utilities.Date;
using System;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Converters
{
    public sealed class HourMinuteSpanToDaySpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DaySpan result;
            if (value is HourMinuteSpan)
            {
                var hs = (HourMinuteSpan)value;
                result = new DaySpan(new DayTime(hs.From.Ticks), new DayTime(hs.To.Ticks));
            }
            else
            {
                // Any value that is not an HourMinuteSpan, including null, becomes DaySpan.Empty
                // rather than an error.
                result = DaySpan.Empty;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            HourMinuteSpan result;
            if (value is DaySpan)
            {
                var ds = (DaySpan)value;
                result = new HourMinuteSpan(new HourMinute(ds.From.Ticks), new HourMinute(ds.To.Ticks));
            }
            else
            {
                // In the same way, any value that is not a DaySpan maps back to
                // HourMinuteSpan.Empty.
                result = HourMinuteSpan.Empty;
            }
            return result;
        }
    }
}
