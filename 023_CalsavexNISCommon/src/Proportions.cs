using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The side ratio of a panel background, reduced to its lowest terms (1920x1080 gives 16:9),
    /// so that two images of different sizes but the same shape are equal.
    /// </summary>
    [Serializable]
    public class Proportions
    {
        /// <summary>
        /// For the XML serializer (a copied selection carries the proportions of its panel).
        /// </summary>
        public Proportions()
        {
        }

        public Proportions(double width, double height)
        {
            long w = (long)Math.Round(width);
            long h = (long)Math.Round(height);
            long divisor = GreatestCommonDivisor(w, h);
            Width = divisor == 0 ? w : w / divisor;
            Height = divisor == 0 ? h : h / divisor;
        }

        public long Width { get; set; }

        public long Height { get; set; }

        private static long GreatestCommonDivisor(long a, long b)
        {
            while (b != 0)
            {
                long rest = a % b;
                a = b;
                b = rest;
            }
            return Math.Abs(a);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Proportions;
            return other != null && other.Width == Width && other.Height == Height;
        }

        public override int GetHashCode()
        {
            return Width.GetHashCode() ^ (Height.GetHashCode() << 16);
        }

        public override string ToString()
        {
            return Width + ":" + Height;
        }
    }
}
