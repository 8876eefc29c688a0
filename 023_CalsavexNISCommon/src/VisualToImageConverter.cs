/*
 * A WPF binding converter that returns a new Canvas for each value, filled by InitForSynopticTable
 * when the value is a VisualElement and left empty otherwise. ConvertBack always throws, so
 * bindings that use it must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Calsavex.NIS.Common
{
    public class VisualToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Canvas drCanvas = new Canvas();

            if(value != null && value is VisualElement)
            {
                VisualElement o = value as VisualElement;
                if(o != null)
                {
                    o.InitForSynopticTable(drCanvas);
                }
            }

            return drCanvas;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
