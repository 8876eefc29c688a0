/*
 * Implements a scrolling line-chart control that holds a fixed-width window of integer samples per
 * line. Its width and grid size set how many samples each line keeps. AddSample pushes a value
 * onto one line's queue, drops the oldest value and refreshes that line's array snapshot. It can
 * also feed a parallel average line and recompute the auto-scale range. OnPaint maps the snapshots
 * onto the grid and draws hover labels for the column under the mouse, which OnMouseMove tracks.
 * All queue and array changes, and painting, take the lockSmples lock so drawing never sees a
 * half-updated line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public partial class FlowChart : UserControl
    {
        public static string text_lastSample = "Last sample";
        /// <summary>
        /// The static constructor runs once, before the type is first used, and hands this type to
        /// the globalizator call; text_lastSample is the public static string declared just above
        /// it.
        /// </summary>
        static FlowChart()
        {
            Quasaren.Globalizator.Globalizator.TranslateStaticStrings(typeof(FlowChart), "");
        }

        /// <summary>
        /// The enum values are used directly as divisors in MakeDynamicStringValue; Normal is 0,
        /// which selects the branch that prints the raw value with no prefix.
        /// </summary>
        public enum Units { Normal  = 0, kilo1000 = 1000, kilo1024 = 1024 }

        /// <summary>
        /// One chart point: val is the plotted value, sign asks OnPaint for a red vertical marker
        /// at that column, and info is the text shown near the mouse when that column is hovered.
        /// </summary>
        [Serializable]
        internal struct Sample
        {
            public int val;
            public bool sign;
            public string info;

            public Sample(int val, string info = "", bool sign = false)
            {
                this.val = val;
                this.info = info;
                this.sign = sign;
            }

            public bool HaveInfo
            {
                get
                {
                    // A null info and an empty info both count as no info, so no hover text box is
                    // drawn for them.
                    if (string.IsNullOrEmpty(info)) return false;
                    else return true;
                }
            }
        }


        /// <summary>
        /// Guards every line's samples queue, sampleArray and pts, and the min/max sample fields,
        /// between AddSample, Clear, the sizing methods and OnPaint.
        /// </summary>
        private object lockSmples = new object();
        private int minValue = 0;
        private int maxValue = 100;
        private List<LineChart> lines = new List<LineChart>();
        /// <summary>
        /// One average line per entry in lines, matched by index; the list stays empty while
        /// EnableAverageLine is off.
        /// </summary>
        private List<LineChart> linesAverage = new List<LineChart>();  //on chart

        public List<LineChart> Lines
        {
            get { return lines; }
            set { lines = value; }
        }

        private int gridSize = 10;
        private Color gridColor = Color.Green;
        private Color colorAverageLine = Color.Gray;

        public Color ColorAverageLine
        {
            get { return colorAverageLine; }
            set {
                colorAverageLine = value;
                // Recolours existing average lines at once; lines created later take
                // ColorAverageLine in OnEnableAverageLineChanged.
                foreach (LineChart line in linesAverage)
                    line.ForeColor = value;
            }
        }
        private bool enableAverageLine = false;

        public bool EnableAverageLine
        {
            get { return enableAverageLine; }
            set { enableAverageLine = value; OnEnableAverageLineChanged(); }
        }
        protected void OnEnableAverageLineChanged()
        {
            // C# lock is re-entrant, so this is safe when called from OnSamplesChanged or
            // AddSample, which already hold lockSmples.
            lock (lockSmples)
            {
                if (EnableAverageLine)
                {
                    // Adds or drops average lines from the end until the count equals lines.Count,
                    // then sizes each to its source line through SynchronizeAvarageLines.
                    if (lines.Count > 0)
                        while (linesAverage.Count != lines.Count)
                        {
                            if (linesAverage.Count < lines.Count)
                                linesAverage.Add(new LineChart(ColorAverageLine));
                            else
                                linesAverage.Remove(linesAverage.Last());
                        }
                    SynchronizeAvarageLines();
                }
                else
                {
                    linesAverage.Clear();
                }
            }
        }

        public bool AutoMaxValue { get => autoMaxValue; set => autoMaxValue = value; }
        public Units UnitFactor { get => unitFactor; set => unitFactor = value; }
        public bool ZeroForce { get => zeroForce; set => zeroForce = value; }
        public bool AutoScaling { get => autoScaling; set => autoScaling = value; }
        public int MinValue
        {
            get {
                // Precedence is ZeroForce first, then AutoScaling, then the stored minValue; with
                // ZeroForce the bottom of the chart is always 0 even when autoscaling is on.
                if (zeroForce) return 0;
                else if(autoScaling)
                    return minSample;
                return minValue;
            }
            set {
                // Ignored in the forced modes, and ignored when it would not stay below the stored
                // maxValue, so setting 200 while maxValue is 100 leaves minValue unchanged.
                if (autoScaling || zeroForce) return;
                if (value >= maxValue) return;
                minValue = value;
            }
        }
        public int MaxValue
        {
            get {
                if (autoScaling)
                    return maxSample;
                return maxValue;
            }
            set {
                // With AutoScaling the getter reports maxSample, so writes are dropped;
                // AutoMaxValue therefore has no effect while autoscaling.
                if (autoScaling) return;
                if (value <= minValue) return;
                maxValue = value;
            }
        }

        public int GridSize { get => gridSize; set => gridSize = value; }


        public Color GridColor { get => gridColor; set { gridColor = value; OnSamplesChanged(); } }
        public Color ChartColor
        {
            // Addresses only the first line; the constructor adds that line, so Lines must not be
            // emptied while this is used.
            get { return lines[0].ForeColor; }
            set {
                lines[0].ForeColor = value;
            }
        }

        public int Amplitude
        {
            get {
                // A zero span becomes 1 because OnPaint divides by Amplitude when mapping values
                // to pixels.
                int val = (MaxValue - MinValue);
                if (val == 0)
                    val = 1;
                return val;
            }
        }
        public int SamplesCount
        {
            get { lock (lockSmples) { return lines[0].samples.Count; } }
        }
        public string UnitText { get => unitText; set => unitText = value; }

        private string unitText = "";

        /// <summary>
        /// A fixed seed gives the demo timer the same random offsets on every run.
        /// </summary>
        private Random ran = new Random(5);
        private int maxSample = 0;
        private int minSample = 0;

        private bool autoScaling = false;
        private bool zeroForce = false;
        private bool autoMaxValue = false;

        private Units unitFactor = Units.kilo1000;

        /// <summary>
        /// Pixel positions of samples whose sign flag is set, rebuilt during each paint and used to
        /// draw the red marker lines.
        /// </summary>
        List<Point> lstSign = new List<Point>();
        StringFormat sFormatCenter = new StringFormat();

        public FlowChart()
        {
            InitializeComponent();
            // The first line must exist before OnResize, because sizing iterates Lines and
            // ChartColor and SamplesCount index lines[0].
            Lines.Add(new LineChart());
            sFormatCenter.Alignment = StringAlignment.Center;
            this.DoubleBuffered = true;
            // Sizes every queue from the current width, so samples exist before Clear zeroes them.
            OnResize(new EventArgs());
            Clear();
        }
        public void Clear()
        {
            lock (lockSmples)
            {
                foreach (LineChart line in Lines)
                {
                    // Each dequeue is paired with an enqueue, so Count stays constant and the loop
                    // replaces every stored sample with a default one (val 0, no info, no marker).
                    for (int i = 0; i < line.samples.Count; i++)
                    {
                        line.samples.Dequeue();
                        line.samples.Enqueue(new Sample());
                    }
                    line.UpdateArray();
                }

                if (EnableAverageLine)
                {
                    foreach (LineChart line in linesAverage)
                    {
                        for (int i = 0; i < line.samples.Count; i++)
                        {
                            line.samples.Dequeue();
                            line.samples.Enqueue(new Sample());
                        }
                        line.UpdateArray();
                    }
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Add new sample, slide chart
        /// </summary>
        public int AddSample(int value)
        {
            return AddSample(value, null);
        }

        public int AddSample(int value, string info)
        {
            // A non-empty info string also turns on the red marker for that sample.
            return AddSample(value, info, !string.IsNullOrEmpty(info));
        }
        public int AddSample(int value, string info, bool segment)
        {
            return AddSample(value, info, segment, 0);
        }

        public int AddSample(int value, string info, bool segment, int chartIndex)
        {
            int result = 0;
            lock (lockSmples)
            {
                // An index with no matching line returns 0 without storing anything.
                if (chartIndex >= lines.Count) return 0;
                // Raises the top of the scale to the new peak, for example sample 140 with
                // MaxValue 100 makes MaxValue 140; under AutoScaling the MaxValue setter ignores
                // this.
                if (value > MaxValue && AutoMaxValue)
                    MaxValue = value;

                // Dequeue on an empty Queue throws, so an unsized line is sized through
                // OnSamplesChanged first. One dequeue and one enqueue keep the length fixed, and
                // the oldest sample drops off the left edge.
                if (lines[chartIndex].samples.Count == 0)
                    OnSamplesChanged();
                if (lines[chartIndex].samples.Count > 0)
                    lines[chartIndex].samples.Dequeue();
                lines[chartIndex].samples.Enqueue(new Sample(value, info, segment));
                // The snapshot must be refreshed after every queue change, because OnPaint,
                // GetAverageLastItems and the autoscale scan read sampleArray, not the queue.
                lines[chartIndex].UpdateArray();

                if (EnableAverageLine)
                {
                    // Creates the missing average lines if lines were added after averaging was
                    // switched on.
                    if (linesAverage.Count <= chartIndex)
                        OnEnableAverageLineChanged();
                    if (linesAverage[chartIndex].samples.Count > 0)
                        linesAverage[chartIndex].samples.Dequeue();
                    // The average of the newest five non-zero samples of the source line,
                    // truncated to int, for example 12.8 becomes 12.
                    linesAverage[chartIndex].samples.Enqueue(new Sample((int)lines[chartIndex].GetAverageLastItems(5), info, false));
                    linesAverage[chartIndex].UpdateArray();
                }

                // Rescans every sample of every main line, including zero-filled slots, so a zero
                // is always part of the range once the window holds padding; average lines are not
                // scanned.
                if (autoScaling)
                {
                    maxSample = int.MinValue;
                    minSample = int.MaxValue;
                    foreach (LineChart line in Lines)
                    {
                        for (int i = 0; i < line.sampleArray.Length; i++)
                        {
                            if (line.sampleArray[i].val > maxSample)
                            {
                                maxSample = line.sampleArray[i].val;
                            }
                            if (line.sampleArray[i].val < minSample)
                            {
                                minSample = line.sampleArray[i].val;
                            }
                        }
                    }
                }
            }
            // Called outside the lock so the repaint request does not hold lockSmples.
            Invalidate();
            return result;
        }

        double angle = 0;
        int rand = 0;
        int cntTick = 0;
        int sampleIndex = -1;
        /// <summary>
        /// Feeds demo data: a sine wave between 0 and 100 with eight ticks per period (angle steps
        /// by π/4), shifted by a random offset in [-30, 30) picked every eighth tick; for example
        /// angle π/2 with offset 10 gives 110.
        /// </summary>
        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            int range = 100;
            int rnd = (int)(Math.Sin(angle) * (range / 2d) + range / 2d) + rand;
            angle += Math.PI / 4;
            if (cntTick % 8 == 0)
                rand = ran.Next(-30, 30);
            cntTick++;
            AddSample(rnd);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Skips sizing at zero width, where the sample count would be 1 and SetItemsCount
            // would ignore it anyway.
            if (Width > 0)
                OnSamplesChanged();
        }
        protected virtual void OnSamplesChanged()
        {
            lock (lockSmples)
            {
                foreach (LineChart line in Lines)
                {
                    // One sample per grid column plus one for the right edge, for example width
                    // 287 and grid 10 give 29 samples at x = 0 to 280.
                    int cnt = Width / gridSize + 1;
                    line.SetItemsCount(cnt);
                }

                // Rebuilds the average lines first and then resizes them to match the new main
                // line lengths.
                OnEnableAverageLineChanged();
                SynchronizeAvarageLines();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (lockSmples)
            {
                base.OnPaint(e);
                lstSign.Clear();
                int i;
                using (Pen penGreen = new Pen(gridColor))
                {
                    // Horizontal grid lines run from the bottom edge upward, so the spacing is
                    // anchored at the bottom where MinValue is drawn.
                    for (i = Height; i > -1; i -= gridSize) // Horizontal lines
                    {
                        e.Graphics.DrawLine(penGreen, new Point(0, i), new Point(Width, i));
                    }
                    for (i = 0; i < Width; i += gridSize) // Vertical lines
                    {
                        e.Graphics.DrawLine(penGreen, new Point(i, 0), new Point(i, Height));
                    }


                    if (MinValue < 1) // Zero line
                    {
                        using (Pen penZero = new Pen(Color.Silver, 2))
                        {
                            // The value 0 is mapped to pixels, for example MinValue -50, MaxValue
                            // 50, height 98 gives y0 = 98 - 50*98/100 = 49, the middle of the
                            // chart.
                            int y0 = Height - (((-MinValue) * Height) / Amplitude);
                            e.Graphics.DrawLine(penZero, new Point(0, y0), new Point(Width, y0));
                        }
                    }

                }

                // Average lines come first so the real lines are drawn on top of them.
                List<LineChart> displayedlines = new List<LineChart>();
                displayedlines.AddRange(linesAverage);
                displayedlines.AddRange(lines);

                foreach (LineChart line in displayedlines)
                {
                    int index = 0;
                    if (line.sampleArray != null)
                        for (i = 0; i < line.sampleArray.Length; i++) // Graph line
                        {
                            // Each sample index becomes one grid column; the value scales linearly
                            // from MinValue at the bottom edge to MaxValue at the top.
                            line.pts[index].X = index * gridSize;
                            line.pts[index].Y = Height - (int)((double)(line.sampleArray[i].val - MinValue) * (double)Height / Amplitude);
                            // Values above MaxValue are pinned to the top edge.
                            if (line.pts[index].Y < 0)
                                line.pts[index].Y = 0;

                            if (line.sampleArray[i].sign)
                                lstSign.Add(line.pts[index]);
                            index++;
                        }
                    using (Pen penGraph = new Pen(line.ForeColor, 2))
                    {
                        using (Pen penRedSimple = new Pen(Color.Red))
                        {
                            using (Pen penRedBold = new Pen(Color.Red, 2))
                            {
                                if (line.pts.Length > 1)
                                    e.Graphics.DrawLines(penGraph, line.pts);
                                penRedSimple.DashStyle = DashStyle.DashDot;
                                // Pixel x of the hovered column; a marker in that column is drawn
                                // bold, other markers dash-dotted.
                                int x = sampleIndex * gridSize;
                                foreach (var sign in lstSign)   // red lines
                                {
                                    Pen penToUse = penRedSimple;
                                    if (x == sign.X) penToUse = penRedBold;
                                    e.Graphics.DrawLine(penToUse, new Point(sign.X, 0), new Point(sign.X, Height));
                                }
                            }
                        }
                    }
                }


                using (Pen penTextColor = new Pen(CalsavexPalette.BasePalette.TextLight))
                {
                    using (Pen penBlackTransparent = new Pen(Color.FromArgb(150, Color.Black)))
                    {
                        // Hover labels are drawn only while the mouse lies inside the area being
                        // repainted.
                        Point mousPoint = PointToClient(MousePosition);
                        if (e.ClipRectangle.Contains(mousPoint))
                        {
                            // sampleIndex is -1 when the mouse is outside the control, which skips
                            // every hover label.
                            int index = sampleIndex;
                            bool left = false;
                            if (index >= 0)
                            {
                                foreach (LineChart line in displayedlines)  //needed to draw in correct order
                                {
                                    if (index >= 0 && index < line.samples.Count)
                                    {
                                        using (Pen penEllipseLine = new Pen(line.ForeColor, 2))  //ellipse around repr value 
                                        {
                                            // Shifts the point by -2, -2 so the 4x4 ellipse is
                                            // centred on the sample.
                                            Point reprPoint = Point.Add(line.pts[index], new Size(-2, -2));
                                            string strInfo = MakeDynamicStringValue(line.sampleArray[index].val);
                                            Size size = TextRenderer.MeasureText(strInfo, this.Font);
                                            RectangleF recF = new RectangleF(PointF.Add(new PointF(reprPoint.X, reprPoint.Y), new SizeF(6, 6)), new SizeF(size.Width, size.Height));
                                            // Each label alternates sides so labels of
                                            // neighbouring lines at the same column overlap less.
                                            if (left)
                                                recF.Offset(-recF.Width - 4, 0);

                                            recF.Inflate(2, 2);
                                            e.Graphics.DrawEllipse(penEllipseLine, new Rectangle(reprPoint, new Size(4, 4)));

                                            e.Graphics.FillRectangle(penBlackTransparent.Brush, recF);
                                            e.Graphics.DrawString(strInfo, this.Font, penTextColor.Brush, recF, sFormatCenter);
                                            left = !left;


                                            if (line.sampleArray[index].HaveInfo)
                                            {
                                                strInfo = line.sampleArray[index].info;
                                                size = TextRenderer.MeasureText(strInfo, this.Font);
                                                // The info text sits above and to the left of the
                                                // cursor, or to its right when it would cross the
                                                // left edge.
                                                if (mousPoint.X - size.Width < 2)
                                                    reprPoint = new Point(mousPoint.X + 2, mousPoint.Y - size.Height);
                                                else
                                                    reprPoint = new Point(mousPoint.X - size.Width, mousPoint.Y - size.Height);

                                                recF = new RectangleF(new PointF(reprPoint.X, reprPoint.Y), new SizeF(size.Width, size.Height));
                                                recF.Inflate(2, 2);

                                                e.Graphics.FillRectangle(penBlackTransparent.Brush, recF);
                                                e.Graphics.DrawString(strInfo, this.Font, penTextColor.Brush, recF, sFormatCenter);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The top-left and bottom-left labels show the current scale limits, which
                        // can come from autoscaling or ZeroForce.
                        string strMax = MakeDynamicStringValue(MaxValue);
                        Size sizeMax = TextRenderer.MeasureText(strMax, this.Font);
                        e.Graphics.FillRectangle(penBlackTransparent.Brush, new Rectangle(new Point(5, 5), sizeMax));
                        e.Graphics.DrawString(strMax, this.Font, penTextColor.Brush, 5, 5);

                        string strMin = MakeDynamicStringValue(MinValue);
                        Size sizeMin = TextRenderer.MeasureText(strMin, this.Font);
                        e.Graphics.FillRectangle(penBlackTransparent.Brush, new Rectangle(new Point(5, this.Height - 15), sizeMin));
                        e.Graphics.DrawString(strMin, this.Font, penTextColor.Brush, 5, this.Height - 15);

                        string strLast = "";
                        // Shows the newest value of the first line and, with averaging, a second
                        // row prefixed by ~ holding the newest average.
                        if (lines[0].sampleArray != null)
                        {
                            strLast = MakeDynamicStringValue(lines[0].sampleArray.Last().val);
                            if (EnableAverageLine)
                            {
                                if (linesAverage[0].sampleArray != null)
                                    strLast = strLast + "\r\n~" + MakeDynamicStringValue(linesAverage[0].sampleArray.Last().val);
                            }
                        }
                        Size sizeLast = TextRenderer.MeasureText(strLast, this.Font);
                        RectangleF rectLast = new RectangleF(this.Width - (sizeLast.Width + 5), this.Height - (sizeLast.Height + 5), sizeLast.Width, sizeLast.Height);
                        rectLast.Inflate(2, 2);
                        e.Graphics.FillRectangle(penBlackTransparent.Brush, rectLast);
                        e.Graphics.DrawString(strLast, this.Font, penTextColor.Brush, rectLast, sFormatCenter);
                    }
                }
            }
        }


        /// <summary>
        /// Scales by the unit factor and appends a unit prefix, for example kilo1000, val 1500,
        /// UnitText "B" gives "1.5 [kB]", and val 2500000 gives "2.5 [mB]".
        /// </summary>
        protected string MakeDynamicStringValue(int val)
        {
            int factor = (int)unitFactor;
            StringBuilder strB = new StringBuilder();
            if (factor > 0)
            {
                double divide = val / (double)factor;
                // Values below one factor, including every negative value, are printed unscaled.
                if (divide < 1)
                {
                    strB.Append(string.Format("{0} [", val));
                }
                else if (divide < factor)
                {
                    strB.Append(string.Format("{0:0.##} [{1}", divide, "k"));
                }
                else if (divide < factor * factor)
                {
                    strB.Append(string.Format("{0:0.##} [{1}", val / (double)(factor * factor), "m"));
                }
                else if (divide < factor * factor * factor)
                {
                    strB.Append(string.Format("{0:0.##} [{1}", val / (double)(factor * factor * factor), "g"));
                }
            }
            else
            {
                strB.Append(string.Format("{0} [", val));
            }
            // For the binary factor the number and prefix become upper case ("K", "M", "G") before
            // UnitText is appended, so UnitText keeps its own case.
            if (unitFactor == Units.kilo1024)
                strB = new StringBuilder(strB.ToString().ToUpper());
            strB.Append(UnitText + "]");
            return strB.ToString();
        }
        protected void SynchronizeAvarageLines()
        {
            // Requires linesAverage to hold at least lines.Count entries, which
            // OnEnableAverageLineChanged ensures before calling this.
            if (EnableAverageLine)
            {
                for (int i = 0; i < lines.Count; i++)
                    linesAverage[i].SetItemsCount(lines[i].samples.Count);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Column under the pointer, for example X = 47 with grid 10 selects sample 4.
            if (ClientRectangle.Contains(e.Location))
                sampleIndex = e.X / gridSize;
            else
                sampleIndex = -1;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            sampleIndex = -1;
            Invalidate();
        }

        [Serializable]
        public class LineChart
        {
            internal Sample[] sampleArray;
            /// <summary>
            /// The queue is the sliding window (oldest at the front); sampleArray is its array
            /// snapshot and pts holds the matching pixel points, one per sample.
            /// </summary>
            internal Queue<Sample> samples = new Queue<Sample>(2);
            internal Point[] pts = new Point[2];

            private Color foreColor = Color.Orange;

            public LineChart() { }
            public LineChart(Color color)
            {
                foreColor = color;
            }
            public Color ForeColor
            {
                get { return foreColor; }
                set { foreColor = value; }
            }

            /// <summary>
            /// Walks back over at most countLastItems newest slots and averages only the non-zero
            /// ones, treating zero as empty; for example the last five [0, 10, 20, 0, 30] give 60 /
            /// 3 = 20, and none non-zero gives 0.
            /// </summary>
            public double GetAverageLastItems(int countLastItems)
            {
                int i = 0;
                int fullVal = 0;
                int cnt = 0;
                if (sampleArray != null)
                    for (int k = sampleArray.Length - 1; k >= 0; k--, i++)
                    {
                        if (i >= countLastItems) break;
                        if (sampleArray[k].val != 0)
                        {
                            fullVal += sampleArray[k].val;
                            cnt++;
                        }
                    }
                if (cnt > 0)
                    return (double)fullVal / (double)cnt;
                return 0;
            }

            public void SetItemsCount(int count)
            {
                int countToSet = count;
                if (countToSet == samples.Count)
                    return;
                // Counts below 2 are ignored so a line always keeps enough points for DrawLines.
                if (countToSet<2)
                    return;

                if (countToSet > samples.Count)
                {
                    // Zeros are appended, then each old value is re-enqueued while one item leaves
                    // the front, which moves the padding to the old end; for example [5, 7] grown
                    // to 4 becomes [5, 7, 0, 0] and then [0, 0, 5, 7].
                    int diference = countToSet - samples.Count;
                    while (diference-- > 0)
                    {
                        samples.Enqueue(new Sample());
                    }
                    if (sampleArray != null)
                    {
                        for (int i = 0; i < sampleArray.Length; i++)
                        {
                            samples.Enqueue(sampleArray[i]);
                            samples.Dequeue();
                        }
                    }
                }
                else
                {
                    // Shrinking drops the oldest samples from the front, keeping the newest on the
                    // right.
                    int diference = samples.Count - countToSet;
                    while (diference-- > 0)
                    {
                        samples.Dequeue();
                    }
                }

                sampleArray = samples.ToArray();
                // pts is reallocated to the new length so OnPaint can index it alongside
                // sampleArray.
                pts = new Point[samples.Count];
            }

            internal void UpdateArray()
            {
                sampleArray = samples.ToArray();
            }
        }

    }
}
