using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Converters
{
    /// <summary>
    /// A group's card types (values[0]) among all card types (values[1]) to checkable entries,
    /// and the checked ones back to the group's card types.
    /// </summary>
    public class CardTypesToAdaptersConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var cardTypes = values[0] as List<CardSettings> ?? new List<CardSettings>();
            var allCardTypes = values[1] as List<CardSettings> ?? new List<CardSettings>();
            return allCardTypes.Select(x => new CardSettingsAdapter(x, cardTypes.Contains(x))).ToList();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            var cardTypes = ((List<CardSettingsAdapter>)value).Where(x => x.IsChecked).Select(x => x.Element).ToList();
            return new object[] { cardTypes, Binding.DoNothing };
        }
    }
}
