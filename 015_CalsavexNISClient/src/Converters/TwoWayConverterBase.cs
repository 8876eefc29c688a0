/*
 * Base for two-way converters that stops a value just sent back to the source from being converted
 * again onto the target.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Converters
{
    public abstract class TwoWayConverterBase : IValueConverter
    {
        private bool isConvertingBack;


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // After a ConvertBack, the next Convert returns Binding.DoNothing and clears the flag,
            // so only that one call is skipped. The flag belongs to the instance, so if one
            // instance is shared, a ConvertBack on any binding swallows the next Convert on any of
            // them.
            if (isConvertingBack)
            {
                isConvertingBack = false;
                return Binding.DoNothing;
            }
            return ObtainResultOfConvert(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            isConvertingBack = true;
            return ObtainResultOfConvertBack(value);
        }

        protected abstract object ObtainResultOfConvert(object value);
        protected abstract object ObtainResultOfConvertBack(object value);

}
}
