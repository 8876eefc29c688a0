/*
 * Flattens the visual elements of a list of panels into one list for display, grouped by element
 * type and sorted by text within each group.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Converters
{
    public class PanelsToElementsConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var panels = value as List<Panel>;
            var vs = new List<VisualElement>();
            if (panels != null)
                foreach (var panel in panels)
                    vs.AddRange(panel.LVisulaElements);

            // Groups appear in the order their type is first met, so elements X:b, Y:a, X:a come
            // out as X:a, X:b, Y:a. A null value, or a value that is not a List<Panel>, gives an
            // empty list.
            vs = vs.GroupBy(x => x.GetType()).SelectMany(x => x.OrderBy(y => y.ToString())).ToList();

            return vs;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture) => throw new System.NotImplementedException();
    }
}
