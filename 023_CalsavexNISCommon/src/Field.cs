using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// One of the information fields a card carries (0 to 9), as a text element shows them.
    /// </summary>
    [Serializable]
    public class Field
    {
        public Field()
        {
        }

        public Field(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
