/*
 * Walks up the visual tree starting at child's parent. Returns the nearest ancestor of type T,
 * never child itself, or null when the root is reached first.
 */
using System.Windows;
using System.Windows.Media;

namespace Calsavex.NIS.Common
{
    public static class TreeHelperWPF
    {
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;

            if (parentObject is T parent)
                return parent;

            return FindVisualParent<T>(parentObject);
        }
    }
}
