
/*
 * Supports editing of zone shapes on a canvas. Two fixed keys switch the rotate and delete-node
 * modes on while they are held, and custom cursors are loaded from resources. Helpers rotate
 * points about a center, check that rotated points stay on the canvas, test points against a
 * selection rectangle and build tooltips that follow the mouse. The static constructor loads the
 * cursors and sets the keys before any member is used, and CanSetAngle chains
 * GetPointsAfterRotation into PointsAreWithinCanvas.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;

namespace Calsavex.NIS.Common
{
    class ZonesHelper
    {
        static Key RotatingZoneKey { get; set; }
        static Key DeleteNodeKey { get; set; }
        /// <summary>
        /// These read the live keyboard state on each access, so a mode holds only while its key is
        /// down, and no key events are tracked.
        /// </summary>
        internal static bool IsRotatingZoneModeEnabled => Keyboard.IsKeyDown(RotatingZoneKey);
        internal static bool IsDeleteNodeModeEnabled => Keyboard.IsKeyDown(DeleteNodeKey);

        internal static Cursor MoveCursor { get; private set; }
        internal static Cursor AddPointCursor { get; private set; }
        internal static Cursor RemovePointCursor { get; private set; }
        internal static Cursor MovePointCursor { get; private set; }
        internal static Cursor RotateCursor { get; private set; }

        static ZonesHelper()
        {
            InitCursors();

            RotatingZoneKey = Key.R;
            DeleteNodeKey = Key.D;
        }

        /// <summary>
        /// Each cursor is built from a byte resource wrapped in a MemoryStream, which is disposed
        /// as soon as its Cursor is constructed.
        /// </summary>
        private static void InitCursors()
        {
            using (var ms = new System.IO.MemoryStream(Resources.add_point_cursor))
                AddPointCursor = new Cursor(ms);

            using (var ms = new System.IO.MemoryStream(Resources.remove_point_cursor))
                RemovePointCursor = new Cursor(ms);

            using (var ms = new System.IO.MemoryStream(Resources.move_point_cursor))
                MovePointCursor = new Cursor(ms);

            using (var ms = new System.IO.MemoryStream(Resources.move_cursor))
                MoveCursor = new Cursor(ms);

            using (var ms = new System.IO.MemoryStream(Resources.rotation_cursor))
                RotateCursor = new Cursor(ms);
        }

        /// <summary>
        /// The angle is in radians, because it goes to Math.Cos and Math.Sin. An empty point list
        /// makes Min throw InvalidOperationException in PointsAreWithinCanvas.
        /// </summary>
        internal static bool CanSetAngle(double diffAngle, List<Point> originalPoints, Point center, Canvas canvas)
        {
            return PointsAreWithinCanvas(GetPointsAfterRotation(diffAngle, originalPoints, center), canvas);
        }

        private static List<Point> GetPointsAfterRotation(double angle, List<Point> originalPoints, Point center)
        {
            var pointsAfterRotation = new List<Point>();

            for (int i = 0; i < originalPoints.Count; i++)
            {
                Point p = CalculateNodeAfterRotation(originalPoints[i], center, angle);
                pointsAfterRotation.Add(p);
            }

            return pointsAfterRotation;
        }

        /// <summary>
        /// The bounds are inclusive, so a point exactly at x = canvas.Width still counts as inside.
        /// The check uses the canvas's Height and Width properties.
        /// </summary>
        private static bool PointsAreWithinCanvas(List<Point> pointsAfterRotation, Canvas canvas)
        {
            var minY = pointsAfterRotation.Select(p => p.Y).Min();
            var maxY = pointsAfterRotation.Select(p => p.Y).Max();
            var minX = pointsAfterRotation.Select(p => p.X).Min();
            var maxX = pointsAfterRotation.Select(p => p.X).Max();

            return
                minY >= 0 &&
                maxY <= canvas.Height &&
                minX >= 0 &&
                maxX <= canvas.Width;
        }

        /// <summary>
        /// Example: p = (10,0), center (0,0) and angle π/2 give X = 0 and Y = 10. With the Y axis
        /// pointing down, a positive angle turns clockwise on screen.
        /// </summary>
        internal static Point CalculateNodeAfterRotation(Point p, Point pCenter, double angle)
        {
            return new Point()
            {
                X = pCenter.X + (p.X - pCenter.X) * Math.Cos(angle) - (p.Y - pCenter.Y) * Math.Sin(angle),
                Y = pCenter.Y + (p.X - pCenter.X) * Math.Sin(angle) + (p.Y - pCenter.Y) * Math.Cos(angle)
            };
        }

        /// <summary>
        /// Recovers the canvas height that the relative values were computed against: a Height of
        /// 50 with a RelativeHeight of 0.1 gives 500. Top is used when Height is not positive, and
        /// when neither is positive the method logs and returns the default height.
        /// </summary>
        internal static double GetLastCanvasHeight(VisualElement vE)
        {
            if (vE.Height > 0)
                return vE.Height / vE.RelativeHeight;

            if (vE.Top > 0)
                return vE.Top / vE.RelativeTop;

            Utilities.LogsTools.AddLogToFile($"GetLastCanvasHeight(id={vE.Id}) - Top and Height are 0");
            return ClientSide.Visualization.DEFAULT_HEIGHT;
        }

        internal static ToolTip GetToolTip(string text)
        {
            return new ToolTip()
            {
                Placement = PlacementMode.Mouse,
                HorizontalOffset = 10,
                VerticalOffset = 20,
                Content = new TextBlock() { Text = text },
            };
        }

        /// <summary>
        /// Puts the optional text first, then the rotate and delete instructions naming the keys R
        /// and D. The last line is added with Append, so the tooltip text has no trailing newline.
        /// </summary>
        internal static ToolTip GetToolTipInEditMode(string text = null)
        {
            var sb = new StringBuilder();

            if (!string.IsNullOrEmpty(text))
            {
                var generalInfo = text;

                sb.AppendLine(generalInfo);
            }

            var rotatingZone = $"{Translation.dictionary.Instance["RotatingZone"]}:";
            var rotatingZoneInfo = $"{Translation.dictionary.Instance["HoldKeyDown"]} {RotatingZoneKey} {Translation.dictionary.Instance["RotatingZoneInfo"]}";

            var deleteNode = $"{Translation.dictionary.Instance["DeleteNode"]}:";
            var deleteNodeInfo = $"{Translation.dictionary.Instance["HoldKeyDown"]} {DeleteNodeKey} {Translation.dictionary.Instance["DeleteNodeInfo"]}";

            sb.AppendLine(rotatingZone);
            sb.AppendLine(rotatingZoneInfo);
            sb.AppendLine(deleteNode);
            sb.Append(deleteNodeInfo);

            return GetToolTip(sb.ToString());
        }

        /// <summary>
        /// The inequalities are strict, so a point on the border counts as outside. firstCorner
        /// must be the top-left corner; if the corners are swapped, every point fails. An empty
        /// sequence returns true.
        /// </summary>
        internal static bool IsInsideSelectionBorder(Point firstCorner, Point secondCorner, IEnumerable<Point> Points)
        {
            var checker = true;
            foreach (var point in Points)
            {
                if (point.X <= firstCorner.X || point.Y <= firstCorner.Y || point.X >= secondCorner.X || point.Y >= secondCorner.Y)
                    checker = false;
            }

            return checker;
        }
    }
}
