using Calsavex.NIS.Common.Cards;
using System;
using System.Xml.Serialization;

namespace Server.Core.Cards
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read the concrete card where CardBase is declared.
    /// </summary>
    [XmlInclude(typeof(ValbeBexCardCore))]
    public abstract class CardBase : ICard, IEquatable<CardBase>
    {
        public abstract long Number { get; set; }

        public abstract long Code { get; set; }

        public abstract bool Equals(CardBase other);
    }
}
