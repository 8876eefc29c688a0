/*
 * Coordinates zooming and panning of a scaled canvas inside a scroll viewer, and keeps a minimap
 * rectangle in step with the visible area. Zoom changes arrive three ways: an animated DoZoom
 * call, wheel input that moves the slider, and direct slider changes. Each one drives the canvas
 * scale transform, the scroll offsets (through an offset mediator), a zoom-value callback and the
 * minimap rectangle's size and position. During an animated zoom, the animationIsPerformed flag
 * tells the event handlers to stand aside until a timer fires after the animation's duration. The
 * handlers read panel, so LoadPanel must be called before any input or slider event arrives.
 */
namespace Calsavex.NIS.Common {
public class ShownPanelAnimationMediator {
    private System.Windows.Controls.Canvas MainCanvas;
    private System.Windows.Controls.Slider MainSlider;
    private System.Windows.Controls.ScrollViewer MainScrollViewer;
    private Calsavex.NIS.Common.Controls.MinimapControl Minimap;
    private Calsavex.NIS.Common.Controls.ScrollViewerOffsetMediator ScrollViewerOffsetMediator;
    private System.Windows.Media.ScaleTransform CanvasScaleTransform;
    private ShownPanel ShownPanel;
    /// <summary>
    /// Fires once per animated zoom, after the same duration as the animations, to mark them
    /// finished.
    /// </summary>
    System.Windows.Threading.DispatcherTimer animationTimer;
    Panel panel;
    /// <summary>
    /// Callback supplied by the host control that starts an animation of its own zoom value.
    /// </summary>
    System.Action<System.Windows.Media.Animation.DoubleAnimation> beginAnimationForZoomValue;
    /// <summary>
    /// True from BeginAnimations until the timer tick; while it is set, slider, scroll, mouse-move
    /// and offset handlers skip their work.
    /// </summary>
    bool animationIsPerformed;
    double currentZoom;
    /// <summary>
    /// Canvas point under the mouse when the wheel changed the zoom; the next extent change
    /// consumes it once to keep that point under the cursor.
    /// </summary>
    System.Nullable<System.Windows.Point> lastMousePositionOnTarget;
    /// <summary>
    /// Viewport centre in canvas coordinates, recorded on each slider change; it keeps the centre
    /// fixed when no wheel position is pending.
    /// </summary>
    System.Nullable<System.Windows.Point> lastCenterPositionOnTarget;
    /// <summary>
    /// Set while a left-button drag is in progress; null when no drag is active.
    /// </summary>
    System.Nullable<System.Windows.Point> lastDragPoint;
    /// <summary>
    /// Marks that the last offset change came from the wheel, so the minimap follows it even while
    /// a drag point is set; only the vertical offset handler clears it.
    /// </summary>
    bool isMouseWheel;

    public ShownPanelAnimationMediator(Calsavex.NIS.Common.Controls.PanelWithMinimapControl panelWithMinimap, ShownPanel shownPanel) {
        MainSlider = panelWithMinimap.MainSlider;
        MainScrollViewer = panelWithMinimap.MainScrollViewer;
        MainCanvas = panelWithMinimap.MainCanvas;
        Minimap = panelWithMinimap.MainMinimap;
        CanvasScaleTransform = panelWithMinimap.CanvasScaleTransform;
        ScrollViewerOffsetMediator = panelWithMinimap.MainScrollViewerOffsetMediator;
        beginAnimationForZoomValue = panelWithMinimap.BeginZoomValueAnimation;

        this.ShownPanel = shownPanel;
        animationTimer = new System.Windows.Threading.DispatcherTimer();

        // Gives the minimap the wheel handler and ScrollToOffsets, so input on the minimap zooms
        // and jumps the view like input on the main viewer.
        Minimap.Init(MainScrollViewer, OnPreviewMouseWheel, ScrollToOffsets);
        HandlersAttaching();
    }

    internal void LoadPanel(Panel panelToLoad) {
        panel = panelToLoad;
    }

