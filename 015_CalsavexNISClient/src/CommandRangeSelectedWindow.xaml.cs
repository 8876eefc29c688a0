/*
 * Lets the user pick one value that every given object supports. Handle gathers each object's
 * remote range and intersects them. A single common value is taken without showing the window.
 * Several values are listed in a dialog bound to this window's Range and SelectedValue.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Calsavex.NIS.Client
{
    public partial class CommandRangeSelectedWindow : CommandWindow
    {
        private RangeSelectedOrder rangeSelectedOrder;
        private IEnumerable<AppObject> appObjs;
        public List<Tuple<int, string>> Range { get; private set; }
        private Tuple<int, string> selectedValue;
        public Tuple<int, string> SelectedValue { get { return selectedValue; } set { selectedValue = value; } }

        public CommandRangeSelectedWindow()
        {
            InitializeComponent();
        }

        public CommandRangeSelectedWindow(RangeSelectedOrder order, IEnumerable<AppObject> appObjects)
            : this()
        {
            rangeSelectedOrder = order;
            appObjs = appObjects;

            // The window binds to its own Range and SelectedValue properties.
            this.DataContext = this;
        }

        internal override bool Handle()
        {
            List<IEnumerable<int>> lists = new List<IEnumerable<int>>();

            // Each object is cast to IRange.
            foreach (IRange appObj in appObjs)
            {
                var list = appObj.GetRemoteRange();
                // An object with an empty range makes an empty intersection, so the method stops
                // early without asking the user.
                if (list.Count == 0)
                    return false;

                lists.Add(list);
            }

            // For example, {1,2,3} and {2,3,4} give {2,3}. That is two values, so the dialog is
            // shown.
            List<int> possibleValues = lists.Aggregate((x, y) =>
            {
                return x.Intersect(y);
            })
            .ToList();

            if (possibleValues.Count == 1)
            {
                rangeSelectedOrder.SelectedValue = possibleValues[0];
            }
            else if (possibleValues.Count > 1)
            {
                // Range is filled before ShowDialog so the bound list has its entries when the
                // window opens.
                Range = CreateRange(possibleValues);
                if (ShowDialog() == true)
                {
                    rangeSelectedOrder.SelectedValue = SelectedValue.Item1;
                }
                else
                {
                    return false;
                }
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Pairs each value with its text, for example 5 becomes (5, "5"). Item1 is written back to
        /// the order, and Item2 is displayed.
        /// </summary>
        private List<Tuple<int, string>> CreateRange(List<int> range)
        {
            List<Tuple<int, string>> list = new List<Tuple<int, string>>();
            foreach (int r in range)
            {
                list.Add(new Tuple<int, string>(r, r.ToString()));
            }
            return list;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, DialogResult becomes false. This closes the window, and
            // Handle then returns false.
            DialogResult = SelectedValue != null;
        }
    }
}
