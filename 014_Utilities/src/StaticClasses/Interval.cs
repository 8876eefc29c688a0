/*
 * Splits the numbers 1 to number into consecutive inclusive chunks of size values, with the last
 * chunk cut off at number.
 */
using System.Collections.Generic;

namespace Utilities.StaticClasses
{
    public class Interval
    {
        public static List<Interval> getIntervals(int number, int size)
        {
            List<Interval> intervals = new List<Interval>();

            bool loop = true;
            int from = 1;

            while (loop)
            {
                int to = from + size - 1;
                // Number 10 with size 4 gives 1..4, 5..8 and then 9..10, where to = 12 is not
                // below 10. The loop only ends through the else branch, which adds a final
                // interval, so at least one interval is returned.
                if (to < number)
                {
                    intervals.Add(new Interval { From = from, To = to });
                    from = from + size;
                }
                else
                {
                    intervals.Add(new Interval { From = from, To = number });
                    loop = false;
                }
            }
            return intervals;
        }

        public int From { get; set; }
        public int To { get; set; }
        public int Length => To - From + 1;
    }
}
