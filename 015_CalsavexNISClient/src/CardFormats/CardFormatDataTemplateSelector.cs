using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.CardFormats
{
    class CardFormatDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            if (element != null && item != null)
            {
                // Only ValbeBex view models get a template; any other item, or a container that
                // is not a FrameworkElement, yields null.
                if (item is ValbeBexCardFormatViewModel)
                {
                    return element.FindResource("ValbeBexCardFormat") as DataTemplate;
                }
            }
            return null;
        }
    }
}
