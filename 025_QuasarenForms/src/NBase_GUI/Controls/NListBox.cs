/*
 * A ListBox that raises DragBegin when the left button moves outside a 6x6 box centred on the last
 * mouse-down point, provided no drag is being tracked. bDragging is set on drag enter and cleared
 * on leave, drop and every QueryContinueDrag. IsDraggingItem exposes that flag. Handlers receive a
 * DragEventArgs with no data and zero coordinates, and any real drag must be started by them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NListBoxEventArgs : EventArgs
    {
        public NListBoxEventArgs()
        {

        }
    }
    public class NListBox : ListBox
    {
        /// <summary>
        /// Sits at the origin until the first mouse-down moves it.
        /// </summary>
        protected Rectangle rectStart = new Rectangle(0, 0, 6, 6);
        protected Boolean bDragging = false;

        public NListBox()
        {
        }

        public event DragEventHandler DragBegin = null;
        public Boolean IsDraggingItem { get { return bDragging; } }


        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            bDragging = true;
        }
        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            bDragging = false;
        }
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            bDragging = false;
        }
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
        {
            base.OnQueryContinueDrag(qcdevent);
            // This is raised on the drag source throughout a drag, so while this list is the
            // source, the flag set in OnDragEnter keeps being reset.
            bDragging = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Each move outside the box with the left button held raises DragBegin again, so
            // handlers can be called many times for one gesture.
            if ((e.Button == MouseButtons.Left) && (bDragging == false))
            {
                if (rectStart.Contains(e.Location) == false)
                {
                    DragEventArgs drgevent = new DragEventArgs(null, 0, 0, 0, DragDropEffects.All, DragDropEffects.All);
                    OnDragBegin(drgevent);

                }
            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Example: a press at (40, 20) places the box at (37, 17), so moves within x 37–42 and
            // y 17–22 do not raise DragBegin.
            rectStart.Location = new Point((e.X - (rectStart.Width / 2)), (e.Y - (rectStart.Height / 2)));
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected virtual void OnDragBegin(DragEventArgs e)
        {
            // Execute event handlers if exists
            if (DragBegin != null)
                DragBegin(this, e);
        }
    }
}
