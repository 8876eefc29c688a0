/*
 * Returns one list of CardSettings for card types and one for access groups, with an integer error
 * code.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class CardTypesAccessGroupsPacket
    {
        public List<CardSettings> CardTypes { get; set; }
        public List<CardSettings> CardAccessGroups { get; set; }
        public int ErrorCode { get; set; }

    }
}
