/*
 * Zone record with a type and a list of partition numbers that holds each number once.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class ZoneDefinition : DscConfiguration
    {
        public ZoneType Type { get; set; }


        List<int> partitionList = new List<int>();

        public List<int> PartitionList { get { return partitionList; } }

        public void addPartition(int number)
        {
            // A number already present is ignored, so repeated assignments keep one entry.
            if (!PartitionList.Any((x) => x == number))
            {
                PartitionList.Add(number);
            }
        }
    }
}
