/*
 * Chooses the row template for a list view from the column-visibility setting of the nearest
 * SynopticTableControl above the item container in the visual tree. When there is no such
 * ancestor, or the setting matches no case, the all-columns template is used.
 */
using System.Windows;
using System.Windows.Controls;
using Utilities;

namespace Calsavex.NIS.Common
{
    public class ListViewTempleteSelector : DataTemplateSelector
    {
        public DataTemplate ListViewTemplateAll
        {get;set;}
       
        public DataTemplate ListViewTemplateHideName
        { get; set; }

        public DataTemplate ListViewTemplateHideStates
        { get; set; }

        public DataTemplate ListViewTemplateHideNameAndStates
        { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = ListViewTemplateAll;
            // Walks up the visual tree from the container, so the result depends on where the row
            // is placed.
            var synopticTableControl = TreeHelperWPF.FindVisualParent<SynopticTableControl>(container);

            if (synopticTableControl != null)
            {
                switch (synopticTableControl.ColumnVisibleTable)
                {
                    case ColumnVisible.all:
                        template = ListViewTemplateAll;
                        break;
                    case ColumnVisible.hideName:
                        template = ListViewTemplateHideName;
                        break;
                    case ColumnVisible.hideStates:
                        template = ListViewTemplateHideStates;
                        break;
                    case ColumnVisible.hideNameAndStates:
                        template = ListViewTemplateHideNameAndStates;
                        break;
                }
            }
            // If the matching template property was never assigned, null is returned.
            return template;
        }
    }
}
