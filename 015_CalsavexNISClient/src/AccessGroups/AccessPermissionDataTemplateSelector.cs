using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.AccessGroups
{
    internal class AccessPermissionDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only ValbeBexPermissionViewModel items get this template; anything else returns
            // null, leaving WPF's default choice.
            if (container is FrameworkElement element && item is ValbeBexPermissionViewModel)
                return element.FindResource("valbeBexPermissionTemplate") as DataTemplate;

            return null;
        }
    }
}
