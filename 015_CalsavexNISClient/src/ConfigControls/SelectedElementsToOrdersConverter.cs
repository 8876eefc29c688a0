/*
 * Turns a bound list of selected application objects into the order kinds that all of them share,
 * for a one-way binding; converting back throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.ConfigControls
{
    public class SelectedElementsToOrdersConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var apps = (value as List<AppObject>);
            // Aggregate intersects the kind sets pairwise, so {A,B} and {B,C} yield {B}; a null,
            // non-list or empty value gives null.
            return apps != null && apps.Any()
                ? apps.Select(x => x.PossibleOrders.Select(y => y.Kind)).Aggregate((x,y) => x.Intersect(y)) 
                : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
