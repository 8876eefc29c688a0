/*
 * Holds a pair of strings, sNb and Name, compared by value: two instances are equal only when both
 * fields match, the hash mixes both fields so equal instances hash alike, and the text form is
 * Name alone.
 */
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A card owner's card parameters
    /// </summary>
    [Serializable]
    public class CardSettings
    {

        public string sNb { get; set; }
        public string Name { get; set; }

        public CardSettings()
        {

        }

        public CardSettings(string snb, string name)
        {
            sNb = snb;
            Name = name;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is CardSettings)
            {
                CardSettings ob = (CardSettings)obj;
                // Compares with string ==, so two null fields count as equal.
                return ((Name == ob.Name) && (sNb == ob.sNb));
            }

            return false;
        }

        public override int GetHashCode()
        {
            // A null field contributes zero to the hash.
            return (this.sNb == null ? 0 : this.sNb.GetHashCode()) ^ (this.Name == null ? 0 : this.Name.GetHashCode());
        }

        public override string ToString()
        {
            // Returns null when Name is null.
            return Name;
        }
    }
}
