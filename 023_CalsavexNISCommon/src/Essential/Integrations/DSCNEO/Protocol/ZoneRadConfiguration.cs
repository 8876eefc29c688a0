/*
 * Keeps a list of zone definitions keyed by number, next to From, To and Max bounds that these
 * methods never check. The name and type updates each insert or update by number, so a zone first
 * seen through UpdateType starts with no name until AddOrUpdateName fills it in.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class ZoneRadConfiguration
    {
        public int From { get; set; }
        public int To { get; set; }
        public int Max { get; set; }
        public void AddOrUpdateName(int number, string name)
        {
            var item = List.Where(entry => entry.Number == number).FirstOrDefault();
            if (item != null)
            {
                // Names are stored trimmed, so a null name throws here.
                item.Name = name.Trim();
            }
            else
            {
                List.Add(new ZoneDefinition { Name = name.Trim(), Number = number });
            }
        }
        public void UpdateType(int number, ZoneType type)
        {
            var item = List.Where(entry => entry.Number == number).FirstOrDefault();
            if (item != null)
            {
                item.Type = type;
            }
            else
            {
                List.Add(new ZoneDefinition { Type = type, Number = number });
            }
        }
        public List<ZoneDefinition> List = new List<ZoneDefinition>();
    }


}
