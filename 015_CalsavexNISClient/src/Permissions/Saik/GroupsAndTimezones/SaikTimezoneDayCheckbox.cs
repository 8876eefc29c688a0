using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
    /// <summary>
    /// Checkbox inside sapik timezone
    /// </summary>
    class SaikTimezoneDayCheckbox : CheckableBase
    {
        /// <summary>
        /// Day name
        /// </summary>
        private string dayName = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="day"></param>
        public SaikTimezoneDayCheckbox(string day) : base(false)
        {
            // The day text is shown as the checkbox Name.
            dayName = day;

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="day"></param>
        /// <param name="checkedval">1-checked, others-unchecked</param>
        public SaikTimezoneDayCheckbox(string day, string checkedval) : base(checkedval == "1" ? true : false)
        {
            dayName = day;

        }


        /// <summary>
        /// Day name
        /// </summary>
        public override string Name
        {
            get
            {
                return dayName;
            }
        }
    }
}
