using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.HolidaySchedules
{
    /// <summary>
    /// Only ValbeBex schedules have a template. Returning null lets WPF fall back to its default.
    /// FindResource throws when the key is missing.
    /// </summary>
    internal class HolidayScheduleDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement frameworkElement = container as FrameworkElement;
            if (frameworkElement != null)
            {
                if (item is ValbeBexHolidayScheduleViewModel)
                {
                    return frameworkElement.FindResource("ValbeBexHolidaySchedule") as DataTemplate;
                }
            }
            return null;
        }
    }
}
