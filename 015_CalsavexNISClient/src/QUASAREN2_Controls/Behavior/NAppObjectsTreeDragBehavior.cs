/*
 * Starts a Move drag from an NAppObjectsTree while the mouse moves with the left button held,
 * carrying the selected node's object as text.
 */
namespace Calsavex.NIS.Client.QUASAREN2_Controls.Behavior
{
    using Calsavex.NIS.Client.Controls;
    using Calsavex.NIS.Common;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Xaml.Behaviors;

    public class NAppObjectsTreeDragBehavior : Behavior<NAppObjectsTree>
    {
        private NAppObjectsTree dragSource;

        protected override void OnAttached()
        {
            AssociatedObject.MouseMove += MouseMove;
        }

        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var source = sender as NAppObjectsTree;

                this.dragSource = source;
                Object data = null;

                // The drag uses the selected node, not the node under the pointer; with no
                // selection nothing is dragged.
                if (dragSource.SelectedNode != null)
                {
                    var appObject = dragSource.SelectedNode.AppObject;
                    data = string.Format("{0} {{ ID:{1} }}", appObject.Name, appObject.Id);

                    // This replaces the string built just above, and "{1}" uses only the Id, so an
                    // object with Id 42 is dragged as "42".
                    data = string.Format("{1}", appObject.Name, appObject.Id);
                }

                if (data != null)
                {
                    DragDrop.DoDragDrop((DependencyObject)source, data, DragDropEffects.Move);
                }
            }
        }
    }
}
