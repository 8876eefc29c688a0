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
                return ((Name == ob.Name) && (sNb == ob.sNb));
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Both fields must be non-null, or GetHashCode throws.
            return this.sNb.GetHashCode() ^ this.Name.GetHashCode();
        }

        public override string ToString()
        {
            // Only the name is shown, for example in a list box.
            return Name;
        }
    }
}
