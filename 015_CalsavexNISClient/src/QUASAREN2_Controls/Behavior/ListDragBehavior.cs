/*
 * Lets items of a ListView be dragged: a left button press finds the item under the pointer and
 * starts a Move drag carrying that item. The class is marked Obsolete.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Microsoft.Xaml.Behaviors;
using System.Windows.Media;

namespace Calsavex.NIS.Client.QUASAREN2_Controls.Behavior
{
    [Obsolete]
    public class ListDragBehavior : Behavior<ListView>
    {
        private ListView dragSource;

        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseLeftButtonDown += ListBoxOnPreviewMouseLeftButtonDown;
        }

        private void ListBoxOnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The drag starts on the press itself, and DoDragDrop does not return until the drag
            // ends.
            var source = sender as ListView;
            this.dragSource = source;

            object data = GetDataFromListBox(this.dragSource, e.GetPosition(source));

            if (data != null)
            {
                DragDrop.DoDragDrop((DependencyObject)source, data, DragDropEffects.Move);
            }
        }

        private static object GetDataFromListBox(ListView source, Point point)
        {
            // Walks from the hit element up the visual tree until ItemContainerGenerator maps an
            // element to its item. When the walk reaches the ListView without finding one, or
            // nothing is hit, the result is null and no drag starts.
            if (source.InputHitTest(point) is UIElement element)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }

                    if (element == source) return null;
                }

                if (data != DependencyProperty.UnsetValue) return data;
            }
            return null;
        }
    }
}
