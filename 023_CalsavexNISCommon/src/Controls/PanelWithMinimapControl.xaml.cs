using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Calsavex.NIS.Common.Controls
{
    /// <summary>
    /// Interaction logic for PanelWithMinimapControl.xaml
    /// </summary>
    public partial class PanelWithMinimapControl : UserControl
    {

        public PanelWithMinimapControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// These members pass through to the inner ScrollCanvasPanel, so callers share its canvas,
        /// scroll viewer, slider and scale transform rather than copies.
        /// </summary>
        public Canvas MainCanvas => ScrollCanvasPanel.MainCanvas;

        public ScrollViewer MainScrollViewer => ScrollCanvasPanel.MainScrollViewer;

        public Slider MainSlider => ScrollCanvasPanel.MainSlider;

        public ScrollViewerOffsetMediator MainScrollViewerOffsetMediator => ScrollCanvasPanel.MainScrollViewerOffsetMediator;

        public ScaleTransform CanvasScaleTransform => ScrollCanvasPanel.CanvasScaleTransform;

        public void BeginZoomValueAnimation(DoubleAnimation animation)
        {
            // Runs the animation on this control's own ZoomValue, so each animated frame passes
            // through OnZoomValueChanged and raises ZoomValueHasChanged.
            this.BeginAnimation(ZoomValueProperty, animation);
        }

        public double ZoomValue
        {
            get { return (double)GetValue(ZoomValueProperty); }
            // The setter is private, so outside code can change the zoom only through
            // BeginZoomValueAnimation.
            private set { SetValue(ZoomValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ZoomValue.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty ZoomValueProperty =
            DependencyProperty.Register("ZoomValue", typeof(double), typeof(PanelWithMinimapControl), new PropertyMetadata((double)1, OnZoomValueChanged));

        /// <summary>
        /// Listeners get the value rounded to two decimals, e.g. 1.23456 becomes 1.23. Two raw
        /// values that round alike, such as 1.231 and 1.234, still each raise the event.
        /// </summary>
        private static void OnZoomValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var owningControl = (PanelWithMinimapControl)o;
            var newZoomValue = (double)e.NewValue;
            owningControl.FireZoomValueHasChangedEvent(newZoomValue.Round(2));
        }

        /// <summary>
        /// Is triggered when the zoom value has changed
        /// </summary>
        public event EventHandler<double> ZoomValueHasChanged;

        /// <summary>
        /// This method is used to fire the "zoom value has changed" event
        /// </summary>
        /// <param name="newValue">The new zoom value</param>
        private void FireZoomValueHasChangedEvent(double newValue)
        {
            ZoomValueHasChanged?.Invoke(this, newValue);
        }
    }
}
