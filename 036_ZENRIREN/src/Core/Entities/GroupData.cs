using System.Collections.Generic;

namespace ZENRIREN.Core.Entities
{
    /// <summary>
    /// An access group: its index on the controller and the readers it may use, each with its week
    /// and holiday schedule.
    /// </summary>
    public class GroupData
    {
        public GroupData(int index, List<ReaderData> readersData)
        {
            Index = index;
            ReadersData = readersData;
        }

        public int Index { get; private set; }

        public List<ReaderData> ReadersData { get; private set; }
    }
}