    /// <summary>
    /// p is in unscaled canvas coordinates. Example: value 2, p (100,50), viewport 400x300 gives
    /// scaled point (200,100) and target offsets 200-200=0 and 100-150=-50, which would centre p.
    /// GetHorizontalOffset and GetVerticalOffset later clamp the negative value to 0 for the
    /// minimap.
    /// </summary>
    internal void DoZoom(double value, System.Windows.Point p) {
        animationIsPerformed = true;

        System.Windows.Point zoomPoint = new System.Windows.Point(p.X * value, p.Y * value);
        currentZoom = value;

        var horizontalValue = zoomPoint.X - MainScrollViewer.ViewportWidth / 2;
        var verticalValue = zoomPoint.Y - MainScrollViewer.ViewportHeight / 2;

        BeginAnimations(horizontalValue, verticalValue, currentZoom, System.TimeSpan.FromMilliseconds(600));        
    }

    void BeginAnimations(double horizontalValue, double verticalValue, double sliderValue, System.Windows.Duration duration) {
        // The minimap is only shown here for zoom above 1; AnimationCompleted hides it again if
        // the final zoom is exactly 1.
        if (panel.ZoomPreviewEnabled && sliderValue > 1) Minimap.Visibility = System.Windows.Visibility.Visible;
        ScaleTransformBeginAnimation(sliderValue, duration);
        ScrollViewerBeginAnimation(horizontalValue, verticalValue, duration);
        ZoomValueBeginAnimation(sliderValue, duration);
        MinimapZoomSizeBeginAnimation(sliderValue, duration);
        MinimapZoomHorizontalPositionBeginAnimation(horizontalValue, sliderValue, duration);
        MinimapZoomVerticalPositionBeginAnimation(verticalValue, sliderValue, duration);

        // Timer interval equals the animation duration, so the tick lands when the animations end.
        animationTimer.Interval = duration.TimeSpan;
        animationTimer.Start();
    }

