/*
 * Holds one access-control card record: the holder name, the raw and converted card numbers, and
 * the ids of its access-control entry and of that entry's parent. The XmlInclude attributes let
 * the three derived card types serialize through members typed as ACCard.
 */
using System;
using Seldelor.Utilities;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(AssaCard))]
    [XmlInclude(typeof(KantechRestACCard))]
    [XmlInclude(typeof(SaikPersonCard))]
    public class ACCard
    {
        /// <summary>
        /// Used by XML deserialization; Id stays 0 here and is not drawn from Kernel.
        /// </summary>
        public ACCard()
        {

        }

        /// <summary>
        /// ConvertedCardNb starts empty and CanConvertHexDec false, while UpdateDateTime, CardType
        /// and AdditionalCardOrdinalNumber keep their defaults.
        /// </summary>
        public ACCard(string name, string cardNb, long aCId, long aCParentId)
        {
            this.Id = Kernel.GetNewId();
            this.Name = name;
            this.CardNb = cardNb;
            this.ConvertedCardNb = "";
            this.ACId = aCId;
            this.ACParentId = aCParentId;
            this.CanConvertHexDec = false;
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public string CardNb { get; set; }
        public string ConvertedCardNb { get; set; }
        public long ACId { get; set; }
        public long ACParentId { get; set; }
        public DateTime UpdateDateTime { get; set; }
        public int CardType { get; set; }
        public bool CanConvertHexDec { get; set; }
        public int AdditionalCardOrdinalNumber { get; set; }
    }
}
