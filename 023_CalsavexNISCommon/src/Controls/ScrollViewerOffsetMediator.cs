using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common.Controls
{
    /// <summary>
    /// Makes the offsets of a ScrollViewer animatable: setting (or animating) HorizontalOffset and
    /// VerticalOffset scrolls the viewer, and every change of the viewer's offsets, whoever made
    /// it, is reported through the two events.
    /// </summary>
    public class ScrollViewerOffsetMediator : FrameworkElement
    {
        public static readonly DependencyProperty ScrollViewerProperty = DependencyProperty.Register(
            "ScrollViewer", typeof(ScrollViewer), typeof(ScrollViewerOffsetMediator),
            new PropertyMetadata(null, OnScrollViewerChanged));

        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
            "HorizontalOffset", typeof(double), typeof(ScrollViewerOffsetMediator),
            new PropertyMetadata(0.0, (d, e) => ((ScrollViewerOffsetMediator)d).ScrollViewer?.ScrollToHorizontalOffset((double)e.NewValue)));

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
            "VerticalOffset", typeof(double), typeof(ScrollViewerOffsetMediator),
            new PropertyMetadata(0.0, (d, e) => ((ScrollViewerOffsetMediator)d).ScrollViewer?.ScrollToVerticalOffset((double)e.NewValue)));

        public event EventHandler HorizontalOffsetHasChanged;
        public event EventHandler VerticalOffsetHasChanged;

        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer)GetValue(ScrollViewerProperty); }
            set { SetValue(ScrollViewerProperty, value); }
        }

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        private static void OnScrollViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mediator = (ScrollViewerOffsetMediator)d;
            if (e.OldValue is ScrollViewer oldViewer)
            {
                oldViewer.ScrollChanged -= mediator.OnScrollChanged;
            }
            if (e.NewValue is ScrollViewer newViewer)
            {
                newViewer.ScrollChanged += mediator.OnScrollChanged;
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                HorizontalOffsetHasChanged?.Invoke(this, EventArgs.Empty);
            }
            if (e.VerticalChange != 0)
            {
                VerticalOffsetHasChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
