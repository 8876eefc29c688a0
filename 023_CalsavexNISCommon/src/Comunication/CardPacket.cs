/*
 * Carries a record id, a card number string and a card id.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class CardPacket
    {
        public long Id { get; set; }
        public string CardNumber { get; set; }
        public long CardId { get; set; }
    }
}
