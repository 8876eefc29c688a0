using System;
using System.Drawing;

namespace Quasaren.Common.Base
{
    /// <summary>
    /// A colour as its four ARGB bytes, so that it is saved with the settings (XML or binary); it
    /// converts to and from System.Drawing.Color.
    /// </summary>
    [Serializable]
    public struct Colour
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public static explicit operator Colour(Color c)
        {
            return new Colour { A = c.A, R = c.R, G = c.G, B = c.B };
        }

        public static explicit operator Color(Colour c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
