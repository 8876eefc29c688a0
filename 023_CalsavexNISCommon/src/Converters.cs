/*
 * Supplies two one-way WPF converters for display text: one formats a DateTime as time and date,
 * optionally only one half, and the other maps a numeric priority to a label looked up in
 * Translation.dictionary.Instance. ConvertBack throws in both, so bindings must not write back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
namespace Calsavex.NIS.Common
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-DateTime value, null included, throws NotImplementedException.
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                // The time comes first, then a comma and a space, then the date, e.g. "9:05:07, "
                // followed by the date.
                String strDate = date.ToString("H:mm:ss, d.MM.yyyy");

                if (parameter == null)
                    return strDate;
                // Parameter "1" keeps the text before the comma (the time, e.g. "9:05:07"); "2"
                // skips the comma and the space and keeps the date; any other parameter returns
                // the whole string.
                if (parameter.ToString() == "1")
                    return strDate.Substring(0, strDate.IndexOf(','));
                else if (parameter.ToString() == "2")
                    return strDate.Substring(strDate.IndexOf(',') + 2);
                else return strDate;
            }
            else
                throw new NotImplementedException();
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(string), typeof(int))]
    public class PriorityNumToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int parameterValue;
            // Text that does not parse as an int gets the same label as 0.
            if (int.TryParse(value.ToString(), out parameterValue))
            {
                // Mapping: 0 and 1 each have their own label, 2–4 gives High and 8–9 gives Low;
                // everything else, such as 6, negatives or 10, falls to Normal.
                if (parameterValue == 0)
                    return Translation.dictionary.Instance["Inportant"];
                else if (parameterValue == 1)
                    return Translation.dictionary.Instance["Alarm"];
                else if (parameterValue >= 2 && parameterValue <= 4)
                    return Translation.dictionary.Instance["High"];
                else if (parameterValue >= 8 && parameterValue <= 9)
                    return Translation.dictionary.Instance["Low"];
                else return Translation.dictionary.Instance["Normal"];
            }
            else
                return Translation.dictionary.Instance["Inportant"];
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
