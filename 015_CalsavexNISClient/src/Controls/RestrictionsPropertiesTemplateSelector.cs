/*
 * Chooses the display template for a restriction property row by its runtime type, looking up
 * named resources from the container element. Unknown types fall back to the boolean template.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Calsavex.NIS.Client.Controls
{
    public class RestrictionsPropertiesTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // FindResource throws when a key is absent, so BooleanDataTemplate must be reachable
            // even when another template is returned.
            DataTemplate defaultTemplate = element.FindResource("BooleanDataTemplate") as DataTemplate;

            // Checks run in order and the first match wins, so a type must be tested before any
            // type it derives from.
            if (item is RestrictionPropertyWithBool)
                return defaultTemplate;

            if (item is RestrictionPropertyWithLogFilter)
                return element.FindResource("LogFilterDataTemplate") as DataTemplate;

            if (item is RestrictionPropertyWithAppObjectsFilter)
                return element.FindResource("AppObjectsFilterDataTemplate") as DataTemplate;

            if (item is RestrictionPropertyWithAppObjects)
                return element.FindResource("AppObjectsDataTemplate") as DataTemplate;

            if (item is RestrictionPropertyWithList)
                return element.FindResource("ListDataTemplate") as DataTemplate;

            return defaultTemplate;
        }
    }
}
