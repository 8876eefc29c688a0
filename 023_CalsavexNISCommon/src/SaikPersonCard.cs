/*
 * Card extending ACCard with validity dates, a state string, an identificator code and a change
 * marker. Equals and CompareTo use different field sets: Equals includes Id but not CardType or
 * CardState, and CompareTo does the reverse. So one of them can report a match that the other does
 * not.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SaikPersonCard : ACCard, IEquatable<SaikPersonCard>, IComparable
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsEmployeeIdentificator
        {
            // A half-open range from 100 to 199: a CardIdentificator of 150 gives true, while 200
            // or 99 gives false.
            get { return this.CardIdentificator < 200 && this.CardIdentificator >= 100; }
        }

        public SaikPersonCard() { }
        public SaikPersonCard(string name, string cardNb, long aCId, long aCParentId)
        {
            // Takes Id from Kernel.GetNewId, while the parameterless constructor leaves Id at its
            // default.
            Id = Kernel.GetNewId();
            Name = name;
            CardNb = cardNb;
            ACId = aCId;
            ACParentId = aCParentId;
        }
        [System.Xml.Serialization.XmlIgnore]
        public SaikPersonModified Changed { get; set; }

        public DateTime DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string CardState { get; set; }
        public int CardIdentificator { get; set; }
        public bool Equals(SaikPersonCard other)
        {
            // The argument must not be null. The Changed marker takes part, so a card that is
            // flagged differently is not equal.
            return this.Id == other.Id &&
                this.Name == other.Name &&
                this.CardNb == other.CardNb &&
                this.ACId == other.ACId &&
                this.ACParentId == other.ACParentId &&
                this.UpdateDateTime == other.UpdateDateTime &&
                this.CanConvertHexDec == other.CanConvertHexDec &&
                this.ConvertedCardNb == other.ConvertedCardNb &&
                this.AdditionalCardOrdinalNumber == other.AdditionalCardOrdinalNumber &&
                this.DateFrom == other.DateFrom &&
                this.DateTo == other.DateTo &&
                this.Changed == other.Changed;
        }

        public int CompareTo(object obj)
        {
            int result = 0;

            if (obj != null)
            {
                if (obj is SaikPersonCard)
                {
                    SaikPersonCard tmpc = obj as SaikPersonCard;

                    // A different parent device or ACId gives 1 at once. Otherwise any differing
                    // detail gives 1, and the result is 0 when all fields match or when obj is
                    // null or not a SaikPersonCard.
                    if (this.ACParentId != tmpc.ACParentId)
                        result = 1;
                    else if (this.ACId != tmpc.ACId)
                        result = 1;
                    else
                    {
                        if (this.Name != tmpc.Name ||
                            this.CardNb != tmpc.CardNb ||
                            this.UpdateDateTime != tmpc.UpdateDateTime ||
                            this.CanConvertHexDec != tmpc.CanConvertHexDec ||
                            this.ConvertedCardNb != tmpc.ConvertedCardNb ||
                            this.AdditionalCardOrdinalNumber != tmpc.AdditionalCardOrdinalNumber ||
                            this.DateFrom != tmpc.DateFrom ||
                            this.DateTo != tmpc.DateTo ||
                            this.CardType != tmpc.CardType ||
                            this.CardState != tmpc.CardState ||
                            this.Changed != tmpc.Changed)
                            result = 1;
                    }
                }
            }

            return result;
        }
    }
}
