/*
 * A CheckBox subclass whose instances all share one static ImageList, assigned in the constructor
 * and detached again before base disposal. The remaining overrides only pass their calls to the
 * base class.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    [ToolboxItem(true)]
    public class NCheckBox : CheckBox
    {
        /// <summary>
        /// One list is shared by every NCheckBox; it starts empty and no code here adds images to
        /// it.
        /// </summary>
        private static ImageList imagelst = new ImageList();

        public NCheckBox()
        {
            ImageList = imagelst;
        }

        static NCheckBox()
        {
        }

        protected override void Dispose(bool disposing)
        {
            this.ImageList = null;
            base.Dispose(disposing);
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
        }
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
        }
    }
}
