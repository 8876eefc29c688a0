/*
 * Holds four integer indices, a start and end plus an inner start and end, which the constructor
 * sets to one given value.
 */
namespace Calsavex.NIS.Client
{
    public struct IndexTimeRange
    {
        public int StartIndex;
        public int EndIndex;
        public int InsideStartIndex;
        public int InsideEndIndex;
        public IndexTimeRange(int initValue)
        {
            StartIndex = initValue;
            EndIndex = initValue;
            InsideStartIndex = initValue;
            InsideEndIndex = initValue;
        }
    }
}
