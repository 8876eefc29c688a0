/*
 * Carries a list of virtual zone compositions and a long-to-long dictionary, both stored as the
 * references passed to the only constructor.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class VirtualZoneCompositionStatusPacket
    {
        public List<VirtualZoneComposition> Compositions { get; set; }
        public Dictionary<long, long> Dict { get; set; }

        public VirtualZoneCompositionStatusPacket(Dictionary<long, long> dict, List<VirtualZoneComposition> compositions)
        {
            Dict = dict;
            Compositions = compositions;
        }
    }
}
