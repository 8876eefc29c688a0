/*
 * Plain data holder pairing a name with an index, a position and an enabled flag; the
 * parameterless constructor leaves all four at their defaults, and the other sets them, with
 * IsEnable true unless given.
 */
using System;

namespace Calsavex.NIS.Client.Controls
{
    public class ElementArrayByteListControl
    {
        public ElementArrayByteListControl()
        {
        }

        public ElementArrayByteListControl(string name, int index, int position, bool isEnable = true)
        {
            Name = name;
            Index = index;
            Position = position;
            IsEnable = isEnable;
        }

        public string Name { get; set; }
        public int Index { get; set; }
        public int Position { get; set; }
        public bool IsEnable { get; set; }
    }
}
