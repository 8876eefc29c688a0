/*
 * Keeps a grid of check boxes, seven days by five weeks, in step with a bool[35] dependency
 * property. A user click on any box rebuilds the whole array from the boxes and assigns it to
 * ActualListDays. Any assignment to that property, whether from this control or from a binding,
 * runs the change callback, which copies the array back onto the boxes. Day and week header
 * handlers flip a column of five boxes or a row of seven as a group through DayCheck and
 * WeekCheck, then republish the array themselves. ListOfDays, filled once in the constructor,
 * fixes the box order used in both directions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calsavex.NIS.Client.TimeFilters
{
    /// <summary>
    /// Interaction logic for DaysOfWeekControl.xaml
    /// </summary>
    public partial class DaysOfWeekControl : UserControl
    {
        /// <summary>
        /// Days of Week with additional weeks in months
        /// </summary>

        public static DependencyProperty ActualListDaysOfWeek = DependencyProperty.Register("ActualListDays", typeof(bool[]), typeof(DaysOfWeekControl), new FrameworkPropertyMetadata(ActualListDaysChanged));
        /// <summary>
        /// Constructor
        /// </summary>
        public DaysOfWeekControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates AllDays and its boxes; before that
            // call AllDays is still null.
            ActualizeList();
        }
        /// <summary>
        /// Taking array of checkboxes
        /// </summary>
        private void ActualizeList()
        {
            // Every child of AllDays must be a CheckBox, because the foreach casts each one and
            // throws InvalidCastException otherwise. The order of the children decides which array
            // slot each box maps to.
            ListOfDays = AllDays.Children;
            foreach (CheckBox c in ListOfDays)
            {
                // Click, unlike Checked, fires only when the user toggles a box. Code that sets
                // IsChecked, such as the change callback, DayCheck and WeekCheck, therefore does
                // not re-enter this handler.
                c.Click += CheckBox_Checked;
            }
        }
        /// <summary>
        /// Convert checkboxes array to bool[]
        /// </summary>
        void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // A fresh array each time gives the property a new reference, so its change callback
            // runs even when the values match the previous array. Slot i holds the i-th child of
            // AllDays, so the grid must have at most 35 boxes; with fewer boxes the remaining
            // slots stay false.
            bool[] ListOfCheckBoxes = new bool[35]; // Adding array which will save an actual days
            int _iCount = 0;

            foreach (CheckBox c in ListOfDays) // Check all days checkbox one by one 
            {
                // Value throws InvalidOperationException when a box is in the indeterminate (null)
                // state, so the boxes are expected to stay two-state.
                ListOfCheckBoxes[_iCount] = c.IsChecked.Value; // If checkbox True so save in array corresponding day else - will be False
                _iCount++;
            }
            // Setting the property runs OnActualListDaysChanged, which writes the same values back
            // onto the boxes and so leaves them unchanged.
            ActualListDays = ListOfCheckBoxes; // Save all to variable 
        }
        /// <summary>
        /// List of days with properties
        /// </summary>
        public UIElementCollection ListOfDays { get; set; }
        public bool[] ActualListDays
        {
            get { return (bool[])GetValue(ActualListDaysOfWeek); }
            set { SetValue(ActualListDaysOfWeek, value); }
        }
        /// <summary>
        /// Static hook given to the property metadata; it forwards the change to the instance whose
        /// value changed.
        /// </summary>
        static void ActualListDaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DaysOfWeekControl)d).OnActualListDaysChanged(e.OldValue, e.NewValue);
        }
        /// <summary>
        /// Setting checkboxes from the new data
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void OnActualListDaysChanged(object oldValue, object newValue)
        {
            // The array must have at least as many slots as there are boxes; a shorter array, or a
            // value that is not a bool[], makes the indexing below throw.
            bool[] data = newValue as bool[];
            int _iCount = 0;

            foreach (CheckBox c in ListOfDays) // Check all days checkbox one by one 
            {
                // Assigning IsChecked from code raises Checked and Unchecked but not Click, so
                // this loop does not feed back into CheckBox_Checked.
                c.IsChecked = data[_iCount]; // Set checkbox from the corresponding day in array
                _iCount++;
            }
        }
        #region First day selectors
        private void Monday_Click(object sender, MouseButtonEventArgs e)
        {
            // Each day has one box per week, with suffixes 0 to 4, so clicking a day header
            // toggles that whole column of five.
            DayCheck(monday0, monday1, monday2, monday3, monday4);
        }
        private void Tuesday_Click(object sender, MouseButtonEventArgs e)
        {
            DayCheck(tuesday0, tuesday1, tuesday2, tuesday3, tuesday4);
        }
        private void Wednesday_Click(object sender, MouseButtonEventArgs e)
        {
            DayCheck(wednesday0, wednesday1, wednesday2, wednesday3, wednesday4);
        }
        private void Thursday_Click(object sender, MouseButtonEventArgs e)
        {
            DayCheck(thursday0, thursday1, thursday2, thursday3, thursday4);
        }
        private void Friday_Click(object sender, MouseButtonEventArgs e)
        {
            DayCheck(friday0, friday1, friday2, friday3, friday4);
        }
        private void Saturday_Click(object sender, MouseButtonEventArgs e)
        {
            DayCheck(saturday0, saturday1, saturday2, saturday3, saturday4);
        }
        private void Sunday_Click(object sender, MouseButtonEventArgs e)
        {
            DayCheck(sunday0, sunday1, sunday2, sunday3, sunday4);
        }
        #endregion
        #region Days checkers
        /// <summary>
        /// Checking checklist
        /// </summary>
        /// <param name="check0"></param>
        /// <param name="check1"></param>
        /// <param name="check2"></param>
        /// <param name="check3"></param>
        /// <param name="check4"></param>
        private void DayCheck(CheckBox check0, CheckBox check1, CheckBox check2, CheckBox check3, CheckBox check4)
        {
            // All five are checked, so clear them all: true, true, true, true, true becomes all
            // false.
            if (check0.IsChecked == true && check1.IsChecked == true && check2.IsChecked == true && check3.IsChecked == true && check4.IsChecked == true)
            {
                check0.IsChecked = false;
                check1.IsChecked = false;
                check2.IsChecked = false;
                check3.IsChecked = false;
                check4.IsChecked = false;
            }
            else
            {
                // All five are unchecked, so check them all.
                if (check0.IsChecked == false && check1.IsChecked == false && check2.IsChecked == false && check3.IsChecked == false && check4.IsChecked == false)
                {
                    check0.IsChecked = true;
                    check1.IsChecked = true;
                    check2.IsChecked = true;
                    check3.IsChecked = true;
                    check4.IsChecked = true;
                }
                else
                {
                    // Mixed states, such as true, false, false, true, false, become all true, so a
                    // second click then clears the column. The non-short-circuit | tests every
                    // box; if none is true because some are null, nothing changes.
                    if (check0.IsChecked == true | check1.IsChecked == true | check2.IsChecked == true | check3.IsChecked == true | check4.IsChecked == true)
                    {
                        check0.IsChecked = true;
                        check1.IsChecked = true;
                        check2.IsChecked = true;
                        check3.IsChecked = true;
                        check4.IsChecked = true;
                    }

                }

            }
            // IsChecked set from code raises no Click, so the array is rebuilt here by hand. The
            // sender and event args are not read.
            CheckBox_Checked(this, null);
        }
        #endregion
        #region Second day selectors
        private void I_Click(object sender, MouseButtonEventArgs e)
        {
            // Boxes that share one suffix form a week row from Monday to Sunday, and each
            // Roman-numeral header toggles all seven.
            WeekCheck(monday0, tuesday0, wednesday0, thursday0, friday0, saturday0, sunday0);
        }
        private void II_Click(object sender, MouseButtonEventArgs e)
        {
            WeekCheck(monday1, tuesday1, wednesday1, thursday1, friday1, saturday1, sunday1);
        }
        private void III_Click(object sender, MouseButtonEventArgs e)
        {
            WeekCheck(monday2, tuesday2, wednesday2, thursday2, friday2, saturday2, sunday2);
        }
        private void IV_Click(object sender, MouseButtonEventArgs e)
        {
            WeekCheck(monday3, tuesday3, wednesday3, thursday3, friday3, saturday3, sunday3);
        }
        private void V_Click(object sender, MouseButtonEventArgs e)
        {
            WeekCheck(monday4, tuesday4, wednesday4, thursday4, friday4, saturday4, sunday4);
        }
        #endregion
        #region Weeks checkers
        /// <summary>
        /// Checking week return
        /// </summary>
        /// <param name="check0"></param>
        /// <param name="check1"></param>
        /// <param name="check2"></param>
        /// <param name="check3"></param>
        /// <param name="check4"></param>
        /// <param name="check5"></param>
        /// <param name="check6"></param>
        private void WeekCheck(CheckBox check0, CheckBox check1, CheckBox check2, CheckBox check3, CheckBox check4, CheckBox check5, CheckBox check6)
        {
            // Same three cases as DayCheck over seven boxes: a fully checked row is cleared, an
            // empty row is filled, and a mix, such as only Monday and Friday checked, is filled.
            if (check0.IsChecked == true && check1.IsChecked == true && check2.IsChecked == true && check3.IsChecked == true && check4.IsChecked == true && check5.IsChecked == true && check6.IsChecked == true)
            {
                check0.IsChecked = false;
                check1.IsChecked = false;
                check2.IsChecked = false;
                check3.IsChecked = false;
                check4.IsChecked = false;
                check5.IsChecked = false;
                check6.IsChecked = false;
            }
            else
            {
                if (check0.IsChecked == false && check1.IsChecked == false && check2.IsChecked == false && check3.IsChecked == false && check4.IsChecked == false && check5.IsChecked == false && check6.IsChecked == false)
                {
                    check0.IsChecked = true;
                    check1.IsChecked = true;
                    check2.IsChecked = true;
                    check3.IsChecked = true;
                    check4.IsChecked = true;
                    check5.IsChecked = true;
                    check6.IsChecked = true;
                }
                else
                {
                    if (check0.IsChecked == true | check1.IsChecked == true | check2.IsChecked == true | check3.IsChecked == true | check4.IsChecked == true | check5.IsChecked == true | check6.IsChecked == true)
                    {
                        check0.IsChecked = true;
                        check1.IsChecked = true;
                        check2.IsChecked = true;
                        check3.IsChecked = true;
                        check4.IsChecked = true;
                        check5.IsChecked = true;
                        check6.IsChecked = true;
                    }
                }
            }
            // Republishes the array after the code-set changes, as DayCheck does.
            CheckBox_Checked(this, null);
        }
        #endregion

    }
}
