namespace ZENRIREN.Core.Entities
{
    /// <summary>
    /// One card slot as the add/modify card command writes it. DateTimeEnd and PinCode go out as
    /// BCD, so they hold decimal digits (e.g. 24030701 for the end date). A card number of
    /// 0xFFFFFFFFFF empties the slot.
    /// </summary>
    public class CardData
    {
        public long CardNumber { get; set; }

        public byte AccessGroupIndex { get; set; }

        public byte FirstCard { get; set; }

        public byte CanExpire { get; set; }

        public int DateTimeEnd { get; set; }

        public int PinCode { get; set; }
    }
}
