/*
 * Converts HourMinute to DayTime by ticks and back by hours and minutes, falling back to each
 * type's Minimum when the input is null or of the wrong type.
 */
using System;
using System.Windows.Data;
using Seldelor.Utilities.Date;

namespace Calsavex.NIS.Client.Converters
{
    public sealed class HourMinuteToDayTimeConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DayTime result;
            if (value is HourMinute)
            {
                result = new DayTime(((HourMinute)value).Ticks);
            }
            else
            {
                result = DayTime.Minimum;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            HourMinute result;
            if (value is DayTime)
            {
                var dt = (DayTime)value;
                // Only hours and minutes are carried back, so any finer part held by the DayTime
                // is not passed to the HourMinute.
                result = new HourMinute(dt.Hours, dt.Minutes);
            }
            else
            {
                result = HourMinute.Minimum;
            }
            return result;
        }
    }
}
