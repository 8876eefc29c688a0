/*
 * Draws an editable polygon on a WPF canvas and colours it from a composition that supplies basic
 * and second colours, opacities, a flashing flag and an interval; a timer alternates the two
 * colours when flashing is on. Points holds the committed vertex coordinates and myNodes holds the
 * live copy bound to the Polygon; drags, rotations and resizes write myNodes and copy it back into
 * Points on button release, in updatePoints or at once. While selected, white circles mark
 * vertices and red circles mark edge midpoints; pressing a midpoint inserts a vertex, delete-node
 * mode removes one, and rotate mode turns the shape about its centroid. Outside edit mode, clicks
 * run the composition's reaction, open a linked panel or list action triggers, each after a
 * password check. Init creates the Polygon and fills myNodes, so the editing and geometry code
 * relies on it having run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Timers;
using System.Windows.Controls;
using System.Linq;
using Utilities.Communication;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Binary serialization skips the NonSerialized fields and runs no field initializers, so after
    /// deserialization those lists come back null; Init and Select recreate them before use.
    /// </summary>
    [Serializable]
    public class VirtualZone : VisualElement, IPassword
    {
        /// <summary>
        /// Starts empty; the Name setter ignores null or empty values, so once set it can only be
        /// replaced, never cleared.
        /// </summary>
        private string name = "";
        [NonSerialized]
        private System.Timers.Timer timerAlarmRedrawer;
        public bool PasswordRequired { get; set; }
        [NonSerialized]
        private string nameWithPanel = null;

        [NonSerialized]
        private List<Ellipse> myCircles = new List<Ellipse>();
        [NonSerialized]
        private List<Ellipse> myHalfCircles = new List<Ellipse>();
        [NonSerialized]
        private PointCollection myNodes = new PointCollection();
        /// <summary>
        /// Committed vertex coordinates; rotation and resizing always start from these, not from
        /// myNodes.
        /// </summary>
        public List<Point> Points = new List<Point>();
        [NonSerialized]
        private List<Point> halfPoints = new List<Point>();

        /// <summary>
        /// Flips on every timer tick, choosing the basic colour on one tick and the second colour
        /// on the next.
        /// </summary>
        private bool showFirstState =  true;

        [NonSerialized]
        private VirtualZoneComposition _defaultComposition = null;
        /// <summary>
        /// Override set by ChangeApperance or updateActual; the Composition property prefers it
        /// over the default, and RevertApperance clears it.
        /// </summary>
        private VirtualZoneComposition _actualComposition = null;
        /// <summary>
        /// True at the start of a rotation gesture, so the first mouse move records the current
        /// Angle as lastAngle.
        /// </summary>
        private bool firstUpdate = true;

        /// <summary>
        /// Angle at which Points were last rotated; SetAngle turns the shape only by the difference
        /// from it.
        /// </summary>
        private double oldAngle;
        private int nearestHalfPointNb;
        /// <summary>
        /// a, b and c hold the coefficients of the line a*x + b*y + c = 0 for the edge
        /// CheckIfCursorNearEdge examined last.
        /// </summary>
        private double a;
        private double b;
        private double c;
        [NonSerialized]
        private bool isSelected;
        [NonSerialized]
        private bool isHighlighted;
        [NonSerialized]
        private bool isEdited;
        private int pointEdge0;
        private int pointEdge1;
        /// <summary>
        /// Index of the vertex found last by CheckIfCursorNearNode; dragging and button release act
        /// on it, and a failed search leaves it unchanged.
        /// </summary>
        private int nearestPointNb;
        private Point currentPosition;
        private int edgeNb;
        private double lastAngle;
        /// <summary>
        /// Set by a plain left press in edit mode and cleared by updatePoints.
        /// </summary>
        private bool LeftButtonDown;
        /// <summary>
        /// True while a rotation gesture is in progress; cleared on left release or when the mouse
        /// leaves.
        /// </summary>
        private bool LeftButtonDownShift;
        /// <summary>
        /// True from a left press on a handle until its release; DragNode only moves a vertex while
        /// it is set.
        /// </summary>
        private bool NodeLeftButtonDown;
        /// <summary>
        /// Pivot for rotation, normally the polygon centroid; ResizePolygon overwrites it with
        /// (Left, Top).
        /// </summary>
        private Point center;
        /// <summary>
        /// Direction, in radians, from the centroid to the point where the rotation gesture began.
        /// </summary>
        private double initialAngle;
        /// <summary>
        /// Set by a right-button release in edit mode, so the next mouse leave keeps the highlight
        /// once instead of removing it.
        /// </summary>
        private bool highlightIcon;

        [UserPropertyDescription("Name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Null or empty input is ignored, keeping the previous name.
                if (!string.IsNullOrEmpty(value))
                {
                    name = value;
                }
            }
        }

        public override string ToString()
        {
            return name;
        }

        [XmlIgnore]
        public Polygon MyZone
        {
            get
            {
                // Null until Init assigns a Polygon to WPFElement.
                return WPFElement as Polygon;
            }
        }

        [XmlIgnore]
        [CheckPropertyChange]
        public List<Point> CheckPoint
        {
            // Returns the same list instance as Points, not a copy.
            get
            {
                return Points;
            }
        }

        public void SetNameWithPanelName(string panelName)
        {
            // Built from the name at call time, e.g. Name "Zone 3" and panel "Main" give "Zone 3
            // [Main] " with a trailing space; renaming later does not update it.
            this.nameWithPanel = this.Name + $" [{panelName}] ";
        }

        public string NameWithPanel
        {
            get
            {
                return nameWithPanel;
            }
        }

        public VirtualZone(bool generateId) : base(generateId)
        {
            // Default name is the translated label followed by the element Id.
            this.name = $"{Translation.dictionary.Instance["Virtual zone"]} {this.Id}";
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; this one leaves name as the
        /// empty string.
        /// </summary>
        public VirtualZone()
            : base()
        { }

        public override void Redraw()
        { }

        /// <summary>
        /// Stops flashing when the element is unloaded; the timer object itself is kept.
        /// </summary>
        internal override void Unload()
        {
            if (timerAlarmRedrawer != null)
            {
                timerAlarmRedrawer.Stop();
            }
        }

        /// <summary>
        /// Timer ticks arrive on a thread-pool thread, so the brush is built and assigned through
        /// the Polygon's Dispatcher; Invoke waits until the fill has changed. Nothing happens
        /// before Init has created the Polygon.
        /// </summary>
        private void redrawVirtualZone(Color color, double opacity)
        {
            if (MyZone != null)
            {
                MyZone.Dispatcher.Invoke(() =>
                {
                    SolidColorBrush brush = new SolidColorBrush(color);
                    brush.Opacity = opacity;
                    MyZone.Fill = brush;
                });
            }
        }

        private void timerAlarmRedrawer_Elapsed(object ob, EventArgs ea)
        {
            // TryEnter skips a tick while another one still holds the lock, so slow redraws are
            // never queued on top of each other; finally always releases it.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    if (MyZone != null)
                    {
                        // Composition is read on every tick, so the colours follow whichever
                        // composition is current.
                        VirtualZoneComposition composition = this.Composition;
                        if (composition != null)
                        {
                            if (showFirstState)
                            {
                                this.redrawVirtualZone(composition.BasicColor, composition.OpacityBasicColor);
                            }
                            else
                            {
                                this.redrawVirtualZone(composition.SecondColor, composition.OpacitySecondColor);
                            }
                        }
                    }
                    // Flips even when no Polygon or composition exists, so the alternation
                    // continues once they appear.
                    showFirstState = !showFirstState;
                }
                catch { }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        private long _compositionId { get; set; }
        [UserPropertyVirtualZoneComposition("Default template")]
        public long CompositionId
        {
            get
            {
                return _compositionId;
            }
            set
            {
                _compositionId = value;
                // While an actual composition is set, a new id is only stored; the display keeps
                // the actual look until updateDefault or RevertApperance. If this setter runs
                // before Init, redrawing is skipped because MyZone is null, but a flashing
                // composition still starts its timer.
                if (_actualComposition == null)
                {
                    var composition = Visualization.Instance.getVirtualZoneCompositionsById(CompositionId);
                    _defaultComposition = composition;
                    this.changeCompositionVirtualZone(composition);
                }
            }
        }

        /// <summary>
        /// Makes the looked-up composition the override; if the lookup yields null, the override
        /// becomes null, the zone turns gray and Composition falls back to the default.
        /// </summary>
        public void updateActual(long compositionId)
        {
            VirtualZoneComposition composition = Visualization.Instance.getVirtualZoneCompositionsById(compositionId);
            _actualComposition = composition;
            this.changeCompositionVirtualZone(composition);
        }

        /// <summary>
        /// Reloads and repaints the default template; _actualComposition stays as it is, so
        /// Composition still returns it when set.
        /// </summary>
        public void updateDefault()
        {
            var composition = Visualization.Instance.getVirtualZoneCompositionsById(CompositionId);
            _defaultComposition = composition;
            this.changeCompositionVirtualZone(composition);
        }

        /// <summary>
        /// Searches the compositions returned by MessagesSender; a non-positive id, a null list or
        /// no match paints the zone gray through the null branch of changeCompositionVirtualZone.
        /// </summary>
        private void changePolygonComposition(long id)
        {
            bool founded = false;
            if (id > 0)
            {
                var compositions = MessagesSender.Instance.GetVirtualZoneCompositions();
                if (compositions != null)
                {
                    var comp = compositions.Where(xx => xx.Id == id).FirstOrDefault();
                    if (comp != null)
                    {
                        founded = true;
                        this.changeCompositionVirtualZone(comp);
                    }
                }
            }
            if(!founded)
            {
                this.changeCompositionVirtualZone(null);
            }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            // Built only once: later calls find WPFElement set and pass straight to base.Init.
            if (WPFElement == null)
            {
                WPFElement = new Polygon();
                MyZone.Name = "VirtualZone";

                var composition = Visualization.Instance.getVirtualZoneCompositionsById(CompositionId);
                _defaultComposition = composition;
                // A stored actual composition wins over the default when the zone is first drawn.
                if (_actualComposition != null)
                    this.changeCompositionVirtualZone(_actualComposition);
                else
                    this.changeCompositionVirtualZone(composition);
                if (Points == null)
                {
                    Points = new List<Point>();
                }
                if (myNodes == null)
                {
                    myNodes = new PointCollection();
                }
                if (myCircles == null)
                {
                    myCircles = new List<Ellipse>();
                }
                if (myHalfCircles == null)
                {
                    myHalfCircles = new List<Ellipse>();
                }
                // A zone without points gets a 200 by 100 rectangle at its position, e.g. Left 10,
                // Top 20 give (10,20), (210,20), (210,120) and (10,120).
                if (Points.Count == 0)
                {
                    Points.Add(new Point(Left, Top));
                    Points.Add(new Point(Left + 200, Top));
                    Points.Add(new Point(Left + 200, Top + 100));
                    Points.Add(new Point(Left, Top + 100));
                }
                // Point is a struct, so myNodes receives copies; changing myNodes does not touch
                // Points until the values are copied back.
                for (int i = 0; i < Points.Count; i++)
                {
                    myNodes.Add(Points[i]);
                }
                // The Polygon draws myNodes itself, so every later write to myNodes shows up on
                // screen.
                MyZone.Points = myNodes;

                // The preview (tunnelling) event is used for the left press, so it reaches this
                // handler before bubbling handlers run.
                MyZone.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MyMouseLeftButtonDown);
                MyZone.MouseLeftButtonUp += new MouseButtonEventHandler(MyMouseLeftButtonUp);
                MyZone.MouseRightButtonDown += new MouseButtonEventHandler(MyMouseRightButtonDown);
                MyZone.MouseRightButtonUp += new MouseButtonEventHandler(MyMouseRightButtonUp);
                MyZone.MouseMove += new MouseEventHandler(MyMouseMove);
                MyZone.MouseEnter += new MouseEventHandler(MyMouseEnter);
                MyZone.MouseLeave += new MouseEventHandler(MyMouseLeave);
                MyZone.KeyDown += new KeyEventHandler(MyKeyDown);
                MyZone.KeyUp += new KeyEventHandler(MyKeyUp);
                MyZone.FocusVisualStyle = null;
                MyZone.ToolTip = GetToolTip();
                // Both angles start at the current Angle, so the first rotation is measured from
                // the stored orientation.
                oldAngle = Angle;
                lastAngle = Angle;
            }
            base.Init(initParameters);
        }

        /// <summary>
        /// Shifts only the committed Points; myNodes and the handles keep their old positions,
        /// unlike MoveBy.
        /// </summary>
        public override void Offset(double offsetX, double offsetY)
        {
            for (int i = 0; i < Points.Count; i++)
            {
                Point p = Points[i];
                Points[i] = new Point(p.X + offsetX, p.Y + offsetY);
            }
        }

        /// <summary>
        /// Resizes every handle and the outline for the current zoom; vertex handle i is centred on
        /// Points[i] and midpoint handle i on halfPoints[i].
        /// </summary>
        internal void OnZoomChanged()
        {
            for (int i = 0; i < myCircles.Count; i++)
            {
                Ellipse circle = myCircles[i];
                UpdateCircle(circle, CircleSize, Points[i]);
            }

            for (int i = 0; i < myHalfCircles.Count; i++)
            {
                Ellipse circle = myHalfCircles[i];
                UpdateCircle(circle, HalfCircleSize, halfPoints[i]);
            }

            MyZone.StrokeThickness = ZoneStrokeThickness;
        }

        /// <summary>
        /// Margin places the top-left corner, so half the size is subtracted to centre the circle,
        /// e.g. centre (100,50) and size 9 give a margin of (95.5, 45.5).
        /// </summary>
        private void UpdateCircle(Ellipse circle, double newSize, Point center)
        {
            circle.Width = newSize;
            circle.Height = newSize;
            double left = center.X - circle.Width / 2;
            double top = center.Y - circle.Height / 2;
            circle.StrokeThickness = CircleStrokeThickness;
            circle.Margin = new Thickness(left, top, 0, 0);
        }
        /// <summary>
        /// Moves each vertex handle onto its myNodes entry, then recomputes the midpoints and moves
        /// the midpoint handles onto them.
        /// </summary>
        private void MoveCircles()
        {
            double left, top;

            int i = 0;
            foreach (Ellipse circle in myCircles)
            {
                left = myNodes[i].X - circle.Width / 2;
                top = myNodes[i].Y - circle.Height / 2;
                circle.Margin = new Thickness(left, top, 0, 0);
                i++;
            }

            i = 0;
            halfPoints = CalculatePointsInCenter();
            foreach (Ellipse halfCircle in myHalfCircles)
            {
                left = halfPoints[i].X - halfCircle.Width / 2;
                top = halfPoints[i].Y - halfCircle.Height / 2;
                halfCircle.Margin = new Thickness(left, top, 0, 0);
                i++;
            }
        }
        /// <summary>
        /// Used while one vertex is dragged: only the midpoints change, and the dragged vertex
        /// handle is moved separately by MoveCircle.
        /// </summary>
        private void MoveHalfCircles()
        {
            double left, top;

            int i = 0;
            halfPoints = CalculatePointsInCenter();
            foreach (Ellipse halfCircle in myHalfCircles)
            {
                left = halfPoints[i].X - halfCircle.Width / 2;
                top = halfPoints[i].Y - halfCircle.Height / 2;
                halfCircle.Margin = new Thickness(left, top, 0, 0);
                i++;
            }
        }

        private void MoveCircle(int pointNb)
        {
            double left = myNodes[pointNb].X - myCircles[pointNb].Width / 2;
            double top = myNodes[pointNb].Y - myCircles[pointNb].Height / 2;
            myCircles[pointNb].Margin = new Thickness(left, top, 0, 0);
        }

        /// <summary>
        /// The actual composition, when set, overrides the default template.
        /// </summary>
        private VirtualZoneComposition Composition
        {
            get
            {
                if (this._actualComposition != null)
                    return this._actualComposition;

                return this._defaultComposition;
            }
        }

        /// <summary>
        /// Drops the override and installs the given composition as the default.
        /// </summary>
        public void RevertApperance(VirtualZoneComposition composition)
        {
            this._actualComposition = null;
            this._defaultComposition = composition;
            this.changeCompositionVirtualZone(composition);
        }

        /// <summary>
        /// The old timer is stopped first so two flash timers never run together. The interval is
        /// in seconds and is clamped to at least 0.1 on the composition object itself, e.g. 0.5
        /// gives 500 ms and 0.02 becomes 100 ms. The basic colour is painted at once; a null
        /// composition gives an opaque gray fill and no timer.
        /// </summary>
        private void changeCompositionVirtualZone(VirtualZoneComposition composition)
        {
            if (timerAlarmRedrawer != null)
            {
                timerAlarmRedrawer.Stop();
                timerAlarmRedrawer = null;
            }
            if (composition != null)
            {
                if (composition.Interval < 0.1)
                {
                    composition.Interval = 0.1;
                }

                double interval = composition.Interval * 1000;
                this.redrawVirtualZone(composition.BasicColor, composition.OpacityBasicColor);
                if (composition.Flashing)
                {
                    timerAlarmRedrawer = new System.Timers.Timer(interval);
                    timerAlarmRedrawer.Elapsed += new ElapsedEventHandler(timerAlarmRedrawer_Elapsed);
                    timerAlarmRedrawer.Start();
                }
            }
            else
            {
                this.redrawVirtualZone(Colors.Gray, 1);
            }
        }

        /// <summary>
        /// Installs an override that Composition returns ahead of the default until RevertApperance
        /// or updateActual replaces it.
        /// </summary>
        public void ChangeApperance(VirtualZoneComposition composition)
        {
            this._actualComposition = composition;
            this.changeCompositionVirtualZone(composition);
        }

        protected override ToolTip GetToolTip()
        {
            return ZonesHelper.GetToolTip(Name);
        }

        /// <summary>
        /// A stroke thickness of 0 hides the outline outside edit mode; the normal tooltip returns.
        /// </summary>
        internal override void DetachEdit()
        {
            if (WPFElement != null)
            {
                isEdited = false;
                MyZone.Cursor = Cursors.Arrow;
                MyZone.ToolTip = GetToolTip();
                MyZone.StrokeThickness = 0;
            }
        }

        protected override bool IsInsideSelectionBorder(Point firstCorner, Point secondCorner)
        {
            return ZonesHelper.IsInsideSelectionBorder(firstCorner, secondCorner, Points);
        }

        /// <summary>
        /// The 2:1 ratio and the 100 in the height scale agree with the 200 by 100 rectangle Init
        /// creates when there are no points.
        /// </summary>
        protected override void SetDefaultScale()
        {
            originalScaleY = 100d / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 2;
        }

        /// <summary>
        /// With vertices present, position and size come from the bounding box of Points, not from
        /// the stored top, left, width and height fields.
        /// </summary>
        protected override double GetTop
        {
            get
            {
                if (Points.Count > 0)
                    return TopBoundary;
                return top;
            }
        }
        /// <summary>
        /// Moves the whole polygon by the difference from the current Top before storing the value,
        /// e.g. Top 20 set to 50 calls MoveBy(0, 30).
        /// </summary>
        protected override double SetTop
        {
            set
            {
                if (MyZone != null)
                {
                    MoveBy(0, value - Top);
                }
                top = value;
            }
        }
        protected override double GetLeft
        {
            get
            {
                if (Points.Count > 0)
                    return LeftBoundary;
                return left;
            }
        }
        protected override double SetLeft
        {
            set
            {
                if (MyZone != null)
                {
                    MoveBy(value - Left, 0);
                }
                left = value;
            }
        }
        protected override double GetWidth
        {
            get
            {
                if (Points.Count > 0)
                    return RightBoundary - LeftBoundary;

                return width;
            }
        }
        /// <summary>
        /// Scales horizontally by new width over current width about (Left, Top), e.g. 200 to 300
        /// scales by 1.5; Width must be non-zero for the ratio to be finite.
        /// </summary>
        protected override double SetWidth
        {
            set
            {
                if (myNodes.Count > 0)
                {
                    double wChange = value / Width;
                    ResizePolygon(wChange, 1);
                }
            }
        }
        protected override double GetHeight
        {
            get
            {
                if (Points.Count > 0)
                    return BottomBoundary - TopBoundary;

                return height;
            }
        }
        /// <summary>
        /// Same as the width setter but vertical: the ratio of new to current height is applied as
        /// a y scale.
        /// </summary>
        protected override double SetHeight
        {
            set
            {
                if (myNodes.Count > 0)
                {
                    double hChange = value / Height;
                    ResizePolygon(1, hChange);
                }
            }
        }

        /// <summary>
        /// Min and Max throw on an empty list, so the boundaries are read only after the
        /// Points.Count &gt; 0 checks in the getters.
        /// </summary>
        private double TopBoundary
        {
            get
            {
                return Points.Select(p => p.Y).Min();
            }
        }
        private double LeftBoundary
        {
            get
            {
                return Points.Select(p => p.X).Min();
            }
        }
        private double BottomBoundary
        {
            get
            {
                return Points.Select(p => p.Y).Max();
            }
        }
        private double RightBoundary
        {
            get
            {
                return Points.Select(p => p.X).Max();
            }
        }
        /// <summary>
        /// Scales the shape by the canvas height ratio, e.g. last height 600 and canvas 900 give
        /// 1.5. ResizePolygon keeps the bounding-box corner fixed, then Top and Left are multiplied
        /// through their setters, which move the polygon, e.g. Top 100 becomes 150 with a shift of
        /// 50.
        /// </summary>
        protected override void AdjustSizeAndScale()
        {
            double lastHeight = ZonesHelper.GetLastCanvasHeight(this);
            double scale = canvas.Height / lastHeight;
            ResizePolygon(scale);
            Top *= scale;
            Left *= scale;
        }

        /// <summary>
        /// Handle sizes shrink linearly as ZoomValue grows: zoom 1 gives 9.0 for vertices, 7.0 for
        /// midpoints, an outline of 1.5 and a circle stroke of 0.75; zoom 5 gives a vertex size of
        /// 5.84.
        /// </summary>
        private double CircleSize
        {
            get
            {
                return 9.79 - (parentShownPanel.ZoomValue * 0.79);
            }
        }

        private double HalfCircleSize
        {
            get
            {
                return 7.65 - (parentShownPanel.ZoomValue * 0.65);
            }
        }

        private double ZoneStrokeThickness
        {
            get
            {
                return 1.62 - (parentShownPanel.ZoomValue * 0.12);
            }
        }

        private double CircleStrokeThickness
        {
            get
            {
                return 0.79 - (parentShownPanel.ZoomValue * 0.04);
            }
        }

        /// <summary>
        /// Vertex handles are white with a black outline; midpoint handles replace the white fill
        /// with red and have no outline.
        /// </summary>
        private Ellipse ObtainNewCircle(Point centerC, bool isHalfCircle)
        {
            Ellipse circle = new Ellipse();
            UpdateCircle(circle, isHalfCircle ? HalfCircleSize : CircleSize, centerC);
            circle.Fill = new SolidColorBrush(Colors.White);
            if (isHalfCircle)
            {
                circle.Fill = new SolidColorBrush(Colors.Red);
            }
            else
            {
                circle.Stroke = new SolidColorBrush(Colors.Black);
            }
            return circle;
        }

        protected override void SetAngle(double angleToSet)
        {
            // Rotation only applies while the zone is selected; otherwise the stored angle is left
            // as it is.
            if (isSelected)
            {
                double rotationAngle;

                // Only the change since the last applied angle is turned, converted to radians,
                // e.g. oldAngle 10 and a new angle of 40 give 30 degrees, about 0.5236 rad.
                rotationAngle = (angleToSet - oldAngle)* Math.PI / 180;

                // When the helper rejects the rotation, angle, nodes and oldAngle all stay
                // unchanged.
                if (ZonesHelper.CanSetAngle(rotationAngle, Points, center, canvas))
                {
                    angle = angleToSet;
                    CalculateNodesAfterRotation(rotationAngle);
                    if (myNodes.Count != 0)
                    {
                        // Rotated nodes are committed into Points at once, so the next call
                        // rotates from the new positions by a fresh difference.
                        for (int i = 0; i < Points.Count; i++)
                        {
                            Points[i] = myNodes[i];
                        }
                        MoveCircles();
                    }
                    oldAngle = angle;
                }
            }
        }

        public override void Highlight()
        {
            MyZone.Stroke = new SolidColorBrush(Colors.Blue);
            isHighlighted = true;
        }

        /// <summary>
        /// Handles are built from Points only when the lists are empty; midpoints are computed
        /// first because the midpoint handles are placed on them.
        /// </summary>
        public override void Select()
        {
            MyZone.Stroke = new SolidColorBrush(Colors.Red);
            isSelected = true;

            if (myCircles == null)
            {
                myCircles = new List<Ellipse>();
            }
            if (myHalfCircles == null)
            {
                myHalfCircles = new List<Ellipse>();
            }
            if (myCircles.Count == 0)
            {
                for (int i = 0; i < Points.Count; i++)
                {
                    myCircles.Add(ObtainNewCircle(Points[i], false));
                }
            }

            halfPoints = CalculatePointsInCenter();
            if (myHalfCircles.Count == 0)
            {
                for (int i = 0; i < halfPoints.Count; i++)
                {
                    myHalfCircles.Add(ObtainNewCircle(halfPoints[i], true));
                }
            }

            AddCirclesEvents(ref myCircles);
            AddCirclesEvents(ref myHalfCircles);
        }

        /// <summary>
        /// The outline turns green only in edit mode; outside it the stroke is left untouched.
        /// </summary>
        internal override void UnHighlight()
        {
            if (isEdited)
            {
                if (MyZone != null)
                {
                    MyZone.Stroke = new SolidColorBrush(Colors.Green);
                }
            }
            isHighlighted = false;
        }

        /// <summary>
        /// Handles leave the canvas and the lists are emptied, so the next Select rebuilds them
        /// from the current Points.
        /// </summary>
        internal override void UnSelect()
        {
            if (isEdited)
            {
                if (MyZone != null)
                {
                    MyZone.Stroke = new SolidColorBrush(Colors.Green);
                }
            }
            isSelected = false;
            isHighlighted = false;

            RemoveCirclesEvents(ref myCircles);
            RemoveCirclesEvents(ref myHalfCircles);
            myCircles.Clear();
            myHalfCircles.Clear();
        }

        public override bool Selected
        {
            get
            {
                return isSelected;
            }
        }

        public override bool Highlighted
        {
            get
            {
                return isHighlighted;
            }
        }

        /// <summary>
        /// Only the pressed vertex in myNodes moves; Points catches up when the button is released
        /// in MyNodeLeftMouseUp.
        /// </summary>
        internal override void DragNode(Point newPosition)
        {
            MyZone.Cursor = ZonesHelper.MovePointCursor;
            if (NodeLeftButtonDown)
            {
                UpdateNodePolygon(newPosition, nearestPointNb);
                MoveCircle(nearestPointNb);
                MoveHalfCircles();
            }
        }

        internal override void Resize(double x, double y)
        {
        }

        internal override void SetForResizing()
        {
        }

        public override void SetBorderSizeAndPositionIfSelected() { }

        /// <summary>
        /// Entering edit mode gives a green outline scaled to the zoom and the edit-mode tooltip.
        /// </summary>
        internal override void SetEditMode()
        {
            if (WPFElement != null)
            {
                isEdited = true;
                if (MyZone != null)
                {
                    MyZone.Stroke = new SolidColorBrush(Colors.Green);
                    MyZone.StrokeThickness = ZoneStrokeThickness;
                    MyZone.ToolTip = ZonesHelper.GetToolTipInEditMode(null);
                }
            }
        }

        /// <summary>
        /// A circle is added to the canvas only if it is not already there; the mouse handlers are
        /// attached on every call.
        /// </summary>
        private void AddCirclesEvents(ref List<Ellipse> circles)
        {
            foreach (Ellipse circle in circles)
            {
                if (!canvas.Children.Contains(circle))
                {
                    canvas.Children.Add(circle);
                }
                circle.MouseEnter += new MouseEventHandler(MyNodeEnter);
                circle.MouseLeave += new MouseEventHandler(MyNodeLeave);
                circle.MouseMove += new MouseEventHandler(MyNodeMove);
                circle.MouseLeftButtonDown += new MouseButtonEventHandler(MyNodeLeftMouseDown);
                circle.MouseLeftButtonUp += new MouseButtonEventHandler(MyNodeLeftMouseUp);
            }
        }

        /// <summary>
        /// Adds the circle without checking, so it is meant for a circle that was just created.
        /// </summary>
        private void AddCircleEvents(ref List<Ellipse> circles, int pointNb)
        {
            canvas.Children.Add(circles[pointNb]);
            circles[pointNb].MouseEnter += new MouseEventHandler(MyNodeEnter);
            circles[pointNb].MouseLeave += new MouseEventHandler(MyNodeLeave);
            circles[pointNb].MouseMove += new MouseEventHandler(MyNodeMove);
            circles[pointNb].MouseLeftButtonDown += new MouseButtonEventHandler(MyNodeLeftMouseDown);
            circles[pointNb].MouseLeftButtonUp += new MouseButtonEventHandler(MyNodeLeftMouseUp);
        }

        /// <summary>
        /// Detaching with a new delegate works because delegates compare equal when their target
        /// and method match; each circle also leaves the canvas.
        /// </summary>
        private void RemoveCirclesEvents(ref List<Ellipse> circles)
        {
            foreach (Ellipse circle in circles)
            {
                circle.MouseEnter -= new MouseEventHandler(MyNodeEnter);
                circle.MouseLeave -= new MouseEventHandler(MyNodeLeave);
                circle.MouseMove -= new MouseEventHandler(MyNodeMove);
                circle.MouseLeftButtonDown -= new MouseButtonEventHandler(MyNodeLeftMouseDown);
                circle.MouseLeftButtonUp -= new MouseButtonEventHandler(MyNodeLeftMouseUp);
                canvas.Children.Remove(circle);
            }
        }

        private void RemoveCircleEvents(ref List<Ellipse> circles, int pointNb)
        {
            circles[pointNb].MouseEnter -= new MouseEventHandler(MyNodeEnter);
            circles[pointNb].MouseLeave -= new MouseEventHandler(MyNodeLeave);
            circles[pointNb].MouseMove -= new MouseEventHandler(MyNodeMove);
            circles[pointNb].MouseLeftButtonDown -= new MouseButtonEventHandler(MyNodeLeftMouseDown);
            circles[pointNb].MouseLeftButtonUp -= new MouseButtonEventHandler(MyNodeLeftMouseUp);
            canvas.Children.Remove(circles[pointNb]);
        }

        /// <summary>
        /// Finds the vertex closest to p within 0.75 of the handle size, e.g. 6.75 at size 9, and
        /// stores its index; the closest one wins when several are within range.
        /// </summary>
        private bool CheckIfCursorNearNode(Point p)
        {
            bool founded = false;
            double minimalDistance = double.MaxValue;
            double distance;
            int pointNb = 0;
            foreach (Point point in myNodes)
            {
                distance = Math.Sqrt(Math.Pow(p.X - point.X, 2) + Math.Pow(p.Y - point.Y, 2));
                if (distance < (CircleSize * 0.75) && distance < minimalDistance)
                {
                    minimalDistance = distance;
                    founded = true;
                    nearestPointNb = pointNb;
                }
                pointNb++;
            }
            return founded;
        }

        /// <summary>
        /// Same search over the edge midpoints; the match goes to nearestHalfPointNb.
        /// </summary>
        private bool CheckIfCursorNearHalfEdge(Point p)
        {
            bool founded = false;
            double minimalDistance = double.MaxValue;
            double distance;
            for (int pointNb = 0; pointNb < halfPoints.Count; pointNb++)
            {
                distance = Math.Sqrt(Math.Pow(p.X - halfPoints[pointNb].X, 2) + Math.Pow(p.Y - halfPoints[pointNb].Y, 2));
                if (distance < (HalfCircleSize * 0.75) && distance < minimalDistance)
                {
                    minimalDistance = distance;
                    founded = true;
                    nearestHalfPointNb = pointNb;
                }
            }
            return founded;
        }

        /// <summary>
        /// Each edge is written as a*x + b*y + c = 0: for (0,0) to (10,10) the slope is 1, giving
        /// -x + y = 0; a vertical edge uses -x + X0 = 0. An edge matches when p lies close to its
        /// line and inside its x or its y range; the last matching edge is reported, not the
        /// nearest one.
        /// </summary>
        private bool CheckIfCursorNearEdge(Point p, ref int edgeNb, ref int pointEdge0, ref int pointEdge1)
        {
            bool founded = false, errorCalc = false;
            int i, j;
            for (i = 0; i < myNodes.Count; i++)
            {
                j = i + 1;
                if (j == myNodes.Count)
                {
                    j = 0;
                }
                a = CalculateDirectionalFactor(myNodes[i], myNodes[j], ref errorCalc);
                if (!errorCalc)
                {
                    c = -myNodes[i].Y + (a * myNodes[i].X);
                    a = -a;
                    b = 1;
                }
                else
                {
                    b = 0;
                    a = -1;
                    c = myNodes[i].X;
                }
                if (CalculateDistanceFromLine(a, b, c, p) < CircleSize * 0.75)
                {
                    double minX = Math.Min(myNodes[i].X, myNodes[j].X);
                    double maxX = Math.Max(myNodes[i].X, myNodes[j].X);
                    double minY = Math.Min(myNodes[i].Y, myNodes[j].Y);
                    double maxY = Math.Max(myNodes[i].Y, myNodes[j].Y);
                    if ((p.X >= minX && p.X <= maxX) || (p.Y >= minY && p.Y <= maxY))
                    {
                        founded = true;
                        edgeNb = i;
                        pointEdge0 = i;
                        pointEdge1 = j;
                    }
                }
            }
            return founded;
        }

        /// <summary>
        /// Loops over Points but reads coordinates from myNodes, so both must hold the same number
        /// of vertices; entry i is the midpoint of edge i to i+1, and the last edge wraps to vertex
        /// 0.
        /// </summary>
        private List<Point> CalculatePointsInCenter()
        {
            int i, j = 0;
            Point point = new Point();
            List<Point> points = new List<Point>();
            for (i = 0; i < Points.Count; i++)
            {
                j = i + 1;
                if (j == Points.Count)
                {
                    j = 0;
                }
                point = CalculatePointInCenter(i, j);
                points.Add(point);
            }
            return points;
        }

        /// <summary>
        /// The x midpoint is put into the edge's line equation, which gives the y midpoint, e.g.
        /// (0,0) to (10,4) has slope 0.4, so x = 5 and y = 2. Vertical edges take the y midpoint
        /// directly because their line has no y term.
        /// </summary>
        private Point CalculatePointInCenter(int pointEdge0, int pointEdge1)
        {
            bool errorCalc = false;
            double ad, bd, cd, x, y;
            ad = CalculateDirectionalFactor(myNodes[pointEdge0], myNodes[pointEdge1], ref errorCalc);
            if (!errorCalc)
            {
                cd = -myNodes[pointEdge0].Y + (ad * myNodes[pointEdge0].X);
                ad = -ad;
                bd = 1;
            }
            else
            {
                bd = 0;
                ad = -1;
                cd = myNodes[pointEdge0].X;
            }
            if (bd == 0)
            {
                x = myNodes[pointEdge0].X;
                y = Math.Min(myNodes[pointEdge0].Y, myNodes[pointEdge1].Y) + ((Math.Abs(myNodes[pointEdge0].Y - myNodes[pointEdge1].Y)) / 2);
            }
            else
            {
                x = Math.Min(myNodes[pointEdge0].X, myNodes[pointEdge1].X) + ((Math.Abs(myNodes[pointEdge0].X - myNodes[pointEdge1].X)) / 2);
                y = (-cd - ad * x) / bd;
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Angle, in radians, swept from the gesture's start direction to the current cursor
        /// direction around center.
        /// </summary>
        private double CalculateRotationAngle(Point center, Point destination, double initialAngle)
        {
            return CalculateAngle(destination, center) - initialAngle;
        }

        /// <summary>
        /// Each node is rotated from its committed position in Points, so the angle must be the
        /// total turn since Points was last updated.
        /// </summary>
        private void CalculateNodesAfterRotation(double angle)
        {
            for (int i = 0; i < myNodes.Count; i++)
            {
                myNodes[i] = ZonesHelper.CalculateNodeAfterRotation(Points[i], center, angle);
            }
        }

        /// <summary>
        /// Signed shoelace area, e.g. square (0,0), (2,0), (2,2), (0,2) adds 0 + 4 + 4 + 0 = 8 and
        /// returns 4; the sign depends on vertex order.
        /// </summary>
        private double CalculatePolygonArea()
        {
            int i, j;
            double result = 0;
            for (i = 0; i < myNodes.Count; i++)
            {
                j = i + 1;
                if (j == myNodes.Count)
                {
                    j = 0;
                }
                result = result + ((myNodes[i].X * myNodes[j].Y) - (myNodes[j].X * myNodes[i].Y));
            }
            return result / 2;
        }

        /// <summary>
        /// Standard polygon centroid: the weighted sums are divided by 6A, so the area's sign
        /// cancels out. For the 2 by 2 square both sums are 24, and 24 / 24 gives (1,1). A zero
        /// area skips the division and returns the raw sums.
        /// </summary>
        private Point CalculatePolygonCentroid()
        {
            int i, j;
            Point p = new Point(0, 0);
            double A = CalculatePolygonArea();
            for (i = 0; i < myNodes.Count; i++)
            {
                j = i + 1;
                if (j == myNodes.Count)
                {
                    j = 0;
                }
                p.X = p.X + ((myNodes[i].X + myNodes[j].X) * ((myNodes[i].X * myNodes[j].Y) - (myNodes[j].X * myNodes[i].Y)));
                p.Y = p.Y + ((myNodes[i].Y + myNodes[j].Y) * ((myNodes[i].X * myNodes[j].Y) - (myNodes[j].X * myNodes[i].Y)));
            }
            if (A != 0)
            {
                p.X = p.X / (A * 6);
                p.Y = p.Y / (A * 6);
            }
            return p;
        }

        /// <summary>
        /// Returns the slope; a vertical pair sets errorCalc and returns 0, and callers then build
        /// the line as x = constant.
        /// </summary>
        private double CalculateDirectionalFactor(Point p0, Point p1, ref bool errorCalc)
        {
            if (p0.X - p1.X != 0)
            {
                errorCalc = false;
                return (p0.Y - p1.Y) / (p0.X - p1.X);
            }
            errorCalc = true;
            return 0;
        }

        /// <summary>
        /// Perpendicular distance |a*x + b*y + c| / sqrt(a^2 + b^2).
        /// </summary>
        private double CalculateDistanceFromLine(double a, double b, double c, Point p)
        {
            return Math.Abs((a * p.X) + (b * p.Y) + c) / Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2));
        }

        private void MyMouseMove(object sender, MouseEventArgs e)
        {
            // Ignored while the panel is doing a rubber-band selection; otherwise it flags a zone
            // operation on the panel.
            if (isEdited && !editedShownPanel.DoSelect)
            {
                editedShownPanel.DoZoneOperation = true;
                currentPosition = e.GetPosition(canvas);
                MyZone.Cursor = ZonesHelper.MoveCursor;
                if (LeftButtonDown)
                {
                    editedShownPanel.DoMove = true;
                }
                else if (LeftButtonDownShift)
                {
                    if(isSelected)
                    { 
                        MyZone.Cursor = ZonesHelper.RotateCursor;
                        if (firstUpdate == true)
                        {
                            firstUpdate = false;
                            lastAngle = Angle;
                        }

                        double angle = CalculateRotationAngle(center, currentPosition, initialAngle);
                        // The change is converted to whole degrees, truncated, and added to the
                        // angle at gesture start, then folded back across 360, e.g. lastAngle 340
                        // plus 0.5 rad (28 degrees) gives 368, stored as 8.
                        Angle = ((int)(angle * 180d / Math.PI)) + lastAngle;
                        if (Angle > 360)
                        {
                            Angle = Angle - 360;
                        }
                        else if (Angle < -360)
                        {
                            Angle = Angle + 360;
                        }
                    }
                }
            }
        }
        private void MyMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Double clicks are ignored; only the first click of a sequence acts.
            if (e.ClickCount == 1)
            {
                if (isEdited)
                {
                    // The centroid is refreshed on each press so rotation pivots around the
                    // current shape.
                    center = CalculatePolygonCentroid();
                    if (ZonesHelper.IsRotatingZoneModeEnabled)
                    {
                        initialAngle = CalculateAngle(e.GetPosition(canvas), center);
                        LeftButtonDownShift = true;
                        if (isSelected)
                            MyZone.Cursor = ZonesHelper.RotateCursor;
                    }
                    else
                    {
                        LeftButtonDown = true;
                        IsDirectlySelected = true;
                        DoSelection();
                    }
                }
                else
                {
                    var composition = this.Composition;
                    if (composition != null)
                    {
                        // Acts only when the selected mode has a target: a positive LinkId when
                        // the link flag is set, otherwise a positive MouseReactionId; the password
                        // check runs before either.
                        if ((composition.MouseReactionId > 0 && !composition.linskInsteadOfReaction) || (composition.LinkId > 0 && composition.linskInsteadOfReaction))
                        {
                            if (CheckPassword())
                            {
                                if (composition.linskInsteadOfReaction)
                                {
                                    if (composition.LinkId > 0)
                                    {
                                        Visualization.Instance.OpenPanelOnMonitor(composition.LinkId, TargetPanelMode.DontChange, composition.MonitorNb, null);
                                    }
                                }
                                else
                                {
                                    ClientSide.ClientSide.Instance.Send(MessageType.MessageExecuteActionTrigger, composition.MouseReactionId);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Commits the moved nodes into Points after a plain drag and clears the move flag; during
        /// a rotation gesture nothing is copied.
        /// </summary>
        public void updatePoints()
        {
            if (isEdited && !LeftButtonDownShift)
            {
                for (int i = 0; i < Points.Count; i++)
                {
                    Points[i] = myNodes[i];
                }
                LeftButtonDown = false;
            }
        }

        /// <summary>
        /// Finishing a rotation stores the reached Angle as the base for the next gesture and
        /// re-arms firstUpdate.
        /// </summary>
        private void MyMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (isEdited)
            {
                center = CalculatePolygonCentroid();
                if (LeftButtonDownShift)
                {
                    firstUpdate = true;
                    lastAngle = Angle;
                    LeftButtonDownShift = false;
                }
            }
        }

        private void MyMouseLeave(object ob, MouseEventArgs me)
        {
            if (isEdited)
            {
                if (MyZone != null)
                {
                    MyZone.Cursor = Cursors.Arrow;
                }
                // Leaving the polygon ends a rotation gesture in the same way a button release
                // does.
                if (LeftButtonDownShift)
                {
                    firstUpdate = true;
                    lastAngle = Angle;
                    LeftButtonDownShift = false;
                }
                // The highlight is removed only when the zone is not selected, and a pending
                // right-click highlight is kept once.
                if (!Selected)
                {
                    if (!highlightIcon)
                    {
                        UnHighlight();
                    }
                    else
                    {
                        highlightIcon = false;
                    }
                }
            }
            else
            {
                // Outside edit mode the hover outline is hidden again.
                MyZone.StrokeThickness = 0;
            }
        }

        private void MyMouseEnter(object ob, MouseEventArgs ea)
        {
            if (isEdited)
            {
                if (!Selected)
                {
                    Highlight();
                }
            }
            else
            {
                // Outside edit mode a blue outline marks the hovered zone.
                MyZone.Stroke = new SolidColorBrush(Colors.Blue);
                MyZone.StrokeThickness = ZoneStrokeThickness;
            }
        }

        private void MyMouseRightButtonDown(object ob, MouseEventArgs rb)
        {
        }

        private void MyMouseRightButtonUp(object ob, MouseEventArgs rb)
        {
            if (isEdited)
            {
                // Marks the highlight so the following mouse leave does not remove it; everything
                // else is unselected first.
                highlightIcon = true;
                if (Highlighted)
                {
                    this.ParentShownPanel.LVisualElements.UnselectAll();
                    Highlight();
                }
            }
            else
            {
                var compositon = this.Composition;
                // Shows a popup of the action triggers whose Id appears in the composition's
                // reaction list, after the password check.
                if (compositon != null && compositon?.MouseReactionListId != null && compositon.MouseReactionListId.Count > 0)
                {
                    if (CheckPassword())
                    {
                        var actions = MessagesSender.Instance.GetActionTriggers();
                        if (actions != null)
                        {
                            var correctActions = actions.Where(t => compositon.MouseReactionListId.Any(x => x == t.Id)).ToList();
                            if (correctActions != null)
                            {
                                ClientMethods.ShowScenarioPopup(correctActions, this.canvas);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cursor feedback only: rotate mode shows the rotate cursor on key down, and key up
        /// restores the move cursor.
        /// </summary>
        private void MyKeyDown(object ob, KeyEventArgs mkd)
        {
            if (isEdited)
            {
                if (ZonesHelper.IsRotatingZoneModeEnabled)
                {
                    MyZone.Cursor = ZonesHelper.RotateCursor;
                }
            }
        }
        private void MyKeyUp(object ob, KeyEventArgs mkd)
        {
            if (isEdited)
            {
                MyZone.Cursor = ZonesHelper.MoveCursor;
            }
        }

        private void MyNodeEnter(object ob, MouseEventArgs ne)
        {
            if (isEdited)
            {
                currentPosition = ne.GetPosition(canvas);
                // The cursor shows whether pressing would add a vertex (a midpoint) or move one;
                // the hovered handle turns black.
                if (CheckIfCursorNearHalfEdge(currentPosition))
                {
                    (ob as Ellipse).Cursor = ZonesHelper.AddPointCursor;
                }
                else
                {
                    (ob as Ellipse).Cursor = ZonesHelper.MovePointCursor;
                }
                (ob as Ellipse).Fill = new SolidColorBrush(Colors.Black);
                if (!Selected)
                {
                    Highlight();
                }
            }
        }

        private void MyNodeLeave(object ob, MouseEventArgs nl)
        {
            if (isEdited)
            {
                currentPosition = nl.GetPosition(canvas);
                // Fill is restored by cursor position: white when the cursor is still near any
                // vertex, red otherwise.
                if (CheckIfCursorNearNode(currentPosition))
                {
                    (ob as Ellipse).Fill = new SolidColorBrush(Colors.White);
                }
                else
                {
                    (ob as Ellipse).Fill = new SolidColorBrush(Colors.Red);
                }
                if (MyZone != null)
                {
                    MyZone.Cursor = Cursors.Arrow;
                }
                if (!Selected)
                {
                    if (!highlightIcon)
                    {
                        UnHighlight();
                    }
                    else
                    {
                        highlightIcon = false;
                    }
                }
            }
        }

        private void MyNodeMove(object ob, MouseEventArgs nm)
        {
            // Tells the panel that a vertex drag is in progress, which reaches DragNode.
            if (NodeLeftButtonDown)
            {
                editedShownPanel.DoDragNode = true;
            }
        }

        private void MyNodeLeftMouseDown(object ob, MouseEventArgs nl)
        {
            currentPosition = nl.GetPosition(canvas);
            if (ZonesHelper.IsDeleteNodeModeEnabled)
            {
                if (CheckIfCursorNearNode(currentPosition))
                {
                    (ob as Ellipse).Cursor = ZonesHelper.RemovePointCursor;
                    // A polygon keeps at least three vertices. Removing vertex k joins edges k-1
                    // and k, so one midpoint handle is dropped at the same index and the rest are
                    // moved onto the new midpoints.
                    if (myNodes.Count != 3)
                    {
                        myNodes.Remove(myNodes[nearestPointNb]);
                        Points.Remove(Points[nearestPointNb]);
                        RemoveCircleEvents(ref myCircles, nearestPointNb);
                        myCircles.Remove(myCircles[nearestPointNb]);
                        RemoveCircleEvents(ref myHalfCircles, nearestPointNb);
                        myHalfCircles.Remove(myHalfCircles[nearestPointNb]);
                        halfPoints = CalculatePointsInCenter();
                        MoveHalfCircles();
                        CheckIfCursorNearEdge(currentPosition, ref edgeNb, ref pointEdge0, ref pointEdge1);
                    }
                }
            }
            else
            {
                NodeLeftButtonDown = true;
                if (CheckIfCursorNearNode(currentPosition))
                {
                    editedShownPanel.DoDragNode = true;
                }
                else if (CheckIfCursorNearHalfEdge(currentPosition))
                {
                    (ob as Ellipse).Cursor = ZonesHelper.AddPointCursor;
                    // Pressing the midpoint of edge k inserts a vertex at index k+1 at the cursor,
                    // and that midpoint handle is replaced by two for the new edges k and k+1,
                    // e.g. four vertices with midpoint 2 pressed give five vertices with the new
                    // one at index 3.
                    myNodes.Insert(nearestHalfPointNb + 1, currentPosition);
                    Points.Insert(nearestHalfPointNb + 1, currentPosition);
                    RemoveCircleEvents(ref myHalfCircles, nearestHalfPointNb);
                    myHalfCircles.Remove(myHalfCircles[nearestHalfPointNb]);
                    myCircles.Insert(nearestHalfPointNb + 1, ObtainNewCircle(currentPosition, false));
                    AddCircleEvents(ref myCircles, nearestHalfPointNb + 1);
                    halfPoints = CalculatePointsInCenter();
                    myHalfCircles.Insert(nearestHalfPointNb, ObtainNewCircle(halfPoints[nearestHalfPointNb], true));
                    AddCircleEvents(ref myHalfCircles, nearestHalfPointNb);
                    myHalfCircles.Insert(nearestHalfPointNb + 1, ObtainNewCircle(halfPoints[nearestHalfPointNb + 1], true));
                    AddCircleEvents(ref myHalfCircles, nearestHalfPointNb + 1);
                    // The new vertex lies under the cursor, so this search selects it and the drag
                    // that follows moves it.
                    CheckIfCursorNearNode(currentPosition);
                    editedShownPanel.DoDragNode = true;
                }
            }
        }

        private void MyNodeLeftMouseUp(object ob, MouseEventArgs nu)
        {
            if (NodeLeftButtonDown)
            {
                // Commits the dragged vertex from myNodes into Points when the drag ends.
                Points[nearestPointNb] = myNodes[nearestPointNb];
            }
            NodeLeftButtonDown = false;
        }

        /// <summary>
        /// Atan2 returns radians in (-pi, pi]; on a y-down canvas a positive angle turns clockwise.
        /// </summary>
        private double CalculateAngle(Point p, Point center)
        {
            return Math.Atan2(p.Y - center.Y, p.X - center.X);
        }

        /// <summary>
        /// Moves Points and myNodes together and then every handle; myNodes must be at least as
        /// long as Points.
        /// </summary>
        internal override void MoveBy(double dx, double dy)
        {
            for (int i = 0; i < Points.Count; i++)
            {
                Points[i] = new Point(Points[i].X + dx, Points[i].Y + dy);
                myNodes[i] = Points[i];
            }
            MoveCircles();
        }

        private void UpdateNodePolygon(Point p, int pointNb)
        {
            myNodes[pointNb] = new Point(p.X, p.Y);
        }

        private void ResizePolygon(double scale)
        {
            ResizePolygon(scale, scale);
        }

        /// <summary>
        /// Scales each committed point about (Left, Top) and writes the result to both lists, e.g.
        /// anchor (10,20), scaleX 1.5 and point (210,20) give (310,20); this also replaces the
        /// rotation pivot in center.
        /// </summary>
        private void ResizePolygon(double scaleX, double scaleY)
        {
            center = new Point(Left, Top);
            for (int i = 0; i < myNodes.Count; i++)
            {
                myNodes[i] = new Point(scaleX * (Points[i].X - center.X) + center.X, scaleY * (Points[i].Y - center.Y) + center.Y);
                Points[i] = new Point(myNodes[i].X, myNodes[i].Y);
            }
            MoveCircles();
        }
    }
}
