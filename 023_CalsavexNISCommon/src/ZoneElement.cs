/*
 * Renders a zone as a WPF Polygon on a canvas, colors it from the bound zone object's alarm state
 * and lets the user move, rotate, reshape and resize it in edit mode. Points holds the committed,
 * serialized vertices, while myNodes is the collection the polygon draws. Vertex drags change
 * myNodes first and copy into Points on release, in updatePoints or during SetAngle. Selecting
 * adds vertex handles and edge-midpoint handles whose mouse handlers insert, delete or drag
 * vertices and set flags on editedShownPanel. A 500 ms timer makes a program alarm blink through
 * Redraw.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.ClientSide;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Calsavex.NIS.Common.Helpers;
using System.Windows.Threading;
using System.Timers;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Binary deserialization does not run field initializers, so the fields marked NonSerialized
    /// (handles, rendered nodes, timer, brush, selection flags) can be null afterwards; AddPoints
    /// and Select recreate the lists before use.
    /// </summary>
    [Serializable]
    public class ZoneElement : DeviceElement
    {
        /// <summary>
        /// WPFElement cast to Polygon; null until MakePolygonZone runs or if WPFElement holds
        /// another element type.
        /// </summary>
        [XmlIgnore]
        public Polygon MyZone { get { return WPFElement as Polygon; } }

        /// <summary>
        /// Vertex handles, index-aligned with myNodes, present only while the zone is selected.
        /// </summary>
        [NonSerialized]
        private List<Ellipse> myCircles = new List<Ellipse>();
        /// <summary>
        /// Midpoint handles, index-aligned with halfPoints, so entry k sits on the edge from vertex
        /// k to vertex k+1.
        /// </summary>
        [NonSerialized]
        private List<Ellipse> myHalfCircles = new List<Ellipse>();
        /// <summary>
        /// Rendered vertices assigned to MyZone.Points, so writing an entry moves the drawn corner
        /// at once; its indices match Points and myCircles.
        /// </summary>
        [NonSerialized]
        private PointCollection myNodes = new PointCollection();

        [NonSerialized]
        private Timer timerAlarmRedrawer;
        [NonSerialized]
        private SolidColorBrush mySolidColorBrush;

        /// <summary>
        /// Angle in degrees at the last applied rotation; SetAngle rotates by the difference from
        /// it.
        /// </summary>
        private double oldAngle;

        /// <summary>
        /// Committed vertices in canvas coordinates, in drawing order; the polygon closes from the
        /// last point back to the first. The boundary getters, Offset and the selection test read
        /// this list.
        /// </summary>
        public List<Point> Points = new List<Point>();

        /// <summary>
        /// Edge midpoints from CalculatePointsInCenter, one per edge, with the last entry on the
        /// edge that wraps back to vertex 0.
        /// </summary>
        [NonSerialized]
        private List<Point> halfPoints = new List<Point>();
        /// <summary>
        /// Index of the midpoint under the cursor, as found by the list form of
        /// CheckIfCursorNearHalfEdge.
        /// </summary>
        private int halfPointNb;

        /// <summary>
        /// Scratch coefficients of the line a*x + b*y + c = 0, written by CheckIfCursorNearEdge for
        /// each edge it tests.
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

        /// <summary>
        /// Returns the same list instance as Points, not a copy.
        /// </summary>
        [XmlIgnore]
        [CheckPropertyChange]
        public List<Point> CheckPoint { get { return Points; } }

        /// <summary>
        /// Opacity that SetBrush applies while in edit mode or in alarm; defaults to fully opaque.
        /// </summary>
        protected double opacityInAlarm = 1.0;

        /// <summary>
        /// Indices of the two vertices of the edge last found under the cursor by
        /// CheckIfCursorNearEdge.
        /// </summary>
        private int pointEdge0;
        private int pointEdge1;

        /// <summary>
        /// Index of the vertex being dragged; set by CheckIfCursorNearNode and committed to Points
        /// in MyNodeLeftMouseUp.
        /// </summary>
        private int pointNb;
        private Point currentPosition;

        private int edgeNb;

        /// <summary>
        /// Angle at the start of the current rotation drag; MyMouseMove adds the cursor's swept
        /// angle to it.
        /// </summary>
        private double lastAngle;

        /// <summary>
        /// showAlarm flips on each timer tick while a program alarm is active, which gives the
        /// blink; firstUpdate makes the first move of a rotation drag capture lastAngle.
        /// </summary>
        private bool showAlarm = true;
        private bool firstUpdate = true;

        /// <summary>
        /// LeftButtonDown marks a move drag of the whole zone, LeftButtonDownShift a rotation drag,
        /// and NodeLeftButtonDown a drag started on a handle.
        /// </summary>
        private bool LeftButtonDown;
        private bool LeftButtonDownShift;
        
        private bool NodeLeftButtonDown;

        /// <summary>
        /// Rotation pivot, set to the polygon centroid on left button down and up; ResizePolygon
        /// also overwrites it with the top-left corner.
        /// </summary>
        private Point center;
        /// <summary>
        /// Angle in radians from center to the point where the rotation drag began.
        /// </summary>
        private double initialAngle;

        /// <summary>
        /// Set by a right-button release in edit mode so that the next mouse leave keeps the
        /// highlight instead of clearing it.
        /// </summary>
        private bool highlightIcon;

        public ZoneElement()
        {
            // SetBrush applies this base opacity whenever the zone is neither edited nor in alarm,
            // so in that state the polygon is drawn at opacity 0 unless the value is changed.
            opacity = 0;
        }

        /// <summary>
        /// Each constructor binds one zone object type as appObject; the geometry is built later in
        /// Init, Initialize or InitForSynopticTable.
        /// </summary>
        public ZoneElement(CDGZone zone) : this()
        {
            this.appObject = zone;
        }
        public ZoneElement(ListecZone zone) : this()
        {
            this.appObject = zone;
        }

        public ZoneElement(PolonZone zone) : this()
        {
            this.appObject = zone;
        }

        /// <summary>
        /// Swaps in the refreshed object only when it is of the zone type tested here and has the
        /// same Id as the bound one; any other change is ignored.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (ob is Polon6000Zone)
                if (_AppObject != null && _AppObject.Id == ob.Id)
                    _AppObject = ob;
        }

        /// <summary>
        /// Empty, so within this class the polygon's opacity is set only by SetBrush and
        /// AdjustOpacityInAlarm.
        /// </summary>
        protected override void AdjustOpacity()
        {
        }

        /// <summary>
        /// Range 0 to 1 in steps of 0.05. The setter applies the value to the element at once, even
        /// outside an alarm; the next SetBrush then chooses between Opacity and this value by
        /// state.
        /// </summary>
        [UserPropertyRange("OpacityInAlarm", 0.0, 1.0, 0.05, typeof(IOpacityHidden))]
        public double OpacityInAlarm
        {
            get { return opacityInAlarm; }
            set
            {
                opacityInAlarm = value;
                AdjustOpacityInAlarm();
            }
        }

        protected void AdjustOpacityInAlarm()
        {
            if (WPFElement != null)
                WPFElement.Opacity = opacityInAlarm;
        }

        /// <summary>
        /// Chooses the fill from the zone state: a missing or disconnected object gives gray, a
        /// program alarm blinks, and a plain alarm stays red. With a program alarm, showAlarm true
        /// paints red and re-enables the timer; showAlarm false fails both tests below and paints
        /// gray, so successive 500 ms ticks alternate red and gray.
        /// </summary>
        public override void Redraw()
        {
            if (appObject == null || !appObject.IsConnected)
            {
                SetZoneState();
                return;
            }

            if (HasActive(State.alarmProgram) && showAlarm)
            {
                SetZoneState(true);
                
                EnableAlarmRedrawer();
            }
            else
            {
                if (HasActive(State.alarm) && !HasActive(State.alarmProgram))
                    SetZoneState(true);
                else
                    SetZoneState();
            }
        }

        /// <summary>
        /// Re-enables the blink timer if it exists; only SetTimerAlarmRedrawer creates it, so
        /// before Init or InitForSynopticTable this does nothing.
        /// </summary>
        private void EnableAlarmRedrawer()
        {
            if (timerAlarmRedrawer != null)
                    timerAlarmRedrawer.Enabled = true;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing object
        /// is set, and brush changes reach the UI through SetZoneState. Once no program alarm
        /// remains, the timer stops and showAlarm goes back to true, so the next program alarm
        /// starts on a red phase.
        /// </summary>
        private void timerAlarmRedrawer_Elapsed(object ob, ElapsedEventArgs ea)
        {
            showAlarm = !showAlarm;

            if (!HasActive(State.alarmProgram))
            {
                timerAlarmRedrawer.Enabled = false;
                showAlarm = true;
            }
            Redraw();
        }

        /// <summary>
        /// Builds the polygon, its vertices and its mouse and key handlers only on the first call,
        /// then re-fetches the bound object by Id, sets the tooltip, runs base initialization and
        /// starts the blink timer. Later calls reuse the same polygon.
        /// </summary>
        public override void Init(VisualElementInitParameters initParameters)
        {
            if (WPFElement == null)
            {
                MakePolygonZone();
                AddPoints();
                AddEventToZone();
            }

            // Replaces the stored object with the client's current instance of the same Id.
            if (appObject != null)
                appObject = ClientSide.ClientSide.Instance.GetCurrentAppObject(appObject.Id);
            WPFElement.ToolTip = GetToolTip();
            base.Init(initParameters);

            SetTimerAlarmRedrawer();
        }

        /// <summary>
        /// Same setup as Init, but without base.Init and without creating the blink timer.
        /// </summary>
        public void Initialize()
        {
            if (WPFElement == null)
            {
                MakePolygonZone();
                AddPoints();
                AddEventToZone();
            }

            if (appObject != null)
                appObject = ClientSide.ClientSide.Instance.GetCurrentAppObject(appObject.Id);
            WPFElement.ToolTip = GetToolTip();
        }

        /// <summary>
        /// Builds a small fixed-size polygon for the synoptic table with no mouse handlers. myNodes
        /// is set to null so AddPoints builds a fresh collection instead of appending to the
        /// existing one.
        /// </summary>
        public override void InitForSynopticTable(Canvas canvas)
        {
            if (WPFElement == null)
            {
                MakePolygonZone();
                WPFElement.Width =82;
                WPFElement.Height = 48;
                WPFElement.Margin = new System.Windows.Thickness(12,5,0,0);
                myNodes = null;
                AddPoints();
            }

            base.InitForSynopticTable(canvas);
            SetTimerAlarmRedrawer();
        }

        /// <summary>
        /// Creates the polygon with a gray fill and a stroke thickness of 0, so no outline shows
        /// until Highlight or Select raises it. Both angle trackers start from the current Angle,
        /// so the first SetAngle rotates by the change from it.
        /// </summary>
        private void MakePolygonZone()
        {
            WPFElement = new Polygon();
            MyZone.Name = "PolonZone";
            SetBrush(false);
            MyZone.Stroke = new SolidColorBrush(Colors.Red);
            MyZone.StrokeThickness = 0;
            MyZone.Visibility = Visibility.Visible;

            oldAngle = Angle;
            lastAngle = Angle;
        }

        /// <summary>
        /// Makes sure the collections exist, creates a default 200 by 100 rectangle when no
        /// vertices were stored, and copies Points into myNodes. For example, Left 10 and Top 20
        /// give (10,20), (210,20), (210,120) and (10,120). Point is a value type, so myNodes holds
        /// copies, and a later edit to one list does not touch the other.
        /// </summary>
        private void AddPoints()
        {
            if (Points == null)
                Points = new List<Point>();
            
            if (myNodes == null)
                myNodes = new PointCollection();
            
            if (myCircles == null)
                myCircles = new List<Ellipse>();
            
            if (myHalfCircles == null)
                myHalfCircles = new List<Ellipse>();

            //Add the points if they were not stored
            if (Points.Count == 0)
            {
                Points.Add(new Point(Left, Top));
                Points.Add(new Point(Left + 200, Top));
                Points.Add(new Point(Left + 200, Top + 100));
                Points.Add(new Point(Left, Top + 100));
            }
                    
            for (int i = 0; i < Points.Count; i++)
                myNodes.Add(Points[i]);

            // Binding the collection is what makes later writes to myNodes move the drawn polygon.
            MyZone.Points = myNodes;
        }

        /// <summary>
        /// The left press uses the Preview event, which fires in the tunneling phase before the
        /// bubbling MouseLeftButtonDown. Clearing FocusVisualStyle removes the focus rectangle.
        /// </summary>
        private void AddEventToZone()
        {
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
        }

        /// <summary>
        /// Creates and starts the 500 ms timer once; later calls keep the existing one. The first
        /// tick after start disables it again unless a program alarm is active.
        /// </summary>
        private void SetTimerAlarmRedrawer()
        {
            if (timerAlarmRedrawer == null)
            {
                timerAlarmRedrawer = new Timer(500);
                timerAlarmRedrawer.Elapsed += new ElapsedEventHandler(timerAlarmRedrawer_Elapsed);
                timerAlarmRedrawer.Start();
            }
        }

        /// <summary>
        /// Shifts only the committed Points; myNodes and the handles keep their positions, unlike
        /// MoveBy, which updates both lists.
        /// </summary>
        public override void Offset(double offsetX, double offsetY)
        {
            for (int i = 0; i < Points.Count; i++)
                Points[i] = new Point(Points[i].X + offsetX, Points[i].Y + offsetY);
        }

        /// <summary>
        /// Sets the Margin so the ellipse's center lands on centerC; for example, width 9 at
        /// (100,50) gives the margin (95.5,45.5). Vertex handles are white with a black outline,
        /// and midpoint handles are solid red with no outline.
        /// </summary>
        private Ellipse AddCircle(double width, double height, Point centerC, bool isHalfCircle)
        {
            Ellipse el = new Ellipse();
            el.Height = height;
            el.Width = width;
            double x = centerC.X - width / 2;
            double y = centerC.Y - height / 2;
            el.Fill = new SolidColorBrush(Colors.White);
            if (isHalfCircle)
                el.Fill = new SolidColorBrush(Colors.Red);
            else
                el.Stroke = new SolidColorBrush(Colors.Black);
            el.Margin = new Thickness(x, y, 0, 0);
            return el;
        }

        /// <summary>
        /// Places each vertex handle on its node and each midpoint handle on a freshly computed
        /// midpoint. Points and myNodes must have the same count, because CalculatePointsInCenter
        /// loops over Points but reads coordinates from myNodes.
        /// </summary>
        private void MoveCircles()
        {
            double x, y;
            int i = 0;
            foreach (Ellipse e in myCircles)
            {
                x = myNodes[i].X - e.Width / 2;
                y = myNodes[i].Y - e.Height / 2;
                e.Margin = new Thickness(x, y, 0, 0);
                i++;
            }
            i = 0;
            halfPoints = CalculatePointsInCenter();
            foreach (Ellipse e in myHalfCircles)
            {
                x = halfPoints[i].X - e.Width / 2;
                y = halfPoints[i].Y - e.Height / 2;
                e.Margin = new Thickness(x, y, 0, 0);
                i++;
            }
        }

        /// <summary>
        /// Does the same midpoint update as the second half of MoveCircles; used after a single
        /// vertex moves or is removed.
        /// </summary>
        private void MoveHalfCircles()
        {
            double x, y;
            int i = 0;
            halfPoints = CalculatePointsInCenter();
            foreach (Ellipse e in myHalfCircles)
            {
                x = halfPoints[i].X - e.Width / 2;
                y = halfPoints[i].Y - e.Height / 2;
                e.Margin = new Thickness(x, y, 0, 0);
                i++;
            }
        }

        /// <summary>
        /// Moves one vertex handle onto its node; the index must be valid in both myNodes and
        /// myCircles.
        /// </summary>
        private void MoveCircle(int pointNb)
        {
            double x = myNodes[pointNb].X - myCircles[pointNb].Width / 2;
            double y = myNodes[pointNb].Y - myCircles[pointNb].Height / 2;
            myCircles[pointNb].Margin = new Thickness(x, y, 0, 0);
        }

        /// <summary>
        /// Hands SetBrush to Tools.DispatcherBeginInvoke at Normal priority, which lets Redraw run
        /// from the timer thread. The null check on the polygon happens now, but the brush change
        /// happens later.
        /// </summary>
        protected void SetZoneState(bool inAlarm = false)
        {
            if (MyZone != null)
                Tools.DispatcherBeginInvoke(() => SetBrush(inAlarm), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Creates a new red or gray brush on every call, each with opacity 0.75. In edit mode or
        /// alarm the polygon takes OpacityInAlarm, otherwise the base Opacity; an idle zone at
        /// Opacity 0 stays hidden until an alarm arrives.
        /// </summary>
        private void SetBrush(bool inAlarm)
        {
            if (MyZone != null)
            {
                mySolidColorBrush = inAlarm ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.Gray);
                if (isEdited || inAlarm)
                {
                    MyZone.Opacity = OpacityInAlarm;
                    mySolidColorBrush.Opacity = 0.75;
                }
                else
                {
                    MyZone.Opacity = Opacity;
                    mySolidColorBrush.Opacity = 0.75;
                }
                MyZone.Fill = mySolidColorBrush;
            }
        }

        /// <summary>
        /// Returns an empty tooltip when no object is bound, otherwise one built by ZonesHelper
        /// from the object's name.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject == null)
                return new ToolTip();
            return ZonesHelper.GetToolTip(_AppObject.Name);
        }

        /// <summary>
        /// Leaves edit mode: restores the arrow cursor, recolors from the alarm flag and swaps back
        /// to the normal tooltip.
        /// </summary>
        internal override void DetachEdit()
        {
            if (WPFElement != null)
            {
                isEdited = false;            
                MyZone.Cursor = Cursors.Arrow;
                SetBrush(HasActive(State.alarm));
                MyZone.ToolTip = GetToolTip();
            }
        }

        /// <summary>
        /// Tests the selection rectangle against the committed Points, not against myNodes.
        /// </summary>
        protected override bool IsInsideSelectionBorder(Point firstCorner, Point secondCorner)
        {
            return ZonesHelper.IsInsideSelectionBorder(firstCorner, secondCorner, Points);
        }
        
        /// <summary>
        /// Matches the default rectangle from AddPoints: the scale is its height of 100 over the
        /// default canvas height, and the width-to-height ratio is 200/100 = 2.
        /// </summary>
        protected override void SetDefaultScale()
        {
            originalScaleY = (double)100 / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = (double)200 / 100;
        }

        /// <summary>
        /// Once vertices exist, Top is the smallest vertex Y; otherwise it is the stored top.
        /// </summary>
        protected override double GetTop
        {
            get
            {
                return Points.Count > 0 ? TopBoundary : top;
            }
        }
        /// <summary>
        /// Moves every vertex by the difference from the current top, then stores the value. For
        /// example, setting a top of 20 to 50 shifts every point down by 30. Before the polygon
        /// exists, only the field changes.
        /// </summary>
        protected override double SetTop
        {
            set
            {
                if (MyZone != null)
                    MoveBy(0, (value - Top));
                top = value;
            }
        }
        /// <summary>
        /// Once vertices exist, Left is the smallest vertex X; otherwise it is the stored left.
        /// </summary>
        protected override double GetLeft
        {
            get
            {
                return Points.Count > 0 ? LeftBoundary : left;
            }
        }
        protected override double SetLeft
        {
            set
            {
                if (MyZone != null)
                    MoveBy(value - Left, 0);
                left = value;
            }
        }
        /// <summary>
        /// Width of the vertex bounding box once vertices exist.
        /// </summary>
        protected override double GetWidth
        {
            get
            {
                return Points.Count > 0 ? RightBoundary - LeftBoundary : width;
            }
        }
        /// <summary>
        /// Scales X coordinates about Left by the ratio of the new width to the current one; for
        /// example, 200 to 300 gives 1.5. The width field itself is not written.
        /// </summary>
        protected override double SetWidth
        {
            set
            {
                if (myNodes.Count > 0)
                {

                    double scale = value / Width;
                    ResizePolygon(scale, 1);
                }
            }
        }

        protected override double GetHeight
        {
            get
            {

                return Points.Count > 0 ? BottomBoundary - TopBoundary : height;
            }
        }
        /// <summary>
        /// Scales Y coordinates about Top by the ratio of the new height to the current one; the
        /// height field is not written.
        /// </summary>
        protected override double SetHeight
        {
            set
            {
                if (myNodes.Count > 0)
                {
                    double scale = value / Height;
                    ResizePolygon(1, scale);
                }
            }
        }

        /// <summary>
        /// Bounding-box edges over Points. Enumerable.Min and Max throw on an empty sequence, which
        /// is why the getters above check Points.Count first.
        /// </summary>
        private double TopBoundary { get { return Points.Select(p => p.Y).Min(); } }
        private double LeftBoundary { get { return Points.Select(p => p.X).Min(); } }
        private double BottomBoundary { get { return Points.Select(p => p.Y).Max(); } }
        private double RightBoundary { get { return Points.Select(p => p.X).Max(); } }

        /// <summary>
        /// Rescales the zone with the canvas. For example, a last height of 600 and a current one
        /// of 900 give 1.5, so the polygon grows 1.5 times about its top-left corner, and the Top
        /// and Left assignments then move that corner from (20,10) to (30,15).
        /// </summary>
        protected override void AdjustSizeAndScale()
        {
            double lastHeight = ZonesHelper.GetLastCanvasHeight(this);
            double currentHeight = canvas.Height;
            double scaleFactor = currentHeight / lastHeight;
            ResizePolygon(scaleFactor);
            Top = Top * scaleFactor;
            Left = Left * scaleFactor;
        }

        /// <summary>
        /// Rotates only while the zone is selected and only if ZonesHelper.CanSetAngle accepts it;
        /// otherwise angle is unchanged. The step is the difference from oldAngle in radians, so 30
        /// from 0 gives about 0.524. Nodes are rotated from the committed Points about center,
        /// copied back into Points, and the handles follow.
        /// </summary>
        protected override void SetAngle(double angleToSet)
        {
            if (isSelected)
            {
                double rotatedAngle = (angleToSet - oldAngle) * Math.PI / 180;
                if (ZonesHelper.CanSetAngle(rotatedAngle, Points, center, canvas))
                {
                    angle = angleToSet;
                    CalculateNodesAfterRotation(rotatedAngle);
                    if (myNodes.Count != 0)
                    {
                        for(int i = 0 ; i<Points.Count;i++)
                        {
                            Points[i] = myNodes[i];
                        }
                        MoveCircles();
                    }
                    oldAngle = angle;
                }
            }
        }

        /// <summary>
        /// Draws a blue hover outline 1.5 thick; Select uses red at the same thickness.
        /// </summary>
        public override void Highlight()
        {
            MyZone.Stroke = new SolidColorBrush(Colors.Blue);
            MyZone.StrokeThickness = 1.5;
            isHighlighted = true;
        }
        /// <summary>
        /// Outlines the zone in red, then builds 9 px vertex handles and 7 px midpoint handles only
        /// when their lists are empty, and adds them to the canvas with their handlers. Midpoints
        /// are recomputed on every call.
        /// </summary>
        public override void Select()
        {
            MyZone.Stroke = new SolidColorBrush(Colors.Red);
            MyZone.StrokeThickness = 1.5;
            isSelected = true;

            if (myCircles == null)
                myCircles = new List<Ellipse>();
            if (myHalfCircles == null)
                myHalfCircles = new List<Ellipse>();

            if (myCircles.Count == 0)
                for (int i = 0; i < Points.Count; i++)
                {
                    myCircles.Add(AddCircle(9, 9, Points[i], false));
                }

            halfPoints = CalculatePointsInCenter();
            if (myHalfCircles.Count == 0)
                for(int i = 0; i < halfPoints.Count;i++)
                {
                    myHalfCircles.Add(AddCircle(7, 7, halfPoints[i], true));
                }
            AddCirclesEvents(ref myCircles);
            AddCirclesEvents(ref myHalfCircles);
        }
        /// <summary>
        /// Hides the outline without changing isSelected.
        /// </summary>
        internal override void UnHighlight()
        {
            MyZone.StrokeThickness = 0;
            isHighlighted = false;
        }
        /// <summary>
        /// Drops the outline, detaches every handle and removes it from the canvas, then empties
        /// both lists so the next Select rebuilds them from Points.
        /// </summary>
        internal override void UnSelect()
        {
            MyZone.StrokeThickness = 0;
            isSelected = false;
            isHighlighted = false;
            
            RemoveCirclesEvents(ref myCircles);
            RemoveCirclesEvents(ref myHalfCircles);

            myCircles.Clear();
            myHalfCircles.Clear();
        }
        public override bool Selected { get { return isSelected; } }
        public override bool Highlighted { get { return isHighlighted; } }

        /// <summary>
        /// Moves the grabbed vertex in myNodes only and refreshes its handle and all midpoint
        /// handles; Points is updated when the button is released in MyNodeLeftMouseUp. Without a
        /// handle press in progress, only the cursor changes.
        /// </summary>
        internal override void DragNode(Point newPosition)
        {
            MyZone.Cursor = ZonesHelper.MovePointCursor;
            if (NodeLeftButtonDown)
            {
                UpdateNodePolygon(newPosition, pointNb);
                MoveCircle(pointNb);
                MoveHalfCircles();
            }
        }

        /// <summary>
        /// This override and the next two do nothing for a zone.
        /// </summary>
        internal override void Resize(double x, double y)
        {
            return;
        }

        internal override void SetForResizing()
        {
            return;
        }

        public override void SetBorderSizeAndPositionIfSelected()
        {
            return;
        }

        /// <summary>
        /// Enters edit mode: sets isEdited, recolors so that OpacityInAlarm applies, and shows the
        /// edit tooltip, passing null when no object is bound. A missing object also writes the
        /// visual Id to the console.
        /// </summary>
        internal override void SetEditMode()
        {
            if (WPFElement != null)
            {
                isEdited = true;
                SetBrush(HasActive(State.alarm));
                if (_AppObject == null)
                {
                    System.Console.WriteLine("Visual id " + Id.ToString());
                }
                if (_AppObject != null)
                    MyZone.ToolTip = ZonesHelper.GetToolTipInEditMode(_AppObject.Name);
                else
                    MyZone.ToolTip = ZonesHelper.GetToolTipInEditMode(null);
            }
        }

        /// <summary>
        /// Stops the blink timer but keeps the instance, so a later program alarm in Redraw can
        /// enable it again.
        /// </summary>
        internal override void Unload()
        {
            if (timerAlarmRedrawer != null)
                timerAlarmRedrawer.Stop();
        }

        /// <summary>
        /// Adds each handle to the canvas unless it is already there, and subscribes the five node
        /// handlers to it.
        /// </summary>
        private void AddCirclesEvents(ref List<Ellipse> circles)
        {
            foreach (Ellipse e in circles)
            {
                if (!canvas.Children.Contains(e))
                    canvas.Children.Add(e);

                e.MouseEnter += MyNodeEnter;
                e.MouseLeave += MyNodeLeave;
                e.MouseMove += MyNodeMove;
                e.MouseLeftButtonDown += MyNodeLeftMouseDown;
                e.MouseLeftButtonUp += MyNodeLeftMouseUp;
            }
        }

        /// <summary>
        /// Single-handle form used when a vertex is inserted; it adds the handle to the canvas
        /// without checking whether it is already there.
        /// </summary>
        private void AddCircleEvents(ref List<Ellipse> circles, int pointNb)
        {
            canvas.Children.Add(circles[pointNb]);
            circles[pointNb].MouseEnter += MyNodeEnter;
            circles[pointNb].MouseLeave += MyNodeLeave;
            circles[pointNb].MouseMove += MyNodeMove;
            circles[pointNb].MouseLeftButtonDown += MyNodeLeftMouseDown;
            circles[pointNb].MouseLeftButtonUp += MyNodeLeftMouseUp;
        }

        /// <summary>
        /// Reverse of AddCirclesEvents: unsubscribes each handle and removes it from the canvas,
        /// leaving the list for the caller to clear.
        /// </summary>
        private void RemoveCirclesEvents(ref List<Ellipse> circles)
        {
            foreach (Ellipse e in circles)
            {
                e.MouseEnter -= MyNodeEnter;
                e.MouseLeave -= MyNodeLeave;
                e.MouseMove -= MyNodeMove;
                e.MouseLeftButtonDown -= MyNodeLeftMouseDown;
                e.MouseLeftButtonUp -= MyNodeLeftMouseUp;
                canvas.Children.Remove(e);
            }
        }

        private void RemoveCircleEvents(ref List<Ellipse> circles, int pointNb)
        {
            circles[pointNb].MouseEnter -= MyNodeEnter;
            circles[pointNb].MouseLeave -= MyNodeLeave;
            circles[pointNb].MouseMove -= MyNodeMove;
            circles[pointNb].MouseLeftButtonDown -= MyNodeLeftMouseDown;
            circles[pointNb].MouseLeftButtonUp -= MyNodeLeftMouseUp;
            canvas.Children.Remove(circles[pointNb]);
        }

        /// <summary>
        /// Returns whether any node lies within 10 px of p. When several do, pointNb ends on the
        /// last matching index; with no match it is left unchanged. For example, p (103,104) is 5
        /// px from a node at (100,100), so it matches.
        /// </summary>
        private bool CheckIfCursorNearNode(Point p, ref int pointNb)
        {
            bool isNearNode = false;
            int i = 0;
            foreach (Point node in myNodes)
            {
                if (Math.Sqrt(Math.Pow(p.X - node.X, 2) + Math.Pow(p.Y - node.Y, 2)) < 10)
                {
                    isNearNode = true;
                    pointNb = i;
                }
                i++;
            }
            return isNearNode;
        }

        /// <summary>
        /// Tests whether p lies within 5.5 px of the midpoint of the edge between the two given
        /// vertices; 5.5 is half of the 11 px size a hovered handle grows to.
        /// </summary>
        private bool CheckIfCursorNearHalfEdge(Point p, int pointEdge0, int pointEdge1)
        {
            bool isNearHalfEdge = false;
            Point tempPoint0;
            tempPoint0 = new Point();
            tempPoint0 = CalculatePointInCenter(pointEdge0, pointEdge1);
            if (Math.Sqrt(Math.Pow(p.X - tempPoint0.X, 2) + Math.Pow(p.Y - tempPoint0.Y, 2)) < 5.5)
            {
                isNearHalfEdge = true;
            }
            return isNearHalfEdge;
        }

        /// <summary>
        /// Uses the same 5.5 px radius against the cached halfPoints, so halfPoints must be
        /// current. The last matching index wins, and halfPointNb is left unchanged when nothing
        /// matches.
        /// </summary>
        private bool CheckIfCursorNearHalfEdge(Point p, ref int halfPointNb)
        {
            bool isNearHalfEdge = false;
            for (int i = 0; i < halfPoints.Count; i++)
            {
                if (Math.Sqrt(Math.Pow(p.X - halfPoints[i].X, 2) + Math.Pow(p.Y - halfPoints[i].Y, 2)) < 5.5)
                {
                    isNearHalfEdge = true;
                    halfPointNb = i;
                }
            }
            return isNearHalfEdge;
        }

        /// <summary>
        /// Tests each edge from k to k+1, with the last edge wrapping to vertex 0, as an infinite
        /// line a*x + b*y + c = 0, then limits the hit to the segment's box. A sloped edge with
        /// slope s becomes -s*x + y + (s*x0 - y0) = 0, and a vertical edge becomes -x + x0 = 0. The
        /// box test passes when p lies inside either the X range or the Y range. The last matching
        /// edge wins.
        /// </summary>
        private bool CheckIfCursorNearEdge(Point p, ref int edgeNb, ref int pointEdge0, ref int pointEdge1)
        {
            bool isNearEdge = false;
            bool errorCalc = false;
            {
                int i, k;
                for (k = 0; k < myNodes.Count; k++)
                {
                    i = k + 1;
                    if (i == myNodes.Count)
                        i = 0;
                    a = CalculateDirectionalFactor(myNodes[k], myNodes[i], out errorCalc);
                    if (errorCalc == false)
                    {
                        c = -myNodes[k].Y + (a * myNodes[k].X);
                        a = -a;
                        b = 1;
                    }
                    else
                    {
                        b = 0;
                        a = -1;
                        c = myNodes[k].X;
                    }
                    // For example, the edge from (0,0) to (100,50) has slope 0.5, so p (50,30)
                    // lies |-25+30|/sqrt(1.25), about 4.5 px, from it and counts as near.
                    if (CalculateDistanceFromLine(a, b, c, p) < 10)
                    {
                        double xmin = Math.Min(myNodes[k].X, myNodes[i].X);
                        double xmax = Math.Max(myNodes[k].X, myNodes[i].X);
                        double ymin = Math.Min(myNodes[k].Y, myNodes[i].Y);
                        double ymax = Math.Max(myNodes[k].Y, myNodes[i].Y);

                        if ((p.X >= xmin && p.X <= xmax) || (p.Y >= ymin && p.Y <= ymax))
                        {
                            isNearEdge = true;
                            edgeNb = k;
                            pointEdge0 = k;
                            pointEdge1 = i;
                        }
                    }
                }
            }
            return isNearEdge;
        }

        /// <summary>
        /// Returns one midpoint per edge in vertex order, so the count equals Points.Count and the
        /// last entry closes the polygon back to vertex 0.
        /// </summary>
        private List<Point> CalculatePointsInCenter()
        {
            int i = 0;
            Point tempPoint0;
            tempPoint0 = new Point();
            List<Point> tempList = new List<Point>();
            for (int k = 0; k < Points.Count; k++)
            {
                i = k + 1;
                if (i == Points.Count)
                    i = 0;
                tempPoint0 = CalculatePointInCenter(k, i);
                tempList.Add(tempPoint0);
            }
            return tempList;
        }

        /// <summary>
        /// Takes the middle X and evaluates the edge's line there, or the middle Y for a vertical
        /// edge. For example, (0,0) to (4,2) has slope 0.5 and middle X 2, so Y = (0 + 0.5*2)/1 =
        /// 1, giving (2,1); (3,0) to (3,6) gives (3,3). It reads myNodes, so the result reflects
        /// positions not yet committed to Points.
        /// </summary>
        private Point CalculatePointInCenter(int pointEdge0, int pointEdge1)
        {
            bool errorCalc = false;
            double a = CalculateDirectionalFactor(myNodes[pointEdge0], myNodes[pointEdge1], out errorCalc);
            double b, c;
            if (errorCalc == false)
            {
                c = -myNodes[pointEdge0].Y + (a * myNodes[pointEdge0].X);
                a = -a;
                b = 1;
            }
            else
            {
                b = 0;
                a = -1;
                c = myNodes[pointEdge0].X;
            }

            double meanPointX, meanPointY;
            if (b == 0)
            {
                meanPointX = myNodes[pointEdge0].X;
                meanPointY = Math.Min(myNodes[pointEdge0].Y, myNodes[pointEdge1].Y) + Math.Abs(myNodes[pointEdge0].Y - myNodes[pointEdge1].Y) / 2;
            }
            else
            {
                meanPointX = Math.Min(myNodes[pointEdge0].X, myNodes[pointEdge1].X) + Math.Abs(myNodes[pointEdge0].X - myNodes[pointEdge1].X) / 2;
                meanPointY = (-c - a * meanPointX) / b;
            }
            return new Point(meanPointX, meanPointY);
        }

        /// <summary>
        /// Returns the angle in radians swept from initialAngle to the direction of destination
        /// around center.
        /// </summary>
        private double CalculateRotationAngle(Point center, Point destination, double initialAngle)
        {
            return CalculateAngle(destination, center) - initialAngle;
        }

        /// <summary>
        /// Rotates each committed point about center into myNodes. Because the source is Points,
        /// the angle must be measured from the committed orientation, which is why SetAngle passes
        /// the difference from oldAngle.
        /// </summary>
        private void CalculateNodesAfterRotation(double angle)
        {
            for (int i = 0; i < myNodes.Count; i++)
                myNodes[i] = ZonesHelper.CalculateNodeAfterRotation(Points[i], center, angle);
        }

        /// <summary>
        /// Applies the shoelace formula over myNodes, so the sign follows the vertex order. For
        /// example, (0,0), (200,0), (200,100), (0,100) sum to 0 + 20000 + 20000 + 0, giving an area
        /// of 20000.
        /// </summary>
        private double CalculatePolygonArea()
        {
            double area = 0;
            {
                int i, j;
                for (j = 0; j < myNodes.Count; j++)
                {
                    i = j + 1;
                    if (i == myNodes.Count)
                        i = 0;
                    area += myNodes[j].X * myNodes[i].Y - myNodes[i].X * myNodes[j].Y;
                }
            }
            return area / 2;
        }

        /// <summary>
        /// Divides the shoelace-weighted sums by six times the signed area, so the sign cancels and
        /// either vertex order works; the rectangle above gives (100,50). With zero area the
        /// division is skipped and the raw sums are returned.
        /// </summary>
        private Point CalculatePolygonCentroid()
        {
            Point centroid = new Point(0, 0);
            double area = CalculatePolygonArea();
            {
                int i, j;
                for (j = 0; j < myNodes.Count; j++)
                {
                    i = j + 1;
                    if (i == myNodes.Count)
                        i = 0;
                    centroid.X += (myNodes[j].X + myNodes[i].X) * (myNodes[j].X * myNodes[i].Y - myNodes[i].X * myNodes[j].Y);
                    centroid.Y += (myNodes[j].Y + myNodes[i].Y) * (myNodes[j].X * myNodes[i].Y - myNodes[i].X * myNodes[j].Y);
                }
            }
            if (area != 0)
            {
                centroid.X = centroid.X / (6 * area);
                centroid.Y = centroid.Y / (6 * area);
            }
            return centroid;
        }

        /// <summary>
        /// Returns the slope between two points; for equal X it sets errorCalc and returns 0, so
        /// callers switch to the vertical-line form.
        /// </summary>
        private double CalculateDirectionalFactor(Point p0, Point p1, out bool errorCalc)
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
        /// Returns the perpendicular distance from p to the line a*x + b*y + c = 0.
        /// </summary>
        private double CalculateDistanceFromLine(double a, double b, double c, Point p)
        {
            return Math.Abs(a * p.X + b * p.Y + c) / Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2));
        }
        
        /// <summary>
        /// Acts only in edit mode and when the panel is not in a selection drag. Near an edge's
        /// midpoint it shows the add-point cursor, and near an edge elsewhere it leaves the cursor
        /// as it is. Away from edges it shows the move cursor: a held left button flags DoMove, and
        /// a rotation press on a selected zone turns the cursor's sweep into Angle.
        /// </summary>
        private void MyMouseMove(object sender, MouseEventArgs e)
        {
            if(isEdited && !editedShownPanel.DoSelect)
            {
                editedShownPanel.DoZoneOperation = true;
                currentPosition = e.GetPosition(canvas);
                if (CheckIfCursorNearEdge(currentPosition, ref edgeNb, ref pointEdge0, ref pointEdge1))
                {
                    if (CheckIfCursorNearHalfEdge(currentPosition, pointEdge0, pointEdge1))
                    {
                        MyZone.Cursor = ZonesHelper.AddPointCursor;
                        return;
                    }
                }
                else
                {
                    MyZone.Cursor = ZonesHelper.MoveCursor;
                    if (LeftButtonDown)
                    {
                        editedShownPanel.DoMove = true;
                        return;
                    }
                    if (LeftButtonDownShift && isSelected)
                    {
                        MyZone.Cursor = ZonesHelper.RotateCursor;
                        if (firstUpdate)
                        {
                            firstUpdate = false;
                            lastAngle = Angle;
                        }
                        double newAngle = CalculateRotationAngle(center, currentPosition, initialAngle);
                        // Converts radians to whole degrees and adds the angle held at the start
                        // of the drag. For example, lastAngle 10 plus a 90 degree sweep gives 100;
                        // a result of 370 folds to 10, and -370 to -10.
                        Angle = (int)(newAngle * 180 / Math.PI) + lastAngle;
                        if (Angle > 360)
                            Angle-=360;
                        else if (Angle < -360)
                            Angle+= 360;
                    }
                }
            }
        }

        /// <summary>
        /// In edit mode, stores the centroid as the pivot; with rotation mode on it records the
        /// start angle and arms a rotation drag, otherwise it arms a move drag and selects the
        /// zone. Outside edit mode, a press shows the zone popup instead.
        /// </summary>
        private void MyMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if (isEdited)
            {
                center = CalculatePolygonCentroid();
                if (ZonesHelper.IsRotatingZoneModeEnabled)
                {
                    initialAngle = CalculateAngle(e.GetPosition(canvas), center);
                    LeftButtonDownShift = true;
                    if (isSelected)
                    {
                        MyZone.Cursor = ZonesHelper.RotateCursor;
                    }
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
                ClientSide.ClientMethods.ShowPopup(this, canvas);
            }
        }

        /// <summary>
        /// Commits the rendered nodes to Points after a move and clears the move flag. It is
        /// skipped during a rotation drag, where SetAngle commits instead, and it expects myNodes
        /// and Points to have the same count.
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
        /// Refreshes the pivot after any drag. If a rotation has ended, it stores Angle as the base
        /// for the next one and re-arms firstUpdate.
        /// </summary>
        private void MyMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (isEdited)
            {
                center = CalculatePolygonCentroid();
                if(LeftButtonDownShift)
                {
                    firstUpdate = true;
                    lastAngle = Angle;
                    LeftButtonDownShift = false;
                }
            }
        }

        /// <summary>
        /// Resets the cursor and ends a rotation the same way as a button release, since the
        /// release may happen outside the polygon. An unselected zone loses its hover highlight,
        /// unless a right-click just set highlightIcon, which is consumed here.
        /// </summary>
        private void MyMouseLeave(object ob, MouseEventArgs me)
        {
            if (isEdited)
            {
                if (MyZone != null)
                    MyZone.Cursor = Cursors.Arrow;
                if (LeftButtonDownShift)
                {
                    firstUpdate = true;
                    lastAngle = Angle;
                    LeftButtonDownShift = false;
                }
                if(!Selected)
                {
                    if(!highlightIcon)
                        UnHighlight();
                    else highlightIcon = false;
                }
            }
        }

        private void MyMouseEnter(object ob, MouseEventArgs ea)
        {
            if(isEdited && !Selected)
                Highlight();
        }

        private void MyMouseRightButtonDown(object ob, MouseEventArgs rb)
        {
        }
        /// <summary>
        /// In edit mode, sets highlightIcon and, if the zone was highlighted, clears every
        /// selection in the panel and highlights this zone again. Outside edit mode, it shows the
        /// legend.
        /// </summary>
        private void MyMouseRightButtonUp(object ob, MouseEventArgs rb)
        {
            if (isEdited)
            {
                highlightIcon = true;
                if (Highlighted)
                {
                    ParentShownPanel.LVisualElements.UnselectAll();
                    Highlight();
                }
            }
            else
            ClientSide.ClientMethods.ShowLegend(this, canvas);
        }            

        /// <summary>
        /// The key handlers only switch the cursor: to rotate on key down while rotation mode is
        /// on, and back to move on key up.
        /// </summary>
        private void MyKeyDown(object ob, KeyEventArgs mkd)
        {
            if(isEdited && ZonesHelper.IsRotatingZoneModeEnabled)
            {
                MyZone.Cursor = ZonesHelper.RotateCursor;
            }
        }
        private void MyKeyUp(object ob, KeyEventArgs mkd)
        {
            if (isEdited)
            {
                MyZone.Cursor = ZonesHelper.MoveCursor;
            }
        }
        /// <summary>
        /// Enlarges a hovered handle to 11 px in black and picks the cursor by whether the pointer
        /// is on a midpoint handle.
        /// </summary>
        private void MyNodeEnter(object ob, MouseEventArgs ne)
        {
            if (isEdited)
            {
                currentPosition = ne.GetPosition(canvas);

                if (CheckIfCursorNearHalfEdge(currentPosition, ref halfPointNb))
                {
                    (ob as Ellipse).Cursor = ZonesHelper.AddPointCursor;
                }
                else
                {
                    (ob as Ellipse).Cursor = ZonesHelper.MovePointCursor;
                }
                (ob as Ellipse).Fill = new SolidColorBrush(Colors.Black);
                (ob as Ellipse).Height = 11;
                (ob as Ellipse).Width = 11;
                if (!Selected)
                {
                    Highlight();
                }
            }
        }
        /// <summary>
        /// Restores a handle's look by position: within 10 px of a vertex it returns to the 9 px
        /// white vertex style, otherwise to the 7 px red midpoint style. The vertex check also
        /// updates pointNb when it matches.
        /// </summary>
        private void MyNodeLeave(object ob, MouseEventArgs nl)
        {
            if (isEdited)
            {
                currentPosition = nl.GetPosition(canvas);
                if (CheckIfCursorNearNode(currentPosition, ref pointNb))
                {
                    (ob as Ellipse).Fill = new SolidColorBrush(Colors.White);
                    (ob as Ellipse).Height = 9;
                    (ob as Ellipse).Width = 9;
                }
                else
                {
                    (ob as Ellipse).Fill = new SolidColorBrush(Colors.Red);
                    (ob as Ellipse).Height = 7;
                    (ob as Ellipse).Width = 7;
                }
                if (MyZone != null)
                    MyZone.Cursor = Cursors.Arrow;
                if (!Selected)
                {
                    if(!highlightIcon)
                        UnHighlight();
                    else highlightIcon = false;
                }
            }
        }
        /// <summary>
        /// Flags DoDragNode on every move while a handle press is held.
        /// </summary>
        private void MyNodeMove(object ob, MouseEventArgs nm)
        {
            if (NodeLeftButtonDown)
            {
                editedShownPanel.DoDragNode = true;
            }
        }

        /// <summary>
        /// In delete mode, removes the vertex under the pointer together with its vertex handle and
        /// the midpoint handle at the same index, then moves the remaining midpoint handles onto
        /// the new midpoints. In any other mode it starts a node drag: on a vertex it only flags
        /// the drag, and on a midpoint it first inserts a vertex there.
        /// </summary>
        private void MyNodeLeftMouseDown(object ob, MouseEventArgs nl)
        {
            currentPosition = nl.GetPosition(canvas); // Get the left mouse button coordinate
            if (ZonesHelper.IsDeleteNodeModeEnabled)
            {
                if (CheckIfCursorNearNode(currentPosition, ref pointNb))
                {
                    (ob as Ellipse).Cursor = ZonesHelper.RemovePointCursor;
                    // A zone keeps at least three vertices, so at three the press removes nothing.
                    if (myNodes.Count != 3)
                    {
                        myNodes.Remove(myNodes[pointNb]);
                        Points.Remove(Points[pointNb]);

                        RemoveCircleEvents(ref myCircles, pointNb);
                        myCircles.Remove(myCircles[pointNb]);
                        RemoveCircleEvents(ref myHalfCircles, pointNb);
                        myHalfCircles.Remove(myHalfCircles[pointNb]);
                        halfPoints = CalculatePointsInCenter();
                        MoveHalfCircles();
                        CheckIfCursorNearEdge(currentPosition, ref edgeNb, ref pointEdge0, ref pointEdge1);
                    }
                }
            }
            else
            {
                NodeLeftButtonDown = true;
                if (CheckIfCursorNearNode(currentPosition, ref pointNb))
                {
                    editedShownPanel.DoDragNode = true;
                }
                else if (CheckIfCursorNearHalfEdge(currentPosition, ref halfPointNb))
                {
                    (ob as Ellipse).Cursor = ZonesHelper.AddPointCursor;

                    // For example, with four vertices, pressing midpoint 3 (the edge from 3 to 0)
                    // inserts the new vertex at index 4, the end of the list, between the old last
                    // vertex and vertex 0. Midpoint handle 3 is replaced by two handles, at 3 and
                    // 4, giving five handles for five edges.
                    myNodes.Insert(halfPointNb + 1, currentPosition);
                    Points.Insert(halfPointNb + 1, currentPosition);
                    RemoveCircleEvents(ref myHalfCircles, halfPointNb);
                    myHalfCircles.Remove(myHalfCircles[halfPointNb]);
                    myCircles.Insert(halfPointNb + 1, AddCircle(11, 11, currentPosition, false));
                    AddCircleEvents(ref myCircles, halfPointNb + 1);

                    halfPoints = CalculatePointsInCenter();
                    myHalfCircles.Insert(halfPointNb, AddCircle(7, 7, halfPoints[halfPointNb], true));
                    AddCircleEvents(ref myHalfCircles, halfPointNb);
                    myHalfCircles.Insert(halfPointNb + 1, AddCircle(7, 7, halfPoints[halfPointNb + 1], true));
                    AddCircleEvents(ref myHalfCircles, halfPointNb + 1);

                    // Sets pointNb to the new vertex, which lies under the pointer, so the drag
                    // that follows moves it.
                    CheckIfCursorNearNode(currentPosition, ref pointNb);
                    editedShownPanel.DoDragNode = true;
                }
            }
        }
       /// <summary>
       /// Commits the dragged vertex from myNodes to Points and ends the node drag.
       /// </summary>
       private void MyNodeLeftMouseUp(object ob, MouseEventArgs nu)
        {
            if (NodeLeftButtonDown)
            {
                Points[pointNb] = myNodes[pointNb];
            }
            NodeLeftButtonDown = false;
        }

        /// <summary>
        /// Math.Atan2 returns radians from -pi to pi; because the canvas Y axis points down,
        /// growing angles turn clockwise on screen.
        /// </summary>
        private double CalculateAngle(Point p, Point center)
        {
            return Math.Atan2(p.Y - center.Y, p.X - center.X);
        }

        /// <summary>
        /// Shifts the committed and rendered vertices together and moves all handles, keeping
        /// Points and myNodes equal; the Top and Left setters call it.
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
        /// Scales every committed point about the top-left corner of the bounding box and writes
        /// the result to both lists, so that corner stays fixed. For example, with Left 10 and Top
        /// 20, the point (210,120) scaled by 2 in X and 1 in Y becomes (410,120). This overwrites
        /// center, which MyMouseLeftButtonDown and MyMouseLeftButtonUp recompute.
        /// </summary>
        private void ResizePolygon(double scaleX, double scaleY)
        {
            center.X = Left;
            center.Y = Top;

            for (int i = 0; i < myNodes.Count; i++)
            {
                myNodes[i] = new Point(scaleX * (Points[i].X - center.X) + center.X, scaleY * (Points[i].Y - center.Y) + center.Y);
                Points[i] = new Point(myNodes[i].X, myNodes[i].Y);
            }
            MoveCircles();
        }
    }
}
