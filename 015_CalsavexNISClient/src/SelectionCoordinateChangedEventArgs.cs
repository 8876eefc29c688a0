/*
 * Carries a point and a flag saying whether that point is to be selected or deselected, both fixed
 * at construction.
 */
using System;
using System.Windows;

namespace Calsavex.NIS.Client
{
    public class SelectionCoordinateChangedEventArgs : EventArgs
    {
        public readonly Point PointToSelect;
        public readonly bool Select;

        public SelectionCoordinateChangedEventArgs(Point point, bool isToSelect)
        {
            this.PointToSelect = point;
            this.Select = isToSelect;
        }
    }
}
