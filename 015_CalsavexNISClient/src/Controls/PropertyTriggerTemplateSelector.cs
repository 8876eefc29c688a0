/*
 * Picks a data template for a trigger item according to the item's runtime type, using one of five
 * settable templates.
 */
using System.Windows;
using System.Windows.Controls;
using DorsaTor.Essential;
using Trigger = DorsaTor.Essential.Trigger;

namespace Calsavex.NIS.Client.Controls
{
    public class PropertyTriggerTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TimeSpanTemplate { get; set; }
        public DataTemplate WeekTemplate { get; set; }
        public DataTemplate DayInMonthTemplate { get; set; }
        public DataTemplate DayOfMonthTemplate { get; set; }
        public DataTemplate YearTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item throws here, and comparison is by exact type, so a subclass of any
            // listed type matches none of them.
            var type = item.GetType();
            // An item matching no listed type gets this new empty template, not null.
            var selected = new DataTemplate();
            if (type == typeof(Trigger))
                selected = TimeSpanTemplate;
            else if (type == typeof(WeekTrigger))
                selected = WeekTemplate;
            else if (type == typeof(DayInMonthTrigger))
                selected = DayInMonthTemplate;
            else if (type == typeof(DayOfMonthTrigger))
                selected = DayOfMonthTemplate;
            else if (type == typeof(YearTrigger))
                selected = YearTemplate;

            return selected;
        }


    }


}
