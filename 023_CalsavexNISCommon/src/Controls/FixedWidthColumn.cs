/*
 * Keeps a GridView column at a set width. The static constructor gives Width on this type a coerce
 * callback that replaces any requested width with FixedWidth, and changing FixedWidth re-runs that
 * coercion so the new value applies at once. With the default NaN, Width is coerced to NaN.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common.Controls
{
    public class FixedWidthColumn : GridViewColumn
    {
        public static readonly DependencyProperty FixedWidthProperty =
            DependencyProperty.Register("FixedWidth",
                typeof(double),
                typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata(Double.NaN, OnFixedWidthChanged));

        public double FixedWidth
        {
            get { return (double)GetValue(FixedWidthProperty); }
            set { SetValue(FixedWidthProperty, value); }
        }

        private static void OnFixedWidthChanged(DependencyObject o,
            DependencyPropertyChangedEventArgs e)
        {
            FixedWidthColumn column = o as FixedWidthColumn;
            if (column != null)
                column.CoerceValue(GridViewColumn.WidthProperty);//强制提供Witch的新值
        }

        static FixedWidthColumn()
        {
            GridViewColumn.WidthProperty.OverrideMetadata(typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata(null, OnCoerceWidth));
        }

        /// <summary>
        /// Any width set in code or by dragging is dropped: with FixedWidth 80, a request for 150
        /// leaves Width at 80. Only objects that are not a FixedWidthColumn keep their base value.
        /// </summary>
        private static Object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            FixedWidthColumn column = o as FixedWidthColumn;
            if (column != null)
                return column.FixedWidth;
            return baseValue;
        }
    }
}
