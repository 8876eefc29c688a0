/*
 * Makes a VideoViewEditPanel accept drops and calls its FromAreaToStream on each drop; the dropped
 * data itself is not read here.
 */
namespace Calsavex.NIS.Client.QUASAREN2_Controls.Behavior
{
    using System.Windows;
    using Video.Core.Controls;
    using Microsoft.Xaml.Behaviors;

    public class VideoViewEditPanelDropBehavior : Behavior<VideoViewEditPanel>
    {
        protected override void OnAttached()
        {
            AssociatedObject.AllowDrop = true;
            AssociatedObject.Drop += AssociatedObjectOnDrop;
        }

        private void AssociatedObjectOnDrop(object sender, DragEventArgs e)
        {
            var panel = (VideoViewEditPanel)sender;

            if (panel != null)
            {
                panel.FromAreaToStream();
            }
        }
    }
}
