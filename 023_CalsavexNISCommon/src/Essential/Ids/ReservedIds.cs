namespace Calsavex.NIS.Common.Essential.Ids
{
    public static class ReservedIds
    {
        #region ids
        public const long EmptyId = 0; //dla wszystkich

        /// <summary>
        /// Fixed ValbeBex ids occupy 301 to 307, so other objects should not reuse these numbers.
        /// </summary>
        public const long NeverWeekScheduleId = 301; //for ValbeBex
        public const long AlwaysWeekScheduleId = 302; //for ValbeBex
        public const long EmptyHolidayScheduleId = 303; //for ValbeBex
        public const long Wiegand26CardFormatId = 304; //for ValbeBex
        public const long Wiegand34CardFormatId = 305; //for ValbeBex
        /// <summary>
        /// The no-access and full-access groups also have fixed ids in this range.
        /// </summary>
        public const long NoAccessGroup = 306; //for ValbeBex
        public const long FullAccessGroup = 307; //for ValbeBex
        #endregion ids
    }
}
