/*
 * Horizontal slider drawn by hand over a scale whose length is the items array length, 100 slots
 * by default. Position is a clamped index into that array. Mouse presses and drags inside the
 * scale become a percentage through GetPositionInPercent, then a Position through PositionPercent;
 * each change raises PositionChanged and repaints. OnPaint draws a thin bar, a line at
 * PositionInit and a triangular pointer, coloured ColorPositionSel while dragging. A right click
 * returns to PositionInit and raises ResetPosition.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    [DesignTimeVisible(true), DefaultEvent("PositionChanged")]
    public class NTrackBar : UserControl
    {
        public event EventHandler PositionChanged;
        public event EventHandler ScaleSizeChanged;
        public event EventHandler ResetPosition;

        private int position;
        /// <summary>
        /// Its length sets the number of positions. ScaleSize replaces it with a new empty array,
        /// so entries stay null until filled through Items.
        /// </summary>
        private object[] items = new object[100];
        private int positionInit = 0;

        private Color colorLine = CalsavexPalette.BasePalette.GrayLight;
        private Color colorPosition = CalsavexPalette.BasePalette.Black;
        private Color colorPositionSel = CalsavexPalette.BasePalette.Orange;

        private int marginX = 6;
        private int heightLine = 4;
        /// <summary>
        /// Set by a left press inside the scale and cleared on mouse up or leave. It gates dragging
        /// in OnMouseMove and picks the pointer colour in OnPaint.
        /// </summary>
        private bool isPosChanging = false;

        private System.ComponentModel.IContainer components = null;

        public Color ColorLine
        {
            get
            {
                return this.colorLine;
            }
            // The colour setters do not invalidate, so a new colour shows at the next repaint.
            set
            {
                this.colorLine = value;
            }
        }

        public Color ColorPosition
        {
            get
            {
                return this.colorPosition;
            }
            set
            {
                this.colorPosition = value;
            }
        }

        public Color ColorPositionSel
        {
            get
            {
                return this.colorPositionSel;
            }
            set
            {
                this.colorPositionSel = value;
            }
        }

        public object[] Items
        {
            get
            {
                return items;
            }
            protected set
            {
                items = value;
            }
        }

        public object CurrentItem
        {
            get
            {
                // Returns null when the array is missing or Position lies outside it, for example
                // after ScaleSize shrinks the array below the stored Position.
                if (items != null)
                    if (Position < items.Length && Position >= 0)
                        return items[Position];
                return null;
            }
        }

        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                // Clamps to 0..Length-1 before comparing, so with 100 slots 150 becomes 99 and -5
                // becomes 0. PositionChanged fires only when the clamped value differs.
                if (value >= items.Length)
                    value = items.Length - 1;

                if (value < 0)
                    value = 0;

                if (position != value)
                {
                    position = value;
                    OnPositionChanged();
                }
            }
        }

        public int PositionInit 
        {
            get
            {
                return positionInit;
            }
            set
            {
                // Clamped like Position, but raises no event and does not repaint; the marker
                // moves at the next repaint.
                if (value >= items.Length)
                    value = items.Length - 1;

                if (value < 0)
                    value = 0;

                positionInit = value;
            }
        }

        public int ScaleSize 
        {
            get
            {
                return items.Length;
            }
            set 
            {
                // Zero, negative or unchanged sizes are ignored. Any other size discards all
                // entries and raises ScaleSizeChanged, while Position is left as it was.
                if (value != items.Length)
                {
                    if (value > 0)
                    {
                        items = new object[value];
                        OnScaleSizeChanged();
                    }
                }
            }
        }

        protected double PositionPercent 
        {
            get 
            {
                if (items != null)
                    if (items.Length != 0)
                    {
                        // Position over the last index: with 100 slots, position 33 gives
                        // 33/99*100 ≈ 33.33.
                        return GetPositionInPercent(position, items.Length - 1);
                    }
                return 0;
            }
            set 
            {
                // Values outside 0..100 are ignored. The percentage is scaled by Length rather
                // than Length-1, so 50% of 100 slots gives 50. 100% gives 100, which the Position
                // setter clamps to 99.
                if (value >= 0 && value <= 100)
                    if (items != null)
                        if (items.Length != 0)
                            Position = (int)(value * items.Length / 100);
            }
        }

        protected int ScaleBegin
        {
            get
            {
                // With the default width of 200 the scale runs from x=6 to x=194, so ScaleWidth is
                // 188.
                return ClientRectangle.X + marginX;
            }
        }

        protected int ScaleEnd
        {
            get
            {
                return ClientRectangle.Width - marginX;
            }
        }

        protected int ScaleWidth
        {
            get
            {
                return (ScaleEnd - ScaleBegin);
            }
        }

        protected virtual void OnPositionChanged()
        {
            if (PositionChanged != null)
                PositionChanged(this, new EventArgs());
            Invalidate();
        }

        protected virtual void OnScaleSizeChanged()
        {
            if (ScaleSizeChanged != null)
                ScaleSizeChanged(this, new EventArgs());
        }

        protected virtual void OnResetPosition()
        {
            if (ResetPosition != null)
                ResetPosition(this, new EventArgs());
        }

        public NTrackBar() : base()
        {
            this.InitializeComponent();
            // Double buffering draws each repaint off-screen first, which avoids flicker while
            // dragging.
            this.DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics gr = e.Graphics;

            Rectangle rect = ClientRectangle;
            // Shrinks the client area to the bar. For a 200x20 control the bar is at x=6, y=8, and
            // is 188 wide and 4 high.
            rect.Inflate(-marginX, -(rect.Height - heightLine) / 2);

            Color positionColor = ColorPosition;
            if (isPosChanging)
               positionColor = ColorPositionSel;

            using (Pen penLine = new Pen(this.colorLine))
            { 
                using (Pen penPosSel = new Pen(positionColor))
                { 
                    using (Pen penPos = new Pen(this.ColorPosition))
                    {
                        gr.FillRectangle(penLine.Brush, rect);
                        if (this.positionInit > -1)
                        {
                            // Same mapping as the pointer, but over rect.Width. With PositionInit
                            // 0 the line sits at the left end of the bar.
                            int lineX = (int)(rect.X + GetPositionInPercent(this.positionInit, items.Length - 1) / 100 * rect.Width);
                            gr.DrawLine(penPos, lineX, rect.Top, lineX, rect.Bottom - 1);
                        }
                            

                        int deltaX = 4;
                        // This moves rect up by 6 as well as reading it. With the bar at y=8,
                        // rect.Y and deltaY both become 2, the row of the triangle's base.
                        int deltaY = rect.Y -= 6;

                        // With the 4-pixel bar, posY is 8, so the triangle's tip touches the bar's
                        // top edge and points down. posX applies the same percentage to the bar
                        // width.
                        int posY = (ClientRectangle.Height - rect.Height) / 2;
                        int posX = (int)((this.PositionPercent / 100) * rect.Width);
                        Point[] pShape = {
                                 new Point(rect.X + posX, ClientRectangle.Y + posY),
                                 new Point(rect.X + posX - deltaX, ClientRectangle.Y + deltaY),
                                 new Point(rect.X + posX + deltaX, ClientRectangle.Y + deltaY)
                                 };
                        gr.FillPolygon(penPosSel.Brush, pShape);
                        gr.DrawPolygon(penPosSel, pShape);
                    }
                }
            }
        }

        /// <summary>
        /// Clamps position to 0..width and returns it as a percentage; a width of zero or less
        /// yields 0. For example, position 94 over width 188 gives 50.
        /// </summary>
        protected double GetPositionInPercent(int position, int width)
        {
            if (width > 0)
            {
                if (position < 0)
                    return 0;
                else if (position > width)
                    return 100;
                else return ((double)position * 1 / (double)width * 100);
            }
            else return 0;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left && isPosChanging)
            {
                // Moves outside the scale are ignored rather than clamped, so the pointer stays
                // where it last was inside.
                if (e.X >= ScaleBegin && e.X <= ScaleEnd)
                {
                    double percent = GetPositionInPercent(e.X - ScaleBegin, ScaleWidth);
                    PositionPercent = percent;
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                if (e.X >= ScaleBegin && e.X <= ScaleEnd)
                {
                    isPosChanging = true;
                    // With the default size, a press at x=100 gives 94/188 = 50%, which becomes
                    // Position 50 of 100 slots.
                    double percent = GetPositionInPercent(e.X - ScaleBegin, ScaleWidth);
                    PositionPercent = percent;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Ending the drag here and in OnMouseLeave, followed by a repaint, restores the normal
            // pointer colour.
            isPosChanging = false;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            isPosChanging = false;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Right)
            { 
                if (positionInit > -1)
                {
                    // Goes through the Position setter, so PositionChanged fires only if the
                    // position actually moves. ResetPosition is raised after it.
                    this.Position = this.positionInit;
                    this.OnResetPosition();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NTrackBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "NTrackBar";
            this.Size = new System.Drawing.Size(200, 20);
            this.ResumeLayout(false);

        }
    }
}
