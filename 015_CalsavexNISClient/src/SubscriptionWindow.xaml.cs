/*
 * Picks one value that is common to the ranges of several objects. Handle asks each object for its
 * remote range and intersects them. If one value remains, it is stored in the order directly; if
 * several remain, the user chooses; if none remain or any object has an empty range, Handle
 * reports failure. The window binds to itself, exposing Range as the choices and SelectedValue as
 * the pick.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for AmbientCommandRangeSelectedWindow.xaml
    /// </summary>
    public partial class AmbientCommandRangeSelectedWindow : CommandWindow
    {
        private AmbientRangeSelectedOrder rangeSelectedOrder;
        private IEnumerable<AppObject> appObjs;
        private Tuple<uint, string> selectedValue;

        public AmbientCommandRangeSelectedWindow()
        {
            InitializeComponent();
        }

        public AmbientCommandRangeSelectedWindow(AmbientRangeSelectedOrder order, IEnumerable<AppObject> appObjects) : this()
        {
            rangeSelectedOrder = order;
            appObjs = appObjects;
            this.DataContext = this;
        }

        internal override bool Handle()
        {
            List<IEnumerable<Tuple<uint, string>>> ranges = new List<IEnumerable<Tuple<uint, string>>>();
            foreach (AppObject AppObject in appObjs)
            {
                // Every object must implement IRangeAmbient, or this cast throws
                // InvalidCastException.
                List<Tuple<uint, string>> range = ((IRangeAmbient)AppObject).GetRemoteRange();
                if (range.Count == 0)
                {
                    return false;
                }
                ranges.Add(range);
            }

            // Intersect compares tuples by both id and text. For example, {(1,"a"),(2,"b")} and
            // {(2,"b"),(3,"c")} leave only (2,"b"), so id 2 is stored without a dialog. With no
            // objects at all, Aggregate throws InvalidOperationException.
            List<Tuple<uint, string>> resultRange = ranges.Aggregate((x, y) => x.Intersect(y)).ToList();
            if (resultRange.Count == 1)
            {
                rangeSelectedOrder.SelectedValueId = resultRange[0].Item1;
            }
            else if (resultRange.Count > 1)
            {
                Range = resultRange;
                bool? result = this.ShowDialog();
                if (result == true)
                {
                    rangeSelectedOrder.SelectedValueId = SelectedValue.Item1;
                }
                else {
                    return false;
                }
            }
            else { 
                return false; 
            }

            return true;
        }

        public List<Tuple<uint, string>> Range { get; private set; }

        public Tuple<uint, string> SelectedValue
        {
            get { return selectedValue; }
            set { selectedValue = value; }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window either way, and the result is true only when
            // a value is selected; otherwise Handle returns false.
            DialogResult = SelectedValue != null;
        }
    }
}