    void ScaleTransformBeginAnimation(double value, System.Windows.Duration duration) {
        System.Windows.Media.Animation.DoubleAnimation animationX = new System.Windows.Media.Animation.DoubleAnimation(value, duration);
        System.Windows.Media.Animation.DoubleAnimation animationY = new System.Windows.Media.Animation.DoubleAnimation(value, duration);
        CanvasScaleTransform.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, animationX);
        CanvasScaleTransform.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, animationY);
    }

    /// <summary>
    /// The animations target the mediator's offset properties rather than the ScrollViewer itself.
    /// </summary>
    void ScrollViewerBeginAnimation(double horizontalValue, double verticalValue, System.Windows.Duration duration) {
        System.Windows.Media.Animation.DoubleAnimation animHorizontal = new System.Windows.Media.Animation.DoubleAnimation(horizontalValue, duration);
        System.Windows.Media.Animation.DoubleAnimation animVertical = new System.Windows.Media.Animation.DoubleAnimation(verticalValue, duration);
        ScrollViewerOffsetMediator.BeginAnimation(Calsavex.NIS.Common.Controls.ScrollViewerOffsetMediator.HorizontalOffsetProperty, animHorizontal);
        ScrollViewerOffsetMediator.BeginAnimation(Calsavex.NIS.Common.Controls.ScrollViewerOffsetMediator.VerticalOffsetProperty, animVertical);
    }

    void ZoomValueBeginAnimation(double value, System.Windows.Duration duration) {
        System.Windows.Media.Animation.DoubleAnimation animation = new System.Windows.Media.Animation.DoubleAnimation(value, duration);
        beginAnimationForZoomValue(animation);
    }

    /// <summary>
    /// The rectangle's share of the minimap is viewport size over scaled canvas size, capped at 1
    /// when the canvas fits. Example: canvas width 1000 at zoom 2 is 2000, viewport 500 gives 0.25,
    /// so a 200-wide minimap gets a 50-wide rectangle.
    /// </summary>
    void MinimapZoomSizeBeginAnimation(double sliderValue, System.Windows.Duration duration) {
        double canvasWidth = MainCanvas.Width * sliderValue;
        double canvasHeight = MainCanvas.Height * sliderValue;

        double scaleByWidth = MainScrollViewer.ViewportWidth <= canvasWidth ? MainScrollViewer.ViewportWidth / canvasWidth : 1;
        double scaleByHeight = MainScrollViewer.ViewportHeight <= canvasHeight ? MainScrollViewer.ViewportHeight / canvasHeight : 1;

        System.Windows.Media.Animation.DoubleAnimation animWidth = new System.Windows.Media.Animation.DoubleAnimation(Minimap.MainMinimap.ActualWidth * scaleByWidth, duration);
        System.Windows.Media.Animation.DoubleAnimation animHeight = new System.Windows.Media.Animation.DoubleAnimation(Minimap.MainMinimap.ActualHeight * scaleByHeight, duration);
        Minimap.MinimapZoom.BeginAnimation(System.Windows.FrameworkElement.WidthProperty, animWidth);
        Minimap.MinimapZoom.BeginAnimation(System.Windows.FrameworkElement.HeightProperty, animHeight);
    }

    /// <summary>
    /// Converts the clamped scroll offset into a fraction of the scaled canvas, then into minimap
    /// pixels. Example: offset 1500 on a 2000-wide canvas is 0.75, so the rectangle moves to x =
    /// 150 on a 200-wide minimap.
    /// </summary>
    void MinimapZoomHorizontalPositionBeginAnimation(double horizontalValue, double sliderValue, System.Windows.Duration duration) {
        double canvasWidth = MainCanvas.Width * sliderValue;
        double horizontalOffset = GetHorizontalOffset(horizontalValue, canvasWidth) / canvasWidth;
        System.Windows.Media.Animation.DoubleAnimation animHorizontalMinimapZoom = new System.Windows.Media.Animation.DoubleAnimation(Minimap.MainMinimap.ActualWidth * horizontalOffset, duration);
        Minimap.TranslateTransformMinimapZoom.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, animHorizontalMinimapZoom);
    }

    void MinimapZoomVerticalPositionBeginAnimation(double verticalValue, double sliderValue, System.Windows.Duration duration) {
        double canvasHeight = MainCanvas.Height * sliderValue;
        double verticalOffset = GetVerticalOffset(verticalValue, canvasHeight) / canvasHeight;
        System.Windows.Media.Animation.DoubleAnimation animVerticalMinimapZoom = new System.Windows.Media.Animation.DoubleAnimation(Minimap.MainMinimap.ActualHeight * verticalOffset, duration);
        Minimap.TranslateTransformMinimapZoom.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, animVerticalMinimapZoom);
    }

    /// <summary>
    /// Clamps an offset into the scrollable range: negative values become 0, and values past
    /// canvasWidth - viewport are capped at that limit. Example: canvas 2000, viewport 500,
    /// requested 1800 gives 1500. When the canvas is narrower than the viewport, only the lower
    /// bound applies.
    /// </summary>
    double GetHorizontalOffset(double horizontalValue, double canvasWidth) {
        double result = horizontalValue;
        if (result < 0) result = 0;
        else if (MainScrollViewer.ViewportWidth <= canvasWidth && result > canvasWidth - MainScrollViewer.ViewportWidth)
            result = canvasWidth - MainScrollViewer.ViewportWidth;

        return result;
    }

    /// <summary>
    /// Same clamping as GetHorizontalOffset, but on the vertical axis with the viewport height.
    /// </summary>
    double GetVerticalOffset(double verticalValue, double canvasHeight) {
        double result = verticalValue;
        if (result < 0) result = 0;
        else if (MainScrollViewer.ViewportHeight <= canvasHeight && result > canvasHeight - MainScrollViewer.ViewportHeight)
            result = canvasHeight - MainScrollViewer.ViewportHeight;

        return result;
    }

    /// <summary>
    /// Jumps the viewer immediately, then runs a one-tick animation on the mediator's offset
    /// properties so their held animated values match the jump. A later animated zoom then starts
    /// from the current position.
    /// </summary>
    void ScrollToOffsets(double horizontalOffset, double verticalOffset) {
        MainScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
        MainScrollViewer.ScrollToVerticalOffset(verticalOffset);

        ScrollViewerBeginAnimation(horizontalOffset, verticalOffset, System.TimeSpan.FromTicks(1));
    }

    /// <summary>
    /// Writing MainSlider.Value raises OnSliderValueChanged while animationIsPerformed is still
    /// true. That notifies ShownPanel without applying the zoom a second time, because the flag is
    /// cleared only afterwards.
    /// </summary>
    void AnimationCompleted() {
        if (panel.ZoomPreviewEnabled && currentZoom == 1) Minimap.Visibility = System.Windows.Visibility.Hidden;
        MainSlider.Value = currentZoom;
        animationIsPerformed = false;
    }

    /// <summary>
    /// Wheel events over these controls may be meant for their own scrolling. For the event log,
    /// only its Grid background is excluded, so the wheel there is not treated as scrolling.
    /// </summary>
    bool MouseIsOverScrollableElement(System.Windows.Input.MouseWheelEventArgs e) {
        System.Type sourceType = e.Source.GetType();
        if (sourceType == typeof(CtrlEventLog))
            return e.OriginalSource.GetType() != typeof(System.Windows.Controls.Grid);

        return sourceType == typeof(Calsavex.Video.MediaFoundation.VideoControl) ||
               sourceType == typeof(CtrlAlarmStack) ||
               sourceType == typeof(NLogControl) ||
               sourceType == typeof(MeasureElementControl);
    }

    /// <summary>
    /// Panel id 0 disables zooming entirely. Outside edit mode, over clickable or scrollable
    /// content zooming needs Shift and ScrollZoom not disabled; elsewhere only wheel events are
    /// blocked by ScrollZoomDisabled. In edit mode, Shift alone decides.
    /// </summary>
    bool ZoomingModeIsAvailable(bool isClickableOrScrollable, bool isScrollEvent) {
        if (this.ShownPanel.PanelId == 0)
            return false;

        if (!(this.ShownPanel.InEditMode))
        {
            if (isClickableOrScrollable)
                return ShiftIsPressed && !panel.ScrollZoomDisabled;

            if (panel.ScrollZoomDisabled && isScrollEvent)
                return false;

            return true;
        }

        return ShiftIsPressed;
    }

    /// <summary>
    /// Decides whether a left click belongs to content rather than starting a pan. Named text
    /// blocks, images and polygons, video, measure and button elements count as clickable. Any
    /// other source except a bare Canvas also counts, while unnamed text blocks, images and
    /// polygons fall through as background.
    /// </summary>
    bool MouseIsOverClickableElement(System.Windows.Input.MouseButtonEventArgs e) {
        System.Type sourceType = e.Source.GetType();
        if (sourceType == typeof(System.Windows.Controls.TextBlock))
            return (e.Source as System.Windows.Controls.TextBlock).Name == "tb";

        if (sourceType == typeof(Calsavex.Video.MediaFoundation.VideoControl))
            return true;

        if (sourceType == typeof(MeasureElementControl))
            return true;

        if (sourceType == typeof(System.Windows.Controls.Image))
            return (e.Source as System.Windows.Controls.Image).Name == "ImageDeviceElement" || (e.Source as System.Windows.Controls.Image).Name == "im";

        if (sourceType == typeof(System.Windows.Shapes.Polygon)) {
            string name = (e.Source as System.Windows.Shapes.Polygon).Name;
            if (name == "VirtualZone") return true;
            if (name == "PolonZone") return true;
            return false;
        }

        if (sourceType == typeof(ButtonElement))
            return true;

        if (sourceType == typeof(CtrlEventLog))
            return e.OriginalSource.GetType() != typeof(System.Windows.Controls.Grid);

        return !(sourceType == typeof(System.Windows.Controls.Canvas));
    }

    /// <summary>
    /// One-tick animations move the minimap rectangle effectively at once during drag panning.
    /// </summary>
    void MoveMinimapZoom(double horizontalOffset, double verticalOffset, double sliderValue) {
        MinimapZoomHorizontalPositionBeginAnimation(horizontalOffset, sliderValue, System.TimeSpan.FromTicks(1));
        MinimapZoomVerticalPositionBeginAnimation(verticalOffset, sliderValue, System.TimeSpan.FromTicks(1));
    }

    void HandlersAttaching() {
        animationTimer.Tick += OnAnimationTimerTick;
        MainScrollViewer.ScrollChanged += OnScrollViewerScrollChanged;

        MainScrollViewer.MouseLeftButtonUp += OnMouseLeftButtonUp;
        MainScrollViewer.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
        MainScrollViewer.PreviewMouseWheel += OnPreviewMouseWheel;
        MainScrollViewer.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
        MainScrollViewer.MouseMove += OnMouseMove;

        MainSlider.ValueChanged += OnSliderValueChanged;

        ScrollViewerOffsetMediator.HorizontalOffsetHasChanged += OnMediatorHorizontalOffsetHasChanged;
        ScrollViewerOffsetMediator.VerticalOffsetHasChanged += OnMediatorVerticalOffsetHasChanged;
    }

    void OnAnimationTimerTick(object sender, System.EventArgs e) {
        animationTimer.Stop();

        AnimationCompleted();
    }

    /// <summary>
    /// Does nothing during an animated zoom. When the extent changed because the scale changed, it
    /// shifts the offsets so the remembered canvas point stays under the mouse, or under the
    /// viewport centre. Any other scroll just re-syncs the mediator with the viewer's current
    /// offsets.
    /// </summary>
    void OnScrollViewerScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e) {
        if (!animationIsPerformed) {
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0) {
                System.Windows.Point? targetBefore = null;
                System.Windows.Point? targetNow = null;

                if (!lastMousePositionOnTarget.HasValue) {
                    if (lastCenterPositionOnTarget.HasValue) {
                        System.Windows.Point centerOfViewport = CurrentCenterPoint;
                        targetBefore = lastCenterPositionOnTarget;
                        targetNow = centerOfViewport;
                    }
                }
                else {
                    targetBefore = lastMousePositionOnTarget;
                    targetNow = System.Windows.Input.Mouse.GetPosition(MainCanvas);
                    // Cleared so the mouse anchor applies to one extent change only; later changes
                    // fall back to the centre anchor.
                    lastMousePositionOnTarget = null;
                }

                if (targetBefore.HasValue) {
                    double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                    // Extent over unscaled canvas size is the current scale, turning canvas-unit
                    // drift into scroll pixels. Example: anchor drifted from x 100 to 80 at scale
                    // 2, so dX is -20 and the horizontal offset grows by 40.
                    double multiplicatorX = e.ExtentWidth / MainCanvas.Width;
                    double multiplicatorY = e.ExtentHeight / MainCanvas.Height;

                    double newOffsetX = MainScrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                    double newOffsetY = MainScrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

                    // A zero canvas size or extent can yield NaN, and scrolling to NaN is skipped.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY)) return;

                    ScrollToOffsets(newOffsetX, newOffsetY);
                }
            }
            else ScrollToOffsets(MainScrollViewer.HorizontalOffset, MainScrollViewer.VerticalOffset);
        }
    }

    void OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        MainScrollViewer.Cursor = System.Windows.Input.Cursors.Arrow;
        lastDragPoint = null;
        MainScrollViewer.ReleaseMouseCapture();

    }

    /// <summary>
    /// The wheel moves the slider by 0.5 per notch, or by 0.01 with Alt held. The resulting slider
    /// change applies the zoom, and the recorded mouse position anchors the following extent
    /// change.
    /// </summary>
    void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e) {
        bool isClickableOrScrollable = MouseIsOverScrollableElement(e);

        if (ZoomingModeIsAvailable(isClickableOrScrollable, true)) {
            isMouseWheel = true;
            lastMousePositionOnTarget = System.Windows.Input.Mouse.GetPosition(MainCanvas);

            if (e.Delta > 0) MainSlider.Value += AltIsPressed ? 0.01 : 0.5;
            if (e.Delta < 0) MainSlider.Value -= AltIsPressed ? 0.01 : 0.5;

            // If a drag is in progress, the cursor switches between move and arrow depending on
            // whether the view is still zoomed.
            if (lastDragPoint.HasValue)
                MainScrollViewer.Cursor = MainSlider.Value != 1 ? System.Windows.Input.Cursors.SizeAll : System.Windows.Input.Cursors.Arrow;

            e.Handled = true;
        }
        else if (!isClickableOrScrollable) {
            e.Handled = true;
        }
    }

    /// <summary>
    /// A drag starts only inside the viewport, which excludes the scrollbar area. The mouse is
    /// captured so moves and button release still reach the viewer outside it.
    /// </summary>
    void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        bool isClickableOrScrollable = MouseIsOverClickableElement(e);
        if (ZoomingModeIsAvailable(isClickableOrScrollable, false))
        {
            var pos = e.GetPosition(MainScrollViewer);
            if (pos.X <= MainScrollViewer.ViewportWidth && pos.Y < MainScrollViewer.ViewportHeight)
            {
                if (currentZoom != 1)
                    MainScrollViewer.Cursor = System.Windows.Input.Cursors.SizeAll;
                lastDragPoint = pos;
                System.Windows.Input.Mouse.Capture(MainScrollViewer);
            }
            e.Handled = true;
        }
    }

    /// <summary>
    /// Pans by the mouse delta since the last move. Example: dragging 10 px right lowers the
    /// horizontal offset by 10, so the content follows the cursor.
    /// </summary>
    void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
        if (!animationIsPerformed && lastDragPoint.HasValue) {
            System.Windows.Point posNow = e.GetPosition(MainScrollViewer);

            double dX = posNow.X - lastDragPoint.Value.X;
            double dY = posNow.Y - lastDragPoint.Value.Y;

            lastDragPoint = posNow;

            double newOffsetX = MainScrollViewer.HorizontalOffset - dX;
            double newOffsetY = MainScrollViewer.VerticalOffset - dY;

            ScrollToOffsets(newOffsetX, newOffsetY);
            // Uses the viewer's offsets after scrolling, not newOffsetX/Y, so the minimap reflects
            // any clamping the viewer applied.
            MoveMinimapZoom(MainScrollViewer.HorizontalOffset, MainScrollViewer.VerticalOffset, currentZoom);
        }
    }

    /// <summary>
    /// ShownPanel is notified on every change, even during an animation. Outside animations the
    /// zoom is applied at once through one-tick animations. The minimap is collapsed at exactly 1.
    /// </summary>
    void OnSliderValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
        double sliderValue = e.NewValue.Round(2);
        this.ShownPanel.OnZoomChanged(sliderValue);

        if (!animationIsPerformed) {
            currentZoom = sliderValue;
            if (panel.ZoomPreviewEnabled) Minimap.Visibility = currentZoom == 1 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

            ScaleTransformBeginAnimation(currentZoom, System.TimeSpan.FromTicks(1));
            ZoomValueBeginAnimation(currentZoom, System.TimeSpan.FromTicks(1));
            MinimapZoomSizeBeginAnimation(currentZoom, System.TimeSpan.FromTicks(1));

            // The offsets are not moved here; the recorded centre lets OnScrollViewerScrollChanged
            // restore the view around it once the extent changes.
            lastCenterPositionOnTarget = CurrentCenterPoint;
        }
    }

    /// <summary>
    /// While dragging, the minimap is moved by OnMouseMove instead, unless the offset change came
    /// from the wheel.
    /// </summary>
    void OnMediatorHorizontalOffsetHasChanged(object sender, System.EventArgs e) {      
        if (!animationIsPerformed && (!lastDragPoint.HasValue || isMouseWheel))
            MinimapZoomHorizontalPositionBeginAnimation(MainScrollViewer.HorizontalOffset, currentZoom, System.TimeSpan.FromTicks(1));
    }

    void OnMediatorVerticalOffsetHasChanged(object sender, System.EventArgs e) {
        if (!animationIsPerformed && (!lastDragPoint.HasValue || isMouseWheel)) {
            MinimapZoomVerticalPositionBeginAnimation(MainScrollViewer.VerticalOffset, currentZoom, System.TimeSpan.FromTicks(1));
            isMouseWheel = false;
        }
    }

    /// <summary>
    /// Viewport centre expressed in MainCanvas coordinates, so it can be compared before and after
    /// a scale change.
    /// </summary>
    System.Windows.Point CurrentCenterPoint {
        get {
            System.Windows.Point p = new System.Windows.Point(MainScrollViewer.ViewportWidth / 2, MainScrollViewer.ViewportHeight / 2);
            return MainScrollViewer.TranslatePoint(p, MainCanvas);
        }
    }

    bool ShiftIsPressed => (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift));

    bool AltIsPressed => (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightAlt));
}
}
