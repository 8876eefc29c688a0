/*
 * A serializable container grouping the logged-in operator with the person list and two lists of
 * card settings, one for card types and one for card access groups.
 */
using System;
using System.Collections.Generic;
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KantechRestPersonnelInfo
    {
        public KantechXmlOperator LoggedOperator { get; set; }

        public List<KantechRestPerson> Persons { get; set; }

        public List<CardSettings> CardTypes { get; set; }

        public List<CardSettings> CardAccessGroups { get; set; }
    }
}
