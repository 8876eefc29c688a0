using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    /// <summary>
    /// The partition status bits of one panel report, by their meaning: the armed or disarmed
    /// details and the general flags. Only the bits the report carried are in the dictionaries.
    /// </summary>
    public class DetailPartitionStatus
    {
        public bool needUpdateArmedState { get; set; }

        public bool isPartitionArmed { get; set; }

        public Dictionary<DetailArmed, bool> detailArmedDictionary { get; } = new Dictionary<DetailArmed, bool>();

        public Dictionary<DetailDisarmed, bool> detailDisarmedDictionary { get; } = new Dictionary<DetailDisarmed, bool>();

        public Dictionary<GeneralStatusPartition, bool> generalStatusPartitionDictionary { get; } = new Dictionary<GeneralStatusPartition, bool>();

        public void UpdateArmedDetail(DetailArmed detail, bool value)
        {
            detailArmedDictionary[detail] = value;
        }

        public void UpdateDisarmDetail(DetailDisarmed detail, bool value)
        {
            detailDisarmedDictionary[detail] = value;
        }

        public void UpdateGeneralStatus(GeneralStatusPartition status, bool value)
        {
            generalStatusPartitionDictionary[status] = value;
        }
    }
}
