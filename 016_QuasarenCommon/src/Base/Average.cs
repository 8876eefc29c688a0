/*
 * Keeps a rolling mean over a fixed ring of recent non-negative values, where a zero entry counts
 * as an empty slot. AddValue overwrites the oldest slot and recomputes the mean under a lock on
 * the array; Reset uses the same lock.
 */
namespace Quasaren.Common.Base
{
    public class Average
    {
        double[] items;
        int count;
        double result;
        int index = 0;
        double lastValue = 0d;

        public Average(int itemsCount = 5)
        {
            count = itemsCount;
            items = new double[itemsCount];
        }
        public void AddValue(double val)
        {
            // Negative values are dropped without touching the ring or LastValue.
            if (val >= 0)
            {
                lock (items)
                {
                    // index modulo count walks the ring, so with 5 slots the sixth value
                    // overwrites slot 0.
                    items[index % count] = val;
                    index++;
                    lastValue = val;
                    double sum = 0d;
                    int countNotNull = 0;
                    for (int i = 0; i < count; i++)
                    {
                        // Zeros are skipped, so slots holding 0, 10, 20, 0, 0 average to 15, not
                        // 6.
                        if (items[i] > 0)
                        {
                            sum += items[i];
                            countNotNull++;
                        }
                    }
                    if (countNotNull > 0)
                        result = sum / countNotNull;
                    else
                        result = 0;
                }
            }
        }
        public void Reset()
        {
            lock (items)
            {
                // Reset leaves LastValue and the write position as they were.
                for (int i = 0; i < count; i++)
                {
                    items[i] = 0; 
                }
                result = 0;
            }
        }
        public double Result { get { return result;} }
        public double LastValue { get { return lastValue; } }
    }
}
