/*
 * A WPF control that shows numbers 1 to MaxElements as toggle buttons laid out in horizontal rows
 * inside the stack panel sp. DrawToggleBtns builds the buttons and pre-checks the given numbers.
 * getSelectedItem reads the checked numbers back through getAllToggleButton. Dragging a
 * rubber-band rectangle with the left mouse button checks every button it touches, and dragging
 * with the right button unchecks them. The press handlers set a flag and an anchor point,
 * MouseMove resizes the rectangle, and the matching release handler applies the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// GridDataSelection.xaml 的交互逻辑
    /// </summary>
    public partial class GridDataSelection
    {
        /// <summary>
        /// Row currently being filled; DrawToggleBtns replaces it each time a row fills up.
        /// </summary>
        private StackPanel spLine;
        public GridDataSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MaxElements and MaxElementsInRow must be set first; a MaxElementsInRow of zero makes the
        /// modulo throw DivideByZeroException. Rows already in sp are kept, so a second call
        /// appends another full set.
        /// </summary>
        public void DrawToggleBtns(List<int> masked)
        {
            for (int i = 1; i <= MaxElements; i++)
            {
                bool isChecked = masked.Any(x => x == i);
                // A new row starts at i = 1, 1 + n, 1 + 2n, and so on; with MaxElementsInRow 10
                // that is 1, 11 and 21.
                if ((i - 1) % MaxElementsInRow == 0)
                {
                    spLine = new StackPanel();
                    spLine.Orientation = Orientation.Horizontal;
                    sp.Children.Add(spLine);
                }
                spLine.Children.Add(new System.Windows.Controls.Primitives.ToggleButton()
                {
                    Content = i.ToString(),
                    Width = 30,
                    DataContext = i,
                    IsChecked = isChecked
                });
            }
        }

        public int MaxElements { get; set; }
        public int MaxElementsInRow { get; set; }

        /// <summary>
        /// Returns the checked numbers in row order. The list is empty when nothing is checked.
        /// </summary>
        public List<int> getSelectedItem()
        {
            List<int> selectedItems = new List<int>();
            foreach (System.Windows.Controls.Primitives.ToggleButton item in getAllToggleButton())
            {
                // IsChecked is a nullable bool, so a null (indeterminate) state counts as
                // unchecked.
                if (item.IsChecked == true)
                {
                    selectedItems.Add((int)item.DataContext);
                }
            }
            return selectedItems;
        }

        /// <summary>
        /// Yields buttons lazily and looks only two levels deep: rows in sp, then buttons in each
        /// row.
        /// </summary>
        public IEnumerable<System.Windows.Controls.Primitives.ToggleButton> getAllToggleButton()
        {
            foreach (object child in sp.Children)
            {
                if (child is StackPanel stackPanel)
                {
                    foreach (object item in stackPanel.Children)
                    {
                        if (item is System.Windows.Controls.Primitives.ToggleButton toggleButton)
                        {
                            yield return toggleButton;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Anchor of the current drag in theGrid coordinates. At most one of the two flags is true
        /// at a time.
        /// </summary>
        private Point mouseDownPos;
        private bool mouseLeftDown = false;
        private bool mouseRightDown = false;
        /// <summary>
        /// Keeps the rectangle's width and height positive whichever way the pointer moves from the
        /// anchor. Example: anchor (50,40) and pointer (20,60) give left 20, width 30, top 40,
        /// height 20.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseLeftDown || mouseRightDown)
            {
                Point pos = e.GetPosition(theGrid);
                if (mouseDownPos.X < pos.X)
                {
                    Canvas.SetLeft(selectionBox, mouseDownPos.X);
                    selectionBox.Width = pos.X - mouseDownPos.X;
                }
                else
                {
                    Canvas.SetLeft(selectionBox, pos.X);
                    selectionBox.Width = mouseDownPos.X - pos.X;
                }
                if (mouseDownPos.Y < pos.Y)
                {
                    Canvas.SetTop(selectionBox, mouseDownPos.Y);
                    selectionBox.Height = pos.Y - mouseDownPos.Y;
                }
                else
                {
                    Canvas.SetTop(selectionBox, pos.Y);
                    selectionBox.Height = mouseDownPos.Y - pos.Y;
                }
            }
        }

        private void theGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseLeftDown = true;
            mouseRightDown = false;
            mouseDownPos = e.GetPosition(theGrid);
            // Capturing the mouse keeps move and release events coming to theGrid even when the
            // pointer leaves it.
            theGrid.CaptureMouse();
            Canvas.SetLeft(selectionBox, mouseDownPos.X);
            Canvas.SetTop(selectionBox, mouseDownPos.Y);
            // The rectangle starts at zero size until the first move.
            selectionBox.Width = 0;
            selectionBox.Height = 0;
            selectionBox.Visibility = Visibility.Visible;
        }

        private void theGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseLeftDown = false;
            mouseRightDown = true;
            mouseDownPos = e.GetPosition(theGrid);
            theGrid.CaptureMouse();
            Canvas.SetLeft(selectionBox, mouseDownPos.X);
            Canvas.SetTop(selectionBox, mouseDownPos.Y);
            selectionBox.Width = 0;
            selectionBox.Height = 0;
            selectionBox.Visibility = Visibility.Visible;
        }
        private void theGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignores a left release that did not follow a left press here, so a right drag is not
            // ended by it.
            if (mouseLeftDown)
            {
                mouseLeftDown = false;
                mouseRightDown = false;
                theGrid.ReleaseMouseCapture();
                selectionBox.Visibility = Visibility.Collapsed;
                Point mouseUpPos = e.GetPosition(theGrid);

                double minX = System.Math.Min(mouseDownPos.X, mouseUpPos.X);
                double maxX = System.Math.Max(mouseDownPos.X, mouseUpPos.X);
                double minY = System.Math.Min(mouseDownPos.Y, mouseUpPos.Y);
                double maxY = System.Math.Max(mouseDownPos.Y, mouseUpPos.Y);
                foreach (System.Windows.Controls.Primitives.ToggleButton item in getAllToggleButton())
                {
                    Point relativePoint = item
                       .TransformToAncestor(sp)
                       .Transform(new Point(0, 0));
                    Point ul = relativePoint;
                    Point lr = new Point(ul.X + item.ActualWidth, ul.Y + item.ActualHeight);
                    // Standard rectangle-overlap test with inclusive edges, so a button the
                    // rectangle only touches at its border is also checked. A plain click with no
                    // movement selects any button under the point.
                    if (minX <= lr.X && maxX >= ul.X && minY <= lr.Y && maxY >= ul.Y)
                    {
                        item.IsChecked = true;
                    }
                }
            }
        }
        private void theGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mirror of the left-release handler: it uses the same overlap test but unchecks the
            // buttons.
            if (mouseRightDown)
            {
                mouseLeftDown = false;
                mouseRightDown = false;
                theGrid.ReleaseMouseCapture();
                selectionBox.Visibility = Visibility.Collapsed;
                Point mouseUpPos = e.GetPosition(theGrid);

                double minX = System.Math.Min(mouseDownPos.X, mouseUpPos.X);
                double maxX = System.Math.Max(mouseDownPos.X, mouseUpPos.X);
                double minY = System.Math.Min(mouseDownPos.Y, mouseUpPos.Y);
                double maxY = System.Math.Max(mouseDownPos.Y, mouseUpPos.Y);
                foreach (System.Windows.Controls.Primitives.ToggleButton item in getAllToggleButton())
                {
                    Point relativePoint = item
                       .TransformToAncestor(sp)
                       .Transform(new Point(0, 0));
                    Point ul = relativePoint;
                    Point lr = new Point(ul.X + item.ActualWidth, ul.Y + item.ActualHeight);
                    if (minX <= lr.X && maxX >= ul.X && minY <= lr.Y && maxY >= ul.Y)
                    {
                        item.IsChecked = false;
                    }
                }
            }
        }
    }
}
