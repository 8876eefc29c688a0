/*
 * Holds a name and card number pair that sorts by name alone.
 */
using System;

namespace Calsavex.NIS.Client
{
    public class MyCard : IComparable<MyCard>
    {
        public string Name { get; set; }
        public string CardNb { get; set; }

        public MyCard()
        {}

        public MyCard(string name, string cardNb)
        {
            Name = name;
            CardNb = cardNb;
        }

        public int CompareTo(MyCard b)
        {
            // Uses culture-sensitive string comparison; card numbers play no part in ordering.
            return this.Name.CompareTo(b.Name);
        }
    }
}
