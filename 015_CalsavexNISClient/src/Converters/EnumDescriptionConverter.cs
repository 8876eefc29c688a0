/*
 * Turns an enum value into display text for one-way WPF bindings: the text of its
 * DescriptionAttribute when the matching field has one, otherwise the value's name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Converters
{
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object enumValue, Type targetType, object parameter, CultureInfo culture)
        {
            string description = enumValue.ToString();
            // GetField finds no field for a combined flags value, whose ToString looks like "A,
            // B", so such a value falls back to that text; a null value throws before this point.
            FieldInfo fi = enumValue.GetType().GetField(enumValue.ToString());
            if (fi != null)
            {
                object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if ((attributes != null) && (attributes.Length > 0))
                    description = ((DescriptionAttribute)attributes[0]).Description;
            }
            return description;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
