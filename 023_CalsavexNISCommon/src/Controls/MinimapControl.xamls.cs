/*
 * Lets the user press or drag on a minimap to scroll a main ScrollViewer. The mouse position is
 * clamped so the zoom frame stays inside the minimap. It is then turned into a proportional point
 * in the scroll extent, and an offset that centres that point is passed to the callback given to
 * Init. Init must run before any mouse interaction, because the scroll viewer and the callback are
 * null until then. Refresh swaps the image shown on the minimap.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calsavex.NIS.Common.Controls
{
    /// <summary>
    /// Interaction logic for MinimapControl.xaml
    /// </summary>
    public partial class MinimapControl : UserControl
    {
        private ScrollViewer MainScrollViewer = null;
        private Action<double, double> ScrollToOffsets = null;

        /// <summary>
        /// True while a drag that started on the minimap is in progress; it also drives the hand
        /// cursor.
        /// </summary>
        private bool clickedOnMinimap = false;

        public MinimapControl()
        {
            InitializeComponent();
            GridMinimapHandlersAttaching();
        }

        #region Private Methods

        #region Initializing
        private void GridMinimapHandlersAttaching()
        {
            GridMinimap.MouseMove += MinimapBorder_MouseMove;
            GridMinimap.MouseLeftButtonDown += MinimapBorder_MouseLeftButtonDown;
            GridMinimap.MouseLeftButtonUp += MinimapBorder_MouseLeftButtonUp;
        }
        #endregion//Initializing

        private void MinimapBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (clickedOnMinimap)
            {
                // If the button was released without an up event reaching the grid, for example
                // outside it, the drag ends on the next move.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    MoveMinimapByMouse(e);
                }
                else
                {
                    clickedOnMinimap = false;
                    Cursor = Cursors.Arrow;
                }
            }
        }

        private void MinimapBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            clickedOnMinimap = true;
            Cursor = Cursors.Hand;
            MoveMinimapByMouse(e);
        }
        private void MinimapBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            clickedOnMinimap = false;
            Cursor = Cursors.Arrow;
        }

        private void MoveMinimapByMouse(MouseEventArgs e)
        {
            var centerPointForMinimapZoom = GetCenterPointForMinimapZoom(e.GetPosition(MainMinimap));
            var pointToScroll = GetPointToScroll(centerPointForMinimapZoom);

            ScrollToOffsets(pointToScroll.X, pointToScroll.Y);
        }

        /// <summary>
        /// For example, a minimap 200 wide with a zoom frame 50 wide gives halfWidth 25. A click at
        /// X 10 then becomes 25, and a click at X 190 becomes 175. Y is clamped the same way.
        /// </summary>
        private Point GetCenterPointForMinimapZoom(Point clickedPoint)
        {
            var halfWidth = MinimapZoom.ActualWidth / 2;
            var halfHeigh = MinimapZoom.ActualHeight / 2;
            var center = clickedPoint;
            if (clickedPoint.X < halfWidth)
            {
                center.X = halfWidth;
            }
            else if (clickedPoint.X > MainMinimap.ActualWidth - halfWidth)
            {
                center.X = MainMinimap.ActualWidth - halfWidth;
            }

            if (clickedPoint.Y < halfHeigh)
            {
                center.Y = halfHeigh;
            }
            else if (clickedPoint.Y > MainMinimap.ActualHeight - halfHeigh)
            {
                center.Y = MainMinimap.ActualHeight - halfHeigh;
            }

            return center;
        }

        /// <summary>
        /// For example, centre X 100 on a 200-wide minimap gives 0.5, and with ExtentWidth 4000
        /// that is 2000. Subtracting half of an 800-wide viewport yields offset 1600, which puts
        /// the point in the middle of the view.
        /// </summary>
        private Point GetPointToScroll(Point centerPointForMinimapZoom)
        {
            double koefX = centerPointForMinimapZoom.X / MainMinimap.ActualWidth;
            double koefY = centerPointForMinimapZoom.Y / MainMinimap.ActualHeight;

            double xK;
            double yK;
            var mainScroll = new Tuple<double, double>(
                xK = MainScrollViewer.ExtentWidth * koefX,
                yK = MainScrollViewer.ExtentHeight * koefY
                );

            return new Point(mainScroll.Item1 - MainScrollViewer.ViewportWidth / 2,
                             mainScroll.Item2 - MainScrollViewer.ViewportHeight / 2);
        }
        #endregion//Private Methods
        #region Internal Methods
        /// <summary>
        /// Wheel events over the minimap are forwarded to the supplied handler.
        /// </summary>
        internal void Init(ScrollViewer mainScrollViewer, Action<object, MouseWheelEventArgs> onPreviewMouseWheel, Action<double, double> scrollToOffsets)
        {
            MainScrollViewer = mainScrollViewer;
            GridMinimap.PreviewMouseWheel += (s, e) => onPreviewMouseWheel(s, e);
            ScrollToOffsets = scrollToOffsets;
        }

        internal void Refresh(ImageBrush minimapBrush)
        {
            MainMinimap.Fill = minimapBrush;
        }
        #endregion//Internal Methods
    }
}
