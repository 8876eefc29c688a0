/*
 * Owner-drawn ListView that paints its own row backgrounds, cell text and column headers in
 * palette colors. The file also holds two event-argument types that let subscribers recolor a row
 * or cell just before it is painted, and an IPAddress subclass that orders addresses byte by byte.
 * For each row, WinForms raises DrawItem first, where the background is filled, and then
 * DrawSubItem for each cell, where the text is drawn. Each of these steps first raises
 * BeginDrawItem or BeginDrawSubItem, and handlers can change the color held in the args. MouseMove
 * and Invalidated share each item's Tag as a hover marker.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using WPFPalette = Quasaren.Forms.NBase_GUI.CalsavexPalette;

namespace Quasaren.Forms.NBase_GUI.Controls {
    public class NListView : ListView {
        #region Objects

        ListViewItem mouseBeginSel;
        int sortColumn = 0;
        /// <summary>
        /// Keys into the inherited Events list for the two custom events; each key is also the lock
        /// object used when adding or removing handlers.
        /// </summary>
        private object eBeginDrawSubItem = new object();
        private object eBeginDrawItem = new object();

        #endregion

        #region Constructors

        public NListView() : base() {
            // OwnerDraw hands all painting to the DrawItem, DrawSubItem and DrawColumnHeader
            // handlers wired below; FullRowSelect lets a click anywhere in a row select it.
            OwnerDraw = true;
            FullRowSelect = true;
            DrawItem += NListView_DrawItem;
            DrawColumnHeader += NListView_DrawColumnHeader;
            DrawSubItem += NListView_DrawSubItem;
            MouseMove += NListView_MouseMove;
            Invalidated += NListView_Invalidated;
            ColumnWidthChanged += NListView_ColumnWidthChanged;
            MouseDown += NListView_MouseDown;
            MouseUp += NListView_MouseUp;
            DoubleBuffered = true;

            BackColor = WPFPalette.BasePalette.GrayLight;
            ForeColor = WPFPalette.BasePalette.TextDark;
        }

        #endregion

        #region Events

        /// <summary>
        /// Handlers are kept in the inherited Events list under eBeginDrawSubItem rather than in a
        /// field of their own.
        /// </summary>
        public event DrawNListViewSubItemEventHandler BeginDrawSubItem {
            add {
                lock (eBeginDrawSubItem) {
                    Events.AddHandler(eBeginDrawSubItem, value);
                }
            }
            remove {
                lock (eBeginDrawSubItem) {
                    Events.RemoveHandler(eBeginDrawSubItem, value);
                }
            }
        }

        /// <summary>
        /// Looks up the combined delegate for the key; with no subscribers the lookup gives null
        /// and nothing is called. Handlers may change e.TextColor, and the caller reads it back
        /// after this returns.
        /// </summary>
        protected virtual void OnBeginDrawSubItem(DrawNListSubViewItemEventArgs e) {
            DrawNListViewSubItemEventHandler handler = Events[eBeginDrawSubItem] as DrawNListViewSubItemEventHandler;
            if (handler != null) handler(this, e);
        }

        public event DrawNListViewItemEventHandler BeginDrawItem {
            add {
                lock (eBeginDrawItem) {
                    Events.AddHandler(eBeginDrawItem, value);
                }
            }
            remove {
                lock (eBeginDrawItem) {
                    Events.RemoveHandler(eBeginDrawItem, value);
                }
            }
        }

        /// <summary>
        /// Same pattern as OnBeginDrawSubItem; handlers may replace e.BackColor before the row is
        /// filled.
        /// </summary>
        protected virtual void OnBeginDrawItem(DrawNListViewItemEventArgs e) {
            DrawNListViewItemEventHandler handler = Events[eBeginDrawItem] as DrawNListViewItemEventHandler;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Repaints the whole control so every cell is redrawn within its new column bounds.
        /// </summary>
        void NListView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e) {
            Invalidate();
        }

        /// <summary>
        /// Clears the hover marker on every item, so the next MouseMove over any item repaints it
        /// again. Item.Tag is therefore overwritten by this control and can't carry caller data.
        /// Invalidate(item.Bounds) in MouseMove also lands here, so all markers are cleared before
        /// that one item's marker is set.
        /// </summary>
        void NListView_Invalidated(object sender, InvalidateEventArgs e) {
            foreach (ListViewItem item in Items) {
                if (item == null) return;
                item.Tag = null;
            }
        }

        void NListView_MouseMove(object sender, MouseEventArgs e) {
            ListViewItem item = GetItemAt(e.X, e.Y);
            // The Tag check limits repaints to the first move onto an item; moving within the same
            // row does nothing until something invalidates the control.
            if (item != null && item.Tag == null) {
                Invalidate(item.Bounds);
                item.Tag = "tagged";
            }
        }

        void NListView_MouseDown(object sender, MouseEventArgs e) {
            mouseBeginSel = GetItemAt(e.X, e.Y);
        }

        void NListView_MouseUp(object sender, MouseEventArgs e) {
        }

        /// <summary>
        /// Draws only one cell's text; NListView_DrawItem has already filled the row background.
        /// </summary>
        void NListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e) {
            using (StringFormat headerFormat = new StringFormat()) {
                // There is no Left case, because StringFormat's default Near alignment already
                // covers left-aligned columns.
                switch (e.Header.TextAlign) {
                    case HorizontalAlignment.Center:
                        headerFormat.Alignment = StringAlignment.Center;
                        break;
                    case HorizontalAlignment.Right:
                        headerFormat.Alignment = StringAlignment.Far;
                        break;
                }

                // Keeps the text on one line, cuts it at a character when it doesn't fit, and
                // centers it vertically in the row.
                headerFormat.FormatFlags |= StringFormatFlags.NoWrap;
                headerFormat.Trimming = StringTrimming.Character;
                headerFormat.LineAlignment = StringAlignment.Center;
                Color TextColor = WPFPalette.BasePalette.TextDark;

                // Selected rows get the light text color, which contrasts with the GraphiteLight
                // selection background set in NListView_DrawItem.
                if (e.Item.Selected)
                    TextColor = WPFPalette.BasePalette.TextLight;

                DrawNListSubViewItemEventArgs DrawEventArgs = new DrawNListSubViewItemEventArgs(e);
                DrawEventArgs.TextColor = TextColor;
                // Subscribers may override TextColor here; the pen below uses the value left in
                // DrawEventArgs, not the local TextColor.
                OnBeginDrawSubItem(DrawEventArgs);

                using (Pen pen = new Pen(DrawEventArgs.TextColor)) {
                    e.Graphics.DrawString(e.SubItem.Text, Font, pen.Brush, e.Bounds, headerFormat);
                }
            }
        }

        void NListView_DrawItem(object sender, DrawListViewItemEventArgs e) {
            DrawNListViewItemEventArgs ea = new DrawNListViewItemEventArgs(e);

            // e.Item is checked for null before Selected is read; null and unselected rows both
            // get the normal GrayLight background.
            if (e.Item != null && e.Item.Selected) {
                ea.BackColor = WPFPalette.BasePalette.GraphiteLight;
            }
            else {
                ea.BackColor = WPFPalette.BasePalette.GrayLight;
            }

            OnBeginDrawItem(ea);

            // The Pen is used only to obtain a brush of ea.BackColor; the fill covers the row
            // bounds before the cells paint their text over it.
            using (Pen pen = new Pen(ea.BackColor)) {
                e.Graphics.FillRectangle(pen.Brush, e.Bounds);
            }
            
        }

        void NListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e) {
            // Draw column header.

            using (StringFormat headerFormat = new StringFormat()) {
                headerFormat.Alignment = StringAlignment.Center;
                headerFormat.LineAlignment = StringAlignment.Center;
                headerFormat.FormatFlags |= StringFormatFlags.NoWrap;
                // NoClip lets the centered header text run past the header bounds instead of being
                // cut off.
                headerFormat.FormatFlags |= StringFormatFlags.NoClip;

                using (Pen penDelim = new Pen(WPFPalette.BasePalette.Graphite)) {
                    using (Pen pen = new Pen(WPFPalette.BasePalette.BlackLight)) { //COLOR BG HEADER
                        using (Pen penB = new Pen(WPFPalette.BasePalette.TextLight)) {
                            // Setting DrawDefault to false keeps the system header from being
                            // drawn over this custom one.
                            e.DrawDefault = false;
                            e.Graphics.FillRectangle(pen.Brush, e.Bounds);
                            // The first column gets no separator; each later column draws a
                            // vertical line at its left edge, so the lines fall between columns.
                            if (e.ColumnIndex > 0)
                                e.Graphics.DrawLine(penDelim, e.Bounds.Location, new Point(e.Bounds.Location.X, e.Bounds.Location.Y + e.Bounds.Height));

                            e.Graphics.DrawString(e.Header.Text, Font, penB.Brush, e.Bounds, headerFormat);
                        }
                    }
                }
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e) {
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnColumnClick(ColumnClickEventArgs e) {
            base.OnColumnClick(e);
        }

        /// <summary>
        /// Clears to black before the base paint; any exception raised while painting is caught and
        /// discarded.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            try {
                e.Graphics.Clear(Color.Black);
                base.OnPaint(e);
            }
            catch { }
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        #endregion

    }

    /// <summary>
    /// Adds IComparable to IPAddress so that addresses can be sorted by their raw bytes.
    /// </summary>
    class IPAddressComparer : IPAddress, IComparable {
        /// <summary>
        /// Initializes a new instance of the <see cref="IPAddressComparer"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        public IPAddressComparer(IPAddress address)
            : base(address.GetAddressBytes()) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPAddressComparer"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        public IPAddressComparer(byte[] address) : base(address) {

        }

        /// <summary>
        /// Compares the current instance with another object of the same type.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that indicates whether the current instance precedes, follows, or occurs  in the same position in the sort order as the other object, or is  equal to null.
        /// </returns>
        /// <param name="obj">An object to compare with this instance.</param>
        public int CompareTo(object obj) {
            IPAddress self = (this as IPAddress);
            IPAddress ipc = (obj as IPAddress);

            int value = 0;
            byte[] selfB = self.GetAddressBytes();
            byte[] ipcB = ipc.GetAddressBytes();
            for (int cnt = 0; cnt < selfB.Length && cnt < ipcB.Length; cnt++) {
                value = selfB[cnt].CompareTo(ipcB[cnt]);
                if (value != 0) {
                    break;
                }
            }
            return value;
        }
    }

    /// <summary>
    /// Wraps the framework's sub-item draw args and adds a settable TextColor, which NListView
    /// reads after raising BeginDrawSubItem.
    /// </summary>
    public class DrawNListSubViewItemEventArgs : EventArgs {
        DrawListViewSubItemEventArgs e;
        Color textColor;

        public DrawNListSubViewItemEventArgs(DrawListViewSubItemEventArgs e) {
            this.e = e;
        }

        public DrawListViewSubItemEventArgs E {
            get { return e; }
        }

        public Color TextColor {
            get { return textColor; }
            set { textColor = value; }
        }
    }

    /// <summary>
    /// Wraps the framework's item draw args and adds a settable BackColor, which NListView uses to
    /// fill the row after raising BeginDrawItem.
    /// </summary>
    public class DrawNListViewItemEventArgs : EventArgs {
        DrawListViewItemEventArgs e;
        Color backColor;

        public DrawNListViewItemEventArgs(DrawListViewItemEventArgs e) {
            this.e = e;
        }

        public DrawListViewItemEventArgs E {
            get {
                return e;
            }
        }

        public Color BackColor {
            get { return backColor; }
            set { backColor = value; }
        }
    }
}
