/*
 * Shows a dialog for editing a list of X/Y points in a data grid. The dialog works on the caller's
 * list itself, so any edit, add, remove or sort changes that list directly. Because a plain List
 * does not notify the grid of changes, each handler that changes the list calls Items.Refresh
 * afterwards. Cell edits are parsed with the invariant culture, and a failed parse disables the
 * buttons until a valid value is entered. OK sorts the points by X and accepts them only when
 * there are at least two and no two share an X.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Translation;

namespace Calsavex.NIS.Client.AnalogInputControl
{
    public partial class SetPoints : ToolWindowBase
    {
        /// <summary>
        /// This is a reference to the caller's list, so Cancel does not undo changes made while the
        /// dialog was open.
        /// </summary>
        public List<PointD> Points { get; set; }

        public SetPoints(List<PointD> points)
        {
            InitializeComponent();
            SetTexts();
            Points = points;
        }

        private void SetTexts()
        {
            Title = dictionary.Instance["SetPoints"];
            btnAddPoint.Content = dictionary.Instance["Add"];
            btnRemovePoint.Content = dictionary.Instance["Remove"];
            btnOk.Content = dictionary.Instance["OK"];
            btnCancel.Content = dictionary.Instance["Cancel"];
            btnSortPoints.Content = dictionary.Instance["Sort"];
        }

        private void SetPoints_Loaded(object sender, RoutedEventArgs e)
        {
            // Sorting before binding makes the grid open in X order. Turning off column sorting
            // and reordering keeps the grid rows aligned with list indexes and keeps the X column
            // at display index 0.
            Points.Sort((p1, p2) => p1.X.CompareTo(p2.X));
            dataGrid.ItemsSource = Points;
            foreach (DataGridColumn dgc in dataGrid.Columns)
                dgc.CanUserSort = false;
            dataGrid.CanUserResizeColumns = false;
            dataGrid.CanUserReorderColumns = false;
        }

        enum PointsCorrectness { OK, AtLeastTwoPoints, XValuesMustBeUnique }

        PointsCorrectness VerifyPoints()
        {
            if (Points.Count < 2)
                return PointsCorrectness.AtLeastTwoPoints;
            // Grouping by X keeps one point for each distinct X. For example, X values 1, 2, 2
            // give two groups for three points, so the check fails.
            var including_same_keys = (from p in Points group p by p.X into p select p.First()).ToList();
            if (including_same_keys.Count != Points.Count)
                return PointsCorrectness.XValuesMustBeUnique;
            return PointsCorrectness.OK;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The list is sorted before validation, so the user sees the points in order even when
            // they are rejected.
            Points.Sort((p1, p2) => p1.X.CompareTo(p2.X));
            dataGrid.Items.Refresh();
            switch (VerifyPoints())
            {
                case PointsCorrectness.AtLeastTwoPoints:
                    MessageWindow.Show(dictionary.Instance["AtLeastTwoPoints"], MessageBoxButton.OK);
                    break;
                case PointsCorrectness.XValuesMustBeUnique:
                    MessageWindow.Show(dictionary.Instance["XValuesMustBeUnique"], MessageBoxButton.OK);
                    break;
                case PointsCorrectness.OK:
                    DialogResult = true;
                    break;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnAddPoint_Click(object sender, RoutedEventArgs e)
        {
            Points.Sort((p1, p2) => p1.X.CompareTo(p2.X));
            // After sorting, the new point copies the point with the largest X. For example, if
            // the last point is (5,3), then (5,3) is added, and OK rejects it until its X is
            // edited. An empty list gets (0,0).
            var point = Points.Count > 0 ? new PointD(Points[Points.Count - 1].X, Points[Points.Count - 1].Y) : new PointD(0, 0);
            Points.Add(point);
            dataGrid.Items.Refresh();
        }

        private void btnRemovePoint_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedCells.Count > 0)
            {
                // Only the row of the first selected cell is removed.
                var point = (PointD)dataGrid.SelectedCells[0].Item;
                Points.Remove(point);
                Points.Sort((p1, p2) => p1.X.CompareTo(p2.X));
                dataGrid.Items.Refresh();
            }
        }

        private void btnSortPoints_Click(object sender, RoutedEventArgs e)
        {
            Points.Sort((p1, p2) => p1.X.CompareTo(p2.X));
            dataGrid.Items.Refresh();
        }

        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A single click on a cell that is not being edited selects it, which the Remove
            // button depends on.
            var clickedBox = sender as DataGridCell;
            if (clickedBox != null)
                if (!clickedBox.IsEditing)
                {
                    clickedBox.Focus();
                    clickedBox.IsSelected = true;
                }
        }

        private void dataGrid_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex(@"[\.0-9-]");
            // IsMatch succeeds if any character matches, so this only blocks input with no digit,
            // dot or minus. The real check is the parse in CellEditEnding.
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void DisableButtons(bool disable)
        {
            btnAddPoint.IsEnabled = !disable;
            btnRemovePoint.IsEnabled = !disable;
            btnSortPoints.IsEnabled = !disable;
            btnOk.IsEnabled = !disable;
        }

        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Cancel)
                return;
            double d;
            // The invariant culture makes '.' the decimal separator on any locale.
            if (!double.TryParse((e.EditingElement as TextBox).Text, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                // Disabling the buttons stops OK, Add, Remove and Sort while a cell holds text
                // that cannot be parsed.
                DisableButtons(true);
                return;
            }
            DisableButtons(false);
            var index = e.Row.GetIndex();
            var isColumnX = e.Column.DisplayIndex == 0;
            var pointXOld = Points[index].X;
            var pointYOld = Points[index].Y;
            PointD point;
            if (isColumnX)
                point = new PointD(d, pointYOld);
            else
                point = new PointD(pointXOld, d);
            // The row index maps straight to the list because the grid is bound to it and grid
            // sorting is disabled.
            Points[index] = point;
        }
    }
}
