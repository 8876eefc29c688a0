/*
 * Drives a WPF pan-tilt-zoom control made of a joystick, a basic panel (zoom, focus, iris and a
 * display picker) and an advanced panel (preset, pattern, tour, autoscan, home, autofocus). It
 * sends user input as camera commands to the display element on the same panel whose id is in
 * DisplayId. Init builds the control, hides the panels that are switched off and starts with every
 * panel disabled. It then picks a display and wires the handlers. Panels are re-enabled when the
 * linked media element reports it is in PTZ. The element's height is split among the visible
 * panels by fixed ratios, and the joystick is kept square.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using Quasaren.Common.Enums.PTZ;
using QUASARENCommon.PTZ;
using DorsaTor.Essential;
using System.Runtime.Serialization;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PTZControlElement : VisualElement, IWidthHidden, IAngleHidden
    {
        public PTZControlElement()
            : base()
        {

        }

        /// <summary>
        /// Null until Init creates the WPF control; Joystick, Basic and Advanced read through it,
        /// so they may only be used after Init.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public PTZControl MyControl { get { return WPFElement as PTZControl; } }
        [XmlIgnore]
        [IgnoreDataMember]
        private PTZJoystick Joystick { get { return MyControl.ptzJoystick; } }
        [XmlIgnore]
        [IgnoreDataMember]
        private PTZBasic Basic { get { return MyControl.ptzBasic; } }
        [XmlIgnore]
        [IgnoreDataMember]
        private PTZAdvanced Advanced { get { return MyControl.ptzAdvanced; } }

        /// <summary>
        /// Resolves to null when no display is linked, or when the display has no video control or
        /// media element. Callers test for null, so commands sent in that state are dropped
        /// silently.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        private IPTZ PtzElement
        {
            get
            {
                if (DisplayElement == null)
                    return null;
                if (DisplayElement.VideoControl == null)
                    return null;
                if (DisplayElement.VideoControl.MediaElement == null)
                    return null;
                return DisplayElement.VideoControl.MediaElement;
            }
        }
        [XmlIgnore]
        [IgnoreDataMember]
        private DisplayElement DisplayElement
        {
            // Looked up again on every access from the current DisplayId; an id of 0 means no
            // display, and the lookup is skipped.
            get
            {
                DisplayElement displayElement = null;
                if (ParentShownPanel != null && DisplayId != 0)
                {
                    displayElement = ParentShownPanel.FindElementById(DisplayId) as DisplayElement;
                }
                return displayElement;
            }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            // The WPF control must exist before SetElementsDisabled and ActiveControl, because
            // both reach into its sub-panels. The panels start disabled until RefreshControlState
            // sees the display in PTZ.
            WPFElement = new PTZControl();
            currentMode = GetCurrentMode;
            SetElementsDisabled();
            ActiveControl(false);
            base.Init(initParameters);
            // With no display chosen, the first display element on the panel is linked. Going
            // through the DisplayId setter also subscribes to that display's events.
            if(DisplayId == 0)
            {
                var displayElement = ParentShownPanel.GetElementsOfType<DisplayElement>().FirstOrDefault();
                if (displayElement != null)
                    DisplayId = displayElement.Id;
            }
            // The picker lists every display on the panel; choosing one writes back to DisplayId
            // through ComboboxVideoDisplays_SelectionChanged.
            Basic.ComboBoxVideoDisplays.ItemsSource = ParentShownPanel.GetElementsOfType<DisplayElement>();
            Basic.ComboBoxVideoDisplays.SelectedItem = DisplayElement;
            myCanvas = canvas;
            AttachEventHandlers();
        }

        /// <summary>
        /// ItemsSource is cleared before it is reassigned so the picker rebuilds its list from the
        /// panel's current displays, then reselects the linked one.
        /// </summary>
        internal override void DetachEdit()
        {
            base.DetachEdit();
            Basic.ComboBoxVideoDisplays.ItemsSource = null;
            Basic.ComboBoxVideoDisplays.ItemsSource = ParentShownPanel.GetElementsOfType<DisplayElement>();
            Basic.ComboBoxVideoDisplays.SelectedItem = DisplayElement;
        }

        private void DisplayElement_VideoControlLoaded(object sender, EventArgs e)
        {
            AttachDisplayElementEvents();
        }
        private void DisplayElement_PtzValueChanged(object sender, EventArgs e)
        {
            RefreshControlState();
        }

        private void RefreshControlState()
        {
            // Enables or disables all three panels to match whether the linked media element
            // reports it is in PTZ.
            if (DisplayElement != null)
            {
                ActiveControl(DisplayElement.VideoControl.MediaElement.AmIInPTZ);
            }
        }
        private void ActiveControl(bool active)
        {
            Advanced.IsEnabled = active;
            // Basic also gets the display-selection restriction, so the picker can follow a
            // different rule from the camera buttons.
            Basic.Enable(active, IsDisplaySelectionEnabled);
            Joystick.IsEnabled = active;
        }

        /// <summary>
        /// scaleJoystickAndAdvanced equals scaleJoystick + scaleAdvanced, and scaleJoystickAndBasic
        /// equals scaleJoystick + scaleBasic. These sums let GetValidWidth and SetControlHeight
        /// rescale shares when one panel is hidden.
        /// </summary>
        private double scaleJoystickAndAdvanced = 0.7232142857142858;
        private double scaleJoystickAndBasic = 0.6160714285714286;
        /// <summary>
        /// Zoom sends 32 / 64 = 0.5 as the z rate; focus and iris send 32 * 2 = 64 as their speed.
        /// </summary>
        private int cameraSpeed = 32;

        protected override void SetDefaultScale()
        {
            this.originalScaleY = 560 / ClientSide.Visualization.DEFAULT_HEIGHT;
            // The width-to-height ratio starts at the joystick's share, which is the ratio when
            // all panels are shown.
            this.relativeWidthToHeight = scaleJoystick;
        }

        /// <summary>
        /// Before Init, the width is computed from the mode and Height. After Init it is the
        /// joystick height, which SetControlHeight sets to the mode's valid width, so the element
        /// is as wide as the square joystick.
        /// </summary>
        protected override double GetWidth
        {
            get
            {
                if (WPFElement == null)
                    return GetValidWidth(GetCurrentMode, this.Height);

                return Joystick.JoystickHeight;
            }
        }

        protected override double SetWidth { set { width = value; } }
        /// <summary>
        /// Stores the new height and, once the WPF control exists, splits it among the panels.
        /// </summary>
        protected override double SetHeight
        {
            set
            {
                height = value;
                if (WPFElement != null)
                    SetControlHeight(height);
            }
        }

        /// <summary>
        /// Width is taken from the joystick height instead, so the base adjustment is skipped.
        /// </summary>
        protected override void AdjustWidth()
        {
            //overriden, Width is always equal to Joystick.Height (adjusted in SetHeight)
        }

        /// <summary>
        /// scaleBasic + scaleAdvanced + scaleJoystick = 1, so in All mode the three panels fill the
        /// whole height.
        /// </summary>
        private const double scaleBasic = 0.2767857142857143;
        private const double scaleAdvanced = 0.38392857142857145;
        private const double scaleJoystick = 0.3392857142857143;

        private enum PTZControlMode { JoystickOnly, JoystickAndBasic, JoystickAndAdvanced, All };
        private PTZControlMode currentMode;
        private PTZControlMode GetCurrentMode
        {
            get
            {
                if (DisableBasic)
                {
                    if (DisableAdvanced)
                        return PTZControlMode.JoystickOnly;
                    else
                        return PTZControlMode.JoystickAndAdvanced;
                }
                else
                {
                    if (DisableAdvanced)
                        return PTZControlMode.JoystickAndBasic;
                    else
                        return PTZControlMode.All;
                }
            }
        }
        /// <summary>
        /// Returns the joystick side for a total height, using the joystick's share among the
        /// visible panels only. For height 560: All gives 560 * 0.339 ≈ 190; JoystickAndAdvanced
        /// gives 560 * (0.339 / 0.723) ≈ 262.7; JoystickAndBasic gives 560 * (0.339 / 0.616) ≈
        /// 308.4; JoystickOnly gives the full 560.
        /// </summary>
        private double GetValidWidth(PTZControlMode ptzControlMode, double height)
        {
            switch (ptzControlMode)
            {
                case PTZControlMode.All:
                    return height * scaleJoystick;
                case PTZControlMode.JoystickAndAdvanced:
                    return height * (scaleJoystick / scaleJoystickAndAdvanced);
                case PTZControlMode.JoystickAndBasic:
                    return height * (scaleJoystick / scaleJoystickAndBasic);
                default:
                    return height;
            }
        }
        private bool disableBasic;
        private bool disableAdvanced;
        [UserPropertyBoolean("DisableBasic")]
        public bool DisableBasic
        {
            get { return disableBasic; }
            // Before Init only the flag is stored; Init applies it through SetElementsDisabled.
            // After Init, the mode is recomputed first so that Height is summed from the panels
            // the new mode keeps, and then visibility is updated.
            set
            {
                disableBasic = value;
                if (MyControl != null)
                {
                    currentMode = GetCurrentMode;
                    Height = GetControlHeight;
                    SetBasicDisabled(disableBasic);
                }
            }
        }
        [UserPropertyBoolean("DisableAdvanced")]
        public bool DisableAdvanced
        {
            get { return disableAdvanced; }
            set
            {
                disableAdvanced = value;
                if (MyControl != null)
                {
                    currentMode = GetCurrentMode;
                    Height = GetControlHeight;
                    SetAdvancedDisabled(disableAdvanced);
                }
            }
        }
        public bool EnableDisplayElementSelection
        {
            get;
            set;
        }

        /// <summary>
        /// Sizes each visible panel by its share of value and sets the joystick to the valid width.
        /// For value 560 in All: basic 155, advanced 215, joystick 190, with a 155 bottom margin
        /// under the joystick. In JoystickAndBasic: basic ≈ 251.6 and joystick ≈ 308.4, which again
        /// adds up to 560.
        /// </summary>
        private void SetControlHeight(double value)
        {
            double tempWidth = GetValidWidth(currentMode, value);
            switch (currentMode)
            {
                case PTZControlMode.All:
                    Basic.BasicHeight = value * scaleBasic;
                    Advanced.AdvancedHeight = value * scaleAdvanced;
                    SetMarginForJoystick(Basic.BasicHeight);
                    break;
                case PTZControlMode.JoystickAndAdvanced:
                    Advanced.AdvancedHeight = value * (scaleAdvanced / scaleJoystickAndAdvanced);
                    break;
                case PTZControlMode.JoystickAndBasic:
                    Basic.BasicHeight = value * (scaleBasic / scaleJoystickAndBasic);
                    SetMarginForJoystick(Basic.BasicHeight);
                    break;
                case PTZControlMode.JoystickOnly:
                    break;
                default:
                    break;
            }
            Joystick.JoystickHeight = tempWidth;
            // The outer grid is sized last, to the element's Height and Width.
            MyControl.GridMain.Height = Height;
            MyControl.GridMain.Width = Width;
        }

        /// <summary>
        /// Adds up the heights of the panels the current mode shows. Hidden panels keep their old
        /// height values, so they are left out by mode rather than by size. Falls back to the
        /// stored height for any mode not listed.
        /// </summary>
        private double GetControlHeight
        {
            get
            {
                double tempHeight = height;
                switch (currentMode)
                {
                    case PTZControlMode.All:
                        tempHeight = Joystick.JoystickHeight + Basic.BasicHeight + Advanced.AdvancedHeight;
                        break;
                    case PTZControlMode.JoystickAndAdvanced:
                        tempHeight = Joystick.JoystickHeight + Advanced.AdvancedHeight;
                        break;
                    case PTZControlMode.JoystickAndBasic:
                        tempHeight = Joystick.JoystickHeight + Basic.BasicHeight;
                        break;
                    case PTZControlMode.JoystickOnly:
                        tempHeight = Joystick.JoystickHeight;
                        break;
                    default:
                        break;
                }
                return tempHeight;
            }
        }
        private void SetBasicDisabled(bool disable)
        {
            if (disable)
            {
                MyControl.ptzBasic.Visibility = Visibility.Collapsed;
                // The joystick's bottom margin reserves room for the basic panel; with the basic
                // panel hidden, that room is removed.
                SetMarginForJoystick(0);
            }
            else
            {
                MyControl.ptzBasic.Visibility = Visibility.Visible;
                SetMarginForJoystick(Basic.BasicHeight);
            }
        }
        private void SetAdvancedDisabled(bool disable)
        {
            if (disable)
            {
                MyControl.ptzAdvanced.Visibility = Visibility.Collapsed;
            }
            else
            {
                MyControl.ptzAdvanced.Visibility = Visibility.Visible;
            }
        }
        private void SetElementsDisabled()
        {
            SetBasicDisabled(disableBasic);
            SetAdvancedDisabled(disableAdvanced);
        }

        private void SetMarginForJoystick(double size)
        {
            MyControl.ptzJoystick.Margin = new Thickness(0, 0, 0, size);
        }

        /// <summary>
        /// Does nothing when the id is unchanged, which also ends the loop through the picker's
        /// SelectionChanged. Old subscriptions are removed before the id changes, because
        /// DisplayElement resolves through the id. VideoControlLoaded is removed before it is added
        /// so it is never subscribed twice.
        /// </summary>
        private long displayId;
        [UserPropertyVideo("Video")]
        public long DisplayId
        {
            get { return displayId; }
            set
            {
                if (displayId != value)
                {
                    if (DisplayElement != null)
                        DetachDisplayElementEvents();
                   
                    displayId = value;

                    if (DisplayElement != null)
                    {
                        Basic.ComboBoxVideoDisplays.SelectedItem = DisplayElement;
                        DisplayElement.VideoControlLoaded -= DisplayElement_VideoControlLoaded;
                        DisplayElement.VideoControlLoaded += DisplayElement_VideoControlLoaded;
                        AttachDisplayElementEvents();
                    }
                }
            }
        }
        /// <summary>
        /// True when any restriction of type IsDisplaySelectionEnabled is present.
        /// </summary>
        private bool IsDisplaySelectionEnabled
        {
            get
            {
                return this.ObtainRestrictions().Exists(x => (x.Type == RestrictionType.IsDisplaySelectionEnabled));
            }
        }

        private void AttachEventHandlers()
        {
            // Zoom uses press and release, so the camera zooms while the button is held and
            // StopPTZ runs on release. Focus and iris send a single command per click.
            Basic.ZoomInButton.PreviewMouseDown += new MouseButtonEventHandler(ButtonZoomIn_MouseDown);
            Basic.ZoomOutButton.PreviewMouseDown += new MouseButtonEventHandler(ButtonZoomOut_MouseDown);
            Basic.ZoomInButton.PreviewMouseUp += new MouseButtonEventHandler(ButtonZoom_MouseUp);
            Basic.ZoomOutButton.PreviewMouseUp += new MouseButtonEventHandler(ButtonZoom_MouseUp);
            Basic.FocusInButton.Click += new RoutedEventHandler(FocusInButton_Click);
            Basic.FocusOutButton.Click += new RoutedEventHandler(FocusOutButton_Click);
            Basic.IrisInButton.Click += new RoutedEventHandler(IrisInButton_Click);
            Basic.IrisOutButton.Click += new RoutedEventHandler(IrisOutButton_Click);

            Joystick.InnerCircle.MouseDown += MouseDown;
            Joystick.InnerCircle.MouseMove += MouseMove;
            Joystick.OuterCircle.MouseDown += OuterCircle_MouseDown;
            Joystick.OuterCircle.MouseMove += OuterCircle_MouseMove;
            // Every panel reports mouse-up to MouseUp, so releasing over any of them ends a
            // joystick drag.
            Basic.AttachMouseUpHandler(MouseUp);
            Joystick.AttachMouseUpHandler(MouseUp);
            Advanced.AttachMouseUpHandler(MouseUp);
            Advanced.PresetButton.Click += new RoutedEventHandler(PresetButton_Click);
            Advanced.PatternButton.Click += new RoutedEventHandler(PatternButton_Click);
            Advanced.TourButton.Click += new RoutedEventHandler(TourButton_Click);
            Advanced.AutoscanButton.Click += new RoutedEventHandler(AutoscanButton_Click);
            Advanced.HomeButton.Click += new RoutedEventHandler(HomeButton_Click);
            Advanced.AutofocusButton.Click += new RoutedEventHandler(AutofocusButton_Click);

            if (DisplayElement != null)
            {
                // Removing before adding keeps a single subscription if this runs again for the
                // same display.
                DisplayElement.VideoControlLoaded -= DisplayElement_VideoControlLoaded;
                DisplayElement.VideoControlLoaded += new EventHandler(DisplayElement_VideoControlLoaded);
            }
            Basic.ComboBoxVideoDisplays.SelectionChanged += new SelectionChangedEventHandler(ComboboxVideoDisplays_SelectionChanged);
        }

        /// <summary>
        /// Acts only once the display's video control exists; otherwise VideoControlLoaded calls
        /// this later. The refresh syncs the enabled state straight away instead of waiting for the
        /// next PTZ change.
        /// </summary>
        private void AttachDisplayElementEvents()
        {
            if (DisplayElement != null && DisplayElement.VideoControl != null)
            {
                DisplayElement.VideoControl.MediaElement.PtzValueChanged += DisplayElement_PtzValueChanged;
                RefreshControlState();
            }
        }
        private void DetachDisplayElementEvents()
        {
            DisplayElement.VideoControlLoaded -= DisplayElement_VideoControlLoaded;
            if (DisplayElement.VideoControl != null)
                DisplayElement.VideoControl.MediaElement.PtzValueChanged -= DisplayElement_PtzValueChanged;
        }

        /// <summary>
        /// A null selection, as while DetachEdit clears ItemsSource, leaves DisplayId unchanged.
        /// </summary>
        private void ComboboxVideoDisplays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Basic.ComboBoxVideoDisplays.SelectedValue != null)
                DisplayId = (long)Basic.ComboBoxVideoDisplays.SelectedValue;
        }

        #region BasicControl events
        private void ButtonZoomIn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pan and tilt are 0; with speed 32, z is -0.5 for zoom in and +0.5 for zoom out.
            SetPTZ(0, 0, -(double)cameraSpeed / 64);
        }
        private void ButtonZoomOut_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetPTZ(0, 0, (double)cameraSpeed / 64);
        }
        private void ButtonZoom_MouseUp(object sender, MouseButtonEventArgs e)
        {
            StopPTZ();
        }

        private void FocusInButton_Click(object sender, RoutedEventArgs e)
        {
            PTZBasicFunction(PTZcameraFunction.FocusNear, cameraSpeed * 2);
        }
        private void FocusOutButton_Click(object sender, RoutedEventArgs e)
        {
            PTZBasicFunction(PTZcameraFunction.FocusFar, cameraSpeed * 2);
        }

        private void IrisInButton_Click(object sender, RoutedEventArgs e)
        {
            PTZBasicFunction(PTZcameraFunction.IrisOpen, cameraSpeed * 2);
        }
        private void IrisOutButton_Click(object sender, RoutedEventArgs e)
        {
            PTZBasicFunction(PTZcameraFunction.IrisClose, cameraSpeed * 2);
        }
        private void PTZBasicFunction(PTZcameraFunction function, int speed)
        {
            // Commands are dropped when no PTZ-capable media element is linked.
            if (PtzElement != null)
                PtzElement.PTZBasicCommand(function, speed);
        }
        #endregion

        #region JoystickControl events
        /// <summary>
        /// The host canvas is used to track a drag beyond the joystick and is excluded from
        /// serialization; IsPressed is true between press and release.
        /// </summary>
        [NonSerialized]
        private Canvas myCanvas;
        private bool IsPressed;

        private double JoystickSize
        {
            get
            {
                return Joystick.OuterCircle.ActualHeight;
            }
        }
        private void JoystickLostControll()
        {
            // In edit mode the joystick neither recenters nor stops the camera.
            if (!editedShownPanel.InEditMode)
            {
                Joystick.CenterNipple();
                StopPTZ();
            };
        }
        private void JoystickSetPTZ(Point point)
        {
            if (!editedShownPanel.InEditMode)
            {
                Joystick.DrawSmallElipse(point);
                // Pan and tilt come from the point relative to the outer circle's size; zoom is
                // held at 0 during a joystick drag.
                SetPTZ(GetPTZX(point, JoystickSize), GetPTZY(point, JoystickSize), 0);
            }
        }

        private double GetPTZX(Point position, double width)
        {
            return GeometricCalculator.CalculatePTZAxis(position.X, width);
        }
        private double GetPTZY(Point position, double height)
        {
            // Negated so that a point lower on screen (larger Y) gives the opposite sign from the
            // raw axis value.
            return -1 * GeometricCalculator.CalculatePTZAxis(position.Y, height);
        }
        private void SetPTZ(double x, double y, double z)
        {
            if (PtzElement != null)
                PtzElement.SetPTZ(x, y, z);
        }
        private void StopPTZ()
        {
            if (PtzElement != null)
                PtzElement.StopPTZ();
        }

        private void AttachMyCanvasEvents()
        {
            myCanvas.MouseMove += OuterCircle_MouseMove;
            myCanvas.MouseUp += MouseUp;
            myCanvas.MouseLeave += myCanvas_MouseLeave;
        }
        private void DetachMyCanvasEvents()
        {
            myCanvas.MouseMove -= OuterCircle_MouseMove;
            myCanvas.MouseUp -= MouseUp;
            myCanvas.MouseLeave -= myCanvas_MouseLeave;
        }

        /// <summary>
        /// Clears the pressed state and the canvas handlers before recentering, so later moves send
        /// nothing.
        /// </summary>
        private void MouseLostControl()
        {
            IsPressed = false;
            DetachMyCanvasEvents();
            JoystickLostControll();
        }
        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the inner circle uses the raw position; a press on the outer ring is
            // first snapped to the inner circle's edge.
            if (e.LeftButton == MouseButtonState.Pressed)
                MouseDownAction(e.GetPosition(Joystick.OuterCircle));
        }

        private void OuterCircle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                MouseDownAction(GetNormalizedPoint(e.GetPosition(Joystick.OuterCircle)));
        }

        private void MouseMove(object sender, MouseEventArgs e)
        {
            if (IsPressed)
                JoystickSetPTZ(e.GetPosition(Joystick.OuterCircle));
        }
        private void OuterCircle_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsPressed)
            {
                // While the pointer is over the inner circle, that circle's own MouseMove handles
                // it. Farther than twice CenterRadius from the centre ends the drag; otherwise the
                // position is snapped to the inner-circle edge.
                if (!Joystick.InnerCircle.IsMouseOver)
                {
                    Point position = e.GetPosition(Joystick.OuterCircle);
                    if (GetLength(position) > Joystick.CenterRadius * 2)
                    {
                        MouseLostControl();
                    }
                    else
                        JoystickSetPTZ(GetNormalizedPoint(position));
                }
            }
        }
        private void MouseUp(object sender, MouseButtonEventArgs e)
        {
            MouseLostControl();
        }
        private void myCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            MouseLostControl();
        }
        
        /// <summary>
        /// Canvas handlers are attached so that movement, release or leaving outside the joystick
        /// is still seen; MouseLostControl detaches them.
        /// </summary>
        private void MouseDownAction(Point point)
        {
            IsPressed = true;
            AttachMyCanvasEvents();
            JoystickSetPTZ(point);
        }

        /// <summary>
        /// Widens both shapes with a 1-pixel pen, intersects the areas and flattens the result. The
        /// centre of each resulting figure's bounding box stands for one crossing point.
        /// </summary>
        private Point[] GetIntersectionPoints(Geometry g1, Geometry g2)
        {
            Geometry wg1 = g1.GetWidenedPathGeometry(new Pen(Brushes.Black, 1));
            Geometry wg2 = g2.GetWidenedPathGeometry(new Pen(Brushes.Black, 1));
            CombinedGeometry cg = new CombinedGeometry(GeometryCombineMode.Intersect, wg1, wg2);
            PathGeometry pg = cg.GetFlattenedPathGeometry();
            Point[] poi = new Point[pg.Figures.Count];
            for (int i = 0; i < pg.Figures.Count; i++)
            {
                Rect r = new PathGeometry(new PathFigure[] { pg.Figures[i] }).Bounds;
                poi[i] = new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
            }
            return poi;
        }
        private double GetLength(Point point)
        {
            return (new Point(Joystick.CenterRadius, Joystick.CenterRadius) - point).Length;
        }
        /// <summary>
        /// Intersects the line from the joystick centre to point with a circle of half the inner
        /// circle's height around that centre, and returns the first crossing, so the nipple stays
        /// on that circle.
        /// </summary>
        private Point GetNormalizedPoint(Point point)
        {
            Point centerPoint = new Point(Joystick.CenterRadius, Joystick.CenterRadius);
            double a = Joystick.InnerCircle.ActualHeight / 2;
            EllipseGeometry ellipse = new EllipseGeometry(centerPoint, a, a);
            LineGeometry line = new LineGeometry(centerPoint, point);
            return GetIntersectionPoints(ellipse, line)[0];
        }
        #endregion

        #region AdvancedControl events

        private void PresetButton_Click(object sender, RoutedEventArgs e)
        {
            // Numbered orders take the advanced panel's entered number, and the panel is reset
            // afterwards.
            PTZFunction(PTZAdvancedOrderType.PreSet, Advanced.Number);
            Advanced.ResetControl();
        }

        private void PatternButton_Click(object sender, RoutedEventArgs e)
        {
            PTZFunction(PTZAdvancedOrderType.Pattern, Advanced.Number);
            Advanced.ResetControl();
        }

        private void TourButton_Click(object sender, RoutedEventArgs e)
        {
            PTZFunction(PTZAdvancedOrderType.Tour, Advanced.Number);
            Advanced.ResetControl();
        }

        private void AutoscanButton_Click(object sender, RoutedEventArgs e)
        {
            PTZFunction(PTZAdvancedOrderType.AutoScan, Advanced.Number);
            Advanced.ResetControl();
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            // Home and autofocus send 0 and leave the panel's entry as it is.
            PTZFunction(PTZAdvancedOrderType.Home, 0);
        }

        private void AutofocusButton_Click(object sender, RoutedEventArgs e)
        {
            PTZFunction(PTZAdvancedOrderType.Autofocus, 0);
        }

        private void PTZFunction(PTZAdvancedOrderType order, int nb)
        {
            // Advanced orders go through the display element rather than the media element, and
            // are dropped when no display is linked.
            if (DisplayElement != null)
                DisplayElement.PTZCommand(order, nb);
        }
        #endregion
    }
} 
